/*
 * Manages client licensing through the Neurotec licensing library and reads or writes a signed
 * license container. LicensingService obtains components from license files in the machine-wide
 * application data folder, activates new licenses online and writes them there, and deactivates
 * them, either in this process or through an elevated helper process when the caller lacks
 * administrator rights. These flows read and save the per-application LicenseConfig, and its
 * LicenseMode (LICENSE or TRIAL) decides which path each one takes. NCheckSerialFile parses and
 * verifies a Base64 container of name=value lines signed with RSA over SHA-1, and can also build
 * or re-encode one. Its failures surface as NCheckException.
 */
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Util;
using URLUtils = NCheck.Core.Util.URLUtils;
using Neurotec;
using Neurotec.Licensing;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Licensing.Util;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Globalization;
using Licensing.Properties;
using System.Reflection;
using System.Security.Principal;

namespace Licensing.Service
{
    /// <summary>
    /// Members are virtual, so a subclass can replace them. State belongs to each instance except
    /// StartMode, which every instance in the process shares.
    /// </summary>
    public class LicensingService : ILicensingService
    {
        private static readonly ILogger Log = LoggerManager.GetLicenseLog(URLUtils.ApplicationConfig.APPLICATION_NAME);

        private IEventAggregator _eventAggregator;
        private ClientInfo _clientInfo;
        /// <summary>
        /// Written only when ObtainClientLicense finishes without an exception, so it keeps its
        /// earlier value when that call throws.
        /// </summary>
        private bool _isObtainFailed;
        public LicensingService(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            // The container must have ClientInfo registered before this service is built. Its
            // Application name selects the config that IsTrial, ObtainClientLicense and
            // CheckNDeactivate read.
            _clientInfo = ContainerLocator.Container.Resolve<ClientInfo>();
        }

        public virtual bool IsFree()
        {
            return false;
        }
        public virtual bool IsTrial()
        {
            // The config is read on every call, so a mode saved by ActivateLicense or Deactivate
            // shows up at once.
            var config = LicenseConfig.ReadConfig(_clientInfo.Application);
            return config.LicenseMode == LicenseActivatioMode.TRIAL;
        }
        /// <summary>
        /// ObtainClientLicense sets this to whether any extraction component was obtained.
        /// </summary>
        public virtual bool IsLicenseEnabled { get; set; }

        public virtual bool IsObtainFailed
        {
            get
            {
                return _isObtainFailed;
            }
        }

        public virtual int MaxActivation
        {
            get
            {
                return (int)0;
            }
        }

        /// <summary>
        /// Shared by all instances. It is null until the first ObtainClientLicense call and then
        /// fixed to that call's isTrial, so later calls follow the first call's mode even if they
        /// pass a different flag.
        /// </summary>
        public static bool? StartMode { get; set; } = null;

