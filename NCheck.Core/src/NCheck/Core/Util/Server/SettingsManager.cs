/*
 * Reads and writes the service's startup parameters, which are kept as one command-line-like
 * string in the registry value AppParameters, and exposes them as bindable settings objects. Each
 * group has two copies: the Current* objects hold what was loaded from the registry, while
 * ServerSettings, SelectedDatabase, EmailSettings and RestoreSettings hold the values being
 * edited. LoadCurrentSettings resets to defaults, parses the registry string into the Current*
 * objects, and copies part of them into the editable ones. SaveSettings merges the editable values
 * back into the parameter set, writes the string, replaces the inbound firewall rule when the port
 * changes, and then reloads. The Is*Changed methods compare the two copies.
 */
using Microsoft.Win32;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Util.URLUtils;
using NetFwTypeLib;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;

namespace NCheck.Core.Util.Server
{
    public class SettingsManager : BindableBase
    {
        #region Private Members
        private static readonly ILogger _logger;
        private ServerSettings _serverSettings;
        /// <summary>
        /// Holds the values parsed from the registry; on save, a blank password or secret in the
        /// editable copy falls back to the value kept here.
        /// </summary>
        private ServerSettings _currentServerSettings;
        private ObservableCollection<String> _certificateList;
        private ObservableCollection<DatabaseSetting> _databaseList;
        private DatabaseSetting _selectedDatabase;
        private DatabaseSetting _currentDatabase;
        private EmailSettings _emailSettings;
        private EmailSettings _currentEmailSettings;
        private RestoreSettings _restoreSettings;
        private RestoreSettings _currentRestoreSettings;

        public static readonly string SERVICE_EXE_NAME;
        public static readonly string SERVICE_JAR_NAME;
        /// <summary>
        /// The path starts with a backslash because LoadDefaults appends it directly to the common
        /// application data folder path.
        /// </summary>
        public static readonly string SERVER_DATABASE_PATH;
        #endregion

        #region Properties

        public ServerSettings ServerSettings { get => _serverSettings; set => SetProperty(ref _serverSettings, value); }
        public ServerSettings CurrentServerSettings { get => _currentServerSettings; set => SetProperty(ref _currentServerSettings, value); }
        public ObservableCollection<String> CertificateList { get => _certificateList; set => SetProperty(ref _certificateList, value); }
        public ObservableCollection<DatabaseSetting> DatabaseList { get => _databaseList; set => SetProperty(ref _databaseList, value); }
        public DatabaseSetting SelectedDatabase { get => _selectedDatabase; set => SetProperty(ref _selectedDatabase, value); }
        public DatabaseSetting CurrentDatabase { get => _currentDatabase; set => SetProperty(ref _currentDatabase, value); }

        public EmailSettings EmailSettings { get => _emailSettings; set => SetProperty(ref _emailSettings, value); }
        public EmailSettings CurrentEmailSettings { get => _currentEmailSettings; set => SetProperty(ref _currentEmailSettings, value); }
        public RestoreSettings RestoreSettings { get => _restoreSettings; set => SetProperty(ref _restoreSettings, value); }
        public RestoreSettings CurrentRestoreSettings { get => _currentRestoreSettings; set => SetProperty(ref _currentRestoreSettings, value); }
        #endregion

        #region Constructors
        /// <summary>
        /// Runs once, before the class is first used, so the logger, names and registry path are
        /// set before any instance method reads them.
        /// </summary>
        static SettingsManager()
        {
            _logger = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            SERVICE_EXE_NAME = ApplicationConfig.SERVICE_NAME + ".exe";
            SERVICE_JAR_NAME = ApplicationConfig.SERVICE_NAME + ".jar";
            SERVER_DATABASE_PATH = "\\" + ApplicationConfig.APPLICATION_NAME + "\\Databases\\Server\\" + ApplicationConfig.APPLICATION_NAME + "Db.db";

            // Registry.GetValue and SetValue take the full key name, including the root hive, so
            // this single string identifies the service's Parameters subkey.
            RegKey = IntPtr.Size == 8 ? "HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\" + ApplicationConfig.SERVICE_NAME + "\\Parameters" : RegKey = "HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\" + ApplicationConfig.SERVICE_NAME + "\\Parameters";
        }

