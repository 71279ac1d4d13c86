namespace NCheck.Core.Resources {
    public partial class Resource {
        
        static Resource() {
            resourceCulture = global::System.Globalization.CultureInfo.CurrentUICulture;
        }
        
        public static string StopBits_Str {
            get {
                return ResourceManager.GetString("StopBits_Str", resourceCulture);
            }
        }
        
        public static string StopTheServiceAndTryAgain_Str {
            get {
                return ResourceManager.GetString("StopTheServiceAndTryAgain_Str", resourceCulture);
            }
        }
        
        public static string Submit_Str {
            get {
                return ResourceManager.GetString("Submit_Str", resourceCulture);
            }
        }
        
        public static string SuccessfullyEnrolled_Str {
            get {
                return ResourceManager.GetString("SuccessfullyEnrolled_Str", resourceCulture);
            }
        }
        
        public static string Support_Str {
            get {
                return ResourceManager.GetString("Support_Str", resourceCulture);
            }
        }
        
        public static string SurveillanceEngineProperties_Str {
            get {
                return ResourceManager.GetString("SurveillanceEngineProperties_Str", resourceCulture);
            }
        }
        
        public static string SwitchCamera_Str {
            get {
                return ResourceManager.GetString("SwitchCamera_Str", resourceCulture);
            }
        }
        
        public static string SwitchIris_Str {
            get {
                return ResourceManager.GetString("SwitchIris_Str", resourceCulture);
            }
        }
        
        public static string Synchronize_Str {
            get {
                return ResourceManager.GetString("Synchronize_Str", resourceCulture);
            }
        }
        
        public static string Syncing_Str {
            get {
                return ResourceManager.GetString("Syncing_Str", resourceCulture);
            }
        }
        
        public static string TASK_NOT_AVAILABLE_Str {
            get {
                return ResourceManager.GetString("TASK_NOT_AVAILABLE_Str", resourceCulture);
            }
        }
        
        public static string TASK_RESTRICTED_Str {
            get {
                return ResourceManager.GetString("TASK_RESTRICTED_Str", resourceCulture);
            }
        }
        
        public static string Time_Str {
            get {
                return ResourceManager.GetString("Time_Str", resourceCulture);
            }
        }
        
        public static string TimeRemaining_Str {
            get {
                return ResourceManager.GetString("TimeRemaining_Str", resourceCulture);
            }
        }
        
        public static string To_Str {
            get {
                return ResourceManager.GetString("To_Str", resourceCulture);
            }
        }
        
        public static string ToCreateAnAccountVisit_Str {
            get {
                return ResourceManager.GetString("ToCreateAnAccountVisit_Str", resourceCulture);
            }
        }
        
        public static string today_events {
            get {
                return ResourceManager.GetString("today_events", resourceCulture);
            }
        }
        
        public static string today_events_desc {
            get {
                return ResourceManager.GetString("today_events_desc", resourceCulture);
            }
        }
        
        public static string Today_Str {
            get {
                return ResourceManager.GetString("Today_Str", resourceCulture);
            }
        }
        
        public static string TokenExpired_Str {
            get {
                return ResourceManager.GetString("TokenExpired_Str", resourceCulture);
            }
        }
        
        public static string ToolTipClientIncompatibility_Str {
            get {
                return ResourceManager.GetString("ToolTipClientIncompatibility_Str", resourceCulture);
            }
        }
        
        public static string ToolTipServerIncompatibility_Str {
            get {
                return ResourceManager.GetString("ToolTipServerIncompatibility_Str", resourceCulture);
            }
        }
        
        public static string Trial_Str {
            get {
                return ResourceManager.GetString("Trial_Str", resourceCulture);
            }
        }
        
        public static string TrialLicenseActivated_Str {
            get {
                return ResourceManager.GetString("TrialLicenseActivated_Str", resourceCulture);
            }
        }
        
        public static string TrialLicenseExpired_Str {
            get {
                return ResourceManager.GetString("TrialLicenseExpired_Str", resourceCulture);
            }
        }
        
        public static string TriggerOn_Str {
            get {
                return ResourceManager.GetString("TriggerOn_Str", resourceCulture);
            }
        }
        
        public static string TryingToConnectWebControlPanel_Str {
            get {
                return ResourceManager.GetString("TryingToConnectWebControlPanel_Str", resourceCulture);
            }
        }
        
        public static string TurnDown_Str {
            get {
                return ResourceManager.GetString("TurnDown_Str", resourceCulture);
            }
        }
        
        public static string TurnFaceOnTarget_Str {
            get {
                return ResourceManager.GetString("TurnFaceOnTarget_Str", resourceCulture);
            }
        }
        
        public static string TurnHere_Str {
            get {
                return ResourceManager.GetString("TurnHere_Str", resourceCulture);
            }
        }
        
        public static string TurnLeft_Str {
            get {
                return ResourceManager.GetString("TurnLeft_Str", resourceCulture);
            }
        }
        
        public static string TurnRight_Str {
            get {
                return ResourceManager.GetString("TurnRight_Str", resourceCulture);
            }
        }
        
        public static string TurnToCenter_Str {
            get {
                return ResourceManager.GetString("TurnToCenter_Str", resourceCulture);
            }
        }
        
        public static string TurnUp_Str {
            get {
                return ResourceManager.GetString("TurnUp_Str", resourceCulture);
            }
        }
        
        public static string Type_Str {
            get {
                return ResourceManager.GetString("Type_Str", resourceCulture);
            }
        }
        
        public static string TypeToSearchUser_Str {
            get {
                return ResourceManager.GetString("TypeToSearchUser_Str", resourceCulture);
            }
        }
        
        public static string UnableToConnectToTheWebControlPanel_Str {
            get {
                return ResourceManager.GetString("UnableToConnectToTheWebControlPanel_Str", resourceCulture);
            }
        }
        
        public static string Unidentified_Str {
            get {
                return ResourceManager.GetString("Unidentified_Str", resourceCulture);
            }
        }
        
        public static string UnIdentifiedDirection_Str {
            get {
                return ResourceManager.GetString("UnIdentifiedDirection_Str", resourceCulture);
            }
        }
        
        public static string UNKNOWN_ERROR_Str {
            get {
                return ResourceManager.GetString("UNKNOWN_ERROR_Str", resourceCulture);
            }
        }
        
        public static string Unregister_Str {
            get {
                return ResourceManager.GetString("Unregister_Str", resourceCulture);
            }
        }
        
        public static string UnregisterDevice_Str {
            get {
                return ResourceManager.GetString("UnregisterDevice_Str", resourceCulture);
            }
        }
        
        public static string UNSUPPORTED_MODALITY_Str {
            get {
                return ResourceManager.GetString("UNSUPPORTED_MODALITY_Str", resourceCulture);
            }
        }
        
        public static string UPGRADE_Upper_Str {
            get {
                return ResourceManager.GetString("UPGRADE_Upper_Str", resourceCulture);
            }
        }
        
        public static string UpgradeDescription1_Str {
            get {
                return ResourceManager.GetString("UpgradeDescription1_Str", resourceCulture);
            }
        }
        
        public static string UpgradeDescription2_Str {
            get {
                return ResourceManager.GetString("UpgradeDescription2_Str", resourceCulture);
            }
        }
        
        public static string UpgradeDescription3_Str {
            get {
                return ResourceManager.GetString("UpgradeDescription3_Str", resourceCulture);
            }
        }
        
        public static string UpgradeDescription4_Str {
            get {
                return ResourceManager.GetString("UpgradeDescription4_Str", resourceCulture);
            }
        }
        
        public static string UpgradeDescription5_Str {
            get {
                return ResourceManager.GetString("UpgradeDescription5_Str", resourceCulture);
            }
        }
        
        public static string UpgradeDescription6_Str {
            get {
                return ResourceManager.GetString("UpgradeDescription6_Str", resourceCulture);
            }
        }
        
        public static string UpgradeDescription7_Str {
            get {
                return ResourceManager.GetString("UpgradeDescription7_Str", resourceCulture);
            }
        }
        
        public static string UpgradeDescription8_Str {
            get {
                return ResourceManager.GetString("UpgradeDescription8_Str", resourceCulture);
            }
        }
        
        public static string UploadFailed_Str {
            get {
                return ResourceManager.GetString("UploadFailed_Str", resourceCulture);
            }
        }
        
        public static string URL_Uppercase_Str {
            get {
                return ResourceManager.GetString("URL_Uppercase_Str", resourceCulture);
            }
        }
        
        public static string UseEmptyPassword_Str {
            get {
                return ResourceManager.GetString("UseEmptyPassword_Str", resourceCulture);
            }
        }
        
        public static string UseLocalCameras_Str {
            get {
                return ResourceManager.GetString("UseLocalCameras_Str", resourceCulture);
            }
        }
        
        public static string UseNVIDIAGPU_Str {
            get {
                return ResourceManager.GetString("UseNVIDIAGPU_Str", resourceCulture);
            }
        }
        
        public static string User_Str {
            get {
                return ResourceManager.GetString("User_Str", resourceCulture);
            }
        }
        
        public static string UserManagementTab_Str {
            get {
                return ResourceManager.GetString("UserManagementTab_Str", resourceCulture);
            }
        }
        
        public static string UserName_Str {
            get {
                return ResourceManager.GetString("UserName_Str", resourceCulture);
            }
        }
        
        public static string UserNameCannotBeEmpty_Str {
            get {
                return ResourceManager.GetString("UserNameCannotBeEmpty_Str", resourceCulture);
            }
        }
        
        public static string UserNotAllowedToCheckinWhileOnRestrictedLeave_Str {
            get {
                return ResourceManager.GetString("UserNotAllowedToCheckinWhileOnRestrictedLeave_Str", resourceCulture);
            }
        }
        
        public static string UserNotFound_Str {
            get {
                return ResourceManager.GetString("UserNotFound_Str", resourceCulture);
            }
        }
        
        public static string UserProfileInformation_Str {
            get {
                return ResourceManager.GetString("UserProfileInformation_Str", resourceCulture);
            }
        }
        
        public static string UsersSynchronized_Str {
            get {
                return ResourceManager.GetString("UsersSynchronized_Str", resourceCulture);
            }
        }
        
        public static string UseThisImage_Str {
            get {
                return ResourceManager.GetString("UseThisImage_Str", resourceCulture);
            }
        }
        
        public static string ValidatingLicense_Str {
            get {
                return ResourceManager.GetString("ValidatingLicense_Str", resourceCulture);
            }
        }
        
        public static string Verification_Str {
            get {
                return ResourceManager.GetString("Verification_Str", resourceCulture);
            }
        }
        
        public static string VerificationAccuracy_Str {
            get {
                return ResourceManager.GetString("VerificationAccuracy_Str", resourceCulture);
            }
        }
        
        public static string VerificationFailed_Str {
            get {
                return ResourceManager.GetString("VerificationFailed_Str", resourceCulture);
            }
        }
        
        public static string VerificationFailedUserId_Str {
            get {
                return ResourceManager.GetString("VerificationFailedUserId_Str", resourceCulture);
            }
        }
        
        public static string Version_Str {
            get {
                return ResourceManager.GetString("Version_Str", resourceCulture);
            }
        }
        
        public static string VersionIncompatibility_Str {
            get {
                return ResourceManager.GetString("VersionIncompatibility_Str", resourceCulture);
            }
        }
        
        public static string Viewdetail_Str {
            get {
                return ResourceManager.GetString("Viewdetail_Str", resourceCulture);
            }
        }
        
        public static string ViewUnIdentifiedEvents_Str {
            get {
                return ResourceManager.GetString("ViewUnIdentifiedEvents_Str", resourceCulture);
            }
        }
        
        public static string VisitorNotFound_Str {
            get {
                return ResourceManager.GetString("VisitorNotFound_Str", resourceCulture);
            }
        }
        
        public static string VisitorNotFoundPleaseEnterVisitorPass_Str {
            get {
                return ResourceManager.GetString("VisitorNotFoundPleaseEnterVisitorPass_Str", resourceCulture);
            }
        }
        
        public static string VisitorPassRequiredPleaseEnterVisitorPass_Str {
            get {
                return ResourceManager.GetString("VisitorPassRequiredPleaseEnterVisitorPass_Str", resourceCulture);
            }
        }
        
        public static string VisitPurpose_Str {
            get {
                return ResourceManager.GetString("VisitPurpose_Str", resourceCulture);
            }
        }
        
        public static string WaitingForCaptureBiometrics_Str {
            get {
                return ResourceManager.GetString("WaitingForCaptureBiometrics_Str", resourceCulture);
            }
        }
        
        public static string WaitingForScanner_str {
            get {
                return ResourceManager.GetString("WaitingForScanner_str", resourceCulture);
            }
        }
        
        public static string WARNINGDeactivating_Str {
            get {
                return ResourceManager.GetString("WARNINGDeactivating_Str", resourceCulture);
            }
        }
        
        public static string WarningUserCountIsExceededUpgradeTheLicense_Str {
            get {
                return ResourceManager.GetString("WarningUserCountIsExceededUpgradeTheLicense_Str", resourceCulture);
            }
        }
        
        public static string Web_Str {
            get {
                return ResourceManager.GetString("Web_Str", resourceCulture);
            }
        }
        
        public static string WebControlPanelIsAlreadyRunning_Str {
            get {
                return ResourceManager.GetString("WebControlPanelIsAlreadyRunning_Str", resourceCulture);
            }
        }
        
        public static string Week_Str {
            get {
                return ResourceManager.GetString("Week_Str", resourceCulture);
            }
        }
        
        public static string Welcome_Str {
            get {
                return ResourceManager.GetString("Welcome_Str", resourceCulture);
            }
        }
        
        public static string WellDone_Str {
            get {
                return ResourceManager.GetString("WellDone_Str", resourceCulture);
            }
        }
        
        public static string WhiteList_Str {
            get {
                return ResourceManager.GetString("WhiteList_Str", resourceCulture);
            }
        }
        
        public static string worked_hours_average_desc {
            get {
                return ResourceManager.GetString("worked_hours_average_desc", resourceCulture);
            }
        }
        
        public static string worked_hours_month_desc {
            get {
                return ResourceManager.GetString("worked_hours_month_desc", resourceCulture);
            }
        }
        
        public static string worked_hours_this_month {
            get {
                return ResourceManager.GetString("worked_hours_this_month", resourceCulture);
            }
        }
        
        public static string worked_hours_today {
            get {
                return ResourceManager.GetString("worked_hours_today", resourceCulture);
            }
        }
        
        public static string worked_hours_today_desc {
            get {
                return ResourceManager.GetString("worked_hours_today_desc", resourceCulture);
            }
        }
        
        public static string worked_hours_today_title {
            get {
                return ResourceManager.GetString("worked_hours_today_title", resourceCulture);
            }
        }
        
        public static string WorkedHours_Str {
            get {
                return ResourceManager.GetString("WorkedHours_Str", resourceCulture);
            }
        }
        
        public static string WorkHour_Str {
            get {
                return ResourceManager.GetString("WorkHour_Str", resourceCulture);
            }
        }
        
        public static string Yes_Str {
            get {
                return ResourceManager.GetString("Yes_Str", resourceCulture);
            }
        }
        
        public static string YouHaveLiteLicenseEnabled_Str {
            get {
                return ResourceManager.GetString("YouHaveLiteLicenseEnabled_Str", resourceCulture);
            }
        }
        
        public static string YouHaveTrialLicenseEnabled_Str {
            get {
                return ResourceManager.GetString("YouHaveTrialLicenseEnabled_Str", resourceCulture);
            }
        }
        
        public static string ZipCode_Str {
            get {
                return ResourceManager.GetString("ZipCode_Str", resourceCulture);
            }
        }
        
        public static string NCheckLicensing_Str {
            get {
                return ResourceManager.GetString("NCheckLicensing_Str", resourceCulture);
            }
        }
        
        public static string NCheckLite_Str {
            get {
                return ResourceManager.GetString("NCheckLite_Str", resourceCulture);
            }
        }
        
        public static string NCheckStandard_Str {
            get {
                return ResourceManager.GetString("NCheckStandard_Str", resourceCulture);
            }
        }
        
        public static string NCheckSurveillanceStandard_Str {
            get {
                return ResourceManager.GetString("NCheckSurveillanceStandard_Str", resourceCulture);
            }
        }
        
        public static string NotInsideRestrictedArea_Str {
            get {
                return ResourceManager.GetString("NotInsideRestrictedArea_Str", resourceCulture);
            }
        }
        
        public static string ProductNameShort_Str {
            get {
                return ResourceManager.GetString("ProductNameShort_Str", resourceCulture);
            }
        }
        
        public static string ProductiveWorkHours_Str {
            get {
                return ResourceManager.GetString("ProductiveWorkHours_Str", resourceCulture);
            }
        }
        
        public static string RETRY_Str {
            get {
                return ResourceManager.GetString("RETRY_Str", resourceCulture);
            }
        }
        
        public static string RegistrationDescription_Str {
            get {
                return ResourceManager.GetString("RegistrationDescription_Str", resourceCulture);
            }
        }
        
        public static string Required_Str {
            get {
                return ResourceManager.GetString("Required_Str", resourceCulture);
            }
        }
        
        public static string Restarting_Str {
            get {
                return ResourceManager.GetString("Restarting_Str", resourceCulture);
            }
        }
        
        public static string RestrictedLocationMessage_Str {
            get {
                return ResourceManager.GetString("RestrictedLocationMessage_Str", resourceCulture);
            }
        }
        
        public static string RetryingIn_Str {
            get {
                return ResourceManager.GetString("RetryingIn_Str", resourceCulture);
            }
        }
        
        public static string Retrying_Str {
            get {
                return ResourceManager.GetString("Retrying_Str", resourceCulture);
            }
        }
        
        public static string SHOWYOURFACE_Str {
            get {
                return ResourceManager.GetString("SHOWYOURFACE_Str", resourceCulture);
            }
        }
        
        public static string SHOWYOURPASS_Str {
            get {
                return ResourceManager.GetString("SHOWYOURPASS_Str", resourceCulture);
            }
        }
        
        public static string SOCKET_TIMEOUT_Str {
            get {
                return ResourceManager.GetString("SOCKET_TIMEOUT_Str", resourceCulture);
            }
        }
        
        public static string SavingConfigurationFailed_Str {
            get {
                return ResourceManager.GetString("SavingConfigurationFailed_Str", resourceCulture);
            }
        }
        
        public static string Seconds_Str {
            get {
                return ResourceManager.GetString("Seconds_Str", resourceCulture);
            }
        }
        
        public static string SelectStartButton_Str {
            get {
                return ResourceManager.GetString("SelectStartButton_Str", resourceCulture);
            }
        }
        
        public static string SerialScannerEmptySerialScannerNamesAreNotAllowed_Str {
            get {
                return ResourceManager.GetString("SerialScannerEmptySerialScannerNamesAreNotAllowed_Str", resourceCulture);
            }
        }
        
        public static string ServerIncompatibleWarning_Str {
            get {
                return ResourceManager.GetString("ServerIncompatibleWarning_Str", resourceCulture);
            }
        }
        
        public static string ServerSSLCertificateExpire_Str {
            get {
                return ResourceManager.GetString("ServerSSLCertificateExpire_Str", resourceCulture);
            }
        }
        
        public static string ServiceReportedError_Str {
            get {
                return ResourceManager.GetString("ServiceReportedError_Str", resourceCulture);
            }
        }
        
        public static string SettingEncryptionWasFailedWithConversionErrors_Str {
            get {
                return ResourceManager.GetString("SettingEncryptionWasFailedWithConversionErrors_Str", resourceCulture);
            }
        }
        
        public static string Simple_Str {
            get {
                return ResourceManager.GetString("Simple_Str", resourceCulture);
            }
        }
        
        public static string Small_Str {
            get {
                return ResourceManager.GetString("Small_Str", resourceCulture);
            }
        }
        
        public static string SpoofDetected_Str {
            get {
                return ResourceManager.GetString("SpoofDetected_Str", resourceCulture);
            }
        }
        
        public static string StandaloneDescription {
            get {
                return ResourceManager.GetString("StandaloneDescription", resourceCulture);
            }
        }
        
        public static string Standalone_Str {
            get {
                return ResourceManager.GetString("Standalone_Str", resourceCulture);
            }
        }
    }
}
