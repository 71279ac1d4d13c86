namespace NCheck.Core.Resources {
    public partial class Resource {
        
        /// <summary>
        ///   Looks up a localized string similar to TalreRel BioAttendance Lite Client (Control Panel).
        /// </summary>
        public static string TalreRelBioAttendanceLiteClientControlPanel_Str {
            get {
                return ResourceManager.GetString("TalreRelBioAttendanceLiteClientControlPanel_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to BioAttendance server is stopped.
        /// </summary>
        public static string TalreRelBioAttendanceServerIsStopped_Str {
            get {
                return ResourceManager.GetString("TalreRelBioAttendanceServerIsStopped_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to BioAttendance service is started.
        /// </summary>
        public static string TalreRelBioAttendanceServiceIsStarted_Str {
            get {
                return ResourceManager.GetString("TalreRelBioAttendanceServiceIsStarted_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TalreRel Client Registration.
        /// </summary>
        public static string TalreRelClientRegistration_Str {
            get {
                return ResourceManager.GetString("TalreRelClientRegistration_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TalreRel License Is Actived.
        /// </summary>
        public static string TalreRelLicenseIsActivated_Str {
            get {
                return ResourceManager.GetString("TalreRelLicenseIsActivated_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TalreRel Licensing.
        /// </summary>
        public static string TalreRelLicensing_Str {
            get {
                return ResourceManager.GetString("TalreRelLicensing_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TalreRel Lite.
        /// </summary>
        public static string TalreRelLite_Str {
            get {
                return ResourceManager.GetString("TalreRelLite_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TalreRel Server.
        /// </summary>
        public static string TalreRelServer_Str {
            get {
                return ResourceManager.GetString("TalreRelServer_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TalreRel server context is initialized.
        /// </summary>
        public static string TalreRelServerContextIsInitialized_Str {
            get {
                return ResourceManager.GetString("TalreRelServerContextIsInitialized_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TalreRel server context is disposed.
        /// </summary>
        public static string TalreRelServerContextWasClosed_Str {
            get {
                return ResourceManager.GetString("TalreRelServerContextWasClosed_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TalreRel server environment is prepared.
        /// </summary>
        public static string TalreRelServerEnvironmentIsPrepared_Str {
            get {
                return ResourceManager.GetString("TalreRelServerEnvironmentIsPrepared_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TalreRel Server is started initializing.
        /// </summary>
        public static string TalreRelServerInitializingIsStarted_Str {
            get {
                return ResourceManager.GetString("TalreRelServerInitializingIsStarted_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TalreRel Server is failed initializing.
        /// </summary>
        public static string TalreRelServerInitializingWasFailed_Str {
            get {
                return ResourceManager.GetString("TalreRelServerInitializingWasFailed_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TalreRel Server is ready.
        /// </summary>
        public static string TalreRelServerIsReady_Str {
            get {
                return ResourceManager.GetString("TalreRelServerIsReady_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to BioAttendance Service.
        /// </summary>
        public static string TalreRelService_Str {
            get {
                return ResourceManager.GetString("TalreRelService_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TalreRel Standard.
        /// </summary>
        public static string TalreRelStandard_Str {
            get {
                return ResourceManager.GetString("TalreRelStandard_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TalreRel Surveillance Standard.
        /// </summary>
        public static string TalreRelSurveillanceStandard_Str {
            get {
                return ResourceManager.GetString("TalreRelSurveillanceStandard_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to V4 database is found and migrated successfully.
        /// </summary>
        public static string TalreRelV4DatabaseMigrationInfo_Str {
            get {
                return ResourceManager.GetString("TalreRelV4DatabaseMigrationInfo_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TalreRel Visitor Management.
        /// </summary>
        public static string TalreRelVisitorManagement_Str {
            get {
                return ResourceManager.GetString("TalreRelVisitorManagement_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TalreRel Visitor Management Server.
        /// </summary>
        public static string TalreRelVisitorManagementServer_Str {
            get {
                return ResourceManager.GetString("TalreRelVisitorManagementServer_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TalreRel Windows Server Configurations.
        /// </summary>
        public static string TalreRelWindowsServiceConfiguration_Str {
            get {
                return ResourceManager.GetString("TalreRelWindowsServiceConfiguration_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Next location.
        /// </summary>
        public static string NextLocation_Str {
            get {
                return ResourceManager.GetString("NextLocation_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No.
        /// </summary>
        public static string No_Str {
            get {
                return ResourceManager.GetString("No_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to NO TEMPLATES AVAILABLE
        ///!!!.
        /// </summary>
        public static string NO_TEMPLATES_AVAILABLE_Str {
            get {
                return ResourceManager.GetString("NO_TEMPLATES_AVAILABLE_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No data available.
        /// </summary>
        public static string NoDataAvailable_Str {
            get {
                return ResourceManager.GetString("NoDataAvailable_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No events to be displayed.
        /// </summary>
        public static string NoEventsDataAvailable_Str {
            get {
                return ResourceManager.GetString("NoEventsDataAvailable_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No faces enrolled yet.
        /// </summary>
        public static string NoFacesAvailable_Str {
            get {
                return ResourceManager.GetString("NoFacesAvailable_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No finger scanners detected!.
        /// </summary>
        public static string NoFingerScannersDetected_Str {
            get {
                return ResourceManager.GetString("NoFingerScannersDetected_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No internet connection detected.
        /// </summary>
        public static string NoInternet_Str {
            get {
                return ResourceManager.GetString("NoInternet_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No license file found in the current directory!.
        /// </summary>
        public static string NoLicenseFileFoundInTheCurrentDirectory_Str {
            get {
                return ResourceManager.GetString("NoLicenseFileFoundInTheCurrentDirectory_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mask not detected.
        /// </summary>
        public static string NoMaskDetected_Str {
            get {
                return ResourceManager.GetString("NoMaskDetected_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No match.
        /// </summary>
        public static string NoMatch_Str {
            get {
                return ResourceManager.GetString("NoMatch_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No people checked in yet.
        /// </summary>
        public static string NoMembersCheckedInYet_Str {
            get {
                return ResourceManager.GetString("NoMembersCheckedInYet_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        public static string None_Str {
            get {
                return ResourceManager.GetString("None_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to NonTrial.
        /// </summary>
        public static string NonTrial_Str {
            get {
                return ResourceManager.GetString("NonTrial_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No peripheral configuration found for some peripherals.
        /// </summary>
        public static string NoPeripheralConfigurationFoundForSomePeripherals_Str {
            get {
                return ResourceManager.GetString("NoPeripheralConfigurationFoundForSomePeripherals_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Safety hat not detected.
        /// </summary>
        public static string NoSafetyHatDetected_Str {
            get {
                return ResourceManager.GetString("NoSafetyHatDetected_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to NOT STARTED.
        /// </summary>
        public static string NOTSTARTED_Str {
            get {
                return ResourceManager.GetString("NOTSTARTED_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No unidentified biometrics found.
        /// </summary>
        public static string NoUnidentifiedBiometricsFound_Str {
            get {
                return ResourceManager.GetString("NoUnidentifiedBiometricsFound_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No user found.
        /// </summary>
        public static string NoUserFound_Str {
            get {
                return ResourceManager.GetString("NoUserFound_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No valid visit found.
        /// </summary>
        public static string NoValidVisitFound_Str {
            get {
                return ResourceManager.GetString("NoValidVisitFound_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number of persons in the database exceed the license limit.
        /// </summary>
        public static string NumberOfPersonsInDatabaseExceededTheLicenseLimit_Str {
            get {
                return ResourceManager.GetString("NumberOfPersonsInDatabaseExceededTheLicenseLimit_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Obtaining licenses for the client ....
        /// </summary>
        public static string ObtainingLicenses_Str {
            get {
                return ResourceManager.GetString("ObtainingLicenses_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connecting server ....
        /// </summary>
        public static string ObtainingLicensesTray_Str {
            get {
                return ResourceManager.GetString("ObtainingLicensesTray_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Offline.
        /// </summary>
        public static string Offline_Str {
            get {
                return ResourceManager.GetString("Offline_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Offline operation is disabled!.
        /// </summary>
        public static string OfflineOperationDisabled_Str {
            get {
                return ResourceManager.GetString("OfflineOperationDisabled_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Offline operation is enabled!.
        /// </summary>
        public static string OfflineOperationEnabled_Str {
            get {
                return ResourceManager.GetString("OfflineOperationEnabled_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OK.
        /// </summary>
        public static string OK_Str {
            get {
                return ResourceManager.GetString("OK_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Online.
        /// </summary>
        public static string Online_Str {
            get {
                return ResourceManager.GetString("Online_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Online activation failed!.
        /// </summary>
        public static string OnlineActivationFailed_Str {
            get {
                return ResourceManager.GetString("OnlineActivationFailed_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Online deactivation failed due to {0}.
        /// </summary>
        public static string OnlineDeactivationFailedReason_Str {
            get {
                return ResourceManager.GetString("OnlineDeactivationFailedReason_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Online deactivation Succeeded!.
        /// </summary>
        public static string OnlineDeactivationSucceeded_Str {
            get {
                return ResourceManager.GetString("OnlineDeactivationSucceeded_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to On-premises.
        /// </summary>
        public static string OnPremises_Str {
            get {
                return ResourceManager.GetString("OnPremises_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Biometric and associated data is stored in local server only. Authentication and some other features work only within the local network it is connected.
        ///Above mode is suitable for a company with smaller number of employees and network security is independently managed..
        /// </summary>
        public static string OnPremisesDescription_Str {
            get {
                return ResourceManager.GetString("OnPremisesDescription_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Operating system.
        /// </summary>
        public static string OperatingSystem_Str {
            get {
                return ResourceManager.GetString("OperatingSystem_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Or.
        /// </summary>
        public static string Or_Str {
            get {
                return ResourceManager.GetString("Or_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Original.
        /// </summary>
        public static string Original_Str {
            get {
                return ResourceManager.GetString("Original_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OS version.
        /// </summary>
        public static string OSVersion_Str {
            get {
                return ResourceManager.GetString("OSVersion_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Out of hours.
        /// </summary>
        public static string out_of_hours {
            get {
                return ResourceManager.GetString("out_of_hours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Parameters.
        /// </summary>
        public static string Parameters_Str {
            get {
                return ResourceManager.GetString("Parameters_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Passes.
        /// </summary>
        public static string Passes_Str {
            get {
                return ResourceManager.GetString("Passes_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Passive.
        /// </summary>
        public static string Passive_Str {
            get {
                return ResourceManager.GetString("Passive_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Passive and Active.
        /// </summary>
        public static string PassiveAndActive_Str {
            get {
                return ResourceManager.GetString("PassiveAndActive_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password.
        /// </summary>
        public static string Password_Str {
            get {
                return ResourceManager.GetString("Password_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password cannot be empty!.
        /// </summary>
        public static string PasswordCannotBeEmpty_Str {
            get {
                return ResourceManager.GetString("PasswordCannotBeEmpty_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password changed successfully.
        /// </summary>
        public static string PasswordChangedSuccessfully_Str {
            get {
                return ResourceManager.GetString("PasswordChangedSuccessfully_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Valid password(including at least one digit and one uppercase and one lower case of alphabet and one special character and greater than 5 charecters and less than 25 charecters)  is required as database restore requested.
        /// </summary>
        public static string PasswordDescription_Str {
            get {
                return ResourceManager.GetString("PasswordDescription_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password is not strong enough!.
        /// </summary>
        public static string PasswordIsNotStrongEnough_Str {
            get {
                return ResourceManager.GetString("PasswordIsNotStrongEnough_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password must have at least eight characters.
        /// </summary>
        public static string PasswordMustHaveAtleastEightCharacters_Str {
            get {
                return ResourceManager.GetString("PasswordMustHaveAtleastEightCharacters_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password must have at least three characters.
        /// </summary>
        public static string PasswordMustHaveAtleastThreeCharacters_Str {
            get {
                return ResourceManager.GetString("PasswordMustHaveAtleastThreeCharacters_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password Policy.
        /// </summary>
        public static string PasswordPolicy_Str {
            get {
                return ResourceManager.GetString("PasswordPolicy_Str", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Path cannot be empty!.
        /// </summary>
        public static string PathCannotBeEmpty_Str {
            get {
                return ResourceManager.GetString("PathCannotBeEmpty_Str", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Path is not valid!.
        /// </summary>
        public static string PathIsNotValid_Str {
            get {
                return ResourceManager.GetString("PathIsNotValid_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Path for backup database.
        /// </summary>
        public static string PathToBackup_Str {
            get {
                return ResourceManager.GetString("PathToBackup_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Path to export the database.
        /// </summary>
        public static string PathToExport_Str {
            get {
                return ResourceManager.GetString("PathToExport_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Path to import the database.
        /// </summary>
        public static string PathToImport_Str {
            get {
                return ResourceManager.GetString("PathToImport_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PDF Export.
        /// </summary>
        public static string PdfExport_Str {
            get {
                return ResourceManager.GetString("PdfExport_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Peripheral code.
        /// </summary>
        public static string PeripheralCode_Str {
            get {
                return ResourceManager.GetString("PeripheralCode_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PERIPHERAL  CONFIGURATION.
        /// </summary>
        public static string PERIPHERALCONFIGURATION_Str {
            get {
                return ResourceManager.GetString("PERIPHERALCONFIGURATION_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Peripheral may either be disabled or not registered with server!.
        /// </summary>
        public static string PeripheralMayEitherDisabledOrNotRegistered_Str {
            get {
                return ResourceManager.GetString("PeripheralMayEitherDisabledOrNotRegistered_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Peripheral not ready!.
        /// </summary>
        public static string PeripheralNotReady_Str {
            get {
                return ResourceManager.GetString("PeripheralNotReady_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PERIPHERALS.
        /// </summary>
        public static string PERIPHERALS_Str {
            get {
                return ResourceManager.GetString("PERIPHERALS_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Peripherals.
        /// </summary>
        public static string PeripheralsTab_Str {
            get {
                return ResourceManager.GetString("PeripheralsTab_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Database restored successfully!.
        /// </summary>
        public static string PersonDataRestoredSuccessfully_Str {
            get {
                return ResourceManager.GetString("PersonDataRestoredSuccessfully_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Person not found!.
        /// </summary>
        public static string PersonNotFound_Str {
            get {
                return ResourceManager.GetString("PersonNotFound_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Phone.
        /// </summary>
        public static string Phone_Str {
            get {
                return ResourceManager.GetString("Phone_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please blink to identify you liveness.
        /// </summary>
        public static string PleaseBlink_Str {
            get {
                return ResourceManager.GetString("PleaseBlink_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please confirm password!.
        /// </summary>
        public static string PleaseConfirmPassword_Str {
            get {
                return ResourceManager.GetString("PleaseConfirmPassword_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please enter valid server address and port!.
        /// </summary>
        public static string PleaseEnterAValidServerAddressAndPort_Str {
            get {
                return ResourceManager.GetString("PleaseEnterAValidServerAddressAndPort_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please keep still to identify you liveness.
        /// </summary>
        public static string PleaseKeepStill_Str {
            get {
                return ResourceManager.GetString("PleaseKeepStill_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PLEASE SCAN THE BARCODE YOU RECEIVED WITH YOUR VISIT APPROVAL!.
        /// </summary>
        public static string PleaseScanTheBarcodeYouReceivedWithYourVisitApproval_Str {
            get {
                return ResourceManager.GetString("PleaseScanTheBarcodeYouReceivedWithYourVisitApproval_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please select biometrics to enroll?.
        /// </summary>
        public static string PleaseSelectBiometricsToEnroll_Str {
            get {
                return ResourceManager.GetString("PleaseSelectBiometricsToEnroll_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Poor quality face image! or check lighting.
        /// </summary>
        public static string PoorQualityFaceImageOrCheckLighting_Str {
            get {
                return ResourceManager.GetString("PoorQualityFaceImageOrCheckLighting_Str", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Port.
        /// </summary>
        public static string Port_Str {
            get {
                return ResourceManager.GetString("Port_Str", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Position.
        /// </summary>
        public static string Position_Str {
            get {
                return ResourceManager.GetString("Position_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add network camera.
        /// </summary>
        public static string PreferenceAddNetworkCamera_Str {
            get {
                return ResourceManager.GetString("PreferenceAddNetworkCamera_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add Serial Scanner.
        /// </summary>
        public static string PreferenceAddSerialScanner_Str {
            get {
                return ResourceManager.GetString("PreferenceAddSerialScanner_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit network camera.
        /// </summary>
        public static string PreferenceEditNetworkCamera_Str {
            get {
                return ResourceManager.GetString("PreferenceEditNetworkCamera_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit Serial Scanner.
        /// </summary>
        public static string PreferenceEditSerialScanner_Str {
            get {
                return ResourceManager.GetString("PreferenceEditSerialScanner_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maximum characters count should be 25.
        /// </summary>
        public static string PreferenceMaximumCharacterCountShouldBe25_Str {
            get {
                return ResourceManager.GetString("PreferenceMaximumCharacterCountShouldBe25_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Network camera cameras are configured.
        /// </summary>
        public static string PreferenceNetworkCameraCamerasAreConfigured_Str {
            get {
                return ResourceManager.GetString("PreferenceNetworkCameraCamerasAreConfigured_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Preferences.
        /// </summary>
        public static string Preferences_Str {
            get {
                return ResourceManager.GetString("Preferences_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Serial Scanners are configured.
        /// </summary>
        public static string PreferenceSerialScannerScannersAreConfigured_Str {
            get {
                return ResourceManager.GetString("PreferenceSerialScannerScannersAreConfigured_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Preparing database ....
        /// </summary>
        public static string PreparingDatabase_Str {
            get {
                return ResourceManager.GetString("PreparingDatabase_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Preparing old database ....
        /// </summary>
        public static string PreparingOldDatabase_Str {
            get {
                return ResourceManager.GetString("PreparingOldDatabase_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Previous location.
        /// </summary>
        public static string PreviousLocation_Str {
            get {
                return ResourceManager.GetString("PreviousLocation_Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Print Report.
        /// </summary>
        public static string PrintReport_Str {
            get {
                return ResourceManager.GetString("PrintReport_Str", resourceCulture);
            }
        }
    }
}
