/*
 * Restores a database from a password-protected zip archive that the user picks. The archive is
 * extracted into a new folder next to it, and that folder path is published as a restore request
 * on the event aggregator. The reply comes back on the subscribed response event. Only a reply
 * matching the stored request payload is handled: it sets the status text, deletes the extracted
 * folder and clears the busy flag. The password is copied from the PasswordBox that
 * PasswordChangedCommand passes in, because a WPF PasswordBox's Password cannot be data-bound.
 */
namespace NCheckStandalone.ViewModels
{
    using Common.UI.EventAggregators;
    using Ionic.Zip;
    using NCheck.Core.LoggerUtil;
    using NCheck.Core.Resources;
    using Prism.Commands;
    using Prism.Events;
    using Prism.Mvvm;
    using System;
    using System.IO;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Controls;
    using Microsoft.Win32;

    public class RestoreDatabaseUserControlViewModel : BindableBase
    {
        private static readonly ILogger ScopedLog = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Last PasswordBox received from PasswordChangedCommand, kept so ClearFields can blank it
        /// after a successful restore.
        /// </summary>
        private PasswordBox Box;
        private readonly IEventAggregator _eventAggregator;
        private string password;
        private string restorePath;
        private string errorMessage;
        private string operationStatusMsg;
        private bool isBusy;
        /// <summary>
        /// Request payload most recently published; OnResponseReceived ignores any response that
        /// does not equal it.
        /// </summary>
        private NCheckDataServicePayload _backupDataServicePayload;
        /// <summary>
        /// Extraction folder of the last request, deleted by OnResponseReceived once the reply
        /// arrives.
        /// </summary>
        private string extractFilePath;
        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        public string Password
        {
            get { return password; }
            set { SetProperty(ref password, value); }
        }

        /// <summary>
        /// Gets or sets the restore path.
        /// </summary>
        public string RestorePath
        {
            get { return restorePath; }
            set { SetProperty(ref restorePath, value); }
        }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        public string ErrorMessage
        {
            get { return errorMessage; }
            set { SetProperty(ref errorMessage, value); }
        }

        /// <summary>
        /// Gets or sets the operation status message.
        /// </summary>
        public string OperationStatusMsg
        {
            get { return operationStatusMsg; }
            set { SetProperty(ref operationStatusMsg, value); }
        }

        /// <summary>
        /// Gets or sets the is busy.
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        /// <summary>
        /// Gets or sets the password changed command.
        /// </summary>
        public ICommand PasswordChangedCommand { get; set; }

        /// <summary>
        /// Gets or sets the browse path command.
        /// </summary>
        public ICommand BrowsePathCommand { get; set; }

        /// <summary>
        /// Gets or sets the apply command.
        /// </summary>
        public ICommand ApplyCommand { get; set; }