        public virtual bool ObtainClientLicense(string appName="NCheck", bool isTrial = false)
        {
            var config = LicenseConfig.ReadConfig(_clientInfo.Application);
            try
            {
                // Library-wide settings (trial mode and proxy) are applied only once per process,
                // guarded by StartMode.
                if (StartMode == null)
                {
                    if (isTrial)
                    {
                        NLicenseManager.TrialMode = true;
                        Log.Info("Return value - Set trial - " + NLicenseManager.TrialMode);
                    }
                    // A blank proxy server leaves the library's proxy settings untouched.
                    if (!string.IsNullOrWhiteSpace(config.ProxyServer))
                    {
                        NLicenseManager.ProxyHost = config.ProxyServer;
                        NLicenseManager.ProxyPort = config.ProxyPort;
                    }
                    StartMode = isTrial;
                }


                if (StartMode == false)
                {
                    // In licensed mode, every *.lic file under
                    // <CommonApplicationData>\<appName>\License is added to the library, and then
                    // each component named in its file name is obtained.
                    string commonData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    commonData = Path.Combine(commonData, appName);
                    commonData = Path.Combine(commonData, "License");
                    if (Directory.Exists(commonData))
                    {
                        foreach (string filePath in Directory.EnumerateFiles(commonData, "*.lic"))
                        {
                            string f = null;
                            try
                            {
                                f = File.ReadAllText(filePath);
                                if (f != null)
                                {
                                    NLicense.Add(f);
                                    // The file name lists components separated by '_', the same
                                    // joining ActivateLicense uses for sanitizedFileName. For
                                    // example, "A_B.lic" gives "A" and "B". Each is obtained in
                                    // its own try, so one failure does not stop the others.
                                    string[] productsAvail = Path.GetFileNameWithoutExtension(filePath).Split('_');
                                    foreach (string p in productsAvail)
                                    {
                                        try
                                        {
                                            NLicense.Obtain("/local", 5000, p);
                                        }
                                        catch (Exception e)
                                        {
                                            Log.Error(string.Format("Obtaining component {0} failed.", p), e);
                                        }
                                    }
                                }

                            }
                            catch (Exception e)
                            {
                                Log.Error(string.Format("License file read failed: {0}", filePath), e);
                            }
                        }
                    }
                }
                else
                {
                    // Trial mode obtains one fixed component name instead of reading license
                    // files.
                    NLicense.Obtain("/local", 5000, "NCheck");
                }
                // Success means at least one of these three extraction components is held,
                // whichever file or mode supplied it. Other obtained components do not count.
                bool isLicenseEnabled = (new string[] { "Biometrics.FaceExtraction", "Biometrics.FingerExtraction", "Biometrics.IrisExtraction" }).Any(x => NLicense.GetObtainedLicenseInfoForComponent(x) != null);

                IsLicenseEnabled = isLicenseEnabled;
                _isObtainFailed = !isLicenseEnabled;
                return isLicenseEnabled;
            }
            catch (Exception ex)
            {
                // Any unexpected failure returns false without updating IsLicenseEnabled or
                // IsObtainFailed.
                Log.Error(ex);
            }
            return false;
        }

        /// <summary>
        /// When the saved mode is LICENSE, deactivates each license file online and deletes it,
        /// then switches the config to TRIAL. errorMessage stays empty on success.
        /// </summary>
        public virtual void Deactivate(string appName, out string errorMessage)
        {
            try
            {
                var config = LicenseConfig.ReadConfig(appName);
                Log.Info("Start deactivation");
                errorMessage = string.Empty;
                string directory = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                directory = Path.Combine(directory, appName);
                directory = Path.Combine(directory, "License");

                // A missing folder or a mode other than LICENSE skips straight to saving TRIAL
                // mode.
                if (Directory.Exists(directory))
                {
                    if (config.LicenseMode == LicenseActivatioMode.LICENSE)
                    {
                        foreach (string filePath in Directory.EnumerateFiles(
                           directory, "*.lic"))
                        {
                            Log.Info("Deactivation of " + filePath);
                            string licenseText = null;
                            licenseText = File.ReadAllText(filePath);
                            // Blank files are deleted without contacting the server.
                            if (!string.IsNullOrWhiteSpace(licenseText))
                            {
                                Log.Info("Deactivating");
                                List<string> errMessages = new List<string>();
                                OnlineDeactivateSerialLicense(licenseText, filePath, errMessages);
                                // Stops at the first file that reports errors. That file and any
                                // later ones are kept and the config stays in LICENSE mode, while
                                // files handled earlier in the loop are already deleted.
                                if (errMessages.Count > 0)
                                {
                                    // Messages are joined one per line, so two messages m1 and m2
                                    // become m1, a newline, then m2.
                                    errorMessage = errMessages.Aggregate((x, y) => x + Environment.NewLine + y);
                                    return;
                                }
                            }

                            try
                            {
                                Log.Info("Deleting license file");
                                File.Delete(filePath);
                            }
                            catch (Exception ex)
                            {
                                // A file that cannot be deleted also ends the method before the
                                // mode switch, leaving the saved config unchanged.
                                errorMessage = string.Format(Resource.LicenseFileAtCannotBeUsed_Str, filePath);
                                Log.Info(ex);
                                return;
                            }
                        }
                    }
                }

                // Reached only when every file was handled, or none had to be.
                config.LicenseMode = LicenseActivatioMode.TRIAL;
                config.SaveConfig(appName);
            }
            catch (Exception ex)
            {
                Log.Info(ex);
                // Any other failure, including reading the config, reports the generic
                // deactivation failure.
                errorMessage = string.Format(Resource.DeactivationFailed_Str);
            }
            Log.Info("Finished deactivation");
        }

