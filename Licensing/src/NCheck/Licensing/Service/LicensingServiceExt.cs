/*
 * Loads, activates and deactivates licenses on top of a base licensing service, working through
 * the NLicense API and the LicenseUtil helpers and keeping results in a per-application
 * LicenseConfig. ObtainClientLicense is the load path. It registers licenses from the license
 * folder, or from a configured dongle server, and requests the application license. It sets the
 * obtained flags that UserLimit and CameraLimit read. ActivateLicense classifies the submitted
 * text with GetLicenseFileType, activates serial numbers online through the static helpers, writes
 * the license file and records the camera count. Deactivate reverses this online for each license
 * component and returns the config to trial mode, and both paths append a status log entry with an
 * MD5 fingerprint of the license text.
 */
using Licensing.Util;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Util;
using NCheck.Core.Util.URLUtils;
using Neurotec;
using Neurotec.Licensing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Security.Cryptography;
using Prism.Events;
using Prism.Ioc;
using System.Text;

namespace NCheck.Licensing.Service
{
    public class LicensingServiceExt : global::Licensing.Service.LicensingService
    {
        private LicenseConfig _licenseConfig;
        private IEventAggregator _eventAggregator;
        private NCheck.Core.Model.ClientInfo _clientInfo;
        /// <summary>
        /// Serial file picked by the latest folder scan in ObtainClientLicense: the first .lic file
        /// that parses as a serial file and whose expiry is later than the current time. It is set
        /// to null at the start of each scan.
        /// </summary>
        private global::Licensing.Service.NCheckSerialFile _serialFile;
        /// <summary>
        /// True only when the last ObtainClientLicense call that did not throw got 0 for the
        /// application license, or, for the surveillance application, for the ALPR component.
        /// UserLimit and CameraLimit depend on it.
        /// </summary>
        private bool _isObtained = false;
        /// <summary>
        /// Inverse of _isObtained as of the last ObtainClientLicense call that did not throw; false
        /// before any call.
        /// </summary>
        private bool _isObtainFailed = false;
        /// <summary>
        /// User limit reported when a license was obtained without a serial file, for example from
        /// a dongle or a plain license file.
        /// </summary>
        private readonly int _defaultUserLimit = 100;


        /// <summary>
        /// Resolves ClientInfo from the Prism container at construction, so the container must
        /// already hold one. Its Application name selects the config that ObtainClientLicense and
        /// CameraLimit read.
        /// </summary>
        public LicensingServiceExt( IEventAggregator eventAggregator)
            : base(eventAggregator)
        {
         
            _eventAggregator = eventAggregator;
           
            _clientInfo = Prism.Ioc.ContainerLocator.Container.Resolve<NCheck.Core.Model.ClientInfo>();
        }

        /// <summary>
        /// Returns -1 until a license has been obtained. After that it returns the serial file's
        /// user limit, or 100 when no serial file was picked.
        /// </summary>
        public int UserLimit
        {
            get {
                if (!_isObtained)
                    return -1;
                if (_serialFile == null)
                    return _defaultUserLimit;
                return _serialFile.GetUserLimit();
            }
                
        }

        public int CameraLimit
        {
            get
            {   
                // Re-reads the config on every access. Returns 10 in trial mode, before a license
                // is obtained, or when no CameraCount parameter is stored; otherwise it returns
                // the stored value cast to int, as written by ActivateLicense.
                var licenseConfig = LicenseConfig.ReadConfig(_clientInfo.Application);
                var cameraCount = licenseConfig?.Parameters?.FirstOrDefault(x => x.Name.Equals("CameraCount"));
                if (licenseConfig.LicenseMode == LicenseActivatioMode.TRIAL || !_isObtained || cameraCount == null)
                    return 10;
                return (int)(cameraCount.Value);
                
            }
        }

        /// <summary>
        /// Plain settable override; ObtainClientLicense sets it to the obtained result on each call
        /// that does not throw.
        /// </summary>
        public override bool IsLicenseEnabled
        {
            get;
            set;
        }

        
        public override bool IsObtainFailed
        {
            get { return _isObtainFailed; }
        }