        /// <summary>
        /// Loading defaults here means every bound property is non-null as soon as the object
        /// exists; reading the registry needs a separate call to LoadCurrentSettings.
        /// </summary>
        public SettingsManager()
        {
            LoadDefaults();
        }
        #endregion

        #region Private Methods
        public static string RegKey { get; }

        /// <summary>
        /// Returns null when the AppParameters value is missing; otherwise each space-separated
        /// token becomes a dictionary entry. For example, -Dncheck.port="8443" gives the key
        /// -Dncheck.port with the value 8443. A token with no '=', such as -Xrs, is stored with a
        /// null value. A key that appears twice makes Add throw, and the exception reaches the
        /// caller.
        /// </summary>
        private Dictionary<string, string> LoadAppParameters()
        {
            var keyValue = Registry.GetValue(RegKey, "AppParameters", null);

            if (keyValue != null)
            {
                var AppParameterList = new Dictionary<string, string>();
                AppParameterList.Clear();

                var appParameterArray = split(keyValue.ToString());

                foreach (var appParameter in appParameterArray)
                {
                    // The limit of two means only the first '=' splits the token, so a value that
                    // contains '=' stays whole.
                    var parameterValue = appParameter.Split(new char[] { '=' }, 2);

                    if (parameterValue != null)
                    {
                        // "a=" still passes here and stores an empty string, whereas "a" falls
                        // through to the null-value branch below.
                        if (parameterValue.Length > 1 && !string.IsNullOrWhiteSpace(parameterValue[0]) && parameterValue[1] != null)
                        {
                            var parameter = parameterValue[0].Trim();
                            // Only the surrounding double quotes are removed, not spaces, so a
                            // quoted value keeps its inner spaces.
                            var value = parameterValue[1].Trim(new char[] { '"' });
                            if (!string.IsNullOrEmpty(parameter)) AppParameterList.Add(parameter, value);
                        }
                        else if (parameterValue.Length > 0 && !string.IsNullOrWhiteSpace(parameterValue[0]))
                        {
                            var parameter = parameterValue[0].Trim();
                            // A null value is written back by SaveSettings as a bare key with no
                            // '=', so flags like this survive a save.
                            AppParameterList.Add(parameter, null);
                        }
                    }
                }

                return AppParameterList;
            }

            return null;
        }

