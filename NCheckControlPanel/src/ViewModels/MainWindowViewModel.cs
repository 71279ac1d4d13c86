/*
 * The main window's view model: it builds the window title from a product name that may come from
 * the command line, then turns Prism events into navigations of "ContentRegion". Web control panel
 * states either start a license check or open biometric enrollment with an enrollType parameter.
 * Enrollment start or cancel, and a license being obtained, all lead back to
 * ControlPanelUserControl with navigateUrl set to SETTINGSSTR. The license subscription is created
 * in the CHECK_LICENSE state and released on OBTAINED. Closing the window writes a logout payload
 * through InterProcessCommunicationUtil.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Common.UI.EventAggregators;
using Common.UI.ViewModels;
using MaterialDesignThemes.Wpf;
using System.Windows;
using System.Windows.Input;
using NCheck.Core.Resources;
using Licensing.Events;
using NCheck.Core.Util;
using System.Threading.Tasks;
using System;
using System.IO;
using NCheck.Core.Model;
using NCheck.Core.Service;
using ControlPanelUI.Domain;
using Prism.Ioc;
using URLUtils = NCheck.Core.Util.URLUtils;

namespace NCheckControlPanel.ViewModels
{
    public class MainWindowViewModel : BindableBase
    {
        #region Private Member

        /// <summary>
        /// Initial value only; the constructor replaces it through Title with a value built from
        /// the product name.
        /// </summary>
        private string _title = string.Format("{0} - {1}", Resource.NCheckBioAttendance_Str, Resource.ControlPanel_Str);
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Token from subscribing to LicenseStateEvent in the CHECK_LICENSE case, kept so the
        /// OBTAINED case can unsubscribe.
        /// </summary>
        private SubscriptionToken _licensingSubscriptionToken;
        private ICommand _windowClosedCommand;

        #endregion Private Member

        #region Constructor

        public MainWindowViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;

            // Element 0 is the executable path, so a third element is needed. For "app.exe x
            // Name", appName becomes "Name". With two or fewer elements, APPLICATION_NAME is kept.
            string[] args = System.Environment.GetCommandLineArgs();
            string appName = URLUtils.ApplicationConfig.APPLICATION_NAME;
            if (args != null && args.Length > 2)
            {
                appName = args[2];
            }

            // Must run before the next line reads PRODUCT_NAME_LONG.
            DisplayProductStringUtils.SetProductName(appName);
            Title = string.Format("{0} - {1}", DisplayProductStringUtils.PRODUCT_NAME_LONG, Resource.ControlPanel_Str);

            // The web state and SSL handlers are marshalled to the UI thread. The enrollment
            // handlers run on the publisher's thread: the barcode handler dispatches its own
            // navigation, while the biometric handler navigates on whatever thread publishes.
            _eventAggregator.GetEvent<NCheckWebControlPanelStateChangedEvent>().Subscribe(OnControlPanelWebAppStateChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<NCheckBiometricEnrollStateChangedEvent>().Subscribe(OnBiometirEnrollmentAppStateChanged);
            _eventAggregator.GetEvent<NCheckBarcodeRFIDEnrollStateChangedEvent>().Subscribe(OnBarcodeRFIDEnrollmentAppStateChanged);
            _eventAggregator.GetEvent<NCheckServiceSSLValidationEvent>().Subscribe(OnServiceSSLValidationRequested, ThreadOption.UIThread);

            // On close, a payload labelled "logout" with RedirectToApp set is written. An
            // exception from the path building or the write is discarded, so the close goes on. An
            // exception from resolving ClientInfo is outside the try.
            WindowClosedCommand = new DelegateCommand(() =>
            {
                ClientInfo _clientInfo = ContainerLocator.Container.Resolve<ClientInfo>();
                try
                {
                    // Directory is CommonApplicationData\APPLICATION_NAME\mmf; it uses the
                    // constant name, not the command-line override.
                    string directory = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), URLUtils.ApplicationConfig.APPLICATION_NAME), "mmf");
                    InterProcessCommunicationUtil.WriteObjectToMMF(directory, new IPCPayLoad()
                    {
                        Label = "logout",
                        RedirectToApp = true
                    });
                }
                catch (Exception) { }
            });
        }

        #endregion Constructor

        #region Properties

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        /// <summary>
        /// No change notification. The setter is only used in the constructor.
        /// </summary>
        public ICommand WindowClosedCommand { get => _windowClosedCommand; set => _windowClosedCommand = value; }

        #endregion Properties

        #region Public Helper Method

        /// <summary>
        /// Wraps url and requestOperation in RequestControlPanelNavigationParams and publishes
        /// NavigationRequestEvent. This class does not subscribe to that event.
        /// </summary>
        internal void PublishNavigationRequest(string url, string requestOperation)
        {
            _eventAggregator.GetEvent<NavigationRequestEvent>().Publish(new RequestControlPanelNavigationParams()
            {
                Url = url,
                RequestOperation = requestOperation
            });
        }

        #endregion Public Helper Method

        #region Event handler

        /// <summary>
        /// Already on the UI thread through the subscription option, so each Dispatcher.Invoke runs
        /// its navigation at once. States without a case are ignored.
        /// </summary>
        private void OnControlPanelWebAppStateChanged(NCheckWebControlPanelData args)
        {
            // A new instance is made on each call. The enroll cases set enrollType to the enum
            // member name, for example "FIRST" style names such as FINGER.ToString().
            NavigationParameters navigationParameters = new NavigationParameters();
            switch (args.State)
            {
                case NCheckWebControlPanelState.CHECK_LICENSE:
                    // Each CHECK_LICENSE adds a subscription and stores its token.
                    // OnLicensingStateChange then drives the rest of the check.
                    _licensingSubscriptionToken = _eventAggregator.GetEvent<LicenseStateEvent>().Subscribe(OnLicensingStateChange, ThreadOption.UIThread);
                    _regionManager.RequestNavigate("ContentRegion", "CheckLicenseStatusUserControl");
                    break;
                case NCheckWebControlPanelState.START_FINGER_ENROLL:
                    navigationParameters.Add("enrollType", BiometricType.FINGER.ToString());
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        _regionManager.RequestNavigate("ContentRegion", "BiometricEnrollUserControl", navigationParameters);
                    });
                    break;
                case NCheckWebControlPanelState.START_IRIS_ENROLL:
                    navigationParameters.Add("enrollType", BiometricType.IRIS.ToString());
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        _regionManager.RequestNavigate("ContentRegion", "BiometricEnrollUserControl", navigationParameters);
                    });
                    break;
                case NCheckWebControlPanelState.START_FACE_ENROLL:
                    navigationParameters.Add("enrollType", BiometricType.FACE.ToString());
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        _regionManager.RequestNavigate("ContentRegion", "BiometricEnrollUserControl", navigationParameters);
                    });
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// START_ENROLL reuses the caller's parameters and adds navigateUrl to them. CANCEL_ENROLL
        /// builds new parameters holding only navigateUrl. Other states are ignored.
        /// </summary>
        private void OnBarcodeRFIDEnrollmentAppStateChanged(NCheckBarcodeRFIDEnrollData args)
        {
            switch (args.EnrollState)
            {
                case BarcodeRFIDEnrollState.START_ENROLL:
                    // Data must be a NavigationParameters. Otherwise `as` yields null and the Add
                    // below throws.
                    NavigationParameters navigationParameters = args.Data as NavigationParameters;
                    navigationParameters.Add("navigateUrl", ControlPanelUtis.SETTINGSSTR);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        _regionManager.RequestNavigate("ContentRegion", "ControlPanelUserControl", navigationParameters);
                    });

                    break;

                case BarcodeRFIDEnrollState.CANCEL_ENROLL:
                    NavigationParameters np = new NavigationParameters();
                    np.Add("navigateUrl", ControlPanelUtis.SETTINGSSTR);

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        _regionManager.RequestNavigate("ContentRegion", "ControlPanelUserControl", np);
                    });

                    break;
            }
        }

        /// <summary>
        /// Same flow as the barcode handler, but RequestNavigate is called directly without the
        /// dispatcher.
        /// </summary>
        private void OnBiometirEnrollmentAppStateChanged(NCheckBiometricEnrollData args)
        {
            switch (args.EnrollState)
            {
                case BiometircEnrollState.START_ENROLL:
                    // Data must be a NavigationParameters. Otherwise the Add below throws on null.
                    NavigationParameters navigationParameters = args.Data as NavigationParameters;
                    navigationParameters.Add("navigateUrl", ControlPanelUtis.SETTINGSSTR);
                    _regionManager.RequestNavigate("ContentRegion", "ControlPanelUserControl", navigationParameters);
                    break;

                case BiometircEnrollState.CANCEL_ENROLL:
                    NavigationParameters np = new NavigationParameters();
                    np.Add("navigateUrl", ControlPanelUtis.SETTINGSSTR);
                    _regionManager.RequestNavigate("ContentRegion", "ControlPanelUserControl", np);

                    break;
            }
        }

        /// <summary>
        /// Hands the payload and the current window title to the static Answer method.
        /// </summary>
        private void OnServiceSSLValidationRequested(NCheckServiceSSLValidationPayload payload) => SSLCertficateValidationUserControlViewModel.Answer(payload, Title);

        /// <summary>
        /// OBTAIN_FAILED waits 2000 ms, then republishes the failure on CheckLicenseStatusEvent
        /// from the continuation's thread. The subscription stays active for later states. Other
        /// states are ignored.
        /// </summary>
        private void OnLicensingStateChange(LicensingState args)
        {
            switch (args)
            {
                case LicensingState.OBTAIN_FAILED:
                    Task.Delay(2000).ContinueWith(t =>
                    {
                        _eventAggregator.GetEvent<CheckLicenseStatusEvent>().Publish(LicensingState.OBTAIN_FAILED);
                    });
                    break;

                case LicensingState.OBTAINED:
                    // Removes the subscription so later license events cause no further
                    // navigation. A new CHECK_LICENSE subscribes again.
                    _eventAggregator.GetEvent<LicenseStateEvent>().Unsubscribe(_licensingSubscriptionToken);
                    NavigationParameters np = new NavigationParameters();
                    np.Add("navigateUrl", ControlPanelUtis.SETTINGSSTR);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        _regionManager.RequestNavigate("ContentRegion", "ControlPanelUserControl", np);
                    });

                    break;
            }
        }

        #endregion Event handler
    }
}