        /// <summary>
        /// Logger keyed by the declaring type, found through reflection, and shared by the static
        /// helpers below.
        /// </summary>
        private static readonly ILogger Log = LoggerManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Registers the available licenses with the licensing library and requests the license for
        /// appName, returning true when that request returns 0. Trial mode is fixed by the first
        /// call, because later calls find StartMode already set and ignore isTrial. Any exception
        /// is logged and yields false without changing the obtained flags.
        /// </summary>
        public override bool ObtainClientLicense(string appName = "NCheck", bool isTrial = false)
        {
            var licenseConfig = LicenseConfig.ReadConfig(_clientInfo.Application);
            try
            {
                // Only a call that finds StartMode empty decides trial mode, and SetTrial runs
                // then only if isTrial is true.
                if (!StartMode.HasValue)
                {
                    if (isTrial)
                    {
                        var setTrialRet = LicenseUtil.SetTrial();
                        Log.Info("Return value - Set trial - " + setTrialRet);
                    }

                    StartMode = isTrial;
                }
                // The proxy is applied before any license request; a proxy port of zero or less
                // falls back to 5000.
                if (!String.IsNullOrWhiteSpace(licenseConfig.ProxyServer))
                {
                    LicenseUtil.SetProxy(licenseConfig.ProxyServer, licenseConfig.ProxyPort > 0 ? licenseConfig.ProxyPort : 5000);
                }

                // server and port stay null unless dongle mode supplies them, and are passed to
                // LicenseUtil.ObtainLicense as they are.
                string server = null;
                string port = null;

                // When StartMode is true (trial), no license sources are registered and only the
                // request below runs.
                if (StartMode == false)
                {
                    // Dongle mode registers no files. It only supplies the configured port, when
                    // above zero, and the configured server, when not blank.
                    if(licenseConfig.LicenseMode == LicenseActivatioMode.DONGLE)
                    {
                        if (licenseConfig.Port > 0)
                        {
                            port = licenseConfig.Port.ToString();
                        }
                        if (!String.IsNullOrWhiteSpace(licenseConfig.Server))
                        {
                            server = licenseConfig.Server;
                        }
                    }
                    else
                    {
                        // Other modes register the .lic files in the application's license folder
                        // before the request; a missing folder registers nothing.
                        string licenseFolder = LicenseUtil.GetLicenseFolder(appName);
                        if (System.IO.Directory.Exists(licenseFolder))
                        {
                            // Reset before the scan so a serial file from an earlier call is not
                            // reused.
                            _serialFile = null;
                            foreach (var item in System.IO.Directory.EnumerateFiles(licenseFolder, "*.lic"))
                            {
                                try
                                {
                                    // Only the first serial file that parses and has not expired
                                    // is kept; a file that fails to parse or has expired is read
                                    // as plain license text instead.
                                    if(_serialFile == null)
                                    {
                                        try
                                        {
                                            // Here the constructor gets a file path and true,
                                            // whereas Deactivate and ActivateLicense pass license
                                            // text and false.
                                            var sn = (new global::Licensing.Service.NCheckSerialFile(item, true));
                                            if(sn.GetExpiry() > DateTime.Now)
                                            {
                                                _serialFile = sn;
                                            }
                                        }
                                        catch
                                        {
                                        }

                                    }
                                    string license = null;
                                    if (_serialFile != null)
                                    {
                                        license = _serialFile.GetLicense();
                                    }
                                    else
                                    {
                                        license = System.IO.File.ReadAllText(item);
                                    }                                      
                                    if (license != null)
                                    {                                        
                                        LicenseUtil.AddLicense(license);
                                    }
                                    // Every component license in the serial file is added first
                                    // and only then requested by its component name, so all are
                                    // registered before any request.
                                    if (_serialFile != null)
                                    {
                                        var comps = _serialFile.GetComponentLicenses();
                                        if (comps != null && comps.Count > 0)
                                        {
                                            foreach (var comp in comps)
                                            {
                                                LicenseUtil.AddLicense(comp.Value);
                                            }
                                            foreach (var comp in comps)
                                            {
                                                LicenseUtil.ObtainLicense(appName, comp.Key, null, null);
                                            } 
                                
                                        }
                                    }

                                }
                                catch (Exception ex)
                                {
                                    // A failure in one file is logged, and the scan continues with
                                    // the next file.
                                    Log.Error("License text error", ex);
                                }
                            }
                        }
                    }
                  
                }
                // A null component requests the main application license; 0 means success.
                _isObtained = LicenseUtil.ObtainLicense(appName, null, server, port) == 0;
                // The surveillance application counts as licensed when either the main license or
                // the ALPR component is obtained. The VH component is also requested, but its
                // result does not affect the outcome.
                if (appName.Equals("NCheckSurveillance"))
                {
                    _isObtained = _isObtained || LicenseUtil.ObtainLicense(appName, "SentiveillanceALPR", server, port) == 0;
                    LicenseUtil.ObtainLicense(appName, "SentiveillanceVH", server, port);
                }
                // UserLimit reads _isObtained, so this must come after the assignment above or the
                // limit passed would be -1.
                if (_isObtained)
                {
                    LicenseUtil.SetUserLimit(UserLimit);
                }

                _isObtainFailed = !_isObtained;
                IsLicenseEnabled = _isObtained;
                
                return _isObtained;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Runs in two phases. The first deactivates according to the configured mode. License mode
        /// deactivates the file's main and component licenses online, dongle mode succeeds without
        /// any call, and any other mode leaves DEACTIVATION_FAILED with an empty message. The
        /// second phase runs even if the first threw: on success it resets the config to trial and
        /// deletes the license file, and in either case it appends a status log.
        /// </summary>
        public override void Deactivate(string appName, out string errorMessage)
        {
            var licenseStatus = LicenseStatus.DEACTIVATION_FAILED;
            errorMessage = string.Empty;
            // Declared outside the try so the second phase can fingerprint the license text even
            // when the first phase failed.
            string license = null;
            try
            {
                var config = LicenseConfig.ReadConfig(appName);
                Log.Info("Start deactivation");
                string licenseFile = LicenseUtil.GetLicenseFilePath(appName);

                Log.Info("Check for file exist for deactivation");
                if (config.LicenseMode == LicenseActivatioMode.LICENSE)
                {
                    if (System.IO.File.Exists(licenseFile))
                    {
                        license = System.IO.File.ReadAllText(licenseFile);
                        Log.Info("File exist for deactivation");
                        global::Licensing.Service.NCheckSerialFile serialfile = null;
                        try
                        {
                            // The file contents are parsed as a serial file; a parse failure is
                            // swallowed and the contents are then treated as a plain license.
                            serialfile = new global::Licensing.Service.NCheckSerialFile(license, false);
                        }
                        catch (Exception ex) { }

                        List<KeyValuePair<string, string>> secondaries = null;
                        if (serialfile != null)
                        {
                            Log.Info("Get license from serial number file for deactivation");
                            license = serialfile.GetLicense();
                            Log.Info("Get additional license components for deactivation");
                            secondaries = serialfile.GetComponentLicenses();
                        }
                        else
                        {
                            Log.Info("Not a serial number file");
                            license = System.IO.File.ReadAllText(licenseFile);
                        }
                        // A blank license skips deactivation, leaving the status failed with an
                        // empty message.
                        if (!string.IsNullOrWhiteSpace(license))
                        {
                            Log.Info("Deactivating");

                            // Failures are collected rather than thrown, so one failing component
                            // does not stop the others from being deactivated.
                            List<string> errMessages = new List<string>();
                            OnlineDeactivateSerialLicense(license, licenseFile, errMessages);
                            if (serialfile != null)
                            {
                                if (secondaries != null && secondaries.Count > 0)
                                {
                                    foreach (var secondary in secondaries)
                                    {
                                        // The derived file name is used only to name a possible
                                        // deactivation-id file. For license file dir/app.lic and
                                        // component key K, the id would go to
                                        // dir/K_app.lic_deactivation.id.
                                        OnlineDeactivateSerialLicense(secondary.Value, Path.Combine(Path.GetDirectoryName(licenseFile), secondary.Key + "_" + Path.GetFileName(licenseFile)), errMessages);
                                    }

                                }
                            }

                            // The status becomes DEACTIVATED only when no message was collected;
                            // several messages are joined with newlines.
                            if (errMessages.Count > 0)
                            {
                                errorMessage = errMessages.Aggregate((x, y) => x + System.Environment.NewLine + y);
                            }
                            else
                            {
                                licenseStatus = LicenseStatus.DEACTIVATED;
                            }
                        }
                    }
                    else
                    {
                        errorMessage = "License file is not found";
                    }
                }
                else if (config.LicenseMode == LicenseActivatioMode.DONGLE)
                {
                    licenseStatus = LicenseStatus.DEACTIVATED;
                }
            }
            catch (Exception ex)
            {
                // Any exception in the first phase replaces the message with the resource text and
                // leaves the status failed.
                Log.Info(ex);
                errorMessage = string.Format(Resource.DeactivationFailed_Str);
            }
            try
            {
                var config = LicenseConfig.ReadConfig(appName);
                // Prefers the stored activation bytes (config.File, the ASCII of the text given to
                // ActivateLicense) over the text read here, so the code matches the one logged at
                // activation. It is null when neither is present.
                var licensed = config.File != null ? config.File : (string.IsNullOrWhiteSpace(license) ? null : System.Text.Encoding.ASCII.GetBytes(license));
                // Lowercase hex MD5 with dashes removed: 32 characters for the 16-byte hash.
                var code = licensed == null ? null : (BitConverter.ToString(new MD5CryptoServiceProvider().ComputeHash(licensed)).Replace("-", "").ToLower());

                // Only a successful deactivation returns the config to trial mode and deletes the
                // license file. A failure leaves both untouched but is still logged below.
                if (licenseStatus == LicenseStatus.DEACTIVATED)
                {
                    config.LicenseMode = LicenseActivatioMode.TRIAL;
                    config.CloudLicense = false;
                    config.File = null;

                    string licenseFile = LicenseUtil.GetLicenseFilePath(appName);
                    try
                    {
                        Log.Info("Deleting license file");
                        System.IO.File.Delete(licenseFile);
                    }
                    catch (Exception ex2)
                    {
                        // A failed delete overwrites the message but keeps the DEACTIVATED status.
                        errorMessage = string.Format(Resource.LicenseFileAtCannotBeUsed_Str, licenseFile);
                        Log.Info(ex2);
                    }
                }

                // The entry is stamped in UTC and saved together with any reset made above.
                config.LicenseStatusLogs.Add(new LicenseStatusLog() { Status = licenseStatus, Message = errorMessage, StatusTime = DateTime.UtcNow, LicenseCode = code });
                config.SaveConfig(appName);
            }
            catch (Exception ex)
            {
                Log.Error("Save license config failed with " + ex.Message);
            }
            Log.Info("Finished deactivation");
        }

        /// <summary>
        /// Deactivates one license online when the online lookup reports a serial-number license
        /// with a sequence number above 0; other licenses are skipped without error. If the lookup
        /// or deactivation throws with error code -10, a message is added. Any other failure falls
        /// back to writing a deactivation id file, and only a failure of that fallback adds a
        /// message, so a written id file counts as success to the caller.
        /// </summary>
        static void OnlineDeactivateSerialLicense(string licesneText, string licFile, List<string> errMessages)
        {

            try
            {
                var info = NLicense.GetLicenseInfoOnline(licesneText);
                if (info.Type == NLicenseInfoType.SerialNumber && info.SequenceNumber > 0)
                {
                    Log.Info("decativating a serial number license.");
                    NLicense.DeactivateOnline(licesneText);
                }
                else
                {
                    Log.Info("Skip deactivating. License is not a serial number license.");
                }
            }
            catch(Exception ex)
            {
                Log.Error("Error: Deactivating");
                Log.Error(ex);
                var nex = ex as INeurotecException;
                if (nex != null && nex.Code == -10)
                {
                    errMessages.Add(string.Format(Resource.OnlineDeactivationFailedReason_Str, ex.Message));
                }
                else
                {
                    try
                    {
                        Log.Info("Generate deactivation id for license");
                        var deactid = NLicense.GenerateDeactivationIdForLicense(licesneText);
                        // The id file name is licFile with _deactivation.id appended, so app.lic
                        // becomes app.lic_deactivation.id.
                        var file = string.Format("{0}{1}", licFile,"_deactivation.id");
                        System.IO.File.WriteAllText(file, deactid);
                        string msg = string.Format(Resource.DeactivationIdSavedToFile_Str, file);
                    }
                    catch (Exception ex2)
                    {
                        Log.Error(ex);
                        errMessages.Add(string.Format(Resource.GeneratingDeactivationIdFailedReason_Str, ex2.Message));
                    }
                }
                
            }

        }

        
        /// <summary>
        /// Classifies license text. Blank text gives OTHER, and text that parses as a serial file
        /// gives SERIAL_FILE. Otherwise the license info type decides: first
        /// LicenseUtil.GetInfoLicenseType, then, when that gives 0, an online lookup of the
        /// upper-cased text. Evaluation and trial types map to SERIAL_NUMBER, node and
        /// floating-additional types map to INTERNET_LICENSE, and anything else maps to OTHER.
        /// </summary>
        private LicenseFileType  GetLicenseFileType(string licenseText)
        {
            Log.Info("Check license type");
            if (string.IsNullOrWhiteSpace(licenseText))
            {
                return LicenseFileType.OTHER;
            }
            try
            {
                var ser = (new global::Licensing.Service.NCheckSerialFile(licenseText, false));
                if (ser != null)
                    return LicenseFileType.SERIAL_FILE;
             
                   
            }
            catch(Exception ex)
            {
                Log.Error("Not a ncheck serial", ex);
               
            }
            string license = licenseText;

            // ret holds an NLicenseInfoType value as an int and is compared with that enum below.
            var ret = LicenseUtil.GetInfoLicenseType(license);
            if (ret == 0)
            {
               
                try
                {
                    // A failed online lookup classifies the text as OTHER instead of throwing.
                    ret = (int)Neurotec.Licensing.NLicense.GetLicenseInfoOnline(license.ToUpper()).Type;
                    if (ret != (int)NLicenseInfoType.UNLICENSE)
                    {
                        license = license.ToUpper();
                    }

                }
                catch (Exception ex)
                {
                    Log.Error("Not a valid license.");
                    Log.Error(ex);
                    return LicenseFileType.OTHER;
                }
            }

            if (ret == (int)NLicenseInfoType.EVALUATION || ret == (int)NLicenseInfoType.TRIAL)
            {
                return LicenseFileType.SERIAL_NUMBER;
            }
            if (ret == (int)NLicenseInfoType.NODE || ret == (int)NLicenseInfoType.FLOATINGADDITIONAL)
            {
                return LicenseFileType.INTERNET_LICENSE;
            }
            return LicenseFileType.OTHER;



        }
        /// <summary>
        /// In license mode, classifies LicenseText and turns it into a license to store: the
        /// rebuilt serial file, the license activated online from a serial number, or the
        /// upper-cased internet license. It writes that license to the license file and records the
        /// mode in the config. If no license is produced, nothing is written and the status stays
        /// ACTIVATION_FAILED. Other modes switch the config without a file. The final step appends
        /// a status log with the MD5 fingerprint of LicenseText.
        /// </summary>
        public override void ActivateLicense(string LicenseText, LicenseActivatioMode activationFrom, out string errorMessage, bool isServerAssigned)
        {
            // Starts as a trace of the request and gathers progress text. The serial activation
            // helpers replace it through their out parameter.
            errorMessage = $"Activating license: {LicenseText} Mode: {activationFrom}";
            string generatedLicense = null;
            var licenseStatus = LicenseStatus.ACTIVATION_FAILED;


            if (activationFrom == LicenseActivatioMode.LICENSE)
            {
                int cameraCount = 0;
                var licensetype = GetLicenseFileType(LicenseText);
                if (licensetype == LicenseFileType.OTHER)
                {
                    errorMessage += "\nInvalid license : " + LicenseText;
                }
                else
                {
                    try
                    {                    
                        if (licensetype == LicenseFileType.SERIAL_FILE)
                        {
                            Log.Info("Serial number license");
                            var nsf = new global::Licensing.Service.NCheckSerialFile(LicenseText, false);
                            if(nsf == null)
                            {
                                errorMessage += "\nInvalid ncheck serial license : " + LicenseText;
                                return;
                            }
                            // A serial file with no serial number is stored as given, without
                            // online activation.
                            if(nsf.GetLicenseSerial() == null)
                            {
                                generatedLicense = LicenseText;
                            }
                            else
                            {
                                ActivateSerailNCheckSerial(out errorMessage, out generatedLicense, out cameraCount, nsf);
                            }
                        }
                        if (licensetype == LicenseFileType.SERIAL_NUMBER)
                        {
                            Log.Info("Activating serial number license from license text");
                            if (ActivateSerialNumber(LicenseText, out generatedLicense, out errorMessage))
                            {
                                cameraCount = GetSurveillanceCameraCount(generatedLicense);
                            }
                        }

                        if (licensetype == LicenseFileType.INTERNET_LICENSE)
                        {
                            // Internet licenses need no online step; the text is stored
                            // upper-cased, and its camera count is read directly.
                            generatedLicense = LicenseText.ToUpper();
                            cameraCount = GetSurveillanceCameraCount(generatedLicense);
                        }                   
                      

                        // config.File keeps the submitted text, not the generated license, so
                        // Deactivate's fingerprint of config.File equals the one logged here.
                        if (generatedLicense != null)
                        {
                            // CreateDirectory does nothing when the folder already exists, so the
                            // write below always has a folder to write into.
                            Directory.CreateDirectory(LicenseUtil.GetLicenseFolder(ApplicationConfig.APPLICATION_NAME));
                            File.WriteAllText(LicenseUtil.GetLicenseFilePath(ApplicationConfig.APPLICATION_NAME), generatedLicense);
                            var licenseConfig = LicenseConfig.ReadConfig(ApplicationConfig.APPLICATION_NAME);
                            licenseConfig.CloudLicense = isServerAssigned;
                            licenseConfig.LicenseMode = activationFrom;
                            licenseConfig.File = System.Text.Encoding.ASCII.GetBytes(LicenseText);
                            // CameraCount is stored only for the surveillance application, and
                            // CameraLimit reads it back.
                            if (string.Compare(ApplicationConfig.APPLICATION_NAME, ApplicationConfig.GetApplicationNameFor(ClientType.SURVEILLANCE)) == 0)
                            {
                                licenseConfig.SetParameter("CameraCount", cameraCount);
                            }
                            licenseConfig.SaveConfig(ApplicationConfig.APPLICATION_NAME);
                            licenseStatus = LicenseStatus.ACTIVATED;
                        }

                    }
                    catch (Exception ex)
                    {
                        Log.Error("Reading serial license is failed.", ex);
                    }
                }
            }
            else
            {
                try
                {
                    // Non-license modes clear the stored file bytes and delete the license file.
                    // The surveillance camera count uses the helper's default of 10, and any
                    // failure sets the online-activation-failed message.
                    var licenseConfig = LicenseConfig.ReadConfig(ApplicationConfig.APPLICATION_NAME);
                    licenseConfig.LicenseMode = activationFrom;
                    licenseConfig.CloudLicense = isServerAssigned;
                    licenseConfig.File = null;
                    System.IO.File.Delete(LicenseUtil.GetLicenseFilePath(ApplicationConfig.APPLICATION_NAME));
                    if (string.Compare(ApplicationConfig.APPLICATION_NAME, ApplicationConfig.GetApplicationNameFor(ClientType.SURVEILLANCE)) == 0)
                    {
                        licenseConfig.SetParameter("CameraCount", GetSurveillanceCameraCount());
                    }
                    licenseConfig.SaveConfig(ApplicationConfig.APPLICATION_NAME);
                    licenseStatus = LicenseStatus.ACTIVATED;
                }
                catch (Exception ex)
                {
                    errorMessage = Resource.OnlineActivationFailed_Str;
                    Log.Error(ex);
                }
            }
            try
            {
                var licenseConfig = LicenseConfig.ReadConfig(ApplicationConfig.APPLICATION_NAME);
                // Same fingerprint format as in Deactivate; null for blank text.
                var code = string.IsNullOrWhiteSpace(LicenseText) ? null : (BitConverter.ToString(new MD5CryptoServiceProvider().ComputeHash(System.Text.Encoding.ASCII.GetBytes(LicenseText))).Replace("-", "").ToLower());
                licenseConfig.LicenseStatusLogs.Add(new LicenseStatusLog() { Status = licenseStatus, Message = errorMessage, StatusTime = DateTime.UtcNow, LicenseCode = code });
                licenseConfig.SaveConfig(ApplicationConfig.APPLICATION_NAME);
            }
            catch(Exception ex)
            {
                Log.Error(ex.Message);
            }
            Log.Info("Finished activating license");
        }

        /// <summary>
        /// Activates the serial number held in a serial file, then each component serial, and
        /// rebuilds the file contents from the results. Components are tried only after the main
        /// serial succeeds. A failing component is left out of the rebuilt file, but its message is
        /// still appended. The camera count is the largest found across the main and component
        /// licenses. Returns false with a null license when the main serial fails.
        /// </summary>
        private static bool ActivateSerailNCheckSerial(out string errorMessage, out string generatedLicense,out int cameraCount, global::Licensing.Service.NCheckSerialFile ncSerialFile)
        {
            generatedLicense = null;
            cameraCount = 0;
            string licenseActivated = null;
            var additionals = new List<KeyValuePair<string, string>>();

            errorMessage = $"Activating NCheck Serial file serial number: " + ncSerialFile.GetLicenseSerial();

            var components = ncSerialFile.GetComponents();

            string errCurr = string.Empty;

            bool isActivated = ActivateSerialNumber(ncSerialFile.GetLicenseSerial(), out licenseActivated, out errCurr);
            errorMessage += ("\n" + errCurr);
            if (isActivated)
            {
                Log.Info("Activate additional components");
                if (components != null && components.Count > 0)
                {
                    foreach (var costcenter in components)
                    {
                        Log.Info("Activating an additional component: " + costcenter.Key);
                        string componentLic = null;
                        string errComponent = null;
                        if (ActivateSerialNumber(costcenter.Value, out componentLic, out errComponent))
                        {
                            additionals.Add(new KeyValuePair<string, string>(costcenter.Key, componentLic));
                        }
                        errorMessage += ("\n" + errComponent);
                    }
                }
                generatedLicense = ncSerialFile.UpdateLicense(licenseActivated, additionals);
                cameraCount = GetSurveillanceCameraCount(licenseActivated, additionals);
                return true;

            }
            else
                return false;
        }
        /// <summary>
        /// Turns a serial number into a license by generating an activation id from it and
        /// activating that id online. An empty result or any exception returns false. The
        /// empty-result and success messages include the activation id; the exception message does
        /// not.
        /// </summary>
        private static bool ActivateSerialNumber(string serialText, out string generatedLicense, out string errMessage )
        {
            Log.Info("Start activate serial number");
            generatedLicense = null;
            errMessage = null;
            try
            {
                var activationId = NLicense.GenerateId(serialText);
                var license = NLicense.ActivateOnline(activationId);
                if (string.IsNullOrEmpty(license))
                {
                    errMessage = $"Activation failed , serial number {serialText} activation id: {activationId}";
                    return false;
                }
                else
                {
                    errMessage = $"Activation success , serial number {serialText} activation id: {activationId}";
                    generatedLicense = license;
                    return true;
                }
            }
            catch(Exception)
            {
                errMessage = $"Activation failed , serial number {serialText}";
                return false;
            }       
        }

        /// <summary>
        /// With no license text, returns 10. Otherwise returns the largest count LicenseUtil
        /// reports across the main license and any additional ones, and never less than 0. For
        /// example, a main license with 4 cameras and components with 8 and 2 give 8.
        /// </summary>
        private static int GetSurveillanceCameraCount(string licenseText = null, List<KeyValuePair<string, string>> adittionalLics = null)
        {
            Log.Info("Setting surveillance camera count");
            int cameraCount = 0;
            if (licenseText != null)
            {
                int notCurr = LicenseUtil.GetSurveillanceCameraCount(licenseText);
                if (cameraCount < notCurr)
                {
                    cameraCount = notCurr;
                }
                if (adittionalLics != null)
                {
                    foreach (var addLic in adittionalLics)
                    {
                        notCurr = LicenseUtil.GetSurveillanceCameraCount(addLic.Value);
                        if (cameraCount < notCurr)
                        {
                            cameraCount = notCurr;
                        }
                    }
                }
            }
            else
            {
                cameraCount = 10;
            }
            return cameraCount;
        } 
        
    }

}