        /// <summary>
        /// LoadDefaults replaces every settings object first, so any unsaved edits are lost and
        /// each Current* value starts from a default (port 8443, database HSQL) until a recognised
        /// key overrides it. Keys not listed in the switch are ignored here, but SaveSettings
        /// re-reads and keeps them.
        /// </summary>
        private void LoadServerSettings()
        {
            //Load Defaults first
            LoadDefaults();

            var appParameters = LoadAppParameters();

            if (appParameters != null)
            {
                foreach (var parameter in appParameters)
                {
                    switch (parameter.Key)
                    {
                        case "-Dncheck.port":
                            int port = 0;
                            // When parsing fails the port stays 0, and the check below keeps the
                            // default; "abc" or "-1" therefore leaves 8443 in place.
                            int.TryParse(parameter.Value, out port);
                            if (port > 0) CurrentServerSettings.Port = port;
                            break;
                        case "-Dncheck.keystore":
                            if (parameter.Value != null) CurrentServerSettings.KeystoreFile = parameter.Value;
                            break;
                        case "-Dncheck.keystore.password":
                            if (parameter.Value != null) CurrentServerSettings.KeystorePassword = parameter.Value;
                            break;
                        case "-Dncheck.keystore.alias":
                            if (parameter.Value != null) CurrentServerSettings.SSLKeyAlias = parameter.Value;
                            break;
                        case "-Dsocial.quickbook.client-secret":
                            if (parameter.Value != null) CurrentServerSettings.QuickBookSecret = parameter.Value;
                            break;
                        case "-Dsocial.quickbook.client-id":
                            if (parameter.Value != null) CurrentServerSettings.QuickbookClientId = parameter.Value;
                            break;
                        case "-Dncheck.database":
                            // This name is what LoadCurrentSettings uses to find the matching
                            // entry in DatabaseList.
                            if (parameter.Value != null) CurrentDatabase.Name = parameter.Value;
                            break;
                        case "-Dncheck.database.name":
                            if (!string.IsNullOrWhiteSpace(parameter.Value)) CurrentDatabase.DbSchemaName = parameter.Value;
                            break;
                        case "-Dncheck.database.filename":
                            if (!string.IsNullOrWhiteSpace(parameter.Value)) CurrentDatabase.DatabaseFileName = parameter.Value;
                            break;
                        case "-Dncheck.database.server":
                            if (!string.IsNullOrWhiteSpace(parameter.Value)) CurrentDatabase.DbServerName = parameter.Value;
                            break;
                        case "-Dncheck.database.port":
                            int dbPort = 0;
                            int.TryParse(parameter.Value, out dbPort);
                            if (dbPort > 0) CurrentDatabase.DbPort = dbPort;
                            break;
                        case "-Dncheck.database.user":
                            // This is the only case without a null check, so a bare key with no
                            // value clears the user name.
                            CurrentDatabase.DbUserName = parameter.Value;
                            break;
                        case "-Dncheck.database.password":
                            if (parameter.Value != null) CurrentDatabase.DbPassword = parameter.Value;
                            break;
                        case "-Dncheck.database.backupfilename":
                            if (parameter.Value != null) CurrentRestoreSettings.BackupFileName = parameter.Value;
                            break;
                        case "-Dncheck.database.backupfilepassword":
                            if (parameter.Value != null) CurrentRestoreSettings.BackupFilePassword = parameter.Value;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Splits on spaces that are outside double quotes and keeps the quotes in each token. For
        /// example, a="x y" b gives [a="x y", b]. Consecutive spaces yield empty tokens, and the
        /// last token is always added, so empty input returns one empty string. After an unbalanced
        /// quote, the rest of the string becomes a single token.
        /// </summary>
        private List<string> split(string commandLineLikeString)
        {
            List<string> splitted = new List<string>();
            bool inString = false;
            string curr = string.Empty;

            foreach (char c in commandLineLikeString.ToCharArray())
            {
                if (c == '"')
                    inString = !inString;

                if (c == ' ' && !inString)
                {
                    splitted.Add(curr);
                    curr = string.Empty;
                }
                else
                {
                    curr += c.ToString();
                }
            }

            // Adds the text after the last space; without this line the final parameter would be
            // dropped.
            splitted.Add(curr);            
            return splitted;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Creates fresh instances for every collection and settings object, so bindings see new
        /// references. Only the first database entry gets a file path, built from the common
        /// application data folder and SERVER_DATABASE_PATH. The other four entries get localhost
        /// and a port.
        /// </summary>
        public void LoadDefaults()
        {
            _logger.Info("Loading default settings");

            DatabaseList = new ObservableCollection<DatabaseSetting>(new List<DatabaseSetting>()
            {
                new DatabaseSetting() { Name= "HSQL", DatabaseFileName = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + SERVER_DATABASE_PATH },
                new DatabaseSetting(){ Name = "MYSql", DbServerName = "localhost", DbPort =3306 },
                new DatabaseSetting(){ Name = "MSSql", DbServerName = "localhost", DbPort =1433 },
                new DatabaseSetting(){ Name = "Oracle", DbServerName = "localhost", DbPort =1521 },
                new DatabaseSetting(){ Name = "MariaDB", DbServerName = "localhost", DbPort =3306 }
            });

            CertificateList = new ObservableCollection<string>();
            CurrentEmailSettings = new EmailSettings();
            // The default name "HSQL" matches the first list entry, so a registry string with no
            // -Dncheck.database key resolves to that entry.
            CurrentDatabase = new DatabaseSetting() { Name = "HSQL" };
            CurrentServerSettings = new ServerSettings() { Port = 8443 };
            CurrentRestoreSettings = new RestoreSettings();

            // SelectedDatabase is the same instance as the list entry, so editing it changes
            // DatabaseList[0] as well.
            SelectedDatabase = DatabaseList[0];
            EmailSettings = new EmailSettings();
            ServerSettings = new ServerSettings();
            RestoreSettings = new RestoreSettings();
        }

        /// <summary>
        /// Must run after construction for the registry values to appear in the editable objects.
        /// The database entry is found by an exact, case-sensitive name match, while SaveSettings
        /// compares names case-insensitively.
        /// </summary>
        public void LoadCurrentSettings()
        {
            _logger.Info("Loading current settings");

            //Load server, database and restore settings from the app parameters on top of the defaults
            LoadServerSettings();

            //Load Database Configuration to Database
            SelectedDatabase = DatabaseList.FirstOrDefault(a => a.Name == CurrentDatabase.Name);

            // The password is not copied, so the editable entry keeps whatever password it had.
            // SaveSettings then falls back to CurrentDatabase.DbPassword whenever that is blank.
            if (SelectedDatabase != null)
            {
                SelectedDatabase.DbServerName = CurrentDatabase.DbServerName;
                SelectedDatabase.DatabaseFileName = CurrentDatabase.DatabaseFileName;
                SelectedDatabase.DbSchemaName = CurrentDatabase.DbSchemaName;
                SelectedDatabase.DbPort = CurrentDatabase.DbPort;
                SelectedDatabase.DbUserName = CurrentDatabase.DbUserName;
            }
            else
            {
                // If the stored name matches no entry, the first entry is selected with its
                // default values and the registry's database fields are not applied to it.
                SelectedDatabase = DatabaseList[0];
            }


            // KeystorePassword and QuickBookSecret are left out, so they stay empty in the
            // editable copy; leaving them empty on save keeps the stored values.
            ServerSettings = new ServerSettings()
            {
                KeystoreFile = CurrentServerSettings.KeystoreFile,
                SSLKeyAlias = CurrentServerSettings.SSLKeyAlias,
                Port = CurrentServerSettings.Port,
                QuickbookClientId = CurrentServerSettings.QuickbookClientId,
            };

            CertificateList = new ObservableCollection<string>();

            // The backup password is likewise left out and is taken from CurrentRestoreSettings on
            // save when blank.
            RestoreSettings = new RestoreSettings()
            {
                BackupFileName = CurrentRestoreSettings.BackupFileName
            };
        }

        /// <summary>
        /// Re-reads the registry so that keys this class does not manage are written back
        /// unchanged, then overwrites the managed keys. Any exception in the main block is logged
        /// and makes the method return false. Firewall failures are only logged and do not change
        /// the result.
        /// </summary>
        public bool SaveSettings()
        {
            var success = true;
            try
            {
                var appParameters = LoadAppParameters() ?? new Dictionary<string, string>();

                string oldPort;
                appParameters.TryGetValue("-Dncheck.port", out oldPort);
                // If no port was stored, oldPort is null and the port counts as changed. For
                // example, stored "8443" and a new port of 9443 gives changed = true.
                var changed = !ServerSettings.Port.ToString().Equals(oldPort);

                appParameters["-Dncheck.port"] = ServerSettings.Port.ToString();
                appParameters["-Dncheck.keystore"] = ServerSettings.KeystoreFile;
                // A blank field means "keep the current value"; the same pattern is used for every
                // password and secret below.
                appParameters["-Dncheck.keystore.password"] = string.IsNullOrWhiteSpace(ServerSettings.KeystorePassword) ? CurrentServerSettings.KeystorePassword : ServerSettings.KeystorePassword;
                appParameters["-Dncheck.keystore.alias"] = ServerSettings.SSLKeyAlias;

                appParameters["-Dsocial.quickbook.client-secret"] = string.IsNullOrWhiteSpace(ServerSettings.QuickBookSecret) ? CurrentServerSettings.QuickBookSecret : ServerSettings.QuickBookSecret;
                appParameters["-Dsocial.quickbook.client-id"] = ServerSettings.QuickbookClientId;

                // A null selection falls back to the first entry, so the branches below never see
                // a null SelectedDatabase.
                if (SelectedDatabase == null) SelectedDatabase = DatabaseList[0];

                if (SelectedDatabase.Name.Equals("HSQL", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Builds a file URL from the database file path, appending ?key= with the
                    // editable password, or else the loaded one. When both are blank, no suffix is
                    // added. The user name and password keys are set empty for this kind.
                    appParameters["-Dspring.datasource.url"] = "jdbc:hsqldb:file:" + SelectedDatabase.DatabaseFileName + (string.IsNullOrWhiteSpace(SelectedDatabase.DbPassword) ? (string.IsNullOrWhiteSpace(CurrentDatabase.DbPassword)?"" : ("?key=" + CurrentDatabase.DbPassword)) : ("?key=" + SelectedDatabase.DbPassword));
                    appParameters["-Dspring.datasource.username"] = "";
                    appParameters["-Dspring.datasource.password"] = "";
                }
                else if (SelectedDatabase.Name.Equals("MSSql", StringComparison.InvariantCultureIgnoreCase))
                {
                    // This URL contains only the server name, with no port, and the schema name
                    // loses its extension and any directory part; for example, data.db becomes
                    // data.
                    appParameters["-Dspring.datasource.url"] = "jdbc:sqlserver://" + SelectedDatabase.DbServerName + ";databasename=" + Path.GetFileNameWithoutExtension(SelectedDatabase.DbSchemaName);
                    appParameters["-Dspring.datasource.username"] = SelectedDatabase.DbUserName;
                    appParameters["-Dspring.datasource.password"] = string.IsNullOrWhiteSpace(SelectedDatabase.DbPassword) ? CurrentDatabase.DbPassword : SelectedDatabase.DbPassword;
                }
                else if (SelectedDatabase.Name.Equals("Oracle", StringComparison.InvariantCultureIgnoreCase))
                {
                    // This kind also sets a validation query key, and the URL takes the form
                    // host:port/schema.
                    appParameters["-Dspring.datasource.url"] = "jdbc:oracle:thin:@" + SelectedDatabase.DbServerName + ":" + SelectedDatabase.DbPort + "/" + Path.GetFileNameWithoutExtension(SelectedDatabase.DbSchemaName);
                    appParameters["-Dspring.datasource.validationQuery"] = "SELECT 1 FROM dual";
                    appParameters["-Dspring.datasource.username"] = SelectedDatabase.DbUserName;
                    appParameters["-Dspring.datasource.password"] = string.IsNullOrWhiteSpace(SelectedDatabase.DbPassword) ? CurrentDatabase.DbPassword : SelectedDatabase.DbPassword;
                }
                else if (SelectedDatabase.Name.Equals("MariaDB", StringComparison.InvariantCultureIgnoreCase))
                {
                    appParameters["-Dspring.datasource.url"] = "jdbc:mariadb://" + SelectedDatabase.DbServerName + ":" + SelectedDatabase.DbPort + "/" + Path.GetFileNameWithoutExtension(SelectedDatabase.DbSchemaName) + "?useUnicode=yes&characterEncoding=UTF-8&serverTimezone=UTC&useLegacyDatetimeCode=false&useSSL=false";
                    appParameters["-Dspring.datasource.username"] = SelectedDatabase.DbUserName;
                    appParameters["-Dspring.datasource.password"] = string.IsNullOrWhiteSpace(SelectedDatabase.DbPassword) ? CurrentDatabase.DbPassword : SelectedDatabase.DbPassword;
                }
                else
                {
                    // The final branch handles "MYSql" and any other name that is not matched
                    // above.
                    appParameters["-Dspring.datasource.url"] = "jdbc:mysql://" + SelectedDatabase.DbServerName + ":" + SelectedDatabase.DbPort + "/" + Path.GetFileNameWithoutExtension(SelectedDatabase.DbSchemaName) + "?useUnicode=yes&characterEncoding=UTF-8&serverTimezone=UTC&useLegacyDatetimeCode=false&useSSL=false";
                    appParameters["-Dspring.datasource.username"] = SelectedDatabase.DbUserName;
                    appParameters["-Dspring.datasource.password"] = string.IsNullOrWhiteSpace(SelectedDatabase.DbPassword) ? CurrentDatabase.DbPassword : SelectedDatabase.DbPassword;
                }

                // The raw fields are stored as well as the URL so that LoadServerSettings can read
                // them back into CurrentDatabase.
                appParameters["-Dncheck.database"] = SelectedDatabase.Name;
                appParameters["-Dncheck.database.filename"] = SelectedDatabase.DatabaseFileName;
                appParameters["-Dncheck.database.name"] = SelectedDatabase.DbSchemaName;
                appParameters["-Dncheck.database.server"] = SelectedDatabase.DbServerName;
                appParameters["-Dncheck.database.port"] = SelectedDatabase.DbPort.ToString();
                appParameters["-Dncheck.database.user"] = SelectedDatabase.DbUserName;
                appParameters["-Dncheck.database.password"] = string.IsNullOrWhiteSpace(SelectedDatabase.DbPassword) ? CurrentDatabase.DbPassword : SelectedDatabase.DbPassword;

                appParameters["-Dncheck.database.backupfilename"] = RestoreSettings.BackupFileName;
                appParameters["-Dncheck.database.backupfilepassword"] = string.IsNullOrWhiteSpace(RestoreSettings.BackupFilePassword) ? CurrentRestoreSettings.BackupFilePassword : RestoreSettings.BackupFilePassword;

                // Writes all keys that start with -D first, then the rest, separated by spaces.
                // Each value is wrapped in double quotes and a null value becomes a bare key. For
                // example, {-Dncheck.port: 8443, -Xrs: null} gives -Dncheck.port="8443" -Xrs
                // followed by a space. That trailing space becomes an empty token when parsed, and
                // LoadAppParameters skips it.
                var envphome = string.Format("{0} {1}", string.Join(" ", appParameters.Where(x => x.Key != null && x.Key.StartsWith("-D", StringComparison.InvariantCultureIgnoreCase)).Select(x => x.Key + (x.Value == null ? "" : "=\"" + x.Value + "\"")).ToArray()), string.Join(" ", appParameters.Where(x => x.Key != null && !x.Key.StartsWith("-D", StringComparison.InvariantCultureIgnoreCase)).Select(x => x.Key + (x.Value == null ? "" : "=\"" + x.Value + "\"")).ToArray()));

                Registry.SetValue(RegKey, "AppParameters", envphome);

                // The firewall is only touched when the port text differs from the stored one.
                if (changed)
                {
                    //Remove old rule and add new
                    try
                    {
                        var firewallPolicy = (INetFwPolicy2)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwPolicy2"));
                        firewallPolicy.Rules.Remove("NCheck Server rule");
                    }
                    catch (Exception e)
                    {
                        _logger.Error(e);
                    }
                    try
                    {
                        var firewallRule = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWRule"));
                        firewallRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                        firewallRule.Description = "All NCheck Server access from out side.";
                        firewallRule.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
                        firewallRule.Enabled = true;
                        firewallRule.InterfaceTypes = "All";
                        // Protocol number 6 is TCP, so the rule opens only the configured TCP port
                        // for inbound traffic.
                        firewallRule.Protocol = 6;
                        firewallRule.LocalPorts = ServerSettings.Port.ToString();
                        firewallRule.Name = "NCheck Server rule";

                        var firewallPolicy = (INetFwPolicy2)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwPolicy2"));
                        firewallPolicy.Rules.Add(firewallRule);
                    }
                    catch (Exception e)
                    {
                        _logger.Error(e);
                    }
                }

                // Reloading makes the Current* objects match what was just written, and it clears
                // the password fields in the editable copies again.
                LoadCurrentSettings();

            }
            catch (Exception e)
            {
                _logger.Error(e);
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Reads CurrentVersion under the Java Runtime Environment key in HKEY_LOCAL_MACHINE, then
        /// returns the JavaHome value of that version's subkey. A missing key or value causes an
        /// exception, which is logged, and null is returned.
        /// </summary>
        public static string findJavaw()
        {
            try
            {
                string javaKey = "SOFTWARE\\JavaSoft\\Java Runtime Environment\\";
                using (Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(javaKey))
                {
                    string currentVersion = rk.GetValue("CurrentVersion").ToString();
                    using (Microsoft.Win32.RegistryKey key = rk.OpenSubKey(currentVersion))
                    {
                        return key.GetValue("JavaHome").ToString();
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }

            return null;
        }

        /// <summary>
        /// Uses DatabaseSetting's own Equals to compare the loaded database with the edited one.
        /// </summary>
        public bool IsDatabaseChanged()
        {
            return !CurrentDatabase.Equals(SelectedDatabase);
        }

        public bool IsEmailChanged()
        {
            // EmailSettings and CurrentEmailSettings are only ever set here as fresh instances in
            // LoadDefaults; the result depends on EmailSettings' Equals.
            return !EmailSettings.Equals(CurrentEmailSettings);
        }

        public bool IsRestotreChanged()
        {
            // Compares the edited restore settings with the loaded ones using RestoreSettings'
            // Equals.
            return !RestoreSettings.Equals(CurrentRestoreSettings);
        }
        #endregion
    }
}
