using Common.UI.EventAggregators;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Ionic.Zip;

namespace NCheckStandalone.ViewModels
{
    /// <summary>
    /// View Model for Data Export components
    /// </summary>
    public class DataExportUserControlViewModel : BindableBase
    {
        /// <summary>
        /// The logger for DataExportUserControlViewModel
        /// </summary>
        private static readonly ILogger mLogger;

        /// <summary>
        /// encryption password
        /// </summary>
        private string mPassword;

        /// <summary>
        /// confirm encryption password
        /// </summary>
        private string mConfirmPassword;


        /// <summary>
        /// Path of the export package
        /// </summary>
        private string mPathToExport;

        /// <summary>
        /// The error message.
        /// </summary>
        private string mErrorMessage;

        private string mOperationStatusMsg;
        private bool mShouldExportUserInformation;
        private bool mShouldExportEventLogs;
        private bool mIsBusy;
        private bool mIsDataValid;

        /// <summary>
        ///  <see cref="IEventAggregator"/> instance required for dependency
        ///  injection.
        /// </summary>
        private IEventAggregator mEventAggregator;

        /// <summary>
        /// NCheck eventAggregator payload
        /// </summary>
        private NCheckDataServicePayload mNCheckDataServicePayload;
        private string mUserDataPath;

        /// <summary>
        /// Gets or sets Password assigned by the user
        /// </summary>
        public string Password
        {
            get => mPassword; set
            {
                SetProperty(ref mPassword, value);
            }
        }

        /// <summary>
        /// Gets or sets confirm password assigned by the user
        /// </summary>
        public string ConfirmPassword
        {
            get => mConfirmPassword; set
            {
                SetProperty(ref mConfirmPassword, value);
            }
        }

        /// <summary>
        /// Gets or sets the path of the export package
        /// </summary>
        public string PathToExport
        {
            get => mPathToExport; set
            {
                SetProperty(ref mPathToExport, value);
            }
        }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        public string ErrorMessage
        {
            get { return mErrorMessage; }
            set
            {
                SetProperty(ref mErrorMessage, value);
            }
        }

