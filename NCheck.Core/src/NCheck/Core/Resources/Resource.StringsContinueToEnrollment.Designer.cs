namespace NCheck.Core.Resources {
    public partial class Resource {
        
        public static string Continue_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("Continue_Str", resourceCulture);
            }
        }
        
        public static string ControlPanel_NoBarcode_error_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("ControlPanel_NoBarcode_error_Str", resourceCulture);
            }
        }
        
        public static string ControlPanel_NoRFID_error_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("ControlPanel_NoRFID_error_Str", resourceCulture);
            }
        }
        
        public static string ControlPanel_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("ControlPanel_Str", resourceCulture);
            }
        }
        
        public static string ControlPanelDisconnect_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("ControlPanelDisconnect_Str", resourceCulture);
            }
        }
        
        public static string ControlPanelLogOut_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("ControlPanelLogOut_Str", resourceCulture);
            }
        }
        
        public static string Copyright_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("Copyright_Str", resourceCulture);
            }
        }
        
        public static string Country_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("Country_Str", resourceCulture);
            }
        }
        
        public static string CreatedAt_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("CreatedAt_Str", resourceCulture);
            }
        }
        
        public static string CSVExport_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("CSVExport_Str", resourceCulture);
            }
        }
        
        public static string CurrentActivation_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("CurrentActivation_Str", resourceCulture);
            }
        }
        
        public static string CurrentEncryptionPasswordIsInvalid_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("CurrentEncryptionPasswordIsInvalid_Str", resourceCulture);
            }
        }
        
        public static string CurrentLocation_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("CurrentLocation_Str", resourceCulture);
            }
        }
        
        public static string CurrentPassword_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("CurrentPassword_Str", resourceCulture);
            }
        }
        
        public static string CurrentTime_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("CurrentTime_Str", resourceCulture);
            }
        }
        
        public static string Custom_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("Custom_Str", resourceCulture);
            }
        }
        
        public static string CUSTOMER_BLOCKED_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("CUSTOMER_BLOCKED_Str", resourceCulture);
            }
        }
        
        public static string Customer_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("Customer_Str", resourceCulture);
            }
        }
        
        public static string Database_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("Database_Str", resourceCulture);
            }
        }
        
        public static string DatabaseBackingUp_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DatabaseBackingUp_Str", resourceCulture);
            }
        }
        
        public static string DATABASEBACKUPANDRESTORE_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DATABASEBACKUPANDRESTORE_Str", resourceCulture);
            }
        }
        
        public static string DatabaseDifferentKeyErrorMessage_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DatabaseDifferentKeyErrorMessage_Str", resourceCulture);
            }
        }
        
        public static string DATABASEENCRYPTION_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DATABASEENCRYPTION_Str", resourceCulture);
            }
        }
        
        public static string DatabaseEncryptionKey_DiscardUnknown_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DatabaseEncryptionKey_DiscardUnknown_Str", resourceCulture);
            }
        }
        
        public static string DatabaseEncryptionKey_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DatabaseEncryptionKey_Str", resourceCulture);
            }
        }
        
        public static string DatabaseEncryptionKey_UnknownFound_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DatabaseEncryptionKey_UnknownFound_Str", resourceCulture);
            }
        }
        
        public static string DatabaseEncryptionLowerCase_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DatabaseEncryptionLowerCase_Str", resourceCulture);
            }
        }
        
        public static string DatabaseEncryptionPasswordIsEmpty_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DatabaseEncryptionPasswordIsEmpty_Str", resourceCulture);
            }
        }
        
        public static string DatabaseFile_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DatabaseFile_Str", resourceCulture);
            }
        }
        
        public static string DatabaseFileNameIsEmpty_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DatabaseFileNameIsEmpty_Str", resourceCulture);
            }
        }
        
        public static string DatabaseFileSQLiteInfoTray_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DatabaseFileSQLiteInfoTray_Str", resourceCulture);
            }
        }
        
        public static string DatabaseIsInitialized_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DatabaseIsInitialized_Str", resourceCulture);
            }
        }
        
        public static string DatabaseName_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DatabaseName_Str", resourceCulture);
            }
        }
        
        public static string DatabasePasswordShouldBeGivenInChangingDatabase_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DatabasePasswordShouldBeGivenInChangingDatabase_Str", resourceCulture);
            }
        }
        
        public static string DatabaseRestore_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DatabaseRestore_Str", resourceCulture);
            }
        }
        
        public static string DatabaseRestoredSuccessfully_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DatabaseRestoredSuccessfully_Str", resourceCulture);
            }
        }
        
        public static string DatabaseRestoreFailed_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DatabaseRestoreFailed_Str", resourceCulture);
            }
        }
        
        public static string DatabaseRestoreFailedDueToInvalidInfo_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DatabaseRestoreFailedDueToInvalidInfo_Str", resourceCulture);
            }
        }
        
        public static string DatabaseRestoring_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DatabaseRestoring_Str", resourceCulture);
            }
        }
        
        public static string DatabaseServer_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DatabaseServer_Str", resourceCulture);
            }
        }
        
        public static string DataBits_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DataBits_Str", resourceCulture);
            }
        }
        
        public static string DATAEXPORT_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DATAEXPORT_Str", resourceCulture);
            }
        }
        
        public static string DataExportedSuccessfully_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DataExportedSuccessfully_Str", resourceCulture);
            }
        }
        
        public static string DataExporting_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DataExporting_Str", resourceCulture);
            }
        }
        
        public static string DATAIMPORT_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DATAIMPORT_Str", resourceCulture);
            }
        }
        
        public static string DataImportedSuccessfully_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DataImportedSuccessfully_Str", resourceCulture);
            }
        }
        
        public static string DataImportExport_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DataImportExport_Str", resourceCulture);
            }
        }
        
        public static string DataImporting_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DataImporting_Str", resourceCulture);
            }
        }
        
        public static string Date_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("Date_Str", resourceCulture);
            }
        }
        
        public static string Day_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("Day_Str", resourceCulture);
            }
        }
        
        public static string Deactivate_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("Deactivate_Str", resourceCulture);
            }
        }
        
        public static string DeactivationFailed_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DeactivationFailed_Str", resourceCulture);
            }
        }
        
        public static string DeactivationIdSavedToFile_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DeactivationIdSavedToFile_Str", resourceCulture);
            }
        }
        
        public static string DefaultDBPasswordChangeNo_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DefaultDBPasswordChangeNo_Str", resourceCulture);
            }
        }
        
        public static string DefaultDBPasswordChangeYes_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DefaultDBPasswordChangeYes_Str", resourceCulture);
            }
        }
        
        public static string DefaultDBPasswordWarnning_Description_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DefaultDBPasswordWarnning_Description_Str", resourceCulture);
            }
        }
        
        public static string DefaultDBPasswordWarnning_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DefaultDBPasswordWarnning_Str", resourceCulture);
            }
        }
        
        public static string DefaultShiftEndTime_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DefaultShiftEndTime_Str", resourceCulture);
            }
        }
        
        public static string DefaultShiftStartTime_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DefaultShiftStartTime_Str", resourceCulture);
            }
        }
        
        public static string DELETE_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DELETE_Str", resourceCulture);
            }
        }
        
        public static string DeleteEventLogConfim_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DeleteEventLogConfim_Str", resourceCulture);
            }
        }
        
        public static string DeleteUserConfirm_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DeleteUserConfirm_Str", resourceCulture);
            }
        }
        
        public static string Description {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        public static string Detect_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("Detect_Str", resourceCulture);
            }
        }
        
        public static string DetectGlasses_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DetectGlasses_Str", resourceCulture);
            }
        }
        
        public static string DetermineAge_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DetermineAge_Str", resourceCulture);
            }
        }
        
        public static string DetermineGender_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DetermineGender_Str", resourceCulture);
            }
        }
        
        public static string DEVICE_NOT_REGISTERED_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DEVICE_NOT_REGISTERED_Str", resourceCulture);
            }
        }
        
        public static string DeviceAlreadyInTheIdentifiedDevicesList_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DeviceAlreadyInTheIdentifiedDevicesList_Str", resourceCulture);
            }
        }
        
        public static string DeviceInformationInvalid_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DeviceInformationInvalid_Str", resourceCulture);
            }
        }
        
        public static string DeviceName_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DeviceName_Str", resourceCulture);
            }
        }
        
        public static string DeviceRegisteredSuccessfully_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DeviceRegisteredSuccessfully_Str", resourceCulture);
            }
        }
        
        public static string DiagnosticFileSuccessfullyGeneratedAndSavedMessage_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DiagnosticFileSuccessfullyGeneratedAndSavedMessage_Str", resourceCulture);
            }
        }
        
        public static string DiagnosticInformation_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DiagnosticInformation_Str", resourceCulture);
            }
        }
        
        public static string Direction_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("Direction_Str", resourceCulture);
            }
        }
        
        public static string DONE_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DONE_Str", resourceCulture);
            }
        }
        
        public static string Dongle_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("Dongle_Str", resourceCulture);
            }
        }
        
        public static string DoNotDetect_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DoNotDetect_Str", resourceCulture);
            }
        }
        
        public static string DOWNLOAD30DAYTRIAL_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DOWNLOAD30DAYTRIAL_Str", resourceCulture);
            }
        }
        
        public static string DuplaicateCameraNamesAreNotAllowed_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("DuplaicateCameraNamesAreNotAllowed_Str", resourceCulture);
            }
        }
        
        public static string EDIT_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("EDIT_Str", resourceCulture);
            }
        }
        
        public static string EDITASSSIGNEDUSERS_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("EDITASSSIGNEDUSERS_Str", resourceCulture);
            }
        }
        
        public static string EditEventLog_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("EditEventLog_Str", resourceCulture);
            }
        }
        
        public static string EDITEXTERNALEXECUTABLE_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("EDITEXTERNALEXECUTABLE_Str", resourceCulture);
            }
        }
        
        public static string EditLowerCase_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("EditLowerCase_Str", resourceCulture);
            }
        }
        
        public static string EditPeripheral_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("EditPeripheral_Str", resourceCulture);
            }
        }
        
        public static string EditUnIdentifiedEventsTitle_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("EditUnIdentifiedEventsTitle_Str", resourceCulture);
            }
        }
        
        public static string EDITUSER_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("EDITUSER_Str", resourceCulture);
            }
        }
        
        public static string Email_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("Email_Str", resourceCulture);
            }
        }
        
        public static string EMailAlreadyAssigned_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("EMailAlreadyAssigned_Str", resourceCulture);
            }
        }
        
        public static string EmployeeCode_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("EmployeeCode_Str", resourceCulture);
            }
        }
        
        public static string EmployeeCodeAlreadyAssigned_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("EmployeeCodeAlreadyAssigned_Str", resourceCulture);
            }
        }
        
        public static string EmployeeCodeHasAlreadyEntered_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("EmployeeCodeHasAlreadyEntered_Str", resourceCulture);
            }
        }
        
        public static string EmptyCameraNameOrURLIsNotAllowed_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("EmptyCameraNameOrURLIsNotAllowed_Str", resourceCulture);
            }
        }
        
        public static string EmptyEmployeeCodesAreNotAllowed_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("EmptyEmployeeCodesAreNotAllowed_Str", resourceCulture);
            }
        }
        
        public static string EnableHatDetection_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("EnableHatDetection_Str", resourceCulture);
            }
        }
        
        public static string EnableKioskMode_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("EnableKioskMode_Str", resourceCulture);
            }
        }
        
        public static string EnableLicense_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("EnableLicense_Str", resourceCulture);
            }
        }
        
        public static string EncryptionPassword_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("EncryptionPassword_Str", resourceCulture);
            }
        }
        
        public static string End_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("End_Str", resourceCulture);
            }
        }
        
        public static string EndDate_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("EndDate_Str", resourceCulture);
            }
        }
        
        public static string Enroll_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("Enroll_Str", resourceCulture);
            }
        }
        
        public static string ENROLLFACEIMAGES_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("ENROLLFACEIMAGES_Str", resourceCulture);
            }
        }
        
        public static string ENROLLFINGERIMAGES_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("ENROLLFINGERIMAGES_Str", resourceCulture);
            }
        }
        
        public static string ENROLLFROMHISTORY_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("ENROLLFROMHISTORY_Str", resourceCulture);
            }
        }
        
        public static string ENROLLIRISIMAGES_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("ENROLLIRISIMAGES_Str", resourceCulture);
            }
        }
        
        public static string EnrollmentAccuracy_Str {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ResourceManager.GetString("EnrollmentAccuracy_Str", resourceCulture);
            }
        }
    }
}
