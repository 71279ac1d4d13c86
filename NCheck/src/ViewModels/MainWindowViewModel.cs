using Common.UI.EventAggregators;
using Common.UI.ViewModels;
using Licensing.Events;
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
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using ApplicationConfig = NCheck.Core.Util.URLUtils.ApplicationConfig;

namespace NCheck.ViewModels
{
    /// <summary>
    /// The shell: shows in ContentRegion the screen that each NCheckState the screens publish names.
    /// </summary>
    public class MainWindowViewModel : BindableBase
    {
        private static readonly ILogger Log = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;
        private SubscriptionToken _licensingSubscriptionToken;
        private string _title = Resource.NCheckBioAttendance_Str;
        private bool _isServiceMode;
        private bool _isRegisterEnabled = true;
        private bool _isSyncDataOptionAvailable;

        public MainWindowViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;

            ControlPanelCommand = new DelegateCommand(() => _eventAggregator.GetEvent<NCheckStateChangedEvent>().Publish(NCheckState.START_CONTROL_PANEL), () => IsRegisterEnabled)
                .ObservesProperty(() => IsRegisterEnabled);
            SyncDataCommand = new DelegateCommand(() => _eventAggregator.GetEvent<ManualDataSyncOnButtonEvent>().Publish(SyncOption.ALL_ENTITIES), () => IsSyncDataOptionAvailable)
                .ObservesProperty(() => IsSyncDataOptionAvailable);
            WindowClosedCommand = new DelegateCommand(() => _eventAggregator.GetEvent<AppCloseNotifyEvent>().Publish());

            _eventAggregator.GetEvent<NCheckStateChangedEvent>().Subscribe(OnNCheckStateChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Subscribe(OnDataServiceResponse, ThreadOption.UIThread);
            _eventAggregator.GetEvent<NCheckServiceSSLValidationEvent>().Subscribe(OnServiceSSLValidationRequested, ThreadOption.UIThread);
            _eventAggregator.GetEvent<LicenseModeChangedEvent>().Subscribe(OnLicenseModeChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<ServiceModeChangedEvent>().Subscribe(isServiceMode => IsServiceMode = isServiceMode);
            _eventAggregator.GetEvent<RegisterPropertyEnabledChangedEvent>().Subscribe(isEnabled => IsRegisterEnabled = isEnabled);
            _eventAggregator.GetEvent<SyncDataOptionAvailabilityChangeEvent>().Subscribe(isAvailable => IsSyncDataOptionAvailable = isAvailable);
            _eventAggregator.GetEvent<ResultsResetChangedEvent>().Subscribe(() => _regionManager.RequestNavigate("ResultsRegion", "ResultsControl"), ThreadOption.UIThread);
        }

        public string Title { get => _title; set => SetProperty(ref _title, value); }

        /// <summary>Registered with a service (ServiceModeChangedEvent): continuing goes to attendance, else to registration.</summary>
        public bool IsServiceMode { get => _isServiceMode; set => SetProperty(ref _isServiceMode, value); }

        public bool IsRegisterEnabled { get => _isRegisterEnabled; set => SetProperty(ref _isRegisterEnabled, value); }

        public bool IsSyncDataOptionAvailable { get => _isSyncDataOptionAvailable; set => SetProperty(ref _isSyncDataOptionAvailable, value); }

        public ICommand ControlPanelCommand { get; }

        public ICommand SyncDataCommand { get; }

        public ICommand WindowClosedCommand { get; }

        private void Navigate(string view)
        {
            _regionManager.RequestNavigate("ContentRegion", view, result =>
            {
                if (result.Result != true)
                    Log.Error("Navigation to " + view + " failed: " + result.Error);
            });
        }

        private void OnNCheckStateChanged(NCheckState state)
        {
            switch (state)
            {
                case NCheckState.CHECK_REGISTRATION:
                case NCheckState.REGISTER:
                    Navigate("InitializingUserControl");
                    break;
                case NCheckState.CHECK_LICENSE:
                    if (_licensingSubscriptionToken == null)
                        _licensingSubscriptionToken = _eventAggregator.GetEvent<LicenseStateEvent>().Subscribe(OnLicensingStateChange, ThreadOption.UIThread);
                    Navigate("CheckLicenseStatusUserControl");
                    break;
                case NCheckState.START_ATTENDANCE:
                    Navigate("PeripheralUserControl");
                    break;
                case NCheckState.CONTINUE_ATTENDANCE:
                    Navigate(IsServiceMode ? "PeripheralUserControl" : "LoginUserControl");
                    break;
                case NCheckState.START_MULTIFACE_ATTENDANCE:
                    Navigate("MultifaceManupilationUserControl");
                    break;
                case NCheckState.CONNECTION_FAILED:
                    Navigate("ConnectionWaitingUserControl");
                    break;
                case NCheckState.DATA_SYNC:
                    Navigate("TryDataSynchronizeUserControl");
                    break;
                case NCheckState.START_CONTROL_PANEL:
                case NCheckState.START_WEB_CONTROL_PANEL:
                case NCheckState.CONTROL_PANEL_LOGIN:
                    OpenControlPanel();
                    break;
            }
        }

        /// <summary>Standalone: the administrator signs in here; else the control panel program runs while the client waits.</summary>
        private void OpenControlPanel()
        {
            var settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            if (settings.RegistrationInfo?.ServiceInfo?.ServiceType == ServiceType.Standalone)
            {
                Navigate("LoginStandaloneUserControl");
                return;
            }
            try
            {
                Process.Start(ContainerLocator.Container.Resolve<ILicensingService>().IsFree() ? ApplicationConfig.CONTROLPANEL_LITE_EXE_NAME : ApplicationConfig.CONTROLPANEL_EXE_NAME);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            Navigate("WaitingForControlPanelWindow");
        }

        private void OnDataServiceResponse(NCheckDataServicePayload payload)
        {
            if (payload.Operation == NCheckOperation.STANDALONE_CONTROL_PANEL_LOGIN
                && (payload.Response as NCheckResponse<bool>)?.StatusCode == NCheckResponseStatus.SUCCESS)
            {
                Navigate("StandaloneControlPanel");
            }
        }

        private void OnLicensingStateChange(LicensingState state)
        {
            switch (state)
            {
                case LicensingState.OBTAIN_FAILED:
                    Task.Delay(2000).ContinueWith(t => _eventAggregator.GetEvent<CheckLicenseStatusEvent>().Publish(LicensingState.OBTAIN_FAILED));
                    break;
                case LicensingState.OBTAINED:
                    _eventAggregator.GetEvent<LicenseStateEvent>().Unsubscribe(_licensingSubscriptionToken);
                    _licensingSubscriptionToken = null;
                    Navigate("InitializingUserControl");
                    break;
            }
        }

        private void OnLicenseModeChanged()
        {
            Title = ContainerLocator.Container.Resolve<ILicensingService>().IsFree()
                ? string.Format(Resource.NCheckLite_Str, Resource.ProductNameShort_Str)
                : string.Format(Resource.NCheckStandard_Str, Resource.ProductNameShort_Str);
        }

        private void OnServiceSSLValidationRequested(NCheckServiceSSLValidationPayload payload) => SSLCertficateValidationUserControlViewModel.Answer(payload, Title);
    }
}