        /// <summary>
        /// Gets the Operation Status Message
        /// </summary>
        public string OperationStatusMsg
        {
            get => mOperationStatusMsg; set
            {
                SetProperty(ref mOperationStatusMsg, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether should export user info.
        /// </summary>
        public bool ShouldExportUserInformation
        {
            get => mShouldExportUserInformation;
            set
            {
                SetProperty(ref mShouldExportUserInformation, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether should export event logs.
        /// </summary>
        public bool ShouldExportEventLogs
        {
            get => mShouldExportEventLogs;
            set
            {
                SetProperty(ref mShouldExportEventLogs, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating if the control is busy or not.
        /// </summary>
        public bool IsBusy
        {
            get => mIsBusy;
            set
            {
                SetProperty(ref mIsBusy, value);
            }
        }

        public bool IsDataValid
        {
            get => mIsDataValid;
            set
            {
                SetProperty(ref mIsDataValid, value);
            }
        }
        /// <summary>
        /// Gets or sets the BrowsePathCommand.
        /// </summary>
        /// <value>The BrowsePathCommand.</value>
        public ICommand BrowsePathCommand { get; set; }

        /// <summary>
        /// Gets or sets the ApplyCommand.
        /// </summary>
        /// <value>The ApplyCommand.</value>
        public ICommand ApplyCommand { get; set; }

        /// <summary>
        /// Gets or sets the UnLoadedCommand.
        /// </summary>
        /// <value>The UnLoadedCommand.</value>
        public ICommand UnLoadedCommand { get; set; }

        /// <summary>
        /// Static Constructor
        /// </summary>
        static DataExportUserControlViewModel()
        {
            mLogger = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        }
        /// <summary>
        /// Initializes a new instance of the DataExportUserControlViewModel class.
        /// </summary>
        /// <param name="regionManager"><see cref="IRegionManager"/> instance required for dependency injection.</param>
        /// <param name="eventAggregator"> IEventAggregator instance required for dependency injection.</param>
        public DataExportUserControlViewModel(IRegionManager regionManager,
          IEventAggregator eventAggregator)
        {
            mLogger.Info("DataExportUserControlViewModel");

            IsDataValid = false;

            mEventAggregator = eventAggregator;

            BrowsePathCommand = new DelegateCommand<object>(browsePathCommand);
            ApplyCommand = new DelegateCommand(applyCommand);
            UnLoadedCommand = new DelegateCommand(unLoadedCommand);

            Password = "";
            ConfirmPassword = "";
            mEventAggregator.GetEvent<NCheckDataServiceResponseEvent>().
                Subscribe(OnOperationCompleted, ThreadOption.UIThread);

        }

        /// <summary>
        /// Handles OperationCompleted Response
        /// </summary>
        /// <param name="payload">NCheckDataServicePayload payload</param>
        private void OnOperationCompleted(NCheckDataServicePayload payload)
        {
            try
            {
                if (payload.Operation == NCheckOperation.EXPORT_DATA && payload.Equals(mNCheckDataServicePayload))
                {
                    try
                    {
                        NCheckResponse<bool> response = payload.Response as NCheckResponse<bool>;
                        if (response.StatusCode == NCheckResponseStatus.SUCCESS)
                        {
                            //User data is saved as a zip in temp folder
                            using (ZipFile zip = new ZipFile())
                            {
                                //setting zip password
                                zip.Password = Password;

                                //Adding exported data to zip
                                zip.AddDirectory(this.mUserDataPath);
                                //Zip is saved to export path location
                                zip.Save(PathToExport);
                            }
                            OperationStatusMsg = Resource.DataExportedSuccessfully_Str;
                        }
                        else
                        {
                            OperationStatusMsg = Resource.FailedToExportData_Str;
                            mLogger.Error(response.StatusDescription);
                        }
                    }
                    catch (Exception ex)
                    {

                        OperationStatusMsg = Resource.FailedToExportData_Str;
                        mLogger.Error(ex);
                    }
                    finally
                    {
                        //clean up data                      
                        if (Directory.Exists(this.mUserDataPath))
                            Directory.Delete(this.mUserDataPath, true);

                        IsBusy = false;
                    }
                }
            }
            catch (Exception e)
            {
                mLogger.Error("Error in AdminAPICallResponseReceived");
                mLogger.Error(e);
            }
        }

        /// <summary>
        /// UnLoaded Command
        /// </summary>
        private void unLoadedCommand()
        {
            //remove event
            mEventAggregator.GetEvent<NCheckDataServiceResponseEvent>()
                .Unsubscribe(OnOperationCompleted);
        }

        /// <summary>
        /// Validates user input, performs export action
        /// </summary>
        private void applyCommand()
        {
            exportData();
        }

        /// <summary>
        /// Validates user input, performs export action
        /// </summary>
        private void exportData()
        {
            try
            {
                if (Validate())
                {
                    OperationStatusMsg = Resource.DataExporting_Str;

                    var tmp = "NCheckDataExportTemp";
                    mUserDataPath = Path.Combine(Path.GetDirectoryName(PathToExport),
                            tmp);
                    try
                    {
                        if (!Directory.Exists(mUserDataPath))
                            Directory.CreateDirectory(mUserDataPath);

                        //parameter map needs to have exportUser and exportEventLogs as parameters
                        var exportParams = new Dictionary<string, object>();
                        exportParams.Add("exportUser", ShouldExportUserInformation);
                        exportParams.Add("exportEventLogs", ShouldExportEventLogs);

                        mNCheckDataServicePayload = new NCheckDataServicePayload
                        {
                            ParameterMap = exportParams,
                            Operation = NCheckOperation.EXPORT_DATA,
                            Request = mUserDataPath
                        };
                        IsBusy = true;
                        mEventAggregator
                                .GetEvent<NCheckDataServiceRequestEvent>()
                                .Publish(mNCheckDataServicePayload);
                    }
                    catch (Exception ex)
                    {
                        OperationStatusMsg = Resource.FailedToExportData_Str;
                        mLogger.Error(ex);
                        if (Directory.Exists(mUserDataPath))
                            Directory.Delete(mUserDataPath, true);
                    }
                }
            }
            catch (Exception ex)
            {
                OperationStatusMsg = Resource.FailedToExportData_Str;
                mLogger.Error(ex);
            }
        }

        /// <summary>
        /// Active the save dialog box to return the path of the exported backup file
        /// </summary>
        /// <param name="obj">obj is not used as of now</param>
        private void browsePathCommand(object obj)
        {
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog
            {
                OverwritePrompt = false,
                Filter = "zip files (*.zip)|*.zip",
                FilterIndex = 2,
                RestoreDirectory = true,
                FileName = getDefaultSaveNameForNCheckDataExport()
            };
            if (saveFileDialog.ShowDialog() == true)
            {
                saveFileDialog.FileName = getSaveFilePathIfExists(
                    saveFileDialog.FileName);
                if (!string.IsNullOrEmpty(saveFileDialog.FileName))
                    PathToExport = saveFileDialog.FileName;
                else
                {
                    ErrorMessage = Resource.PathCannotBeEmpty_Str;
                }
            }
        }

        /// <summary>
        /// Gets save path if a file with the current path already exists
        /// </summary>
        /// <param name="saveFilePath"></param>
        /// <returns></returns>
        private string getSaveFilePathIfExists(string saveFilePath)
        {
            var fileNameWithoutExt = Path.GetFileNameWithoutExtension(saveFilePath);
            var directoryName = Path.GetDirectoryName(saveFilePath);
            var fileNameExt = Path.GetExtension(saveFilePath);

            var count = 0;
            var searchFileName = fileNameWithoutExt;
            var files = Directory.GetFiles(directoryName, "*" + fileNameExt);

            foreach (var filePath in files)
            {
                var fileName = Path.GetFileNameWithoutExtension(filePath);
                if (fileName.Equals(searchFileName, StringComparison.OrdinalIgnoreCase)
                    || (fileName.StartsWith(searchFileName + "(", StringComparison.OrdinalIgnoreCase) && fileName.EndsWith(")")))
                {
                    count++;
                }
            }
            if (count < 1)
            {
                return Path.Combine(directoryName, fileNameWithoutExt) + fileNameExt;
            }
            else
            {
                while (File.Exists(Path.Combine(directoryName, fileNameWithoutExt) + "(" + count.ToString() + ")" + fileNameExt))
                {
                    count++;
                }
                return Path.Combine(directoryName, fileNameWithoutExt) + "(" + count.ToString() + ")" + fileNameExt;
            }
        }

        /// <summary>
        /// Returns the default zip file name based on the current date
        /// </summary>
        /// <returns>Default zip file name</returns>
        private string getDefaultSaveNameForNCheckDataExport()
        {
            var date = DateTime.Now;
            var newSaveName = "NCheckDataExport_" + date.ToString("dd_MM_yy");
            return newSaveName;
        }

        /// <summary>
        /// Validates the user input.
        /// </summary>
        /// <returns><c>true</c>, if input data is valid, <c>false</c> otherwise.</returns>
        public bool Validate()
        {
            if (string.IsNullOrEmpty(this.PathToExport))
            {
                ErrorMessage = Resource.BackUpPathCannotBeEmpty_Str;
                return false;
            }

            else if (string.IsNullOrEmpty(Password))
            {
                ErrorMessage = Resource.PasswordCannotBeEmpty_Str;
                return false;
            }
            else if (!CheckForStrongPassword(Password))
            {
                ErrorMessage = Resource.PasswordIsNotStrongEnough_Str;
                return false;
            }
            else if (string.IsNullOrEmpty(ConfirmPassword) || !Password.Equals(ConfirmPassword))
            {
                ErrorMessage = Resource.ConfirmPassword_Str;
                return false;
            }
            ErrorMessage = "";
            return true;
        }

        /// <summary>
        ///Checks that the provided password meets the required criteria to be considered a 
        ///strong password
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        public bool CheckForStrongPassword(string password)
        {
            // Check minimum length requirement (minimum length = 6)
            bool hasMinimumLength = HasMinimumLength(password, 6);

            // Check digit requirement
            bool hasDigit = HasDigit(password);

            return hasMinimumLength && hasDigit;
        }

        /// <summary>
        /// Checks password length
        /// </summary>
        /// <param name="password"></param>
        /// <param name="minLength"></param>
        /// <returns></returns>
        public bool HasMinimumLength(string password, int minLength)
        {
            bool hasMinimumLength = password.Length >= minLength;
            return hasMinimumLength;
        }

        /// <summary>
        /// Checks if password contains digits 
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        public bool HasDigit(string password)
        {
            bool hasDigit = password.Any(char.IsDigit);
            return hasDigit;
        }
    }
}