        /// <summary>
        /// Gets or sets the un loaded command.
        /// </summary>
        public ICommand UnLoadedCommand { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RestoreDatabaseUserControlViewModel"/> class.
        /// </summary>

        /// <param name="eventAggregator">The event aggregator.</param>
        public RestoreDatabaseUserControlViewModel(IEventAggregator eventAggregator)
        {
            ScopedLog.Info("RestoreDatabaseUserControlViewModel");
            _eventAggregator = eventAggregator;
            PasswordChangedCommand = new DelegateCommand<object>(PasswordChanged);
            BrowsePathCommand = new DelegateCommand<object>(OnExecuteBrowseCommand);
            ApplyCommand = new DelegateCommand(OnExecuteApplyCommand);
            UnLoadedCommand = new DelegateCommand(OnExecuteUnLoadedCommand);
            Password = "";
            // ThreadOption.UIThread delivers replies on the UI thread, so the handler can set
            // bound properties directly.
            _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Subscribe(OnResponseReceived, ThreadOption.UIThread);
        }

        /// <summary>
        /// Ons the response received.
        /// </summary>
        private void OnResponseReceived(NCheckDataServicePayload c)
        {

            if (c.Operation == NCheckOperation.RESTORE_DATABASE)
            {
                // Replies to other restore requests are skipped, leaving this instance's folder
                // and busy flag untouched.
                if (c.Equals(_backupDataServicePayload))
                {
                    try
                    {
                        // A response that is not an NCheckResponse<bool> becomes null here and is
                        // treated as a failure.
                        var obj = c.Response as NCheck.Core.Model.NCheckResponse<bool>;
                        if (obj != null && obj.StatusCode == NCheck.Core.Model.NCheckResponseStatus.SUCCESS)
                        {
                            OperationStatusMsg = Resource.DatabaseRestoredSuccessfully_Str;
							Application.Current.Dispatcher.Invoke(delegate
							{
								ClearFields();
							});
                        }
                        else
                        {
                            OperationStatusMsg = Resource.ErrorOccuredWhileRestoring_Str;
                            ScopedLog.Error(obj.StatusDescription);
                        }

                    }
                    catch (Exception)
                    {
                        OperationStatusMsg = Resource.ErrorOccuredWhileRestoring_Str;
                    }
                    finally
                    {
                        // Runs on success and failure alike, so the extracted copy is removed and
                        // the busy indicator released for every matched reply.
                        if (Directory.Exists(extractFilePath))
                            Directory.Delete(extractFilePath, true);
                        IsBusy = false;
                    }
                }
            }
        }

        /// <summary>
        /// Ons the un loaded command.
        /// </summary>
        private void OnExecuteUnLoadedCommand()
        {
            // Without this, the aggregator would keep calling OnResponseReceived after the view is
            // unloaded.
            _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Unsubscribe(OnResponseReceived);
        }

        /// <summary>
        /// Ons the execute apply command.
        /// </summary>
        private void OnExecuteApplyCommand()
        {
            ExtractArchivePath();
        }

        /// <summary>
        /// Extracts the archive path.
        /// </summary>
        private void ExtractArchivePath()
        {
            try
            {
                // When validation fails, Validate has already set ErrorMessage, and nothing is
                // extracted or published.
                if (Validate())
                {
                    OperationStatusMsg = Resource.DatabaseRestoring_Str;
                    // Opening the archive and setting Password lets ExtractAll decrypt the entries
                    // with the user's password.
                    using (var zip = new ZipFile(RestorePath))
                    {
                        zip.Password = Password;
                        zip.Encryption = EncryptionAlgorithm.PkzipWeak;
                        zip.StatusMessageTextWriter = Console.Out;

                        // Example: RestorePath C:\b\db.zip gives C:\b\db; if that folder exists,
                        // C:\b\db_ plus 32 hex digits from Guid format "N" is tried until an
                        // unused name is found, so an existing folder is never extracted into or
                        // later deleted.
                        string extractDirectoryPath = Path.Combine(Path.GetDirectoryName(RestorePath), Path.GetFileNameWithoutExtension(RestorePath));
                        while (Directory.Exists(extractDirectoryPath))
                            extractDirectoryPath = Path.Combine(Path.GetDirectoryName(RestorePath), Path.GetFileNameWithoutExtension(RestorePath) + "_" + Guid.NewGuid().ToString("N"));
                        Directory.CreateDirectory(extractDirectoryPath);
                        // Stored before extraction so the response handler knows which folder to
                        // delete.
                        extractFilePath = extractDirectoryPath;
                        try
                        {
                            zip.ExtractAll(extractDirectoryPath, ExtractExistingFileAction.OverwriteSilently);
                            var payload = new NCheckDataServicePayload
                            {
                                Operation = NCheckOperation.RESTORE_DATABASE,
                                Request = extractDirectoryPath
                            };
                            // Recorded before publishing so OnResponseReceived can recognise the
                            // reply to this exact payload.
                            _backupDataServicePayload = payload;
                            // IsBusy is cleared only in OnResponseReceived's finally block, so it
                            // stays true until a matching reply arrives.
                            IsBusy = true;
                            _eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(payload);
                        }
                        catch (Exception)
                        {
                            // An extraction failure, such as a wrong password, removes the partly
                            // extracted folder so no stray copy remains.
                            OperationStatusMsg = Resource.ErrorOccuredWhileRestoring_Str;
							if (Directory.Exists(extractDirectoryPath))
								Directory.Delete(extractDirectoryPath, true);
						}
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the inner block, such as opening the archive or
                // creating the folder, and logs them.
                OperationStatusMsg = Resource.ErrorOccuredWhileRestoring_Str;
                ScopedLog.Error(ex);
            }
        }

        /// <summary>
        /// Clears the fields.
        /// </summary>
        private void ClearFields()
        {
            // Only the path and the PasswordBox are reset here; the Password property keeps its
            // value.
            RestorePath = "";
            if(Box != null)
            Box.Password="";
        }

        /// <summary>
        /// Ons the execute browse command.
        /// </summary>
        /// <param name="c">The object.</param>
        private void OnExecuteBrowseCommand(object c)
        {
            // The filter restricts the dialog to .zip files, the only format ExtractArchivePath
            // opens.
            OpenFileDialog ofd = new OpenFileDialog
            {
                Filter = ".zip|*.zip"
            };

            // ShowDialog returns a nullable bool; cancelling gives false and leaves RestorePath
            // unchanged.
            if (ofd.ShowDialog() == true)
            {
                if (!String.IsNullOrEmpty(ofd.FileName))
                    RestorePath = ofd.FileName;
                else
                {
                    ErrorMessage = "Path cannot be empty";
                }
            }
        }

        /// <summary>
        /// Passwords the changed.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void PasswordChanged(object obj)
        {
            // The command parameter must be a PasswordBox: another type throws
            // InvalidCastException, and null is skipped by the check below.
            Box = (PasswordBox)obj;
            if (Box != null)
            {
               Password = Box.Password;
            }
        }

        /// <summary>
        /// Validates this instance.
        /// </summary>
        /// <returns></returns>
        public bool Validate()
        {
            // The empty check comes first, so File.Exists is only asked about a non-empty path; on
            // success ErrorMessage is cleared so earlier errors disappear.
            if (String.IsNullOrEmpty(RestorePath))
            {
                ErrorMessage = Resource.PathCannotBeEmpty_Str;
                return false;
            }
            if (!File.Exists(RestorePath))
            {
                ErrorMessage = Resource.PathIsNotValid_Str;
                return false;
            }

            ErrorMessage = "";
            return true;
        }
    }
}
