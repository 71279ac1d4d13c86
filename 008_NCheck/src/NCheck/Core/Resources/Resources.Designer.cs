namespace NCheck.Core.Resources {
    public partial class Resource {
        
        static Resource() {
            o2AxSiIBjP = global::System.Globalization.CultureInfo.CurrentUICulture;
        }
        
        public static string StopBits_Str {
            get {
                return ResourceManager.GetString("StopBits_Str", o2AxSiIBjP);
            }
        }
        
        public static string StopTheServiceAndTryAgain_Str {
            get {
                return ResourceManager.GetString("StopTheServiceAndTryAgain_Str", o2AxSiIBjP);
            }
        }
        
        public static string Submit_Str {
            get {
                return ResourceManager.GetString("Submit_Str", o2AxSiIBjP);
            }
        }
        
        public static string SuccessfullyEnrolled_Str {
            get {
                return ResourceManager.GetString("SuccessfullyEnrolled_Str", o2AxSiIBjP);
            }
        }
        
        public static string Support_Str {
            get {
                return ResourceManager.GetString("Support_Str", o2AxSiIBjP);
            }
        }
        
        public static string SurveillanceEngineProperties_Str {
            get {
                return ResourceManager.GetString("SurveillanceEngineProperties_Str", o2AxSiIBjP);
            }
        }
        
        public static string SwitchCamera_Str {
            get {
                return ResourceManager.GetString("SwitchCamera_Str", o2AxSiIBjP);
            }
        }
        
        public static string SwitchIris_Str {
            get {
                return ResourceManager.GetString("SwitchIris_Str", o2AxSiIBjP);
            }
        }
        
        public static string Synchronize_Str {
            get {
                return ResourceManager.GetString("Synchronize_Str", o2AxSiIBjP);
            }
        }
        
        public static string Syncing_Str {
            get {
                return ResourceManager.GetString("Syncing_Str", o2AxSiIBjP);
            }
        }
        
        public static string TASK_NOT_AVAILABLE_Str {
            get {
                return ResourceManager.GetString("TASK_NOT_AVAILABLE_Str", o2AxSiIBjP);
            }
        }
        
        public static string TASK_RESTRICTED_Str {
            get {
                return ResourceManager.GetString("TASK_RESTRICTED_Str", o2AxSiIBjP);
            }
        }
        
        public static string Time_Str {
            get {
                return ResourceManager.GetString("Time_Str", o2AxSiIBjP);
            }
        }
        
        public static string TimeRemaining_Str {
            get {
                return ResourceManager.GetString("TimeRemaining_Str", o2AxSiIBjP);
            }
        }
        
        public static string To_Str {
            get {
                return ResourceManager.GetString("To_Str", o2AxSiIBjP);
            }
        }
        
        public static string ToCreateAnAccountVisit_Str {
            get {
                return ResourceManager.GetString("ToCreateAnAccountVisit_Str", o2AxSiIBjP);
            }
        }
        
        public static string today_events {
            get {
                return ResourceManager.GetString("today_events", o2AxSiIBjP);
            }
        }
        
        public static string today_events_desc {
            get {
                return ResourceManager.GetString("today_events_desc", o2AxSiIBjP);
            }
        }
        
        public static string Today_Str {
            get {
                return ResourceManager.GetString("Today_Str", o2AxSiIBjP);
            }
        }
        
        public static string TokenExpired_Str {
            get {
                return ResourceManager.GetString("TokenExpired_Str", o2AxSiIBjP);
            }
        }
        
        public static string ToolTipClientIncompatibility_Str {
            get {
                return ResourceManager.GetString("ToolTipClientIncompatibility_Str", o2AxSiIBjP);
            }
        }
        
        public static string ToolTipServerIncompatibility_Str {
            get {
                return ResourceManager.GetString("ToolTipServerIncompatibility_Str", o2AxSiIBjP);
            }
        }
        
        public static string Trial_Str {
            get {
                return ResourceManager.GetString("Trial_Str", o2AxSiIBjP);
            }
        }
        
        public static string TrialLicenseActivated_Str {
            get {
                return ResourceManager.GetString("TrialLicenseActivated_Str", o2AxSiIBjP);
            }
        }
        
        public static string TrialLicenseExpired_Str {
            get {
                return ResourceManager.GetString("TrialLicenseExpired_Str", o2AxSiIBjP);
            }
        }
        
        public static string TriggerOn_Str {
            get {
                return ResourceManager.GetString("TriggerOn_Str", o2AxSiIBjP);
            }
        }
        
        public static string TryingToConnectWebControlPanel_Str {
            get {
                return ResourceManager.GetString("TryingToConnectWebControlPanel_Str", o2AxSiIBjP);
            }
        }
        
        public static string TurnDown_Str {
            get {
                return ResourceManager.GetString("TurnDown_Str", o2AxSiIBjP);
            }
        }
        
        public static string TurnFaceOnTarget_Str {
            get {
                return ResourceManager.GetString("TurnFaceOnTarget_Str", o2AxSiIBjP);
            }
        }
        
        public static string TurnHere_Str {
            get {
                return ResourceManager.GetString("TurnHere_Str", o2AxSiIBjP);
            }
        }
        
        public static string TurnLeft_Str {
            get {
                return ResourceManager.GetString("TurnLeft_Str", o2AxSiIBjP);
            }
        }
        
        public static string TurnRight_Str {
            get {
                return ResourceManager.GetString("TurnRight_Str", o2AxSiIBjP);
            }
        }
        
        public static string TurnToCenter_Str {
            get {
                return ResourceManager.GetString("TurnToCenter_Str", o2AxSiIBjP);
            }
        }
        
        public static string TurnUp_Str {
            get {
                return ResourceManager.GetString("TurnUp_Str", o2AxSiIBjP);
            }
        }
        
        public static string Type_Str {
            get {
                return ResourceManager.GetString("Type_Str", o2AxSiIBjP);
            }
        }
        
        public static string TypeToSearchUser_Str {
            get {
                return ResourceManager.GetString("TypeToSearchUser_Str", o2AxSiIBjP);
            }
        }
        
        public static string UnableToConnectToTheWebControlPanel_Str {
            get {
                return ResourceManager.GetString("UnableToConnectToTheWebControlPanel_Str", o2AxSiIBjP);
            }
        }
        
        public static string Unidentified_Str {
            get {
                return ResourceManager.GetString("Unidentified_Str", o2AxSiIBjP);
            }
        }
        
        public static string UnIdentifiedDirection_Str {
            get {
                return ResourceManager.GetString("UnIdentifiedDirection_Str", o2AxSiIBjP);
            }
        }
        
        public static string UNKNOWN_ERROR_Str {
            get {
                return ResourceManager.GetString("UNKNOWN_ERROR_Str", o2AxSiIBjP);
            }
        }
        
        public static string Unregister_Str {
            get {
                return ResourceManager.GetString("Unregister_Str", o2AxSiIBjP);
            }
        }
        
        public static string UnregisterDevice_Str {
            get {
                return ResourceManager.GetString("UnregisterDevice_Str", o2AxSiIBjP);
            }
        }
        
        public static string UNSUPPORTED_MODALITY_Str {
            get {
                return ResourceManager.GetString("UNSUPPORTED_MODALITY_Str", o2AxSiIBjP);
            }
        }
        
        public static string UPGRADE_Upper_Str {
            get {
                return ResourceManager.GetString("UPGRADE_Upper_Str", o2AxSiIBjP);
            }
        }
        
        public static string UpgradeDescription1_Str {
            get {
                return ResourceManager.GetString("UpgradeDescription1_Str", o2AxSiIBjP);
            }
        }
        
        public static string UpgradeDescription2_Str {
            get {
                return ResourceManager.GetString("UpgradeDescription2_Str", o2AxSiIBjP);
            }
        }
        
        public static string UpgradeDescription3_Str {
            get {
                return ResourceManager.GetString("UpgradeDescription3_Str", o2AxSiIBjP);
            }
        }
        
        public static string UpgradeDescription4_Str {
            get {
                return ResourceManager.GetString("UpgradeDescription4_Str", o2AxSiIBjP);
            }
        }
        
        public static string UpgradeDescription5_Str {
            get {
                return ResourceManager.GetString("UpgradeDescription5_Str", o2AxSiIBjP);
            }
        }
        
        public static string UpgradeDescription6_Str {
            get {
                return ResourceManager.GetString("UpgradeDescription6_Str", o2AxSiIBjP);
            }
        }
        
        public static string UpgradeDescription7_Str {
            get {
                return ResourceManager.GetString("UpgradeDescription7_Str", o2AxSiIBjP);
            }
        }
        
        public static string UpgradeDescription8_Str {
            get {
                return ResourceManager.GetString("UpgradeDescription8_Str", o2AxSiIBjP);
            }
        }
        
        public static string UploadFailed_Str {
            get {
                return ResourceManager.GetString("UploadFailed_Str", o2AxSiIBjP);
            }
        }
        
        public static string URL_Uppercase_Str {
            get {
                return ResourceManager.GetString("URL_Uppercase_Str", o2AxSiIBjP);
            }
        }
        
        public static string UseEmptyPassword_Str {
            get {
                return ResourceManager.GetString("UseEmptyPassword_Str", o2AxSiIBjP);
            }
        }
        
        public static string UseLocalCameras_Str {
            get {
                return ResourceManager.GetString("UseLocalCameras_Str", o2AxSiIBjP);
            }
        }
        
        public static string UseNVIDIAGPU_Str {
            get {
                return ResourceManager.GetString("UseNVIDIAGPU_Str", o2AxSiIBjP);
            }
        }
        
        public static string User_Str {
            get {
                return ResourceManager.GetString("User_Str", o2AxSiIBjP);
            }
        }
        
        public static string UserManagementTab_Str {
            get {
                return ResourceManager.GetString("UserManagementTab_Str", o2AxSiIBjP);
            }
        }
        
        public static string UserName_Str {
            get {
                return ResourceManager.GetString("UserName_Str", o2AxSiIBjP);
            }
        }
        
        public static string UserNameCannotBeEmpty_Str {
            get {
                return ResourceManager.GetString("UserNameCannotBeEmpty_Str", o2AxSiIBjP);
            }
        }
        
        public static string UserNotAllowedToCheckinWhileOnRestrictedLeave_Str {
            get {
                return ResourceManager.GetString("UserNotAllowedToCheckinWhileOnRestrictedLeave_Str", o2AxSiIBjP);
            }
        }
        
        public static string UserNotFound_Str {
            get {
                return ResourceManager.GetString("UserNotFound_Str", o2AxSiIBjP);
            }
        }
        
        public static string UserProfileInformation_Str {
            get {
                return ResourceManager.GetString("UserProfileInformation_Str", o2AxSiIBjP);
            }
        }
        
        public static string UsersSynchronized_Str {
            get {
                return ResourceManager.GetString("UsersSynchronized_Str", o2AxSiIBjP);
            }
        }
        
        public static string UseThisImage_Str {
            get {
                return ResourceManager.GetString("UseThisImage_Str", o2AxSiIBjP);
            }
        }
        
        public static string ValidatingLicense_Str {
            get {
                return ResourceManager.GetString("ValidatingLicense_Str", o2AxSiIBjP);
            }
        }
        
        public static string Verification_Str {
            get {
                return ResourceManager.GetString("Verification_Str", o2AxSiIBjP);
            }
        }
        
        public static string VerificationAccuracy_Str {
            get {
                return ResourceManager.GetString("VerificationAccuracy_Str", o2AxSiIBjP);
            }
        }
        
        public static string VerificationFailed_Str {
            get {
                return ResourceManager.GetString("VerificationFailed_Str", o2AxSiIBjP);
            }
        }
        
        public static string VerificationFailedUserId_Str {
            get {
                return ResourceManager.GetString("VerificationFailedUserId_Str", o2AxSiIBjP);
            }
        }
        
        public static string Version_Str {
            get {
                return ResourceManager.GetString("Version_Str", o2AxSiIBjP);
            }
        }
        
        public static string VersionIncompatibility_Str {
            get {
                return ResourceManager.GetString("VersionIncompatibility_Str", o2AxSiIBjP);
            }
        }
        
        public static string Viewdetail_Str {
            get {
                return ResourceManager.GetString("Viewdetail_Str", o2AxSiIBjP);
            }
        }
        
        public static string ViewUnIdentifiedEvents_Str {
            get {
                return ResourceManager.GetString("ViewUnIdentifiedEvents_Str", o2AxSiIBjP);
            }
        }
        
        public static string VisitorNotFound_Str {
            get {
                return ResourceManager.GetString("VisitorNotFound_Str", o2AxSiIBjP);
            }
        }
        
        public static string VisitorNotFoundPleaseEnterVisitorPass_Str {
            get {
                return ResourceManager.GetString("VisitorNotFoundPleaseEnterVisitorPass_Str", o2AxSiIBjP);
            }
        }
        
        public static string VisitorPassRequiredPleaseEnterVisitorPass_Str {
            get {
                return ResourceManager.GetString("VisitorPassRequiredPleaseEnterVisitorPass_Str", o2AxSiIBjP);
            }
        }
        
        public static string VisitPurpose_Str {
            get {
                return ResourceManager.GetString("VisitPurpose_Str", o2AxSiIBjP);
            }
        }
        
        public static string WaitingForCaptureBiometrics_Str {
            get {
                return ResourceManager.GetString("WaitingForCaptureBiometrics_Str", o2AxSiIBjP);
            }
        }
        
        public static string WaitingForScanner_str {
            get {
                return ResourceManager.GetString("WaitingForScanner_str", o2AxSiIBjP);
            }
        }
        
        public static string WARNINGDeactivating_Str {
            get {
                return ResourceManager.GetString("WARNINGDeactivating_Str", o2AxSiIBjP);
            }
        }
        
        public static string WarningUserCountIsExceededUpgradeTheLicense_Str {
            get {
                return ResourceManager.GetString("WarningUserCountIsExceededUpgradeTheLicense_Str", o2AxSiIBjP);
            }
        }
        
        public static string Web_Str {
            get {
                return ResourceManager.GetString("Web_Str", o2AxSiIBjP);
            }
        }
        
        public static string WebControlPanelIsAlreadyRunning_Str {
            get {
                return ResourceManager.GetString("WebControlPanelIsAlreadyRunning_Str", o2AxSiIBjP);
            }
        }
        
        public static string Week_Str {
            get {
                return ResourceManager.GetString("Week_Str", o2AxSiIBjP);
            }
        }
        
        public static string Welcome_Str {
            get {
                return ResourceManager.GetString("Welcome_Str", o2AxSiIBjP);
            }
        }
        
        public static string WellDone_Str {
            get {
                return ResourceManager.GetString("WellDone_Str", o2AxSiIBjP);
            }
        }
        
        public static string WhiteList_Str {
            get {
                return ResourceManager.GetString("WhiteList_Str", o2AxSiIBjP);
            }
        }
        
        public static string worked_hours_average_desc {
            get {
                return ResourceManager.GetString("worked_hours_average_desc", o2AxSiIBjP);
            }
        }
        
        public static string worked_hours_month_desc {
            get {
                return ResourceManager.GetString("worked_hours_month_desc", o2AxSiIBjP);
            }
        }
        
        public static string worked_hours_this_month {
            get {
                return ResourceManager.GetString("worked_hours_this_month", o2AxSiIBjP);
            }
        }
        
        public static string worked_hours_today {
            get {
                return ResourceManager.GetString("worked_hours_today", o2AxSiIBjP);
            }
        }
        
        public static string worked_hours_today_desc {
            get {
                return ResourceManager.GetString("worked_hours_today_desc", o2AxSiIBjP);
            }
        }
        
        public static string worked_hours_today_title {
            get {
                return ResourceManager.GetString("worked_hours_today_title", o2AxSiIBjP);
            }
        }
        
        public static string WorkedHours_Str {
            get {
                return ResourceManager.GetString("WorkedHours_Str", o2AxSiIBjP);
            }
        }
        
        public static string WorkHour_Str {
            get {
                return ResourceManager.GetString("WorkHour_Str", o2AxSiIBjP);
            }
        }
        
        public static string Yes_Str {
            get {
                return ResourceManager.GetString("Yes_Str", o2AxSiIBjP);
            }
        }
        
        public static string YouHaveLiteLicenseEnabled_Str {
            get {
                return ResourceManager.GetString("YouHaveLiteLicenseEnabled_Str", o2AxSiIBjP);
            }
        }
        
        public static string YouHaveTrialLicenseEnabled_Str {
            get {
                return ResourceManager.GetString("YouHaveTrialLicenseEnabled_Str", o2AxSiIBjP);
            }
        }
        
        public static string ZipCode_Str {
            get {
                return ResourceManager.GetString("ZipCode_Str", o2AxSiIBjP);
            }
        }
    }
}
