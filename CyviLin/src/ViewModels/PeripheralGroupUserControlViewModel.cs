/*
 * Holds the state behind one peripheral group view. It keeps one bindable view-model collection
 * per kind of capture peripheral (camera, finger, iris, user id, password, external), along with
 * counters, messages and result data that the view binds to. The constructor builds every
 * collection and resolves settings, client info and licensing from the container. It then wires
 * the load, unload, cancel and resize commands and subscribes to image events and data service
 * responses. Image events are filtered through IsOwnPeripheral against those collections. A
 * non-empty PeripheralGroupMessage starts a 3000 ms dialog timer.
 */
using Common.UI;
using Common.UI.Domain;
using Common.UI.EventAggregators;
using Common.UI.ViewModels;
using ControlPanelUI.Domain;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using CyviLin.Domain;
using CyviLin.Views;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using RectpackSharp;
using System.Collections.Generic;
using System.Linq;
using CyviLin.Events;
using NCheck.Core.Util;
using NCheck.Core.Service.Keyboard;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CyviLin.ViewModels
{
    public partial class PeripheralGroupUserControlViewModel : BindableBase
    {
        private static readonly ILogger logger =
            LoggerManager.GetLogger(typeof(PeripheralGroupUserControlViewModel));
        private readonly IRegionManager regionManager;
        private IEventAggregator _eventAggregator;
        private ClientInfo _clientInfo;
        private readonly Settings _settings;
        private ILicensingService _licensingService;
        private System.Timers.Timer licensingTimer;
        private System.Timers.Timer reCaptureTimer;
        /// <summary>
        /// Created here rather than in the constructor. UnsubscribeTimerEventAndStop stops it and
        /// detaches CaptureStatus_Elapsed from it.
        /// </summary>
        private System.Timers.Timer _timerForPeripheralCaptureStatus = new System.Timers.Timer();
        /// <summary>
        /// Keyed by payload, so adding the same NCheckDataServicePayload instance twice with Add
        /// throws instead of creating a second entry.
        /// </summary>
        private Dictionary<NCheckDataServicePayload, object> total_payload;
        private List<NCheckDataServicePayload> total_payload_count;
        private List<NCheckDataServicePayload> false_payload_count;

        /// <summary>
        /// Backing field is declared with the other command fields further down. The constructor
        /// fills it with a DelegateCommand&lt;Grid&gt; that calls SizeChanged with the grid passed
        /// by the view.
        /// </summary>
        public ICommand SizeChangedCommand
        {
            get { return sizeChangedCommand; }
            set { sizeChangedCommand = value; }
        }

        private string _captureStatusInfo;
        public string CaptureStatusInfo
        {
            get { return _captureStatusInfo; }
            set { SetProperty(ref _captureStatusInfo, value); }
        }

        public ICommand CancelEventCommand
        {
            get { return cancelEventCommand; }
            set { cancelEventCommand = value; }
        }
        private int _cameraCount;
        public int CameraCount
        {
            get { return _cameraCount; }
            set { SetProperty(ref _cameraCount, value); }
        }

        private bool _isZeroPeripheral;
        public bool IsZeroPeripheral
        {
            get { return _isZeroPeripheral; }
            set { SetProperty(ref _isZeroPeripheral, value); }
        }

        private uint CameraListCapacity;
        private uint CameraListCount;
        /// <summary>
        /// Holds RectpackSharp packing rectangles. The constructor starts it as an empty list, so
        /// readers never see null.
        /// </summary>
        private List<PackingRectangle> CameraListPositions;




        private bool _isLocationBypassDialogOpen;
        public bool IsLocationBypassDialogOpen
        {
            get { return _isLocationBypassDialogOpen; }
            set { SetProperty(ref _isLocationBypassDialogOpen, value); }
        }
        /// <summary>
        /// The constructor assigns a fresh collection again, replacing this initial one before any
        /// binding can read it.
        /// </summary>
        private ObservableCollection<FrameworkElement> _controls = new ObservableCollection<FrameworkElement>();
        public ObservableCollection<FrameworkElement> Controls
        {
            get { return _controls; }
            set { SetProperty(ref _controls, value); }
        }
        private ObservableCollection<FrameworkElement> _secondaryControls = new ObservableCollection<FrameworkElement>();
        public ObservableCollection<FrameworkElement> SecondaryControls
        {
            get { return _secondaryControls; }
            set { SetProperty(ref _secondaryControls, value); }
        }
        private ObservableCollection<ReusableCameraUserControlViewModel> _reusableCameraCollection;
        public ObservableCollection<ReusableCameraUserControlViewModel> ReusableCameraCollection
        {
            get { return _reusableCameraCollection; }
            set
            {
                SetProperty(ref _reusableCameraCollection, value);
            }
        }
        private ObservableCollection<ReusableFingerUserControlViewModel> _reusableFingerCollection;
        public ObservableCollection<ReusableFingerUserControlViewModel> ReusableFingerCollection
        {
            get { return _reusableFingerCollection; }
            set
            {
                SetProperty(ref _reusableFingerCollection, value);
            }
        }
        private ObservableCollection<ReusableIrisUserControlViewModel> _reusableIrisCollection;
        public ObservableCollection<ReusableIrisUserControlViewModel> ReusableIrisCollection
        {
            get { return _reusableIrisCollection; }
            set
            {
                SetProperty(ref _reusableIrisCollection, value);
            }
        }
        private ObservableCollection<ReusableKeyboardUserControlViewModel> _reusableUserIdScannerCollection;
        public ObservableCollection<ReusableKeyboardUserControlViewModel> ReusableUserIdScannerCollection
        {
            get { return _reusableUserIdScannerCollection; }
            set
            {
                SetProperty(ref _reusableUserIdScannerCollection, value);
            }
        }
        private ObservableCollection<ReusablePasswordUserControlViewModel> _reusablePasswordScannerCollection;
        public ObservableCollection<ReusablePasswordUserControlViewModel> ReusablePasswordScannerCollection
        {
            get { return _reusablePasswordScannerCollection; }
            set
            {
                SetProperty(ref _reusablePasswordScannerCollection, value);
            }
        }
        private ObservableCollection<ReusableExternalPeripheralUserControlViewModel> _reusableExternalScannerCollection;
        public ObservableCollection<ReusableExternalPeripheralUserControlViewModel> ReusableExternalScannerCollection
        {
            get { return _reusableExternalScannerCollection; }
            set
            {
                SetProperty(ref _reusableExternalScannerCollection, value);
            }
        }






        /// <summary>
        /// The group's PeripheralList is the source that IsPeripheralConnected and AddPassword
        /// read. Both dereference it without a null check, so it must be set before they run.
        /// </summary>
        private PeripheralGroupInfo _peripheralGroupInfo;
        public PeripheralGroupInfo PeripheralGroupInfo
        {
            get { return _peripheralGroupInfo; }
            set { SetProperty(ref _peripheralGroupInfo, value); }

        }
        private List<ICaptureDevice> _captureDeviceList;
        public List<ICaptureDevice> CaptureDeviceList
        {
            get { return _captureDeviceList; }
            set { SetProperty(ref _captureDeviceList, value); }
        }
        private List<ExternalCaptureDeviceWrapper> _externalCaptureDeviceList;
        public List<ExternalCaptureDeviceWrapper> ExternalCaptureDeviceList
        {
            get { return _externalCaptureDeviceList; }
            set { SetProperty(ref _externalCaptureDeviceList, value); }
        }
        private bool _isAwaitingForInput;
        public bool IsAwaitingForInput
        {
            get { return _isAwaitingForInput; }
            set { SetProperty(ref _isAwaitingForInput, value); }
        }
        private int _fpSannerCount;
        public int FpScannerCount
        {
            get { return _fpSannerCount; }
            set { SetProperty(ref _fpSannerCount, value); }
        }
        private int _fpAndIrisScannerCount;
        /// <summary>
        /// Name kept as it stands. Like the other counters, it raises change notification only when
        /// the stored value differs.
        /// </summary>
        public int FpScannerAndIrisCountCount
        {
            get { return _fpAndIrisScannerCount; }
            set { SetProperty(ref _fpAndIrisScannerCount, value); }
        }
        private int _cameraScannerCount;
        public int CameraScannerCount
        {
            get { return _cameraScannerCount; }
            set { SetProperty(ref _cameraScannerCount, value); }
        }
        private int _irisScannerCount;
        public int IrisScannerCount
        {
            get { return _irisScannerCount; }
            set { SetProperty(ref _irisScannerCount, value); }
        }

        private int _externalScannerCount;
        public int ExternalScannerCount
        {
            get { return _externalScannerCount; }
            set { SetProperty(ref _externalScannerCount, value); }
        }
        private int _userIdScannerCount;
        public int UserIdScannerCount
        {
            get { return _userIdScannerCount; }
            set { SetProperty(ref _userIdScannerCount, value); }
        }
        private int _passwordScannerCount;
        public int PasswordScannerCount
        {
            get { return _passwordScannerCount; }
            set { SetProperty(ref _passwordScannerCount, value); }
        }

        private bool _hasError;
        public bool HasError
        {
            get { return _hasError; }
            set { SetProperty(ref _hasError, value); }
        }
        private string _peripheralGroupError;
        public string PeripheralGroupError
        {
            get { return _peripheralGroupError; }
            set { SetProperty(ref _peripheralGroupError, value); }
        }
        private string _peripheralGroupMessage;
        public string PeripheralGroupMessage
        {
            get { return _peripheralGroupMessage; }
            set
            {
                // The dialog timer starts only on the first non-empty message while EnableDialog
                // is false. For example, the message "A" sets EnableDialog to true and starts the
                // timer. A following message "B" only replaces the text, because EnableDialog is
                // already true. Null or empty values never start the timer.
                if (!EnableDialog && !string.IsNullOrEmpty(value))
                {
                    EnableDialog = true;
                    DialogTimer.Start();
                }
                // The value is stored after the flag and timer are handled, so bindings observing
                // the change see EnableDialog already set.
                SetProperty(ref _peripheralGroupMessage, value);
            }
        }

        private PersonalDeviceUserSummary _personalSummary;
        public PersonalDeviceUserSummary PersonalSummary
        {
            get { return _personalSummary; }
            set { SetProperty(ref _personalSummary, value); }
        }
        private EventReportViewData eventReportViewData;
        public EventReportViewData EventReportViewData
        {
            get { return eventReportViewData; }
            set { SetProperty(ref eventReportViewData, value); }
        }
        private OnViewVisitorFeedbackData visitorFeedbackData;
        public OnViewVisitorFeedbackData VisitorFeedbackData
        {
            get { return visitorFeedbackData; }
            set { SetProperty(ref visitorFeedbackData, value); }
        }

        private bool isVisitorFeedbackDataHTML;
        public bool IsVisitorFeedbackDataHTML
        {
            get { return isVisitorFeedbackDataHTML; }
            set { SetProperty(ref isVisitorFeedbackDataHTML, value); }
        }

        private CefSharp.Wpf.IWpfWebBrowser webBrowser;
        public CefSharp.Wpf.IWpfWebBrowser WebBrowser
        {
            get { return webBrowser; }
            set { SetProperty(ref webBrowser, value); }
        }
        private ManualEventData eventData;
        public ManualEventData ManualEventData
        {
            get { return eventData; }
            set { SetProperty(ref eventData, value); }
        }
        private bool isDetailResultView = false;
        public bool IsDetailResultView
        {
            get { return isDetailResultView; }
            set { SetProperty(ref isDetailResultView, value); }
        }

        public ICommand UnLoadedCommand
        {
            get { return unLoadedCommand; }
            set { unLoadedCommand = value; }
        }

        public ICommand LoadedCommand
        {
            get { return loadedCommand; }
            set { loadedCommand = value; }
        }
        
        /// <summary>
        /// Public, read-only object created once per instance.
        /// </summary>
        public readonly object _object = new object();

        private Dictionary<NCheckDataServicePayload, EventReportViewData> payloadReportDictionary;
        private CallbackObjectForJs _CallbackObjectForJs;
        private ICommand sizeChangedCommand;
        private ICommand unLoadedCommand;
        private ICommand loadedCommand;
        private ICommand cancelEventCommand;
        /// <summary>
        /// Handled by OnMessageTimerTick. Its AutoReset is left at the default of true, so it keeps
        /// firing every interval until something stops it.
        /// </summary>
        private System.Timers.Timer DialogTimer;
        private bool EnableDialog;
        /// <summary>
        /// Order matters in this constructor. The six peripheral collections are created before the
        /// ImageEvent subscription, because the subscription's filter calls IsOwnPeripheral, which
        /// reads all six collections.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public PeripheralGroupUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            total_payload = new Dictionary<NCheckDataServicePayload, object>();
            total_payload_count = new List<NCheckDataServicePayload>();
            false_payload_count = new List<NCheckDataServicePayload>();
            CameraListPositions = new List<PackingRectangle>();
            Controls = new ObservableCollection<FrameworkElement>();
            SecondaryControls = new ObservableCollection<FrameworkElement>();
            payloadReportDictionary = new Dictionary<NCheckDataServicePayload, EventReportViewData>();
            // Client info, settings and licensing come from the Prism container rather than
            // constructor injection. Only the region manager and event aggregator are injected.
            var cp = ContainerLocator.Container;
            this.regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _clientInfo = cp.Resolve<ClientInfo>();
            _settings = cp.Resolve<INCheckSettings>().Settings;
            _licensingService = cp.Resolve<ILicensingService>();

            // No handler or interval is attached here.
            licensingTimer = new System.Timers.Timer();

            ReusableCameraCollection = new ObservableCollection<ReusableCameraUserControlViewModel>();
            ReusableFingerCollection = new ObservableCollection<ReusableFingerUserControlViewModel>();
            ReusableIrisCollection = new ObservableCollection<ReusableIrisUserControlViewModel>();
            ReusableExternalScannerCollection = new ObservableCollection<ReusableExternalPeripheralUserControlViewModel>();
            ReusableUserIdScannerCollection = new ObservableCollection<ReusableKeyboardUserControlViewModel>();
            ReusablePasswordScannerCollection = new ObservableCollection<ReusablePasswordUserControlViewModel>();

            CameraCount = 0;

            DialogTimer = new System.Timers.Timer();
            DialogTimer.Elapsed += OnMessageTimerTick;
            // Interval is in milliseconds, so the dialog timer ticks every three seconds.
            DialogTimer.Interval = 3000;

            UnLoadedCommand = new DelegateCommand(Unloaded);
            LoadedCommand = new DelegateCommand(Loaded);
            CancelEventCommand = new DelegateCommand<object>(CancelLastEvent);
            SizeChangedCommand = new DelegateCommand<Grid>(SizeChanged);

            reCaptureTimer = new System.Timers.Timer();
            // With AutoReset false, each Start raises Elapsed once, running
            // CheckPinChangeAfterCheckinDataClearing_Elapsed a single time. No interval is set
            // here, so the timer's default of 100 ms applies unless it is changed before Start.
            reCaptureTimer.AutoReset = false;
            reCaptureTimer.Elapsed += CheckPinChangeAfterCheckinDataClearing_Elapsed;
            _CallbackObjectForJs = new CallbackObjectForJs
            {
            };
            // PersonalSummary is resolved only when the registration's device info has a Person.
            // Otherwise it stays null.
            if (_settings.RegistrationInfo.DeviceInfo.Person != null)
            {
                PersonalSummary = ContainerLocator.Container.Resolve<PersonalDeviceUserSummary>();
            }
            // Prism delivers image events on a background thread. With
            // keepSubscriberReferenceAlive false, the subscription holds only a weak reference to
            // this view model. The filter drops events whose peripheral is not held in one of this
            // group's collections.
            _eventAggregator.GetEvent<ImageEvent>().Subscribe(OnImageEvent, ThreadOption.BackgroundThread, false, e => IsOwnPeripheral(e.Item1));
            // Data service responses are marshalled to the UI thread, so OnApiResponseReceived can
            // update bound properties directly.
            _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Subscribe(OnApiResponseReceived, ThreadOption.UIThread);
        }

        /// <summary>
        /// Unpacks the tuple: the register event data goes first to UpdateRegisterEvent, then the
        /// peripheral that produced it.
        /// </summary>
        private void OnImageEvent((PeripheralBase, RegisterEventData) captured)
        {
            UpdateRegisterEvent(captured.Item2, captured.Item1);
        }

        private bool IsOwnPeripheral(PeripheralBase peripheral)
        {
            // Matches by comparing the event's peripheral against each view model in the six
            // collections with ==. It returns true as soon as any collection contains it, and
            // false when all are empty.
            return ReusableCameraCollection.Any(c => c == peripheral) || ReusableFingerCollection.Any(c => c == peripheral) ||
                ReusableIrisCollection.Any(c => c == peripheral) || ReusableUserIdScannerCollection.Any(c => c == peripheral) ||
                ReusablePasswordScannerCollection.Any(c => c == peripheral) || ReusableExternalScannerCollection.Any(c => c == peripheral);
        }

        private const string CANCEL_TEXT_INPUT = "Cancel text input ";

        private void UnsubscribeTimerEventAndStop()
        {
            // Stops the timer first, then removes the handler. Removing a handler that was never
            // attached is a no-op in C#. Detaching also keeps a later += from attaching
            // CaptureStatus_Elapsed a second time.
            _timerForPeripheralCaptureStatus.Stop();
            _timerForPeripheralCaptureStatus.Elapsed -= CaptureStatus_Elapsed;
        }

        private void ShowLocationBypassConfirmation(PeripheralBase ctrl, RegisterEventData registerEventInfo)
        {
            // Hands this view model, the peripheral and the register event data to a new
            // BypassRegistration object and runs it at once.
            new BypassRegistration { owner = this, ctrl = ctrl, registerEventInfo = registerEventInfo }.Run();
        }

        private bool IsSelfEnrollmentAllowed()
        {
            // Reads the self-enrollment device setting as a bool. It falls back to false when the
            // setting is absent or cannot be converted.
            return DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.ENABLE_SELF_ENROLLMENT, false);
        }

        private bool IsPeripheralConnected(Peripheral peripheral)
        {
            // A peripheral counts as connected when any entry in the group's PeripheralList has
            // the same PeripheralCode. Other fields are not compared.
            return PeripheralGroupInfo.PeripheralList.Any(p => p.PeripheralCode == peripheral.PeripheralCode);
        }

        private bool IsPeripheralFiltered(Peripheral peripheral)
        {
            // True exactly when the peripheral's code does not appear in the group's
            // PeripheralList.
            return !IsPeripheralConnected(peripheral);
        }

        private void StartIDCaptureWithBarcode()
        {
            // Passes the result of IsCaptureOnTypingEnabled to UpdateCaptureFromKeyboardFalg, so
            // the keyboard capture flag follows that setting.
            UpdateCaptureFromKeyboardFalg(IsCaptureOnTypingEnabled());
        }

        private void ValidateDocuments()
        {
            // All three conditions must hold: the upload-after-update setting is true, the service
            // type is not Standalone, and the connection status is CONNECTED. If any fails,
            // nothing is published.
            if (DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.UploadActivitiesAfterUpdate, false) && _settings.RegistrationInfo.ServiceInfo.ServiceType != ServiceType.Standalone && ConnectionUtils.ConnectionStatus == ConnectionStatus.CONNECTED)
            {
                // Requests a client-to-server sync of event logs through the event aggregator. The
                // sync itself runs in whatever subscribes to ManualDataSyncEvent.
                _eventAggregator.GetEvent<ManualDataSyncEvent>().Publish(SyncOption.CLIENT_TO_SERVER_EVENTLOGS);
            }
        }

        /// <summary>
        /// Add the password scanners that did not exist in the previous tob
        /// </summary>
        private void AddPassword()
        {
            // Selects SECRET peripherals whose code matches no existing password view model. The
            // ?. means view models with a null Peripheral never count as a match. ToList takes a
            // snapshot before the loop adds anything, so two list entries with the same code both
            // get a view model.
            var addedPasswords = PeripheralGroupInfo.PeripheralList.Where(x => x.PeripheralType == PeripheralType.SECRET && !ReusablePasswordScannerCollection.Any(r => r.Peripheral?.PeripheralCode == x.PeripheralCode)).ToList();
            foreach (var addedPassword in addedPasswords)
            {
                var reusablePasswordUserControlViewModel = new ReusablePasswordUserControlViewModel(regionManager)
                {
                    Peripheral = addedPassword,
                    CurrentPasswordScanner = (IKeyboardScanner)CaptureDeviceList.FirstOrDefault(x => x.PeripheralType == PeripheralType.SECRET && x.HardwareId == System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(addedPassword.PeripheralCode)))
                };
                // The submit handler is attached before the view model is added to the bound
                // collection, so it is in place as soon as the view can show it.
                reusablePasswordUserControlViewModel.OnPasswordSubmitEvent += OnPasswordSubmit;
                ReusablePasswordScannerCollection.Add(reusablePasswordUserControlViewModel);
            }
        }

        /// <summary>
        /// Clears the detection flags on every camera, finger, iris, external and user id view
        /// model. Cameras lose both face and barcode detection. User id scanners get EnableEnter
        /// set to false. Password view models are not changed here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DisableDetectionOfAllPeripherals()
        {
            foreach (var item in ReusableCameraCollection)
            {
                item.EnableDetectFaces = false;
                item.EnableDetectBarcode = false;
            }
            foreach (var item in ReusableFingerCollection)
            {
                item.EnableDetectFingers = false;
            }
            foreach (var item in ReusableIrisCollection)
            {
                item.EnableDetectIrises = false;
            }
            foreach (var item in ReusableExternalScannerCollection)
            {
                item.EnableDetectModalities = false;
            }
            foreach (var item in ReusableUserIdScannerCollection)
            {
                item.EnableEnter = false;
            }
        }
    }
}