        /// <summary>
        /// In LICENSE mode the text is looked up online, turned into license content and written to
        /// a file named after its products. Any other mode only records the mode in the config.
        /// errorMessage stays null on success.
        /// </summary>
        public virtual void ActivateLicense(string LicenseText, LicenseActivatioMode activatioMode, out string errorMessage, bool isServerAssigned)
        {
            string licenseTextToSave = null;
            string sanitizedFileName = null;
            errorMessage = null;


            if (activatioMode == LicenseActivatioMode.LICENSE)
            {
                Log.Info("Activating license. LicenseActivatioMode is " + activatioMode.ToString());

                string licFile = LicenseText;
                if (!string.IsNullOrWhiteSpace(licFile))
                {
                    NLicenseInfo info = null;
                    // If this lookup throws, a second lookup runs. If that also throws, info stays
                    // null and the empty licenseTextToSave check below reports the failure.
                    try
                    {

                        info = NLicense.GetLicenseInfoOnline(licFile.ToUpper());
                    }
                    catch (Exception)
                    {
                        try
                        {
                            Log.Error("Not a valid license. Try upper case");
                            info = NLicense.GetLicenseInfoOnline(licFile.ToUpper());
                        }
                        catch (Exception ex1)
                        {
                            Log.Error("Not a valid license.");
                            Log.Error(ex1);
                        }

                    }
                    if (info != null)
                    {

                        // Joins the short product names with '_'. For example, products with short
                        // names A and B give "A_B", which ObtainClientLicense later splits back
                        // into components.
                        sanitizedFileName = string.Join("_", info.GetLicenses().Select(x => NLicenseManager.GetShortProductName(x)).ToArray());

                        // An existing file for the same product set is rejected before any online
                        // activation, so a stored license is not overwritten.
                        if (File.Exists(LicenseUtil.GetLicenseFilePath(URLUtils.ApplicationConfig.APPLICATION_NAME, sanitizedFileName)))
                        {
                            Log.Error("Activating serial number failed.");

                            errorMessage = string.Format("{0}{1} {2} {3}", Resource.OnlineActivationFailed_Str, Environment.NewLine, sanitizedFileName, Resource.LicenseActivated_Str);
                            return;
                        }
                        licFile = licFile.ToUpper();
                        // Serial-number licenses are exchanged online for the content to store,
                        // using an id generated from the upper-cased serial.
                        if (info.Type == NLicenseInfoType.SERIAL_NUMBER ||
                            info.Type == NLicenseInfoType.MIXED_SERIAL_NUMBER)
                        {
                            try
                            {
                                Log.Info("Activating serial number license from license text");
                                licenseTextToSave = NLicense.ActivateOnline(NLicense.GenerateId(licFile));
                            }
                            catch (Exception ex)
                            {
                                // An online failure leaves licenseTextToSave empty, which turns
                                // into OnlineActivationFailed below.
                                Log.Error("Activating serial number failed.");
                                Log.Error(ex);
                            }
                        }

                        // These types are stored as the upper-cased text itself. Any type not
                        // handled here stores nothing and fails below.
                        if (info.Type == NLicenseInfoType.SERIAL_LOCK ||
                            info.Type == NLicenseInfoType.TEMPORARY ||
                            info.Type == NLicenseInfoType.TRIAL)
                        {
                            Log.Info("Activating license from license text");
                            licenseTextToSave = licFile;
                        }
                    }
                }
                // Every LICENSE-mode failure returns here, before the folder or config is touched.
                if (string.IsNullOrWhiteSpace(licenseTextToSave))
                {
                    errorMessage = Resource.OnlineActivationFailed_Str;
                    return;
                }
            }
            try
            {
                var config = LicenseConfig.ReadConfig(URLUtils.ApplicationConfig.APPLICATION_NAME);
                // The new mode is saved only after the license file is written, so a failed write
                // leaves the previously saved mode in place.
                config.LicenseMode = activatioMode;


                // Runs in every mode; CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(LicenseUtil.GetLicenseFolder(URLUtils.ApplicationConfig.APPLICATION_NAME));

                if (activatioMode == LicenseActivatioMode.LICENSE )
                {
                    File.WriteAllText(LicenseUtil.GetLicenseFilePath(URLUtils.ApplicationConfig.APPLICATION_NAME, sanitizedFileName), licenseTextToSave);
                    config.SaveConfig(URLUtils.ApplicationConfig.APPLICATION_NAME);
                }
                else
                {
                    config.SaveConfig(URLUtils.ApplicationConfig.APPLICATION_NAME);
                }
            }
            catch (Exception ex)
            {
                errorMessage = Resource.OnlineActivationFailed_Str;
                Log.Error(ex);
            }
            Log.Info("Finished activating license");
        }

