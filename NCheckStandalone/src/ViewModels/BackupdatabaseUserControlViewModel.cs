/*
 * Collects a destination path and a password, checks them, then asks the data service to copy the
 * database files into a new temporary folder beside the chosen zip path. The request is published
 * on Prism's event aggregator, and the matching response arrives on the UI thread. On success that
 * folder is packed into a password-protected AES-256 zip at the destination. The temporary folder
 * is deleted afterwards whether packing worked or not. The fields req and dbDir carry state from
 * BackUp to the response handler, so a response is only acted on after BackUp has published a
 * request.
 */
using MaterialDesignThemes.Wpf;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Windows.Input;
using Common.UI.EventAggregators;
using System.Reflection;
using Ionic.Zip;
using Microsoft.Win32;
using System.IO;
using System.Linq;

namespace NCheckStandalone.ViewModels
{
    public class BackupdatabaseUserControlViewModel : BindableBase
    {
        /// <summary>
        /// One static logger for the class, keyed by its declaring type.
        /// </summary>
        private static readonly ILogger Logger = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        
        IEventAggregator _EventAggregator;

        private string _password;
        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }

        private string _confirmPassword;
        public string ConfirmPassword
        {
            get { return _confirmPassword; }
            set { SetProperty(ref _confirmPassword, value); }
        }

        private string _backupPath;
        public string BackUpPath
        {
            get { return _backupPath; }
            set { SetProperty(ref _backupPath, value); }
        }

