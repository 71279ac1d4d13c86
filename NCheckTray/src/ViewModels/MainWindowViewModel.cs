/*
 * Backs the settings window: its commands edit a shared SettingsManager and the save flow applies
 * those edits. SettingsManager holds pairs of edited and current values
 * (SelectedDatabase/CurrentDatabase, RestoreSettings/CurrentRestoreSettings), and comparing each
 * pair decides which passwords are required and what work saving does. Saving runs ValidateData
 * first. For a database named "HSQL" it then fixes the file path and may re-encrypt by stopping
 * the service and running a Java process. Next it copies a chosen backup into the application-data
 * folder, saves the settings, and restarts the service. IsBussy is raised around the service
 * waits.
 */
using log4net;
using MaterialDesignThemes.Wpf;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Resources;
using NCheck.Core.Util;
using NCheck.Core.Util.Server;
using NCheck.Core.Util.URLUtils;
using NCheckTray.Views;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;



namespace NCheckTray.ViewModels
{
    public class MainWindowViewModel : BindableBase
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public MainWindowViewModel()
        {
            this.SaveSettingsCommand = new DelegateCommand(this.SaveSettingsImpl);
            this.CancelCommand = new DelegateCommand(this.CancelImpl);
            this.LoadDefaultCommand = new DelegateCommand(this.LoadDefaultImpl);
            this.OpenKeyFileCommand = new DelegateCommand(this.OpenKeyFileImpl);
            this.OpenDbFileCommand = new DelegateCommand(this.OpenDbFileImpl);
            this.ClearRestoreInfoCommand = new DelegateCommand(this.ClearRestoreInfo);
            this.RefreshFriendlyNameCommand = new DelegateCommand(this.RefreshFriendlyNameImpl);
            this.OpenBackupFileCommand = new DelegateCommand(this.OpenBackupFileCommandImpl);

            // Goes through the property so SetProperty raises a change notice before the settings
            // are loaded.
            this.SettingsManager = new SettingsManager();
            SettingsManager.LoadCurrentSettings();

            try
            {
                // Drops a stored backup name whose application-data copy is gone. The window then
                // opens with no backup selected. A null path (empty name) skips the check.
                string bkPath = this.GetBackupCopyPath(this._settingsManager.RestoreSettings.BackupFileName);

                if (!String.IsNullOrWhiteSpace(bkPath) && !File.Exists(bkPath))
                {
                    this._settingsManager.RestoreSettings.BackupFileName = string.Empty;
                }

            }
            catch (Exception e)
            {
                Log.Error("Invalid backup file path", e);
            }
        }

