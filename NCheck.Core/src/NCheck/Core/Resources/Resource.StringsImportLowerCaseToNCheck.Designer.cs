namespace NCheck.Core.Resources {
    public partial class Resource {
        
        /// <summary>
        ///   Looks up a localized string similar to Import (_lowercase).
        /// </summary>
        public static string ImportLowerCase_Str {
            get {
                return ResourceManager.GetString("ImportLowerCase_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IMPORTPERSONDATA.
        /// </summary>
        public static string IMPORTPERSONDATA_Str {
            get {
                return ResourceManager.GetString("IMPORTPERSONDATA_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Incorrect exit code.
        /// </summary>
        public static string IncorrectExitCode_Str {
            get {
                return ResourceManager.GetString("IncorrectExitCode_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initializing.
        /// </summary>
        public static string Initializing_Str {
            get {
                return ResourceManager.GetString("Initializing_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initializing matching server.
        /// </summary>
        public static string InitializingMatchingServer_Str {
            get {
                return ResourceManager.GetString("InitializingMatchingServer_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to INPROGRESS.
        /// </summary>
        public static string INPROGRESS_Str {
            get {
                return ResourceManager.GetString("INPROGRESS_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Integrate third party biometric scanner.
        /// </summary>
        public static string IntegrateThridpartyScanner_Str {
            get {
                return ResourceManager.GetString("IntegrateThridpartyScanner_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Interval between consecutive face scans (ms).
        /// </summary>
        public static string IntervalBetweenConsecutiveFaceScans_Str {
            get {
                return ResourceManager.GetString("IntervalBetweenConsecutiveFaceScans_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The client time is not valid.
        /// </summary>
        public static string INVALID_CLIENT_TIME_Str {
            get {
                return ResourceManager.GetString("INVALID_CLIENT_TIME_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid backup file password.
        /// </summary>
        public static string InvalidBackupFilePassword_Str {
            get {
                return ResourceManager.GetString("InvalidBackupFilePassword_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid data.
        /// </summary>
        public static string InvalidData_Str {
            get {
                return ResourceManager.GetString("InvalidData_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid database file.
        /// </summary>
        public static string InvalidDatabaseFile_Str {
            get {
                return ResourceManager.GetString("InvalidDatabaseFile_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid database schema name.
        /// </summary>
        public static string InvalidDatabaseSchemaName_Str {
            get {
                return ResourceManager.GetString("InvalidDatabaseSchemaName_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid database Server.
        /// </summary>
        public static string InvalidDatabaseServer_Str {
            get {
                return ResourceManager.GetString("InvalidDatabaseServer_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid database server port.
        /// </summary>
        public static string InvalidDatabaseServerPort_Str {
            get {
                return ResourceManager.GetString("InvalidDatabaseServerPort_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid database user name.
        /// </summary>
        public static string InvalidDatabaseUserName_Str {
            get {
                return ResourceManager.GetString("InvalidDatabaseUserName_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid email user name.
        /// </summary>
        public static string InvalidEmailUserName_Str {
            get {
                return ResourceManager.GetString("InvalidEmailUserName_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid file path.
        /// </summary>
        public static string InvalidFilePath_Str {
            get {
                return ResourceManager.GetString("InvalidFilePath_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid password.
        /// </summary>
        public static string InvalidPassword_Str {
            get {
                return ResourceManager.GetString("InvalidPassword_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid server port.
        /// </summary>
        public static string InvalidServerPort_Str {
            get {
                return ResourceManager.GetString("InvalidServerPort_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid server URL.
        /// </summary>
        public static string InvalidServerUrl_Str {
            get {
                return ResourceManager.GetString("InvalidServerUrl_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid token.
        /// </summary>
        public static string InvalidToken_Str {
            get {
                return ResourceManager.GetString("InvalidToken_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to It is recommended that you enroll at least two different irises..
        /// </summary>
        public static string IrisEnrollImportantDescription1 {
            get {
                return ResourceManager.GetString("IrisEnrollImportantDescription1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 	• Enrolling your left and right irises will make checking easier when GDPR settings prevent the matching of faces..
        /// </summary>
        public static string IrisEnrollImportantDescription2 {
            get {
                return ResourceManager.GetString("IrisEnrollImportantDescription2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Irises.
        /// </summary>
        public static string Irises_Str {
            get {
                return ResourceManager.GetString("Irises_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Both.
        /// </summary>
        public static string IrisPositionBoth_str {
            get {
                return ResourceManager.GetString("IrisPositionBoth_str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Left.
        /// </summary>
        public static string IrisPositionLeft_str {
            get {
                return ResourceManager.GetString("IrisPositionLeft_str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Right.
        /// </summary>
        public static string IrisPositionRight_str {
            get {
                return ResourceManager.GetString("IrisPositionRight_str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown.
        /// </summary>
        public static string IrisPositionUnknown_str {
            get {
                return ResourceManager.GetString("IrisPositionUnknown_str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Iris quality threshold.
        /// </summary>
        public static string IrisQualityThreshold_Str {
            get {
                return ResourceManager.GetString("IrisQualityThreshold_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An iris with the reference number {0} already exists.
        ///Would you like to overwrite the iris with reference number {0}?.
        /// </summary>
        public static string IrisRejectedDuplicateFound {
            get {
                return ResourceManager.GetString("IrisRejectedDuplicateFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Iris scanner not detecting.
        /// </summary>
        public static string IrisScannerNotDetecting_Str {
            get {
                return ResourceManager.GetString("IrisScannerNotDetecting_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manual license activation required.
        /// </summary>
        public static string IssuesWithLicenseActivation_Str {
            get {
                return ResourceManager.GetString("IssuesWithLicenseActivation_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Keep contacting eye.
        /// </summary>
        public static string KeepContactingEye_Str {
            get {
                return ResourceManager.GetString("KeepContactingEye_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Keep still.
        /// </summary>
        public static string KeepStill_Str {
            get {
                return ResourceManager.GetString("KeepStill_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Keep turning face from side to side.
        /// </summary>
        public static string KeepTurningFaceFromSideToSide_Str {
            get {
                return ResourceManager.GetString("KeepTurningFaceFromSideToSide_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Key.
        /// </summary>
        public static string Key_Str {
            get {
                return ResourceManager.GetString("Key_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to To manually search faces, select the date and time intervals from which the results should be fetched.
        ///Please use this method only after checking the Keyboard ID results first..
        /// </summary>
        public static string KeyboardIDGuidanceMessage_Str {
            get {
                return ResourceManager.GetString("KeyboardIDGuidanceMessage_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Key store file.
        /// </summary>
        public static string KeyStoreFile_Str {
            get {
                return ResourceManager.GetString("KeyStoreFile_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Key store password.
        /// </summary>
        public static string KeyStorePassword_Str {
            get {
                return ResourceManager.GetString("KeyStorePassword_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to .
        /// </summary>
        public static string KIOSKMODEEXIT_Str {
            get {
                return ResourceManager.GetString("KIOSKMODEEXIT_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Kiosk mode exit code.
        /// </summary>
        public static string KioskModeExitCode_Str {
            get {
                return ResourceManager.GetString("KioskModeExitCode_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Language.
        /// </summary>
        public static string Language_Str {
            get {
                return ResourceManager.GetString("Language_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Large.
        /// </summary>
        public static string Large_Str {
            get {
                return ResourceManager.GetString("Large_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last check out.
        /// </summary>
        public static string last_check_out {
            get {
                return ResourceManager.GetString("last_check_out", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Surname.
        /// </summary>
        public static string LastName_Str {
            get {
                return ResourceManager.GetString("LastName_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Surname cannot be empty..
        /// </summary>
        public static string LastNameIsEmpty_Str {
            get {
                return ResourceManager.GetString("LastNameIsEmpty_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Activated.
        /// </summary>
        public static string LicenseActivated_Str {
            get {
                return ResourceManager.GetString("LicenseActivated_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Attention: Some of the settings are locked by the license, their values cannot be changed..
        /// </summary>
        public static string LicenseConfigurationsChangeAlert_Str {
            get {
                return ResourceManager.GetString("LicenseConfigurationsChangeAlert_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enabled.
        /// </summary>
        public static string LicenseEnabled_Str {
            get {
                return ResourceManager.GetString("LicenseEnabled_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License failed.
        /// </summary>
        public static string LicenseFailed_Str {
            get {
                return ResourceManager.GetString("LicenseFailed_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to send the license request to NCHECK server?.
        /// </summary>
        public static string LicenseFailedQuestionContactUs_Str {
            get {
                return ResourceManager.GetString("LicenseFailedQuestionContactUs_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to • Check if an existing license file is present..
        /// </summary>
        public static string LicenseFailedReason1_Str {
            get {
                return ResourceManager.GetString("LicenseFailedReason1_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to • Check internet connection is available..
        /// </summary>
        public static string LicenseFailedReason2_Str {
            get {
                return ResourceManager.GetString("LicenseFailedReason2_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to • Check you have stable license file..
        /// </summary>
        public static string LicenseFailedReason3_Str {
            get {
                return ResourceManager.GetString("LicenseFailedReason3_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Possible reasons:.
        /// </summary>
        public static string LicenseFailedReasons_Str {
            get {
                return ResourceManager.GetString("LicenseFailedReasons_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License file.
        /// </summary>
        public static string LicenseFile_Str {
            get {
                return ResourceManager.GetString("LicenseFile_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License file at the specified location is already used..
        /// </summary>
        public static string LicenseFileAtCannotBeUsed_Str {
            get {
                return ResourceManager.GetString("LicenseFileAtCannotBeUsed_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License file location.
        /// </summary>
        public static string LicenseFileLocation_Str {
            get {
                return ResourceManager.GetString("LicenseFileLocation_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License manager.
        /// </summary>
        public static string LicenseManager_Str {
            get {
                return ResourceManager.GetString("LicenseManager_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not enabled.
        /// </summary>
        public static string LicenseNotEnabled_Str {
            get {
                return ResourceManager.GetString("LicenseNotEnabled_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License number.
        /// </summary>
        public static string LicenseNumber_Str {
            get {
                return ResourceManager.GetString("LicenseNumber_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to obtain license.
        /// </summary>
        public static string LicenseObtainingFailed_Str {
            get {
                return ResourceManager.GetString("LicenseObtainingFailed_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Successfully obtained license.
        /// </summary>
        public static string LicensesAreObtained_Str {
            get {
                return ResourceManager.GetString("LicensesAreObtained_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Licenses not obtained.
        /// </summary>
        public static string LicensesWereNotObtained_Str {
            get {
                return ResourceManager.GetString("LicensesWereNotObtained_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License text.
        /// </summary>
        public static string LicenseText_Str {
            get {
                return ResourceManager.GetString("LicenseText_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License type.
        /// </summary>
        public static string LicenseType_Str {
            get {
                return ResourceManager.GetString("LicenseType_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Limit frames per second.
        /// </summary>
        public static string LimitFramesPerSecond_Str {
            get {
                return ResourceManager.GetString("LimitFramesPerSecond_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lite.
        /// </summary>
        public static string Lite_Str {
            get {
                return ResourceManager.GetString("Lite_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Liveness threshold.
        /// </summary>
        public static string LivenessThreshold_Str {
            get {
                return ResourceManager.GetString("LivenessThreshold_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Liveness timeout.
        /// </summary>
        public static string LivenessTimeout_Str {
            get {
                return ResourceManager.GetString("LivenessTimeout_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DEFAULT.
        /// </summary>
        public static string LOADDEFAULT_Str {
            get {
                return ResourceManager.GetString("LOADDEFAULT_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to .
        /// </summary>
        public static string LOCATION_RESTRICTED_Str {
            get {
                return ResourceManager.GetString("LOCATION_RESTRICTED_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Location is restricted.
        /// </summary>
        public static string LocationIsRestricted_Str {
            get {
                return ResourceManager.GetString("LocationIsRestricted_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Location permissions denied for the application. Please enable location permissions for the application in privacy settings..
        /// </summary>
        public static string LocationPermissionsDeniedForApplication_Str {
            get {
                return ResourceManager.GetString("LocationPermissionsDeniedForApplication_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Log files.
        /// </summary>
        public static string LOGFILES_Str {
            get {
                return ResourceManager.GetString("LOGFILES_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Log in.
        /// </summary>
        public static string LogIn_Str {
            get {
                return ResourceManager.GetString("LogIn_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Log out.
        /// </summary>
        public static string LogOut_Str {
            get {
                return ResourceManager.GetString("LogOut_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LOG OUT.
        /// </summary>
        public static string LOGOUTUpperCase_Str {
            get {
                return ResourceManager.GetString("LOGOUTUpperCase_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Low.
        /// </summary>
        public static string Low_Str {
            get {
                return ResourceManager.GetString("Low_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Email.
        /// </summary>
        public static string Mail_Str {
            get {
                return ResourceManager.GetString("Mail_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manual activation.
        /// </summary>
        public static string ManualActivation_Str {
            get {
                return ResourceManager.GetString("ManualActivation_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MANUAL ACTIVATION.
        /// </summary>
        public static string MANUALACTIVATIONUpperCase_Str {
            get {
                return ResourceManager.GetString("MANUALACTIVATIONUpperCase_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manual capture options.
        /// </summary>
        public static string ManualCaptureOptions_Str {
            get {
                return ResourceManager.GetString("ManualCaptureOptions_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start capture.
        /// </summary>
        public static string ManualCaptureStart_Str {
            get {
                return ResourceManager.GetString("ManualCaptureStart_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manual face selection.
        /// </summary>
        public static string ManualFaceSelection_Str {
            get {
                return ResourceManager.GetString("ManualFaceSelection_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manually obtain license info.
        /// </summary>
        public static string ManuallyObtainLicenseInfo_Str {
            get {
                return ResourceManager.GetString("ManuallyObtainLicenseInfo_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mark for recording.
        /// </summary>
        public static string MarkForRecording_Str {
            get {
                return ResourceManager.GetString("MarkForRecording_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mask detection mode.
        /// </summary>
        public static string MaskDetectionMode_Str {
            get {
                return ResourceManager.GetString("MaskDetectionMode_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mask detection threshold.
        /// </summary>
        public static string MaskDetectionThreshold_Str {
            get {
                return ResourceManager.GetString("MaskDetectionThreshold_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Matched image.
        /// </summary>
        public static string MatchedImage_Str {
            get {
                return ResourceManager.GetString("MatchedImage_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to .
        /// </summary>
        public static string MATCHING_SERVER_ERROR_Str {
            get {
                return ResourceManager.GetString("MATCHING_SERVER_ERROR_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Matching server is initialized.
        /// </summary>
        public static string MatchingServerIsInitialized {
            get {
                return ResourceManager.GetString("MatchingServerIsInitialized", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Matching server is not initialized.
        /// </summary>
        public static string MatchingServerIsNotInitialized_Str {
            get {
                return ResourceManager.GetString("MatchingServerIsNotInitialized_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maximum face yaw.
        /// </summary>
        public static string MaximumFaceYaw_Str {
            get {
                return ResourceManager.GetString("MaximumFaceYaw_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Medium.
        /// </summary>
        public static string Medium_Str {
            get {
                return ResourceManager.GetString("Medium_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Migrating old database.
        /// </summary>
        public static string MigratingOldDatabase_Str {
            get {
                return ResourceManager.GetString("MigratingOldDatabase_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mirror.
        /// </summary>
        public static string Mirror_Str {
            get {
                return ResourceManager.GetString("Mirror_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to missing event.
        /// </summary>
        public static string missing_event {
            get {
                return ResourceManager.GetString("missing_event", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Missing face data.
        /// </summary>
        public static string MissingFaceData_Str {
            get {
                return ResourceManager.GetString("MissingFaceData_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Month.
        /// </summary>
        public static string Month_Str {
            get {
                return ResourceManager.GetString("Month_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Move back.
        /// </summary>
        public static string MoveBack_Str {
            get {
                return ResourceManager.GetString("MoveBack_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Move closer.
        /// </summary>
        public static string MoveCloser_Str {
            get {
                return ResourceManager.GetString("MoveCloser_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MULTI FACE CAPTURE RESULTS.
        /// </summary>
        public static string MULTIFACECAPTURERESULTS_Str {
            get {
                return ResourceManager.GetString("MULTIFACECAPTURERESULTS_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        public static string Name_Str {
            get {
                return ResourceManager.GetString("Name_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name cannot be empty..
        /// </summary>
        public static string NameCannotBeEmpty_Str {
            get {
                return ResourceManager.GetString("NameCannotBeEmpty_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to NCheck Bio Attendance.
        /// </summary>
        public static string NCheckBioAttendance_Str {
            get {
                return ResourceManager.GetString("NCheckBioAttendance_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to NCheck Bio Attendance Client Control Panel.
        /// </summary>
        public static string NCheckBioAttendanceClientControlPanel_Str {
            get {
                return ResourceManager.GetString("NCheckBioAttendanceClientControlPanel_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to NCheck Bio Attendance Lite.
        /// </summary>
        public static string NCheckBioAttendanceLite_Str {
            get {
                return ResourceManager.GetString("NCheckBioAttendanceLite_Str", resourceCulture);
            }
        }
    }
}