        /// <summary>
        /// Only a SERIAL_LOCK license with a positive sequence number is deactivated online. Other
        /// types are skipped without error, so Deactivate still deletes their files.
        /// </summary>
        private static void OnlineDeactivateSerialLicense(string licesneText, string licFile, List<string> errMessages)
        {
            try
            {
                var info = NLicense.GetLicenseInfoOnline(licesneText);
                if (info.Type == NLicenseInfoType.SERIAL_LOCK && info.SequenceNumber > 0)
                {
                    Log.Info("decativating a serial number license.");

                    NLicense.DeactivateOnline(licesneText);
                }
                else
                {
                    Log.Info("Skip deactivating. License is not a serial number license.");
                }
            }
            catch (Exception e)
            {
                Log.Error("Error: Deactivating");
                Log.Error(e);
                // A library error with code -10 is passed back as a message, and no deactivation
                // id is written.
                var ne = e as INeurotecException;
                if (ne != null && ne.Code == -10)
                {
                    errMessages.Add(string.Format(Resource.OnlineDeactivationFailedReason_Str, e.Message));
                }
                else
                {
                    try
                    {
                        // For other failures, a deactivation id is written next to the license
                        // file as "<license path>_deactivation.id", for example
                        // "X.lic_deactivation.id". Nothing is added to errMessages in that case,
                        // so Deactivate goes on to delete the license file.
                        Log.Info("Generate deactivation id for license");
                        string deactivationId = NLicense.GenerateDeactivationIdForLicense(licesneText);
                        string idFile = string.Format("{0}{1}", licFile, "_deactivation.id");
                        File.WriteAllText(idFile, deactivationId);
                        string.Format(Resource.DeactivationIdSavedToFile_Str, idFile);
                    }
                    catch (Exception f)
                    {
                        Log.Error(e);
                        // Only a failure to generate or write the id is reported to the caller.
                        errMessages.Add(string.Format(Resource.GeneratingDeactivationIdFailedReason_Str, f.Message));
                    }
                }
            }
        }