        private string _errorMessage;
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { SetProperty(ref _errorMessage, value); }
        }

        private string _operationStatusMsg;
        public string OperationStatusMsg
        {
            get { return _operationStatusMsg; }
            set { SetProperty(ref _operationStatusMsg, value); }
        }

        /// <summary>
        /// Set true just before the request is published and cleared only in the response handler's
        /// finally block, so it stays true until a matching response comes back.
        /// </summary>
        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }

        private bool _isDataValid;

        public bool IsDataValid
        {
            get { return _isDataValid; }
            set { SetProperty(ref _isDataValid, value); }
        }

        public ICommand PasswordChangedCommand { get; set; }
        public ICommand ConfirmedPasswordChangedCommand { get; set; }
        public ICommand BackupPathChangedCommand { get; set; }
        public ICommand BrowsePathCommand { get; set; }
        public ICommand ApplyCommand { get; set; }
        public ICommand UnLoadedCommand { get; set; }

        public BackupdatabaseUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            IsDataValid = false;

            Logger.Info(nameof(BackupdatabaseUserControlViewModel));
            _EventAggregator = eventAggregator;
            BrowsePathCommand = new DelegateCommand<object>(PutFilePath);
            ApplyCommand = new DelegateCommand(DatabaseBackup);
            UnLoadedCommand = new DelegateCommand(UnLoaded);
            Password = "";
            ConfirmPassword = "";
            // Replies are delivered on the UI thread, so the property setters in the handler raise
            // change notifications there; UnLoaded removes this subscription.
            _EventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Subscribe(AdminAPICallResponseReceived, ThreadOption.UIThread);
        }
        
        /// <summary>
        /// The payload most recently published by BackUp; replies that do not match it are ignored.
        /// </summary>
        NCheckDataServicePayload req;
        private void AdminAPICallResponseReceived(NCheckDataServicePayload c)
        {
            try
            {
                //To Listen reponse and do relative operation
                if (c.Operation == NCheckOperation.BACKUP_DATABASE && c.Equals(req))
                {
                    try
                    {
                        // If the response is not an NCheckResponse<bool>, the cast gives null and
                        // reading StatusCode throws, which the catch below reports as a failed
                        // backup.
                        var response = c.Response as NCheckResponse<bool>;
                        if (response.StatusCode == NCheckResponseStatus.SUCCESS)
                        {
                            //zip file in directory c.Request fileName with provied password and save in BackUpPath 
                            using (var zip = new ZipFile())
                            {
                                // Password is read when the reply arrives, so the zip uses its
                                // value at that moment rather than at request time.
                                zip.Password = Password;
                                zip.Encryption = EncryptionAlgorithm.WinZipAes256;
                                // Adds the contents of the temporary folder the service filled,
                                // and Save writes the archive to the chosen path.
                                zip.AddDirectory(dbDir);
                                zip.Save(BackUpPath);
                            }
                            OperationStatusMsg = Resource.BackUpOperationDoneSuccessfully_Str;
                        }
                        else
                        {
                            OperationStatusMsg = Resource.ErrorOccurredWhileBackingUp_Str;
                            Logger.Error(response.StatusDescription);
                        }
                    }
                    catch (Exception ex)
                    {
                        OperationStatusMsg = Resource.ErrorOccurredWhileBackingUp_Str;
                        Logger.Error(ex);
                    }
                    finally
                    {
                        // Runs on success and on failure, removing the temporary folder
                        // recursively and releasing the busy state.
                        if (Directory.Exists(dbDir))
                            Directory.Delete(dbDir, true);
                        IsBusy = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached for failures outside the inner handler, such as the folder deletion in
                // the finally block throwing.
                Logger.Error("Error in " + nameof(AdminAPICallResponseReceived));
                Logger.Error(ex);
            }
        }

        private void UnLoaded()
        {
            _EventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Unsubscribe(AdminAPICallResponseReceived);
        }

        private void DatabaseBackup()
        {
                BackUp();
        }

        private string dbDir;
        private void BackUp()
        {
            try
            {
                if (Validate())
                {
                    OperationStatusMsg = Resource.DatabaseBackingUp_Str;
                    //Create temp directory in selected directory
                    string ttTempDirName = "NCheckBackUp_" + Guid.NewGuid().ToString("N");
                    // The temporary folder sits in the same directory as the target zip, so it is
                    // created where the user has chosen to write.
                    dbDir = Path.Combine(Path.GetDirectoryName(BackUpPath), ttTempDirName);
                    //Service call to backup database files to temporary directory
                    try
                    {
                        // Created here before publishing, because the service is handed this path
                        // as the place to write the database files.
                        if (!Directory.Exists(dbDir))
                            Directory.CreateDirectory(dbDir);

                        req = new NCheckDataServicePayload()
                        {
                            Operation = NCheckOperation.BACKUP_DATABASE,
                            Request = dbDir
                        };

                        // Busy is raised only after the folder exists and the payload is built,
                        // right before the request goes out.
                        IsBusy = true;
                        _EventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(req);
                    }
                    catch (Exception ex)
                    {
                        // A failure while creating the folder or publishing removes any partly
                        // created folder, so nothing is left for the handler to clean up.
                        OperationStatusMsg = Resource.ErrorOccurredWhileBackingUp_Str;
                        Logger.Error(ex);
                        if (Directory.Exists(dbDir))
                            Directory.Delete(dbDir, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures in validation or path handling, for example when BackUpPath has
                // no directory part.
                OperationStatusMsg = Resource.ErrorOccurredWhileBackingUp_Str;
                Logger.Error(ex);
            }
        }


        private void PutFilePath(object obj)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            // Overwrite prompting is off because FileExists picks a name that does not clash with
            // existing files instead.
            dlg.OverwritePrompt = false;
            dlg.Filter = "zip files (*.zip)|*.zip";
            dlg.FilterIndex = 2;
            dlg.RestoreDirectory = true;
            dlg.FileName = GetBackUpDefaultName();
            bool? result = dlg.ShowDialog();
            // A cancelled or closed dialog leaves BackUpPath unchanged.
            if (result != true)
                return;
            dlg.FileName = FileExists(dlg.FileName);
            // An empty result is reported as an error and the previous path is kept.
            if (!string.IsNullOrEmpty(dlg.FileName))
                BackUpPath = dlg.FileName;
            else
                ErrorMessage = Resource.PathCannotBeEmpty_Str;
        }

        // file name validation for already existing file names
        private string FileExists(string file)
        {
            // Counts files in the target directory that already use this name or this name
            // followed by "(n)", then picks the next free numbered name.
            string fileNameWOEx = Path.GetFileNameWithoutExtension(file);
            string directory = Path.GetDirectoryName(file);
            string fileExtension = Path.GetExtension(file);
            int fileCount = 0;
            string resName = fileNameWOEx;
            // Only files with the same extension are considered, matched by the pattern "*" plus
            // the extension.
            string[] reportList = Directory.GetFiles(directory, "*" + fileExtension);
            foreach (var reportPath in reportList)
            {
                string reportName = Path.GetFileNameWithoutExtension(reportPath);
                // Names are matched case-insensitively, either exactly or as the base name plus
                // "(" and ending in ")".
                if (reportName.Equals(resName, StringComparison.OrdinalIgnoreCase)
                    || (reportName.StartsWith(resName + "(", StringComparison.OrdinalIgnoreCase) && reportName.EndsWith(")")))
                    fileCount++;
            }
            // Starting from the count, keeps stepping the number while that numbered file already
            // exists, which covers gaps or mismatched numbering.
            while (fileCount >= 1 && File.Exists(Path.Combine(directory, fileNameWOEx) + "(" + fileCount.ToString() + ")" + fileExtension))
                fileCount++;
            // Example: with Backup.zip and Backup(1).zip present, the count is 2 and Backup(2).zip
            // is free, so that name is returned. With no match, the original path is returned
            // unchanged.
            return Path.Combine(directory, fileNameWOEx) + (fileCount >= 1 ? "(" + fileCount.ToString() + ")" + fileExtension : fileExtension);
        }

        /// <summary>
        /// The date is formatted as day, month and two-digit year joined by underscores, with no
        /// extension.
        /// </summary>
        private string GetBackUpDefaultName() => "Backup_" + DateTime.Now.ToString("dd_MM_yy");
        

        /// <summary>
        /// Checks run in order and stop at the first failure, which sets ErrorMessage. Passing
        /// clears ErrorMessage. Null and empty values are rejected before any length or digit check
        /// is made.
        /// </summary>
        public bool Validate()
        {
            if (string.IsNullOrEmpty(BackUpPath))
            {
                ErrorMessage = Resource.BackUpPathCannotBeEmpty_Str;
                return false;
            }
            if (string.IsNullOrEmpty(Password))
            {
                ErrorMessage = Resource.PasswordCannotBeEmpty_Str;
                return false;
            }

            if (!CheckForStrongPassword(Password))
            {
                ErrorMessage = Resource.PasswordIsNotStrongEnough_Str;
                return false;
            }

            // The confirmation must be an exact, case-sensitive ordinal match of the password.
            if (string.IsNullOrEmpty(ConfirmPassword) || !Password.Equals(ConfirmPassword))
            {
                ErrorMessage = Resource.ConfirmPassword_Str;
                return false;
            }
            ErrorMessage = "";
            return true;
        }

        public bool CheckForStrongPassword(string password)
        {
            // Strength means at least 6 characters and at least one digit: "abc123" passes, while
            // "abcdef" and "a1" fail.
            bool longEnough = HasMinimumLength(password, 6);
            bool hasUpper = HasDigit(password);
            return longEnough && hasUpper;
        }

        public bool HasMinimumLength(string password, int minLength)
        {
            var result = password.Length >= minLength;
            return result;
        }

        public bool HasDigit(string password)
        {
            // Uses char.IsDigit, so any Unicode decimal digit counts, not just ASCII 0 to 9.
            var result = password.Any(char.IsDigit);
            return result;
        }
    }
}
