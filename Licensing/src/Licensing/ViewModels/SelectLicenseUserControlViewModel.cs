/*
 * Drives the license selection view: it shows the application's stored activation mode, lets the
 * user pick trial, license text, license file or dongle, and runs activation or deactivation
 * through the licensing service. The state lives in bindable properties. UpdateCurrentLicMode
 * copies the stored license config into them. CanContinueActivation both derives ActivationFrom
 * from the selection flags and decides whether activation may start. On navigation the mode is
 * refreshed, and unless no mode is stored, the client license is obtained and trial time text is
 * filled in; an activation counts as successful only if the re-read config has left trial mode.
 */
using Licensing.Util;
using MaterialDesignThemes.Wpf;
using Microsoft.Win32;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Util.URLUtils;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Licensing.ViewModels
{
    /// <summary>
    /// Implements INavigationAware so that navigating to this view reloads the license state;
    /// IsNavigationTarget always returns true, so Prism reuses an existing instance instead of
    /// creating a new one.
    /// </summary>
    public class SelectLicenseUserControlViewModel : BindableBase, INavigationAware
    {
        #region variables
        private bool _isBusy;
        private bool _isNonTrial;
        private bool _canChangeCurrentMode;
        private bool _isActivatedDongle;
        private bool _isLicenseText;
        private bool _isLicenseFile;
        private bool _isDongle;
        /// <summary>
        /// The mode the user has chosen to activate with, recomputed from IsTrial, IsLicenseFile
        /// and IsDongle on every CanContinueActivation call.
        /// </summary>
        private LicenseActivatioMode _activationFrom;
        /// <summary>
        /// The mode read from the stored config, with NONE shown as TRIAL; activation is only
        /// offered while this is TRIAL.
        /// </summary>
        private LicenseActivatioMode _currentMode;
        private bool _isActivationChanged;
        private bool _isObtained;
        private bool _isActivationError;
        private string _licenseText;
        private string _licenseFilePath;
        private bool _activationFailed;
        private bool _hardwareIdGenerated;
        private string _licenseInfo;
        private bool _isLicenseExpired;
        private string _generatedHardwareId;
        private string _generatedLicense;
        private List<KeyValuePair<string, string>> _additionalGeneratedLicense;
        private string _errorMessage;
        private string _statusMessage;
        private bool _isDialogHostRequest;
        private bool _isCloudLicense;
        #endregion

        #region declarations
        private static readonly ILogger Log = LoggerManager.GetLicenseLog(ApplicationConfig.APPLICATION_NAME);
        /// <summary>
        /// Baseline passed to LicenseConfig.IsUpdated to tell whether the stored config changed
        /// while this view was shown; reset in OnNavigatedTo.
        /// </summary>
        private DateTime _LicManStartTime = DateTime.Now;
        private readonly ILicensingService _licensingService;
        /// <summary>
        /// Its Application name keys every LicenseConfig read and chooses the log folder and trial
        /// scope.
        /// </summary>
        private ClientInfo _clientInfo;
        #endregion

        #region Commands

        public ICommand ContinueActivationCommand { get; set; }
        public ICommand DeactivationCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand BrowseCommand { get; set; }
        public ICommand OpenMailCommand { get; set; }
        public ICommand OpenLogCommand { get; set; }
        #endregion

        #region Properties

        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }
        private bool _isTrial = true;
        public bool IsTrial
        {
            get { return _isTrial; }
            set { SetProperty(ref _isTrial, value); }
        }
        public bool IsNonTrial
        {
            get { return _isNonTrial; }
            set { SetProperty(ref _isNonTrial, value); }
        }

        public bool CanChangeCurrentMode
        {
            get { return _canChangeCurrentMode; }
            set { SetProperty(ref _canChangeCurrentMode, value); }
        }
        public bool IsActivatedDongle
        {
            get { return _isActivatedDongle; }
            set { SetProperty(ref _isActivatedDongle, value); }
        }

        public bool IsLicenseText
        {
            get { return _isLicenseText; }
            set { SetProperty(ref _isLicenseText, value); }
        }

        public bool IsLicenseFile
        {
            get { return _isLicenseFile; }
            set { SetProperty(ref _isLicenseFile, value); }
        }

        public bool IsDongle
        {
            get { return _isDongle; }
            set { SetProperty(ref _isDongle, value); }
        }

        public LicenseActivatioMode ActivationFrom
        {
            get { return _activationFrom; }
            set { SetProperty(ref _activationFrom, value); }
        }

        public LicenseActivatioMode CurrentMode
        {
            get { return _currentMode; }
            set { SetProperty(ref _currentMode, value); }
        }
        public bool IsActivationChanged
        {
            get { return _isActivationChanged; }
            set { SetProperty(ref _isActivationChanged, value); }
        }
        public bool IsObtained
        {
            get { return _isObtained; }
            set { SetProperty(ref _isObtained, value); }
        }
        public bool IsActivationError
        {
            get { return _isActivationError; }
            set { SetProperty(ref _isActivationError, value); }
        }
        public string LicenseText
        {
            get { return _licenseText; }
            set { SetProperty(ref _licenseText, value); }
        }

        public string LicenseFilePath
        {
            get { return _licenseFilePath; }
            set { SetProperty(ref _licenseFilePath, value); }
        }

        public bool ActivationFailed
        {
            get { return _activationFailed; }
            set { SetProperty(ref _activationFailed, value); }
        }

        public bool HardwareIdGenerated
        {
            get { return _hardwareIdGenerated; }
            set { SetProperty(ref _hardwareIdGenerated, value); }
        }

        public string LicenseInfo
        {
            get { return _licenseInfo; }
            // EnabledLicenseInfo is computed from LicenseInfo and has no setter, so its change
            // must be raised here for bindings to refresh.
            set { SetProperty(ref _licenseInfo, value); RaisePropertyChanged(nameof(EnabledLicenseInfo)); }
        }
        public bool IsLicenseExpired
        {
            get { return _isLicenseExpired; }
            set { SetProperty(ref _isLicenseExpired, value); }
        }
        /// <summary>
        /// True only when LicenseInfo holds text; null or empty gives false.
        /// </summary>
        public bool EnabledLicenseInfo
        {
            get { return string.IsNullOrEmpty(LicenseInfo) ? false : true; }
        }
        public string GeneratedHardwareId
        {
            get { return _generatedHardwareId; }
            set { SetProperty(ref _generatedHardwareId, value); }
        }

        public string GeneratedLicense
        {
            get { return _generatedLicense; }
            set { SetProperty(ref _generatedLicense, value); }
        }

        public List<KeyValuePair<string, string>> AdditionalGeneratedLicense
        {
            get { return _additionalGeneratedLicense; }
            set { SetProperty(ref _additionalGeneratedLicense, value); }
        }

        /// <summary>
        /// IsActivationError is derived from this text inside CanContinueActivation, so it only
        /// updates when that check runs again.
        /// </summary>
        public string errorMessage
        {
            get { return _errorMessage; }
            set { SetProperty(ref _errorMessage, value); }
        }

        public string StatusMessage
        {
            get { return _statusMessage; }
            set { SetProperty(ref _statusMessage, value); }
        }
        /// <summary>
        /// Is Dialog Host Request
        /// </summary>
        public bool IsDialogHostRequest
        {
            get { return _isDialogHostRequest; }
            set { SetProperty(ref _isDialogHostRequest, value); }
        }

        /// <summary>
        /// Is Cloud License
        /// </summary>
        public bool IsCloudLicense
        {
            get { return _isCloudLicense; }
            set { SetProperty(ref _isCloudLicense, value); }
        }

        #endregion
        public SelectLicenseUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            Log.Info("SelectLicenseUserControlViewModel");

            var container = ContainerLocator.Container;
            _licensingService = container.Resolve<ILicensingService>();
            _clientInfo = container.Resolve<ClientInfo>();
            // Each observed property change makes Prism query CanContinueActivation again, which
            // also refreshes ActivationFrom and the derived flags; because SetProperty raises only
            // on a real change, these re-queries stop once the values settle.
            ContinueActivationCommand = new DelegateCommand(ContinueActivation, CanContinueActivation)
               .ObservesProperty(() => IsBusy)
               .ObservesProperty(() => IsTrial)
               .ObservesProperty(() => IsLicenseFile)
               .ObservesProperty(() => LicenseFilePath)
               .ObservesProperty(() => IsLicenseText)
               .ObservesProperty(() => LicenseText)
               .ObservesProperty(() => IsDongle)
               .ObservesProperty(() => ActivationFrom)
               .ObservesProperty(() => CurrentMode);

            // After the service deactivates, the mode is reloaded from config so the radio flags
            // and CanDeactivate reflect the new stored state.
            DeactivationCommand = new DelegateCommand(async () =>
            {
                await _licensingService.CheckNDeactivate();
                UpdateCurrentLicMode();
            }, CanDeactivate)
                .ObservesProperty(() => CurrentMode)
                .ObservesProperty(() => LicenseText);

            CancelCommand = new DelegateCommand(FinishLicenseActivation);
            BrowseCommand = new DelegateCommand(BrowseLicense);

            // Email support 
            OpenMailCommand = new DelegateCommand(OpenSupportEmail);

            //Open Logs

            OpenLogCommand = new DelegateCommand(OpenLogs);
        }

        private bool CanDeactivate()
        {
            // Deactivation is offered for any stored mode other than NONE and TRIAL, and never
            // while an operation is running.
            return !IsBusy && CurrentMode != LicenseActivatioMode.NONE && CurrentMode != LicenseActivatioMode.TRIAL;
        }


        private void OpenLogs()
        {
            Log.Info("Open logs");
            try
            {
                // Logs live in a folder named after the application under the machine-wide
                // application data folder.
                string Log_path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                if (string.Compare(_clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.SURVEILLANCE)) == 0)
                {
                    Log_path = Path.Combine(Log_path, ApplicationConfig.APPLICATION_NAME);
                }
                else
                {
                    Log_path = Path.Combine(Log_path, ApplicationConfig.APPLICATION_NAME);
                }
                // Explorer is started only when the folder exists; any failure is logged and
                // otherwise ignored.
                if (Directory.Exists(Log_path))
                {
                    Process.Start("explorer.exe", Log_path);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private void OpenSupportEmail()
        {
            Log.Info("Open support emails");
            try
            {
                // The mailto target is handed to the process start call; any exception it throws
                // is only logged.
                Process.Start("mailto:support@helpdesk.example");
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private void BrowseLicense()
        {
            Log.Info("Browsing license");
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                // The first filter entry limits the dialog to license files; the second allows any
                // file.
                openFileDialog.Filter = "NCheck License Files(*.lic;*.ncs;*.sn)|*.lic;*.ncs;*.sn|All files (*.*)|*.*";
                openFileDialog.Multiselect = false;
                if (openFileDialog.ShowDialog() == true)
                {
                    try
                    {
                        // LicenseFilePath is observed by ContinueActivationCommand, so picking a
                        // file can enable activation at once.
                        LicenseFilePath = openFileDialog.FileName;
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex);
                        errorMessage = Resource.Error_Str;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }
        /// <summary>
        /// Finish License Activation
        /// </summary>
        private void FinishLicenseActivation()
        {
            // In dialog mode only the dialog is closed, and the application keeps running unless
            // the license config changed; outside dialog mode Cancel shuts the application down.
            if (IsDialogHostRequest)
            {
                if (DialogHost.IsDialogOpen("RootDialog"))
                {
                    DialogHost.Close("RootDialog");
                }

                try
                {
                    // A changed config since the view opened is applied by starting a new instance
                    // of this executable and shutting the current one down.
                    if (LicenseConfig.IsUpdated(_clientInfo.Application, _LicManStartTime))
                    {
                        Process.Start(Application.ResourceAssembly.Location);
                        Application.Current.Shutdown();
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }
            else
                Application.Current.Shutdown();
        }

        private bool CanContinueActivation()
        {
            // Trial wins over file, file over dongle; when none is set, as when license text is
            // chosen, the mode falls back to LICENSE.
            if (IsTrial)
            {
                ActivationFrom = LicenseActivatioMode.TRIAL;
            }
            else if (IsLicenseFile)
            {
                ActivationFrom = LicenseActivatioMode.LICENSE;
            }
            else if (IsDongle)
            {
                ActivationFrom = LicenseActivatioMode.DONGLE;
            }
            else
            {
                ActivationFrom = LicenseActivatioMode.LICENSE;
            }

            // The selection can only be changed while no license or dongle is stored.
            CanChangeCurrentMode = CurrentMode != LicenseActivatioMode.LICENSE && CurrentMode != LicenseActivatioMode.DONGLE;
            IsActivatedDongle = CurrentMode == LicenseActivatioMode.DONGLE;

            // This runs on each CanExecute query, so it re-reads the stored config every time an
            // observed property changes.
            IsActivationChanged = LicenseConfig.IsUpdated(_clientInfo.Application, _LicManStartTime);

            IsActivationError = !string.IsNullOrWhiteSpace(errorMessage);
            // Example: not busy, IsLicenseFile true with path "a.lic" and CurrentMode TRIAL gives
            // LICENSE and true; IsDongle true with CurrentMode TRIAL gives true with no text; any
            // CurrentMode other than TRIAL gives false.
            return !IsBusy && ((ActivationFrom == LicenseActivatioMode.LICENSE && CurrentMode == LicenseActivatioMode.TRIAL && ((IsLicenseText && !string.IsNullOrWhiteSpace(_licenseText)) || (IsLicenseFile && !string.IsNullOrWhiteSpace(_licenseFilePath)))) || (ActivationFrom == LicenseActivatioMode.DONGLE && CurrentMode == LicenseActivatioMode.TRIAL));
        }

        private async void ContinueActivation()
        {
            // Return if activation already in progress
            if (IsBusy) return;

            // The activation runs on a worker thread so the view stays responsive; IsBusy blocks a
            // second start and disables the command meanwhile.
            await Task.Run(() =>
            {
                try
                {
                    ActivationFailed = false;
                    IsBusy = true;

                    // Stays empty for dongle or trial activation, so the service gets an empty
                    // string for those modes.
                    string licenseText = string.Empty;

                    Log.Info("Activating license. LicenseActivatioMode is " + ActivationFrom.ToString());

                    if (ActivationFrom == LicenseActivatioMode.LICENSE)
                    {
                        if (IsLicenseFile)
                        {
                            // A missing or unreadable file throws here and ends in the catch block
                            // with the generic online activation error.
                            licenseText = File.ReadAllText(LicenseFilePath);
                        }
                        else if (IsLicenseText)
                        {
                            licenseText = LicenseText;
                        }

                        // Empty content is only logged; the call to the service below still runs.
                        if (string.IsNullOrEmpty(licenseText))
                        {
                            Log.Error("Invalid content");
                        }
                    }

                    string serverResponse = null;
                    // The return value is not used; success is judged from the stored config
                    // below.
                    _licensingService.ActivateLicense(licenseText, ActivationFrom, out serverResponse, false);
                    // If the config still reports TRIAL after the call, activation failed and the
                    // server's reply becomes the error text.
                    if (LicenseConfig.ReadConfig(_clientInfo.Application).LicenseMode == LicenseActivatioMode.TRIAL)
                    {
                        ActivationFailed = true;
                        errorMessage = serverResponse;
                    }
                }
                catch (Exception ex)
                {
                    ActivationFailed = true;
                    errorMessage = Resource.OnlineActivationFailed_Str;
                    Log.Error(ex);
                }
                finally
                {
                    // Always reset, so a failed activation does not leave the command disabled.
                    IsBusy = false;
                }
            });

            // Runs after the worker finishes, so the view shows whatever mode the service stored.
            UpdateCurrentLicMode();
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
        /// <summary>
        /// Guarded by IsBusy like activation; IsObtained starts false and becomes true only if the
        /// service reports success.
        /// </summary>
        private async Task UpdateObtainStatus()
        {
            Log.Info("Updating license obtaining status");
            // Return if activation already in progress
            if (IsBusy) return;
            IsBusy = true;
            IsObtained = false;
            await Task.Run(() =>
            {
                try
                {
                    // Any exception is swallowed, leaving IsObtained false, and the trial info
                    // update below still runs.
                    IsObtained = _licensingService.ObtainClientLicense(_clientInfo.Application, CurrentMode == LicenseActivatioMode.TRIAL);
                }
                catch { }
                finally
                {
                    IsBusy = false;
                }
                // Called after IsBusy is cleared, inside the same worker task, so trial time text
                // is shown only after obtaining is attempted.
                UpdateLicenseInfo();
            });
        }

        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Resetting the baseline means only config changes made after this navigation count as
            // an update.
            _LicManStartTime = DateTime.Now;

            var config = UpdateCurrentLicMode();
            // When no mode is stored, obtaining a license is skipped and LicenseInfo keeps its
            // previous text.
            if (config.LicenseMode != LicenseActivatioMode.NONE)
            {
                await UpdateObtainStatus();
            }
        }

        private LicenseConfig UpdateCurrentLicMode()
        {
            var config = LicenseConfig.ReadConfig(_clientInfo.Application);
            // NONE is shown as TRIAL, but the switch below uses the raw stored mode, so both NONE
            // and TRIAL select the trial option.
            var mode = config.LicenseMode == LicenseActivatioMode.NONE ? LicenseActivatioMode.TRIAL : config.LicenseMode;
            var licenseMode = mode;
            ActivationFrom = mode;
            CurrentMode = licenseMode;
            IsTrial = false;
            IsDongle = false;

            // IsTrial and IsDongle were cleared above, so exactly the stored mode's option ends up
            // set; IsLicenseFile is not cleared here.
            switch (config.LicenseMode)
            {
                case LicenseActivatioMode.LICENSE:
                    // Keeps whichever of file or text the user last chose; if file is not set, the
                    // text option is selected.
                    IsLicenseText = !IsLicenseFile;
                    break;
                case LicenseActivatioMode.DONGLE:
                    IsDongle = true;
                    break;
                case LicenseActivatioMode.NONE:
                case LicenseActivatioMode.TRIAL:
                    IsTrial = true;
                    break;
            }
            IsNonTrial = !IsTrial;
            // Only a trial or unset mode allows choosing another activation source.
            CanChangeCurrentMode = IsTrial;
            if (IsNonTrial)
            {
                // Updated only for non-trial modes; in trial mode IsCloudLicense keeps its
                // previous value.
                IsCloudLicense = config.CloudLicense;
            }
            return config;
        }

        private void UpdateLicenseInfo()
        {
            Log.Info("Update license info");
            try
            {
                // Trial time text is produced only when licensing is enabled, the license is not
                // free and it is a trial.
                if (_licensingService.IsLicenseEnabled && !_licensingService.IsFree() && _licensingService.IsTrial())
                {
                    string timeRemaining = string.Empty;
                    // The trial scope depends on whether the client is the surveillance
                    // application or another one.
                    var scope = string.Compare(_clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.SURVEILLANCE)) == 0 ? "SentiVeillance" : "NCheck";
                    int trialState = LicenseUtil.GetTrialTime(out timeRemaining, scope);
                    // State 0 marks an expired trial; state 2 with non-empty remaining time shows
                    // it in brackets; any other state leaves LicenseInfo unchanged.
                    if (trialState == 0)
                    {
                        LicenseInfo = Resource.TrialLicenseExpired_Str;
                        IsLicenseExpired = true;
                        Log.Info("Trial license expired");
                    }
                    else if (trialState == 2 && !string.IsNullOrEmpty(timeRemaining))
                    {
                        LicenseInfo = "(" + Resource.TimeRemaining_Str + ": " + timeRemaining + ")";
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while querying the service or the trial time is shown to the user as
                // a connection failure.
                LicenseInfo = Resource.ConnectionFailed_Str;
                Log.Error(ex);
            }
            Log.Info("Finished updating license info");
        }
    }
}