        private bool IsAdmin()
        {
            // Sets the principal policy for the whole AppDomain before checking whether the
            // current Windows identity is in the built-in Administrators role.
            AppDomain.CurrentDomain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);
            WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            if (principal.IsInRole(WindowsBuiltInRole.Administrator))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs deactivation on a thread-pool thread and returns the error text, which is empty
        /// when nothing was reported.
        /// </summary>
        public async Task<String> CheckNDeactivate()
        {
            return await Task.Run<String>(() =>
            {
                string errorMessage = string.Empty;
                try
                {
                    if (!IsAdmin())
                    {
                        try
                        {
                            // The helper executable is expected in the entry assembly's folder.
                            var licPath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "NCheckLicensing.exe");
                            var p = new Process
                            {
                                StartInfo = new ProcessStartInfo(licPath)
                                {
                                    UseShellExecute = true,
                                    Verb = "runas",
                                    Arguments = "deactivate",
                                }
                            };
                            p.Start();

                            p.WaitForExit();
                            // The helper's result is read back from the last status log in the
                            // saved config. Only DEACTIVATED or DEACTIVATION_FAILED entries supply
                            // the message; any other status, or no log, leaves it empty.
                            var config = LicenseConfig.ReadConfig(_clientInfo.Application);
                            var lastStatusLog = config.LicenseStatusLogs.LastOrDefault();
                            if(lastStatusLog != null)
                            {
                                if (lastStatusLog.Status == LicenseStatus.DEACTIVATION_FAILED || lastStatusLog.Status == LicenseStatus.DEACTIVATED)
                                {
                                    errorMessage = lastStatusLog.Message;
                                }
                            }
                            
                        }
                        catch (Exception e)
                        {
                           // A failure to start the helper, for example a declined elevation
                           // prompt, is only logged and returns an empty message.
                           Log.Error(e); 
                        }
                    }
                    else
                    {
                        // With administrator rights, deactivation runs in this process.
                        Deactivate(URLUtils.ApplicationConfig.APPLICATION_NAME, out errorMessage);

                    }
                    Log.Info("Deactivation errors:\n" + errorMessage);
                }
                catch(Exception e)
                {
                    Log.Info(e);
                    // Appends the exception text after whatever message was already set.
                    errorMessage += "\n" + e.Message;
                }
                return errorMessage;
            });
            
        }
    }

    /// <summary>
    /// Holds one parsed license container. Decoded, it is one name=value line per field, and the
    /// whole is stored as a single Base64 line. Values other than Expiry, UserLimit and
    /// SequenceNumber are Base64 of UTF-8 text.
    /// </summary>
    public class NCheckSerialFile
    {
        const string SERIAL = "SerialLicense=";
        const string SEQUENCENUMBER = "SequenceNumber=";
        const string INTERNETLICENSE = "InternetLicense=";
        const string USERLIMIT = "UserLimit=";
        const string CUSTOMER = "Customer=";
        const string EXPIRY = "Expiry=";
        const string SIGNATURE = "Signature=";
        const string LICENSE = "License=";
        const string COMPONENT = "Component=";
        const string COMPONENTLICENSE = "ComponentLicense=";
        /// <summary>
        /// Aliases for the component prefixes; the parser and UpdateLicense use both names for the
        /// same lines.
        /// </summary>
        const string PRODUCT = COMPONENT;
        const string PRODUCTLICENSE = COMPONENTLICENSE;
        const string NAMEVALUE_SEPERATOR = "=";
        const string VALUE_SEPERATOR = ":";
        private string _licenseTxt = null;
        private string _serialNumberLicenseTxt = null;
        private string _internetLicenseTxt = null;
        private int _userLimit = 0;
        /// <summary>
        /// Stays at MaxValue when no Expiry line exists. An Expiry line that fails to parse sets it
        /// to DateTime.MinValue.
        /// </summary>
        private DateTime _expiry = DateTime.MaxValue;
        private string _customer = null;
        private string _signature = null;
        /// <summary>
        /// Every decoded line in file order, the Signature line included. UpdateLicense uses it to
        /// rebuild the container.
        /// </summary>
        private List<string> lines;


        private List<KeyValuePair<string, string>> _additionalParams = new List<KeyValuePair<string, string>>();
        private List<KeyValuePair<string, string>> _additionalComponents = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// Every SequenceNumber value in order: one may follow the serial line and one may follow
        /// each component.
        /// </summary>
        private List<int> _validSequenecIds = new List<int>();
        private List<KeyValuePair<string, string>> _additionalComponentLicenses = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// With isFilePath, the first line of the file is the Base64 container; otherwise
        /// licenseText is the container itself. Any failure (bad Base64, a missing signature or one
        /// that fails to verify) is rethrown as NCheckException carrying only the message.
        /// </summary>
        public NCheckSerialFile(string licenseText, bool isFilePath = true)
        {
            try
            {
                string base64TextToRead = string.Empty;
                if (isFilePath)
                {
                    using (StreamReader sr = new StreamReader(licenseText))
                    {
                        base64TextToRead = sr.ReadLine();
                    }
                }
                else
                {
                    base64TextToRead = licenseText;
                }
                using (var sr = new StreamReader(new MemoryStream(Convert.FromBase64String(base64TextToRead))))
                {
                    // ms collects the exact bytes that were signed: each line except Signature,
                    // License and ComponentLicense, rewritten as UTF-8 without BOM with
                    // WriteLine's line ending, the same way CreateLicense wrote them.
                    MemoryStream ms = new MemoryStream();
                    StreamWriter sw = new StreamWriter(ms, new UTF8Encoding(false));
                    string text = null;
                    lines = new List<string>();
                    while ((text = sr.ReadLine()) != null)
                    {
                        // Signature, License and ComponentLicense lines stay out of the signed
                        // bytes. This is why UpdateLicense can replace License and
                        // ComponentLicense lines and the signature still verifies.
                        if (text.StartsWith(SIGNATURE))
                        {
                            _signature = text.Substring(SIGNATURE.Length);
                        }
                        else if (text.StartsWith(LICENSE))
                        {
                            _licenseTxt = Encoding.UTF8.GetString(Convert.FromBase64String(text.Substring(LICENSE.Length)));
                        }
                        else if (text.StartsWith(PRODUCTLICENSE))
                        {
                            // For example, "ComponentLicense=K:QUJD" splits into
                            // "ComponentLicense" and "K:QUJD", then into key "K" and Base64
                            // "QUJD". The limit of 2 keeps '=' padding in the value. A value with
                            // a second ':' gives three parts, and that entry is dropped.
                            string[] splits = text.Split(NAMEVALUE_SEPERATOR.ToCharArray(), 2);
                            if (splits.Count() == 2)
                            {
                                string[] pl = splits[1].Split(VALUE_SEPERATOR.ToCharArray(), 3);
                                if (pl.Count() == 2)
                                {
                                    _additionalComponentLicenses.Add(new KeyValuePair<string, string>(pl[0], Encoding.UTF8.GetString(Convert.FromBase64String(pl[1]))));
                                }
                            }
                        }
                        else
                        {
                            sw.WriteLine(text);
                            if (text.StartsWith(SERIAL))
                            {
                                _serialNumberLicenseTxt = Encoding.UTF8.GetString(Convert.FromBase64String(text.Substring(SERIAL.Length)));
                            }
                            else if (text.StartsWith(INTERNETLICENSE))
                            {
                                _internetLicenseTxt = Encoding.UTF8.GetString(Convert.FromBase64String(text.Substring(INTERNETLICENSE.Length)));
                            }
                            else if (text.StartsWith(USERLIMIT))
                            {
                                // A non-numeric value leaves the limit at 0.
                                int.TryParse(text.Substring(USERLIMIT.Length), out _userLimit);
                            }
                            else if (text.StartsWith(CUSTOMER))
                            {
                                _customer = Encoding.UTF8.GetString(Convert.FromBase64String(text.Substring(CUSTOMER.Length)));
                            }
                            else if (text.StartsWith(EXPIRY))
                            {
                                DateTime.TryParseExact(text.Substring(EXPIRY.Length), "yyyy-MM-dd", null, DateTimeStyles.None, out _expiry);
                            }
                            else if (text.StartsWith(PRODUCT))
                            {
                                string[] splits = text.Split(NAMEVALUE_SEPERATOR.ToCharArray(), 2);
                                if (splits.Count() == 2)
                                {
                                    string[] pl = splits[1].Split(VALUE_SEPERATOR.ToCharArray(), 3);
                                    if (pl.Count() == 2)
                                    {
                                        _additionalComponents.Add(new KeyValuePair<string, string>(pl[0], Encoding.UTF8.GetString(Convert.FromBase64String(pl[1]))));
                                    }
                                }
                            }
                            else if (text.StartsWith(SEQUENCENUMBER))
                            {
                                string[] splits = text.Split(NAMEVALUE_SEPERATOR.ToCharArray(), 2);
                                if (splits.Count() == 2)
                                {
                                    int seqId = -1;
                                    if (int.TryParse(splits[1], out seqId))
                                    {
                                        _validSequenecIds.Add(seqId);
                                    }
                                }
                            }
                            else
                            {
                                // Any other name=value line becomes an extra parameter with its
                                // value Base64-decoded. A line without '=' is ignored here but is
                                // still part of the signed bytes.
                                string[] splits = text.Split(NAMEVALUE_SEPERATOR.ToCharArray(), 2);
                                if (splits.Count() == 2)
                                {
                                    _additionalParams.Add(new KeyValuePair<string, string>(splits[0], Encoding.UTF8.GetString(Convert.FromBase64String(splits[1]))));
                                }
                            }
                        }

                        // Every line is recorded, signed or not, so UpdateLicense can write it
                        // back.
                        lines.Add(text);
                    }
                    sw.Flush();
                    // A container without a Signature line is rejected even if everything else
                    // parsed.
                    if (_signature != null)
                    {
                        // Verification uses the public key of the certificate stored in the
                        // assembly resources, with RSA over a SHA-1 hash of the signed bytes.
                        using (X509Certificate2 cert = new X509Certificate2(Properties.Resources.ncheckserilpk))
                        {
                            if (!((RSACryptoServiceProvider)cert.PublicKey.Key).VerifyData(ms.ToArray(),
                                new SHA1CryptoServiceProvider(), Convert.FromBase64String(_signature)))
                            {
                                throw new NCheckException("Invalid signature");
                            }
                        }
                    }
                    else
                    {
                        throw new NCheckException("Invalid license file");
                    }

                }
            }
            catch (Exception ex)
            {
                throw new NCheckException(ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the container with the License line set to licTxt. When componenetLicTxts is
        /// given, all ComponentLicense lines are replaced by it. Returns the new single-line Base64
        /// text, keeping the Signature line, which stays valid because these lines are unsigned.
        /// Only containers with a serial license are accepted.
        /// </summary>
        public string UpdateLicense(string licTxt, IList<KeyValuePair<string, string>> componenetLicTxts = null)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(_serialNumberLicenseTxt))
                {
                    var lic = lines.FirstOrDefault(x => x.StartsWith(LICENSE));
                    if (lic != null)
                    {
                        lines.Remove(lic);
                    }
                    // The new License line is appended at the end, after the Signature line. The
                    // parser matches lines by prefix, so position does not matter.
                    lines.Add(LICENSE + Convert.ToBase64String(Encoding.UTF8.GetBytes(licTxt)));

                    if (componenetLicTxts != null)
                    {
                        // A null list keeps the existing component licenses, while an empty list
                        // removes them all.
                        lines.RemoveAll(x => x.StartsWith(COMPONENTLICENSE));
                        foreach (var kp in componenetLicTxts)
                        {
                            lines.Add(PRODUCTLICENSE + kp.Key + VALUE_SEPERATOR + Convert.ToBase64String(Encoding.UTF8.GetBytes(kp.Value)));
                        }
                    }

                    MemoryStream ms = new MemoryStream();
                    StreamWriter sw = new StreamWriter(ms, new UTF8Encoding(false));
                    foreach (var l in lines)
                    {
                        sw.WriteLine(l);
                        sw.Flush();
                    }
                    return Convert.ToBase64String(ms.ToArray());
                }
                throw new NCheckException("Empty license is not allowed.");
            }
            catch (Exception ex)
            {
                throw new NCheckException(ex.Message);
            }
        }

        public int GetUserLimit()
        {
            return _userLimit;
        }

        public string GetLicenseSerial()
        {
            return _serialNumberLicenseTxt;
        }

        public bool IsSerial()
        {
            return !string.IsNullOrWhiteSpace(_serialNumberLicenseTxt);
        }

        public string GetLicense()
        {

            // An InternetLicense value takes priority over a License line. CreateLicense writes
            // InternetLicense only when there is no serial, so serial containers return the
            // License line that UpdateLicense stores.
            if (!string.IsNullOrWhiteSpace(_internetLicenseTxt))
            {
                return _internetLicenseTxt;
            }
            return _licenseTxt;
        }

        public string GetCustomer()
        {
            return _customer;
        }

        public DateTime GetExpiry()
        {
            return _expiry;
        }

        /// <summary>
        /// These getters return the live lists, so changes made by a caller alter this object.
        /// </summary>
        public List<KeyValuePair<string, string>> GetParameters()
        {
            return _additionalParams;
        }

        public List<KeyValuePair<string, string>> GetComponents()
        {
            return _additionalComponents;
        }

        public List<int> GetValidSequenceIds()
        {
            return _validSequenecIds;
        }

        public List<KeyValuePair<string, string>> GetComponentLicenses()
        {
            // With a serial license, each Component key is paired with the first ComponentLicense
            // of the same key, and keys without one are left out. Otherwise the Component entries
            // themselves are returned. For example, components A and B with a ComponentLicense
            // only for A give just A's license.
            bool useSerialLicenseForComponents = !string.IsNullOrWhiteSpace(_serialNumberLicenseTxt);
            List<KeyValuePair<string, string>> components = new List<KeyValuePair<string, string>>();
            foreach (var kp in _additionalComponents)
            {
                if (useSerialLicenseForComponents)
                {
                    var component = _additionalComponentLicenses.FirstOrDefault(x => x.Key == kp.Key);
                    // FirstOrDefault gives a pair with null key and value when nothing matches,
                    // and this comparison detects that case.
                    if (!component.Equals(default(KeyValuePair<string, string>)))
                    {
                        components.Add(component);
                    }
                }
                else
                {
                    components.Add(kp);
                }
            }

            return components;
        }

        /// <summary>
        /// Writes a signed container to path. The certificate file must hold the RSA private key,
        /// and it is loaded with passwd into the machine key set.
        /// </summary>
        public static void CreateLicense(string path, string customer, string serialLicTxt, string licTxt, DateTime? expiry, int userLimit, List<KeyValuePair<string, string>> additionalParams, string privateKeyFile, string passwd, List<KeyValuePair<string, string>> additionalComponents = null)
        {
            using (X509Certificate2 cert = new X509Certificate2(privateKeyFile, passwd, X509KeyStorageFlags.MachineKeySet))
            {
                MemoryStream ms = new MemoryStream();
                StreamWriter sw = new StreamWriter(ms, new UTF8Encoding(false));
                sw.WriteLine(CUSTOMER + Convert.ToBase64String(Encoding.UTF8.GetBytes(customer)));
                // A null expiry is written as DateTime.MaxValue, which formats as "9999-12-31".
                sw.WriteLine(EXPIRY + (expiry ?? DateTime.MaxValue).ToString("yyyy-MM-dd"));
                sw.WriteLine(USERLIMIT + userLimit.ToString());
                // The serial and internet licenses exclude each other: a non-blank serial text is
                // written and licTxt is ignored.
                if (!string.IsNullOrWhiteSpace(serialLicTxt))
                {
                    sw.WriteLine(SERIAL + Convert.ToBase64String(Encoding.UTF8.GetBytes(serialLicTxt)));
                    // A SequenceNumber line is written only when the helper returns a positive id.
                    // The same rule applies to each component below.
                    int seqId = LicenseUtil.GetInfoLicenseSequenceId(serialLicTxt);
                    if (seqId > 0)
                    {
                        sw.WriteLine(SEQUENCENUMBER + seqId.ToString());
                    }
                }
                else
                {
                    sw.WriteLine(INTERNETLICENSE + Convert.ToBase64String(Encoding.UTF8.GetBytes(licTxt)));
                }
                if (additionalParams != null)
                {
                    foreach (KeyValuePair<string, string> kp in additionalParams)
                    {
                        sw.WriteLine(kp.Key + NAMEVALUE_SEPERATOR + Convert.ToBase64String(Encoding.UTF8.GetBytes(kp.Value)));
                    }
                }
                if (additionalComponents != null)
                {
                    foreach (KeyValuePair<string, string> kp in additionalComponents)
                    {
                        sw.WriteLine(COMPONENT + kp.Key + VALUE_SEPERATOR + Convert.ToBase64String(Encoding.UTF8.GetBytes(kp.Value)));
                        int seqId = LicenseUtil.GetInfoLicenseSequenceId(kp.Value);
                        if (seqId > 0)
                        {
                            sw.WriteLine(SEQUENCENUMBER + seqId.ToString());
                        }
                    }
                }

                sw.Flush();
                byte[] b = ms.ToArray();
                // The signature covers every line written so far and is appended after them, so it
                // is not part of its own input, as the parser expects.
                sw.WriteLine(SIGNATURE + Convert.ToBase64String(((RSACryptoServiceProvider)cert.PrivateKey).SignData(b, new SHA1CryptoServiceProvider())));
                sw.Flush();
                using (StreamWriter writer = new StreamWriter(Path.Combine(path), false, new UTF8Encoding(false)))
                {
                    // The output file holds one Base64 line, which the constructor reads back with
                    // ReadLine.
                    writer.WriteLine(Convert.ToBase64String(ms.ToArray()));
                    writer.Flush();
                }
            }

        }


    }

    /// <summary>
    /// The single exception type NCheckSerialFile throws for parse, verification and update
    /// failures.
    /// </summary>
    [Serializable]
    public class NCheckException : Exception
    {
        public NCheckException()
        {
        }

        public NCheckException(string message)
            : base(message)
        {
        }

        public NCheckException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Serialization constructor, which lets this [Serializable] exception be rebuilt from
        /// serialized data.
        /// </summary>
        protected NCheckException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