        /// <summary>
        /// Clears only the file name. The backup password and other restore fields are left as they
        /// are.
        /// </summary>
        private void ClearRestoreInfo()
        {
            try
            {
                SettingsManager.RestoreSettings.BackupFileName = "";
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Maps a backup source to its copy under CommonApplicationData. Only the base file name is
        /// kept and ".bkup" is added, so "D:\x\site.zip" becomes
        /// "&lt;CommonApplicationData&gt;\&lt;APPLICATION_NAME&gt;\Databases\Server\site.bkup".
        /// Returns null for a blank source, for a blank base name such as ".zip", or when Path
        /// throws.
        /// </summary>
        private string GetBackupCopyPath(string bkSource)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(bkSource))
                {
                    string appName = ApplicationConfig.APPLICATION_NAME;
                    var bkName = Path.GetFileNameWithoutExtension(bkSource);
                    if (!string.IsNullOrWhiteSpace(bkName))
                    {
                        var bkPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), appName + "\\Databases\\Server", bkName + ".bkup");
                        return bkPath;
                    }
                }
            }
            catch(Exception e)
            {
                Log.Error("Invalid backup file path", e);
            }
            return null;
        }

        public ICommand SaveSettingsCommand { get; private set; }

        /// <summary>
        /// Runs every check and joins the failing messages with CRLF, so one message box lists all
        /// problems. Returns false only if at least one check failed.
        /// </summary>
        private bool ValidateData()
        {
            string errorList = string.Empty;
            if (_settingsManager.SelectedDatabase.Name.Equals("HSQL", StringComparison.InvariantCultureIgnoreCase))
            {
                if (string.IsNullOrWhiteSpace(_settingsManager.SelectedDatabase.DatabaseFileName))
                {
                    errorList += Resource.InvalidDatabaseFile_Str + "\r\n";
                    Log.Error("Invalid database path");
                }
                else
                {
                    // Creates the database folder as a side effect, even if later checks fail and
                    // nothing is saved.
                    var dbFileDir = Path.GetDirectoryName(_settingsManager.SelectedDatabase.DatabaseFileName);
                    if (!System.IO.Directory.Exists(dbFileDir))
                    {
                        System.IO.Directory.CreateDirectory(dbFileDir);
                    }
                }
            }
            else
            {
                // The server port and all database-server fields are checked only when the
                // selected database is not the HSQL one. Valid ports are 1 to 65535.
                if (_settingsManager.ServerSettings.Port <= 0 || _settingsManager.ServerSettings.Port > 65535)
                {
                    errorList += Resource.InvalidServerPort_Str + "\r\n";
                    Log.Error("Invalid server port");
                }

                if (string.IsNullOrWhiteSpace(_settingsManager.SelectedDatabase.DbServerName))
                {
                    errorList += Resource.InvalidDatabaseServer_Str + "\r\n";
                    Log.Error("Invalid database server");
                }

                if (string.IsNullOrWhiteSpace(_settingsManager.SelectedDatabase.DbSchemaName))
                {
                    errorList += Resource.InvalidDatabaseSchemaName_Str + "\r\n";
                    Log.Error("Invalid database schema name");
                }

                if (_settingsManager.SelectedDatabase.DbPort <= 0 || _settingsManager.SelectedDatabase.DbPort > 65535)
                {
                    errorList += Resource.InvalidDatabaseServerPort_Str + "\r\n";
                    Log.Error("Invalid database server port");
                }

                if (string.IsNullOrWhiteSpace(_settingsManager.SelectedDatabase.DbUserName))
                {
                    errorList += Resource.InvalidDatabaseUserName_Str + "\r\n";
                    Log.Error("Invalid database user name");
                }
            }

            // A password is demanded only when the selected database settings do not equal the
            // current ones. Re-saving the same database needs none.
            if (!_settingsManager.SelectedDatabase.Equals(_settingsManager.CurrentDatabase) && string.IsNullOrWhiteSpace(_settingsManager.SelectedDatabase.DbPassword))
            {
                errorList += Resource.DatabasePasswordShouldBeGivenInChangingDatabase_Str + "\r\n";
                Log.Error("Invalid database user password. Database password should be given in changing database.");
            }

            // A backup password is needed only when a backup is named and the restore settings
            // differ from the current ones.
            if (!string.IsNullOrWhiteSpace(_settingsManager.RestoreSettings.BackupFileName) && !_settingsManager.RestoreSettings.Equals(_settingsManager.CurrentRestoreSettings)
                && string.IsNullOrWhiteSpace(_settingsManager.RestoreSettings.BackupFilePassword))
            {
                errorList += Resource.InvalidBackupFilePassword_Str + "\r\n";
                Log.Error("Invalid backup file password");
            }

            // Once a mail host is entered, a user name becomes mandatory. An empty host skips the
            // check.
            if (!string.IsNullOrWhiteSpace(_settingsManager.EmailSettings.MailHost) && string.IsNullOrWhiteSpace(_settingsManager.EmailSettings.MailUserName))
            {
                errorList += Resource.InvalidEmailUserName_Str + "\r\n";
                Log.Error("Invalid email user name");
            }

            if (!string.IsNullOrEmpty(errorList))
            {
                Log.Error("Error has occured when validating data");
                MessageBox.Show(errorList, Resource.InvalidData_Str);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs on the UI thread as an async command. Every early return leaves the settings
        /// unsaved and the window open.
        /// </summary>
        private async void SaveSettingsImpl()
        {
            // Validate data
            if (!ValidateData())
            {
                return;
            }

            if (_settingsManager.SelectedDatabase.Name.Equals("HSQL", StringComparison.InvariantCultureIgnoreCase))
            {

                if (string.IsNullOrWhiteSpace(_settingsManager.SelectedDatabase.DatabaseFileName))
                {
                    MessageBox.Show(Resource.DatabaseFileNameIsEmpty_Str, Resource.DatabaseFile_Str,
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                // A different database file gets its path made absolute against the current
                // directory, so "data\a.db" run from C:\App becomes C:\App\data\a.db.
                if (!_settingsManager.SelectedDatabase.Equals(_settingsManager.CurrentDatabase))
                {
                    string ldFilename = null;
                    try
                    {
                        ldFilename = Path.GetFullPath(_settingsManager.SelectedDatabase.DatabaseFileName);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(Resource.InvalidFilePath_Str, Resource.DatabaseFile_Str,
                       MessageBoxButton.OK, MessageBoxImage.Hand);
                        Log.Error(ex);
                        return;
                    }

                    if (string.IsNullOrWhiteSpace(_settingsManager.SelectedDatabase.DbPassword))
                    {
                        MessageBox.Show(Resource.DatabaseEncryptionPasswordIsEmpty_Str, Resource.EncryptionPassword_Str,
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }

                    _settingsManager.SelectedDatabase.DatabaseFileName = ldFilename;
                    _settingsManager.SelectedDatabase.DbPassword = _settingsManager.SelectedDatabase.DbPassword;
                }
                else
                {
                    // Keeping the same database requires a stored current password. Re-encryption
                    // then happens only when a new password is typed and the user answers Yes.
                    if (string.IsNullOrEmpty(_settingsManager.CurrentDatabase.DbPassword))
                    {
                        MessageBox.Show(Resource.ExistingDatabaseEncryptionPasswordError_Str,
                            Resource.EncryptionPassword_Str,
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }

                    if (!string.IsNullOrEmpty(_settingsManager.CurrentDatabase.DbPassword)
                        && !string.IsNullOrWhiteSpace(_settingsManager.SelectedDatabase.DbPassword) &&
                            MessageBox.Show(Resource.ChangeDatabaseEnryptionPasswordConfirmation_Str, Resource.DatabaseEncryptionLowerCase_Str,
                        MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes)
                    {
                        // The dialog collects the current password, which becomes the old key for
                        // re-encryption.
                        PasswordDialog pd = new PasswordDialog();
                        pd.Owner = Application.Current.MainWindow;

                        if (pd.ShowDialog() == false || string.IsNullOrWhiteSpace(pd.Password))
                        {
                            MessageBox.Show(Resource.CurrentEncryptionPasswordIsInvalid_Str, Resource.Error_Str,
                                 MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }
                        if (string.IsNullOrWhiteSpace(pd.Password))
                        {
                            MessageBox.Show(Resource.CurrentEncryptionPasswordIsInvalid_Str, Resource.Error_Str,
                                 MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }

                        // The service is stopped on a worker thread, waiting up to 20 s, before
                        // the database file is re-encrypted. If it does not stop, the flow aborts.
                        IsBussy = true;
                        if (!await Task.Run(() =>
                        {
                            return TryStopService(20);
                        }))
                        {
                            MessageBox.Show(Resource.StopTheServiceAndTryAgain_Str, Resource.Error_Str,
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                            IsBussy = false;
                            return;
                        }

                        IsBussy = false;

                        // The new key is the typed SelectedDatabase.DbPassword. A failed
                        // conversion has already shown its own message, so this branch just
                        // returns.
                        if (!SetSqliteEncryption("jdbc:hsql:file:" + _settingsManager.SelectedDatabase.DatabaseFileName, pd.Password, _settingsManager.SelectedDatabase.DbPassword))
                        {
                            return;
                        }
                    }
                }
            }


            if (!string.IsNullOrWhiteSpace(this._settingsManager.RestoreSettings.BackupFileName))
            {
                var bkPath = GetBackupCopyPath(this._settingsManager.RestoreSettings.BackupFileName);
                // Copies the backup again when the restore settings changed or the
                // application-data copy is missing. The copy overwrites any existing file.
                if (!_settingsManager.RestoreSettings.Equals(_settingsManager.CurrentRestoreSettings) || !File.Exists(bkPath))
                {
                    bool fileCopied = false;
                    try
                    {

                        if (!string.IsNullOrWhiteSpace(bkPath))
                        {
                            if (File.Exists(_settingsManager.RestoreSettings.BackupFileName))
                            {
                                File.Copy(_settingsManager.RestoreSettings.BackupFileName, bkPath, true);
                                fileCopied = true;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Error("Restore backup configuration failed.", e);
                    }

                    // fileCopied stays false when bkPath is null, the source file does not exist,
                    // or the copy throws. Each of these aborts before SaveSettings.
                    if (!fileCopied)
                    {
                        Log.Error("Error in restore backup configuration.");
                        MessageBox.Show(Resource.ErrorInRestoreBackupConfiguration_Str, Resource.Error_Str,
                                     MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }
            }


            string msg = Resource.ConfigurationSavedSuccessfullyInfo_Str;
            bool close = false;
            // The settings are written before the service is touched. A failed stop therefore
            // leaves them saved and shows the stop-the-service message without closing.
            if (!_settingsManager.SaveSettings())
            {
                msg = Resource.SavingConfigurationFailed_Str;
                Log.Error("Saving configuration failed");
            }
            else
            {
                try
                {
                    IsBussy = true;
                    if (await Task.Run(() =>
                    {
                        return TryStopService(20);
                    }))
                    {
                        // A 5 s pause separates the stop from the start. The start result is not
                        // checked, so close becomes true once the stop succeeded.
                        System.Threading.Thread.Sleep(5000);
                        await Task.Run(() =>
                        {
                            return TryStartService(20);
                        });
                    }
                    else
                    {
                        IsBussy = false;
                        MessageBox.Show(Resource.StopTheServiceAndTryAgain_Str, Resource.Error_Str,
                                    MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }

                    IsBussy = false;
                    close = true;
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }

            }

            try
            {
                var messageBox = new NCheckTray.Views.MessageWindow();
                messageBox.DataContext = new MessageWindowViewModel { Message = msg };

                // The result goes into the DialogHost named "RootDialog". The main window closes
                // only after that dialog is dismissed, and only when the save and the service stop
                // both succeeded.
                var result = await DialogHost.Show(messageBox, "RootDialog", ClosingEventHandler);
                if (close) Application.Current.MainWindow.Close();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Runs the Java service code with the "encryptdb" command. The classpath is the
        /// NCheckService folder and its lib jars under the current directory, followed by the
        /// quoted URL, old key and new key. It waits without a time limit; only exit code 0 counts
        /// as success, and any other code or exception shows the failure message.
        /// </summary>
        private bool SetSqliteEncryption(String url, string oldKey, string newKey)
        {
            try
            {
                System.Diagnostics.Process proc = System.Diagnostics.Process.Start
                                ("java.exe",
                                 "-classpath \""+ System.Environment.CurrentDirectory + "\\NCheckService;" + System.Environment.CurrentDirectory + "\\NCheckService\\lib\\*\" " +
                                    "com.neurotec.ncheck.BioattendanceApplication" + " " +
                                    "encryptdb" + " " +
                                    QuoteArgument(url) + " " +
                                    QuoteArgument(oldKey) + " " +
                                    QuoteArgument(newKey)
                     );

                proc.WaitForExit();
                if (proc.ExitCode == 0)
                    return true;

            }
            catch (Exception e)
            {
                Log.Error(e);
            }

            MessageBox.Show(Resource.SettingEncryptionWasFailedWithConversionErrors_Str, Resource.DatabaseEncryptionLowerCase_Str);

            return false;
        }

        /// <summary>
        /// Quotes a value by Windows command-line parsing rules. Backslashes stay literal unless a
        /// quote follows. A run of n backslashes before a quote becomes 2n+1, and trailing
        /// backslashes are doubled before the closing quote. For example, a\"b becomes "a\\\"b" and
        /// C:\dir\ becomes "C:\dir\\"; null becomes "".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            var quoted = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value ?? string.Empty)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }

                if (c == '"')
                {
                    quoted.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    quoted.Append('\\', backslashes);
                }

                backslashes = 0;
                quoted.Append(c);
            }

            quoted.Append('\\', backslashes * 2);
            quoted.Append('"');
            return quoted.ToString();
        }

        /// <summary>
        /// Launches SERVICE_EXE_NAME with "start &lt;name&gt;" only if the service is Stopped,
        /// without waiting for that process. It then polls once a second until the status is
        /// Running or waitSec runs out, so 20 gives about 20 polls. An already running service
        /// returns true at once. Any exception, such as an uninstalled service, returns false.
        /// </summary>
        private bool TryStartService(int waitSec)
        {
            try
            {
                var serviceName = ApplicationConfig.SERVICE_NAME;
                var sc = new System.ServiceProcess.ServiceController(serviceName);
                if (sc.Status == System.ServiceProcess.ServiceControllerStatus.Stopped)
                {
                    try
                    {
                        string serviceExeName = SettingsManager.SERVICE_EXE_NAME;

                        // Disposing the Process releases only the handle. The launched program
                        // keeps running.
                        using (Process process = new Process())
                        {
                            process.StartInfo.UseShellExecute = true;
                            process.StartInfo.FileName = serviceExeName;
                            process.StartInfo.Arguments = "start " + serviceName;
                            process.StartInfo.UseShellExecute = false;
                            process.StartInfo.CreateNoWindow = true;
                            process.Start();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex);
                    }
                }

                var endTime = DateTime.Now.AddSeconds(waitSec);
                while (DateTime.Now < endTime)
                {
                    // A new ServiceController is used on each poll because an instance caches its
                    // status until Refresh is called.
                    var sc2 = new System.ServiceProcess.ServiceController(serviceName);
                    if (sc2.Status == System.ServiceProcess.ServiceControllerStatus.Running)
                    {
                        return true;
                    }

                    Thread.Sleep(1000);
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            return false;
        }

        /// <summary>
        /// Mirrors TryStartService: issues "stop &lt;name&gt;" only when the service is Running,
        /// then polls for Stopped. A service that is already stopped returns true on the first
        /// poll.
        /// </summary>
        private bool TryStopService(int waitSec)
        {
            try
            {
                var serviceName = ApplicationConfig.SERVICE_NAME;
                var sc = new System.ServiceProcess.ServiceController(serviceName);
                if (sc.Status == System.ServiceProcess.ServiceControllerStatus.Running)
                {
                    try
                    {
                        string serviceExeName = SettingsManager.SERVICE_EXE_NAME;

                        using (Process process = new Process())
                        {
                            process.StartInfo.UseShellExecute = true;
                            process.StartInfo.FileName = serviceExeName;
                            process.StartInfo.Arguments = "stop " + serviceName;
                            process.StartInfo.UseShellExecute = false;
                            process.StartInfo.CreateNoWindow = true;
                            process.Start();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex);
                    }
                }

                var endTime = DateTime.Now.AddSeconds(waitSec);
                while (DateTime.Now < endTime)
                {
                    var sc2 = new System.ServiceProcess.ServiceController(serviceName);
                    if (sc2.Status == System.ServiceProcess.ServiceControllerStatus.Stopped)
                    {
                        return true;
                    }

                    Thread.Sleep(1000);
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            return false;
        }

        /// <summary>
        /// Passed to DialogHost.Show; closing the message dialog needs no handling.
        /// </summary>
        private void ClosingEventHandler(object sender, DialogClosingEventArgs eventArgs)
        {

        }

        public ICommand OpenBackupFileCommand { get; private set; }

        /// <summary>
        /// Only records the chosen path. Copying to the application-data folder happens on save.
        /// Cancelling the dialog leaves the previous value.
        /// </summary>
        private void OpenBackupFileCommandImpl()
        {
            try
            {
                var dialog = new Microsoft.Win32.OpenFileDialog();
                dialog.Filter = "Zip files (*.zip)|*.zip|All files (*.*)|*.*";
                if (dialog.ShowDialog() == true)
                {
                    _settingsManager.RestoreSettings.BackupFileName = dialog.FileName;
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        public ICommand CancelCommand { get; private set; }

        /// <summary>
        /// Closes without saving.
        /// </summary>
        private void CancelImpl()
        {
            Application.Current.MainWindow.Close();
        }

        public ICommand LoadDefaultCommand { get; private set; }
        public ICommand ClearRestoreInfoCommand { get; private set; }
        public ICommand RefreshFriendlyNameCommand { get; private set; }

        /// <summary>
        /// Replaces values in the manager only. Nothing is written until SaveSettings runs.
        /// </summary>
        private void LoadDefaultImpl()
        {
            SettingsManager.LoadDefaults();
        }

        public ICommand OpenKeyFileCommand { get; private set; }

        private void OpenKeyFileImpl()
        {
            try
            {
                var dialog = new Microsoft.Win32.OpenFileDialog();
                dialog.Filter = "PFX files (*.pfx)|*.pfx";
                if (dialog.ShowDialog() == true)
                {
                    SettingsManager.ServerSettings.KeystoreFile = dialog.FileName;
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        public ICommand OpenDbFileCommand { get; private set; }

        private void OpenDbFileImpl()
        {
            try
            {
                // A save dialog with OverwritePrompt off lets the user name a new or existing .db
                // file without a warning. No file is created here.
                var dialog = new Microsoft.Win32.SaveFileDialog();
                dialog.OverwritePrompt = false;
                dialog.Filter = "Database files (*.db)|*.db";
                if (dialog.ShowDialog() == true)
                {
                    _settingsManager.SelectedDatabase.DatabaseFileName = dialog.FileName;
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        public SettingsManager SettingsManager { get => _settingsManager; set => SetProperty(ref _settingsManager, value); }
        private SettingsManager _settingsManager;

        public bool IsBussy { get => _isBussy; set => SetProperty(ref _isBussy, value); }

        private bool _isBussy;

        /// <summary>
        /// Loads every certificate from the keystore file with its password and lists their
        /// friendly names. Empty names are replaced by a running counter, so "", "web", "" becomes
        /// "1", "web", "2". The list is replaced even when empty, but the SSL alias changes only
        /// when at least one entry exists. A wrong password or missing file shows the exception
        /// text.
        /// </summary>
        private void RefreshFriendlyNameImpl()
        {
            try
            {
                System.Security.Cryptography.X509Certificates.X509Certificate2Collection storeCollection = new System.Security.Cryptography.X509Certificates.X509Certificate2Collection();
                storeCollection.Import(this.SettingsManager.ServerSettings.KeystoreFile, this.SettingsManager.ServerSettings.KeystorePassword,
                    System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.PersistKeySet);
                List<string> ld = new List<string>();
                int ldCounter = 0;
                foreach (var crt in storeCollection)
                {
                    if (crt.FriendlyName != null)
                    {
                        ld.Add(String.IsNullOrEmpty(crt.FriendlyName) ? (++ldCounter).ToString() : crt.FriendlyName);
                    }
                }

                this.SettingsManager.CertificateList = new ObservableCollection<string>(ld);

                if (ld.Count() > 0)
                {
                    this.SettingsManager.ServerSettings.SSLKeyAlias = ld.First();
                }
            }
            catch (Exception e)
            {
                Log.Error("Find certificate alias failed.", e);
                MessageBox.Show(e.Message, "Find certificate alias failed", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        
        /// <summary>
        /// Reads CurrentVersion from the 64-bit HKLM Java Runtime Environment key, then JavaHome
        /// from the subkey of that version. A missing key or value throws.
        /// </summary>
        private string getJavaPath()
        {
            string javaKey = "SOFTWARE\\JavaSoft\\Java Runtime Environment";
            using (Microsoft.Win32.RegistryKey rk = Microsoft.Win32.RegistryKey.OpenBaseKey(
                            Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64).OpenSubKey(javaKey))
            {
                string currentVersion = rk.GetValue("CurrentVersion").ToString();
                using (Microsoft.Win32.RegistryKey key = rk.OpenSubKey(currentVersion))
                {
                    return key.GetValue("JavaHome").ToString();
                }
            }
        }
    }
}
