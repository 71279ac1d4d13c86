namespace NCheck.Core.Resources {
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    public partial class Resource {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("NCheck.Core.Resources.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string ABORTED_Str {
            get {
                return ResourceManager.GetString("ABORTED_Str", resourceCulture);
            }
        }
        
        public static string About_Str {
            get {
                return ResourceManager.GetString("About_Str", resourceCulture);
            }
        }
        
        public static string Access_Str {
            get {
                return ResourceManager.GetString("Access_Str", resourceCulture);
            }
        }
        
        public static string ActionType_Str {
            get {
                return ResourceManager.GetString("ActionType_Str", resourceCulture);
            }
        }
        
        public static string ACTIVATE_Str {
            get {
                return ResourceManager.GetString("ACTIVATE_Str", resourceCulture);
            }
        }
        
        public static string ActivateLicense_Str {
            get {
                return ResourceManager.GetString("ActivateLicense_Str", resourceCulture);
            }
        }
        
        public static string ActivateLicensePreferedOption_Str {
            get {
                return ResourceManager.GetString("ActivateLicensePreferedOption_Str", resourceCulture);
            }
        }
        
        public static string Active_Str {
            get {
                return ResourceManager.GetString("Active_Str", resourceCulture);
            }
        }
        
        public static string Add_Lowercase_Str {
            get {
                return ResourceManager.GetString("Add_Lowercase_Str", resourceCulture);
            }
        }
        
        public static string ADD_Str {
            get {
                return ResourceManager.GetString("ADD_Str", resourceCulture);
            }
        }
        
        public static string AddEventLog_Str {
            get {
                return ResourceManager.GetString("AddEventLog_Str", resourceCulture);
            }
        }
        
        public static string ADDEXTERNALEXECUTABLE_Str {
            get {
                return ResourceManager.GetString("ADDEXTERNALEXECUTABLE_Str", resourceCulture);
            }
        }
        
        public static string Address_Str {
            get {
                return ResourceManager.GetString("Address_Str", resourceCulture);
            }
        }
        
        public static string AddressLine1_Str {
            get {
                return ResourceManager.GetString("AddressLine1_Str", resourceCulture);
            }
        }
        
        public static string AddressLine2_Str {
            get {
                return ResourceManager.GetString("AddressLine2_Str", resourceCulture);
            }
        }
        
        public static string ADDUSER_Str {
            get {
                return ResourceManager.GetString("ADDUSER_Str", resourceCulture);
            }
        }
        
        public static string AdjustCameraProperties_Str {
            get {
                return ResourceManager.GetString("AdjustCameraProperties_Str", resourceCulture);
            }
        }
        
        public static string Admin_Str {
            get {
                return ResourceManager.GetString("Admin_Str", resourceCulture);
            }
        }
        
        public static string ADMINOPERATIONLOGS_Str {
            get {
                return ResourceManager.GetString("ADMINOPERATIONLOGS_Str", resourceCulture);
            }
        }
        
        public static string AdminTasksTab_Str {
            get {
                return ResourceManager.GetString("AdminTasksTab_Str", resourceCulture);
            }
        }
        
        public static string AllowMultiface_Str {
            get {
                return ResourceManager.GetString("AllowMultiface_Str", resourceCulture);
            }
        }
        
        public static string AllowWithoutBiometrics_Str {
            get {
                return ResourceManager.GetString("AllowWithoutBiometrics_Str", resourceCulture);
            }
        }
        
        public static string AllUserGroup_Str {
            get {
                return ResourceManager.GetString("AllUserGroup_Str", resourceCulture);
            }
        }
        
        public static string AllUsers_Str {
            get {
                return ResourceManager.GetString("AllUsers_Str", resourceCulture);
            }
        }
        
        public static string ALREADY_CHECKIN_Str {
            get {
                return ResourceManager.GetString("ALREADY_CHECKIN_Str", resourceCulture);
            }
        }
        
        public static string ALREADY_CHECKOUT_Str {
            get {
                return ResourceManager.GetString("ALREADY_CHECKOUT_Str", resourceCulture);
            }
        }
        
        public static string Any_Str {
            get {
                return ResourceManager.GetString("Any_Str", resourceCulture);
            }
        }
        
        public static string ApplicationIsPrepared_Str {
            get {
                return ResourceManager.GetString("ApplicationIsPrepared_Str", resourceCulture);
            }
        }
        
        public static string ApplicationLanguageChanged_Str {
            get {
                return ResourceManager.GetString("ApplicationLanguageChanged_Str", resourceCulture);
            }
        }
        
        public static string ApplicationLogs_Str {
            get {
                return ResourceManager.GetString("ApplicationLogs_Str", resourceCulture);
            }
        }
        
        public static string Apply_Str {
            get {
                return ResourceManager.GetString("Apply_Str", resourceCulture);
            }
        }
        
        public static string Appointment_Str {
            get {
                return ResourceManager.GetString("Appointment_Str", resourceCulture);
            }
        }
        
        public static string Arrival_Str {
            get {
                return ResourceManager.GetString("Arrival_Str", resourceCulture);
            }
        }
        
        public static string AssignedStatus_Str {
            get {
                return ResourceManager.GetString("AssignedStatus_Str", resourceCulture);
            }
        }
        
        public static string AtleastOnePeripheralIsRequiredForIdentification_Str {
            get {
                return ResourceManager.GetString("AtleastOnePeripheralIsRequiredForIdentification_Str", resourceCulture);
            }
        }
        
        public static string AtleastOnePeripheralIsRequiredForVerification_Str {
            get {
                return ResourceManager.GetString("AtleastOnePeripheralIsRequiredForVerification_Str", resourceCulture);
            }
        }
        
        public static string ATTENDANCE_NOT_ALLOWED_Str {
            get {
                return ResourceManager.GetString("ATTENDANCE_NOT_ALLOWED_Str", resourceCulture);
            }
        }
        
        public static string Attendance_Str {
            get {
                return ResourceManager.GetString("Attendance_Str", resourceCulture);
            }
        }
        
        public static string AuthenticationFailed_Str {
            get {
                return ResourceManager.GetString("AuthenticationFailed_Str", resourceCulture);
            }
        }
        
        public static string AutheticationMode_Str {
            get {
                return ResourceManager.GetString("AutheticationMode_Str", resourceCulture);
            }
        }
        
        public static string average_daily_work_hours {
            get {
                return ResourceManager.GetString("average_daily_work_hours", resourceCulture);
            }
        }
        
        public static string AwaitingMessage_Str {
            get {
                return ResourceManager.GetString("AwaitingMessage_Str", resourceCulture);
            }
        }
        
        public static string Back_Str {
            get {
                return ResourceManager.GetString("Back_Str", resourceCulture);
            }
        }
        
        public static string BackUp_Str {
            get {
                return ResourceManager.GetString("BackUp_Str", resourceCulture);
            }
        }
        
        public static string BACKUPDATABASE_Str {
            get {
                return ResourceManager.GetString("BACKUPDATABASE_Str", resourceCulture);
            }
        }
        
        public static string BackupFile_Str {
            get {
                return ResourceManager.GetString("BackupFile_Str", resourceCulture);
            }
        }
        
        public static string BackUpOperationDoneSuccessfully_Str {
            get {
                return ResourceManager.GetString("BackUpOperationDoneSuccessfully_Str", resourceCulture);
            }
        }
        
        public static string BackUpPathCannotBeEmpty_Str {
            get {
                return ResourceManager.GetString("BackUpPathCannotBeEmpty_Str", resourceCulture);
            }
        }
        
        public static string BACKUpperCase_Str {
            get {
                return ResourceManager.GetString("BACKUpperCase_Str", resourceCulture);
            }
        }
        
        public static string Barcode_Str {
            get {
                return ResourceManager.GetString("Barcode_Str", resourceCulture);
            }
        }
        
        public static string BarcodeGuidanceMessage_Str {
            get {
                return ResourceManager.GetString("BarcodeGuidanceMessage_Str", resourceCulture);
            }
        }
        
        public static string BarcodeGuidanceWaiting_Str {
            get {
                return ResourceManager.GetString("BarcodeGuidanceWaiting_Str", resourceCulture);
            }
        }
        
        public static string BaudRate_Str {
            get {
                return ResourceManager.GetString("BaudRate_Str", resourceCulture);
            }
        }
        
        public static string BIOMETRICREEXTRACTION_Str {
            get {
                return ResourceManager.GetString("BIOMETRICREEXTRACTION_Str", resourceCulture);
            }
        }
        
        public static string BIOMETRICS_Str {
            get {
                return ResourceManager.GetString("BIOMETRICS_Str", resourceCulture);
            }
        }
        
        public static string BiometricService_Str {
            get {
                return ResourceManager.GetString("BiometricService_Str", resourceCulture);
            }
        }
        
        public static string BlackList_Str {
            get {
                return ResourceManager.GetString("BlackList_Str", resourceCulture);
            }
        }
        
        public static string BlackListedDirection_Str {
            get {
                return ResourceManager.GetString("BlackListedDirection_Str", resourceCulture);
            }
        }
        
        public static string Blink_Str {
            get {
                return ResourceManager.GetString("Blink_Str", resourceCulture);
            }
        }
        
        public static string Browse_Str {
            get {
                return ResourceManager.GetString("Browse_Str", resourceCulture);
            }
        }
        
        public static string BrowseImage_Str {
            get {
                return ResourceManager.GetString("BrowseImage_Str", resourceCulture);
            }
        }
        
        public static string BUYNOW_Str {
            get {
                return ResourceManager.GetString("BUYNOW_Str", resourceCulture);
            }
        }
        
        public static string CameraIsInUseByAnotherApplication_Str {
            get {
                return ResourceManager.GetString("CameraIsInUseByAnotherApplication_Str", resourceCulture);
            }
        }
        
        public static string CameraList_Str {
            get {
                return ResourceManager.GetString("CameraList_Str", resourceCulture);
            }
        }
        
        public static string CameraNotDetecting_Str {
            get {
                return ResourceManager.GetString("CameraNotDetecting_Str", resourceCulture);
            }
        }
        
        public static string CameraGuidanceMessage_Str {
            get {
                return ResourceManager.GetString("CameraGuidanceMessage_Str", resourceCulture);
            }
        }
        
        public static string CameraView_Str {
            get {
                return ResourceManager.GetString("CameraView_Str", resourceCulture);
            }
        }
        
        public static string Cancel_Str {
            get {
                return ResourceManager.GetString("Cancel_Str", resourceCulture);
            }
        }
        
        public static string CANCELUpperCasee_Str {
            get {
                return ResourceManager.GetString("CANCELUpperCasee_Str", resourceCulture);
            }
        }
        
        public static string CAPTURE_Str {
            get {
                return ResourceManager.GetString("CAPTURE_Str", resourceCulture);
            }
        }
        
        public static string CapturedImage_Str {
            get {
                return ResourceManager.GetString("CapturedImage_Str", resourceCulture);
            }
        }
        
        public static string CaptureFailed_Str {
            get {
                return ResourceManager.GetString("CaptureFailed_Str", resourceCulture);
            }
        }
        
        public static string CAPTUREMORE_Str {
            get {
                return ResourceManager.GetString("CAPTUREMORE_Str", resourceCulture);
            }
        }
        
        public static string CaptureSettings_Str {
            get {
                return ResourceManager.GetString("CaptureSettings_Str", resourceCulture);
            }
        }
        
        public static string CertificateTrustConfirmation_Str {
            get {
                return ResourceManager.GetString("CertificateTrustConfirmation_Str", resourceCulture);
            }
        }
        
        public static string CHANGE_Str {
            get {
                return ResourceManager.GetString("CHANGE_Str", resourceCulture);
            }
        }
        
        public static string ChangeDatabaseEnryptionPasswordConfirmation_Str {
            get {
                return ResourceManager.GetString("ChangeDatabaseEnryptionPasswordConfirmation_Str", resourceCulture);
            }
        }
        
        public static string CHANGEPASSWORDFORADMINACCOUNT_Str {
            get {
                return ResourceManager.GetString("CHANGEPASSWORDFORADMINACCOUNT_Str", resourceCulture);
            }
        }
        
        public static string CheckedIn_Str {
            get {
                return ResourceManager.GetString("CheckedIn_Str", resourceCulture);
            }
        }
        
        public static string CheckedOut_Str {
            get {
                return ResourceManager.GetString("CheckedOut_Str", resourceCulture);
            }
        }
        
        public static string CheckIn_Str {
            get {
                return ResourceManager.GetString("CheckIn_Str", resourceCulture);
            }
        }
        
        public static string CheckInCheckOutSelection_Str {
            get {
                return ResourceManager.GetString("CheckInCheckOutSelection_Str", resourceCulture);
            }
        }
        
        public static string CheckingEncryption_Str {
            get {
                return ResourceManager.GetString("CheckingEncryption_Str", resourceCulture);
            }
        }
        
        public static string CheckingRegistration_Str {
            get {
                return ResourceManager.GetString("CheckingRegistration_Str", resourceCulture);
            }
        }
        
        public static string CheckingServerCompatibility_Str {
            get {
                return ResourceManager.GetString("CheckingServerCompatibility_Str", resourceCulture);
            }
        }
        
        public static string CheckInLimitOverTheLimit_Str {
            get {
                return ResourceManager.GetString("CheckInLimitOverTheLimit_Str", resourceCulture);
            }
        }
        
        public static string CheckInLimitWarning_Str {
            get {
                return ResourceManager.GetString("CheckInLimitWarning_Str", resourceCulture);
            }
        }
        
        public static string CheckOut_Str {
            get {
                return ResourceManager.GetString("CheckOut_Str", resourceCulture);
            }
        }
        
        public static string City_Str {
            get {
                return ResourceManager.GetString("City_Str", resourceCulture);
            }
        }
        
        public static string ClientIncompatibleWarning_Str {
            get {
                return ResourceManager.GetString("ClientIncompatibleWarning_Str", resourceCulture);
            }
        }
        
        public static string CLOSE_Str {
            get {
                return ResourceManager.GetString("CLOSE_Str", resourceCulture);
            }
        }
        
        public static string CloseLowerCase_Str {
            get {
                return ResourceManager.GetString("CloseLowerCase_Str", resourceCulture);
            }
        }
        
        public static string CloseMatch_Str {
            get {
                return ResourceManager.GetString("CloseMatch_Str", resourceCulture);
            }
        }
        
        public static string Cloud_Str {
            get {
                return ResourceManager.GetString("Cloud_Str", resourceCulture);
            }
        }
        
        public static string CloudDescription_Str {
            get {
                return ResourceManager.GetString("CloudDescription_Str", resourceCulture);
            }
        }
        
        public static string Code_Str {
            get {
                return ResourceManager.GetString("Code_Str", resourceCulture);
            }
        }
        
        public static string Comment_Str {
            get {
                return ResourceManager.GetString("Comment_Str", resourceCulture);
            }
        }
        
        public static string CompactDb_Str {
            get {
                return ResourceManager.GetString("CompactDb_Str", resourceCulture);
            }
        }
        
        public static string Configuration_Str {
            get {
                return ResourceManager.GetString("Configuration_Str", resourceCulture);
            }
        }
        
        public static string ConfigurationSavedSuccessfullyInfo_Str {
            get {
                return ResourceManager.GetString("ConfigurationSavedSuccessfullyInfo_Str", resourceCulture);
            }
        }
        
        public static string ConfirmPassword_Str {
            get {
                return ResourceManager.GetString("ConfirmPassword_Str", resourceCulture);
            }
        }
        
        public static string Connected_Str {
            get {
                return ResourceManager.GetString("Connected_Str", resourceCulture);
            }
        }
        
        public static string Connecting_Str {
            get {
                return ResourceManager.GetString("Connecting_Str", resourceCulture);
            }
        }
        
        public static string ConnectionFailed_Str {
            get {
                return ResourceManager.GetString("ConnectionFailed_Str", resourceCulture);
            }
        }
        
        public static string ContactNumber_Str {
            get {
                return ResourceManager.GetString("ContactNumber_Str", resourceCulture);
            }
        }
        
        public static string ContactUs_Str {
            get {
                return ResourceManager.GetString("ContactUs_Str", resourceCulture);
            }
        }
    }
}
