/*
 * Imports data from a password-protected zip archive by extracting it and handing the extracted
 * folder to a data service through Prism's event aggregator. The user picks the archive with
 * BrowsePath and types the password, which PasswordChanged copies into Password. Apply validates
 * the path, extracts the archive and publishes a request payload. AdminAPICallResponseReceived
 * handles only the reply matching that payload: it sets the status text, clears the inputs on
 * success, and removes the extracted folder. The fields payload, extractPath and
 * extractPathCreated carry state from the request to its response.
 */
using Common.UI.EventAggregators;
using Ionic.Zip;
using Microsoft.Win32;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NCheckStandalone.ViewModels
{
    public class DataImportUserControlViewModel : BindableBase
    {
       private static readonly ILogger _logger = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Kept from the last PasswordChanged call so that Clear can blank the on-screen control
        /// after a successful import.
        /// </summary>
        PasswordBox passwordBox;
        private IEventAggregator _eventAggregator;
        private INCheckAdminService adminService;
        private string password;
        private string pathToImport;
        private string errorMessage;
        private string status;
        private bool importUser;
        private bool importEvents;
        /// <summary>
        /// The last request published; each incoming response is compared with it so that replies
        /// to other requests are ignored.
        /// </summary>
        private NCheckDataServicePayload payload;
        private string extractPath;
        /// <summary>
        /// True only when ImportData created the extraction folder itself, so cleanup deletes a
        /// folder this class made and leaves a pre-existing one in place.
        /// </summary>
        private bool extractPathCreated;
        public string Password
        {
            get { return password; }
            set { SetProperty(ref password, value); }
        }
        public string PathToImport
        {
            get { return pathToImport; }
            set { SetProperty(ref pathToImport, value); }
        }
        public string ErrorMessage
        {
            get { return errorMessage; }
            set { SetProperty(ref errorMessage, value); }
        }
        public string OperationStatusMsg
        {
            get { return status; }
            set { SetProperty(ref status, value); }
        }
        public bool ShouldImportUserInformation
        {
            get { return importUser; }
            set { SetProperty(ref importUser, value); }
        }

        public bool ShouldImportEventLogs
        {
            get { return importEvents; }
            set { SetProperty(ref importEvents, value); }
        }
        private bool isBusy;

        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }
        public ICommand PasswordChangedCommand { get; set; }
        public ICommand BrowsePathCommand { get; set; }
        public ICommand ApplyCommand { get; set; }
        public ICommand UnLoadedCommand { get; set; }
        #region constructor
        public DataImportUserControlViewModel(IRegionManager regionManager,IEventAggregator eventAggregator)
        {
            _logger.Info("DataImportUserControlViewModel"); _eventAggregator = eventAggregator;
            adminService = ContainerLocator.Container.Resolve<INCheckAdminService>();
            PasswordChangedCommand = new DelegateCommand<object>(PasswordChanged);
            BrowsePathCommand = new DelegateCommand<object>(BrowsePath);
            ApplyCommand = new DelegateCommand(Apply);
            UnLoadedCommand = new DelegateCommand(OnUnloaded);
            Password = "";
            // Subscribing with ThreadOption.UIThread lets the handler set bound properties
            // directly; the subscription is removed again in OnUnloaded.
            _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Subscribe(AdminAPICallResponseReceived, ThreadOption.UIThread);
        }
        #endregion
        #region EventsSubscription
        private void AdminAPICallResponseReceived(NCheckDataServicePayload c)
        {
            try
            {

                // Responses for other operations, or for a payload other than the one this
                // instance published, fall through untouched.
                if (c.Operation == NCheckOperation.IMPORT_DATA && c.Equals(payload))
                {
                    try
                    {


                        // The as-cast yields null for any other response type, and the next line
                        // then throws into the catch below, which reports a failed import.
                        var userInfoResponse = c.Response as NCheckResponse<bool>;
                        if (userInfoResponse.StatusCode == NCheckResponseStatus.SUCCESS)
                        {
                            OperationStatusMsg = Resource.DataImportedSuccessfully_Str;
                            // On success the path, both import flags and the password box are
                            // reset so the form is ready for another archive.
                            Application.Current.Dispatcher.Invoke(Clear);
                        }
                        else
                        {
                            OperationStatusMsg = Resource.FailedToImportData_Str;
                            _logger.Error(userInfoResponse.StatusDescription);
                        }
                    }
                    catch (Exception ex)
                    {
                        OperationStatusMsg = Resource.FailedToImportData_Str;
                        _logger.Error(ex);
                    }

                    finally
                    {
                        //delete extracted content
                        if (extractPathCreated && Directory.Exists(extractPath)) Directory.Delete(extractPath, true);
                        // Because this runs in finally, both success and failure remove a folder
                        // this class created and end the busy state that ImportData set.
                        IsBusy = false;

                    }

                }
            }
            catch (Exception ex)
            {

                _logger.Error("Error in AdminAPICallResponseReceived"); _logger.Error(ex);
            }
        }
        #endregion
        #region eventsUnsubscription
        private void OnUnloaded()
        {
            // Without this, a view model whose view was unloaded would keep receiving and handling
            // import responses.
            _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Unsubscribe(AdminAPICallResponseReceived);
        }
        #endregion
        #region write code to raise event
        private void Apply()
        {
            ImportData();
        }
        #region raise event
        private void ImportData()
        {
            try
            {
                // Validate writes the reason into ErrorMessage itself, so a false result needs no
                // further handling here.
                if (Validate())
                {
                    OperationStatusMsg = Resource.DataImporting_Str;
                    using (ZipFile zip = new ZipFile(PathToImport))
                    {
                        zip.Password = Password;
                        zip.Encryption = Ionic.Zip.EncryptionAlgorithm.PkzipWeak;
                        zip.StatusMessageTextWriter = Console.Out;
                        // The target folder sits next to the archive and is named after it, e.g.
                        // C:\data\export.zip extracts into C:\data\export.
                        extractPath = Path.Combine(Path.GetDirectoryName(PathToImport), Path.GetFileNameWithoutExtension(PathToImport));
                        // Checked before creation so that cleanup later knows whether the folder
                        // belongs to this import.
                        extractPathCreated = !Directory.Exists(extractPath);
                        if (extractPathCreated) Directory.CreateDirectory(extractPath);
                        try
                        {
                            // With ExtractExistingFileAction.Throw, any file already present in
                            // the target folder stops extraction with an exception, as does a
                            // wrong password; both land in the catch below.
                            zip.ExtractAll(extractPath, ExtractExistingFileAction.Throw);
                            Dictionary<string, dynamic> ParameterMap = new Dictionary<string, dynamic>();
                            ParameterMap.Add("importUser", ShouldImportUserInformation);
                            ParameterMap.Add("importEventLogs", ShouldImportEventLogs);
                            // The service receives the folder path as Request, plus the two
                            // checkbox choices under the keys importUser and importEventLogs.
                            payload = new NCheckDataServicePayload
                            {
                                ParameterMap = ParameterMap,
                                Operation = NCheckOperation.IMPORT_DATA,
                                Request = extractPath
                            };
                            // Set only once extraction has succeeded, just before publishing; it
                            // is cleared only when the matching response arrives.
                            IsBusy = true;
        
                            _eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(payload);
                        }
                        catch (Exception)
                        {
                            // Extraction failures are reported but not logged; errors outside this
                            // try, such as opening the archive or creating the folder, reach the
                            // outer catch, which logs them.
                            OperationStatusMsg = Resource.FailedToImportData_Str;
                            if (extractPathCreated && Directory.Exists(extractPath)) Directory.Delete(extractPath, true);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                OperationStatusMsg = Resource.FailedToImportData_Str;
                _logger.Error(ex);
            }
        }
        #endregion
        #region PasswordChanged
        private void PasswordChanged(object obj)
        {
            // The view passes the PasswordBox as the command parameter; a null parameter passes
            // the cast and is skipped by the check below.
            passwordBox = (PasswordBox)obj;
            if (passwordBox != null)
            {
                Password = passwordBox.Password;
            }
        }
        #endregion
        #region open File explorer to select file
        private void BrowsePath(object obj)
        {

            OpenFileDialog openFileDialog = new OpenFileDialog();
            // Only .zip files are offered, which matches what ImportData opens with ZipFile.
            openFileDialog.Filter = ".zip|*.zip";
            if (openFileDialog.ShowDialog() == true)
            {
                if (!string.IsNullOrEmpty(openFileDialog.FileName))
                    PathToImport = openFileDialog.FileName;
                else
                {
                    ErrorMessage = Resource.PathCannotBeEmpty_Str;
                }

            }
        }
        #endregion
        #endregion
        #region method definition
        /// <summary>
        /// Only the PasswordBox control is blanked here; the Password property is not assigned
        /// directly.
        /// </summary>
        private void Clear()
        {
            PathToImport = "";
            ShouldImportUserInformation = false;
            ShouldImportEventLogs = false;
            if (passwordBox != null)
                passwordBox.Password = "";
        }
        #endregion
        #region Validation
        /// <summary>
        /// Returns true only when a path is set and a file exists there, clearing any earlier
        /// error; otherwise ErrorMessage says which check failed.
        /// </summary>
        public bool Validate()
        {
            //check if the file exists and not null
            if (string.IsNullOrEmpty(PathToImport))
            {
                ErrorMessage = Resource.PathCannotBeEmpty_Str;
                return false;
            }
            if (!File.Exists(PathToImport))
            {
                ErrorMessage = Resource.PathIsNotValid_Str;
                return false;
            }
            ErrorMessage = "";
            return true;
        }
        #endregion
    }
}
