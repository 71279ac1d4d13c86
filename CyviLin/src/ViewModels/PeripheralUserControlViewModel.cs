/*
 * Keeps the attendance screen's capture peripherals in step with the hardware found on this
 * machine and with the device record the server returns. Hardware changes, app activation and
 * attendance start re-read the local sources and call PostDeviceUpdate, which publishes an
 * UPDATE_DEVICE request. OnDataServiceResponse handles the reply through UpdatePeripherals and
 * UpdatePeripheralGroups. UpdatePeripheralGroups rebuilds the shared PeripheralList and
 * CaptureDeviceList one peripheral type at a time, then updates or creates the group view model at
 * index 0 and applies the manual-capture start policy. _isNavigatedAway mutes the handlers while
 * the view is hidden. An idle timer stops capture until ManualCaptureCommand restarts it.
 */
using URLUtils = NCheck.Core.Util.URLUtils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Common.UI.Domain;
using Common.UI.EventAggregators;
using MaterialDesignThemes.Wpf;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Service.Camera;
using NCheck.Core.Service.Iris;
using NCheck.Core.Service.Keyboard;
using NCheck.Core.Util;
using CyviLin.Domain;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;

namespace CyviLin.ViewModels
{
    public class PeripheralUserControlViewModel : BindableBase, INavigationAware
    {
        #region SECTION - VARIABLES

        /// <summary>
        /// Container that INCheckSettings is resolved through on each read, so every handler works
        /// on the Settings held at that moment rather than on a copy taken at construction. Some
        /// writes go through ContainerLocator.Container instead, which is where the constructor
        /// took this field from.
        /// </summary>
        IContainerProvider _container;

        readonly IRegionManager _regionManager;

        readonly IEventAggregator _eventAggregator;

        readonly NCheck.Core.Service.Camera.ICameraService _cameraService;

        readonly NCheck.Core.Service.Keyboard.IUserIdScannerService _userIdScannerService;

        readonly NCheck.Core.Service.Keyboard.IPasswordScannerService _passwordScannerService;

        private ILicensingService _licensingService;

        private ClientInfo _clientInfo;

        /// <summary>
        /// Stays null when _licensingService.IsFree() is true at construction, and the same holds
        /// for _irisService. Because both fields are readonly, a later licence change never fills
        /// them. Code that uses them either null-checks the field or tests IsFree first.
        /// </summary>
        readonly NCheck.Core.Service.Fp.IFpScannerService _fpScannerService;

        readonly NCheck.Core.Service.Iris.IIrisService _irisService;

        /// <summary>
        /// True whenever this view is not the active navigation target: from construction until
        /// OnNavigatedTo, and again after OnNavigatedFrom. The collection-change, data-service,
        /// device-property and activation handlers check it, so nothing is rebuilt or restarted
        /// while the view is hidden.
        /// </summary>
        private bool _isNavigatedAway = false;

        /// <summary>
        /// Written only by OnApplicationActivateDeactivate and read only by UpdatePeripherals,
        /// which drops server device updates while the application window is inactive.
        /// </summary>
        private bool _isAppDeactivated = false;

        private static readonly NCheck.Core.LoggerUtil.ILogger Logger;

        /// <summary>
        /// Static, so it is shared by every instance. It serialises activate and deactivate events,
        /// which arrive on background threads, so a start and a stop cannot interleave.
        /// </summary>
        private static readonly object SyncLock;

        /// <summary>
        /// Appended to a camera's HardwareId to form the PeripheralCode of the barcode reader that
        /// uses that camera. For example, camera "CAM1" gives "CAM1BARCODE_EXT". UpdateCameras and
        /// UpdateIdScannerPeripherals test codes with Contains on this suffix to tell camera-based
        /// barcodes apart from standalone ones.
        /// </summary>
        private const string BarcodeExtSuffix = "BARCODE_EXT";

        #endregion

        #region SECTION - FIELDS
        private object _resultView;

        public object ResultView
        {
            get { return _resultView; }
            set
            {
                SetProperty(ref _resultView, value);
            }
        }

        /// <summary>
        /// Snapshot of the last seen value of each watched server setting, used by
        /// HasServerDeviceConfigChanged to detect changes. It starts empty, so the first comparison
        /// treats every watched key present in the settings as changed.
        /// </summary>
        private List<ServiceSetting> _serverSettings;

        /// <summary>
        /// Created at the end of the constructor with no interval and no handler. Each place that
        /// arms it adds OnIdleTimerElapsed and sets 300000 ms, which is five minutes; StopIdleTimer
        /// stops it and removes one handler subscription.
        /// </summary>
        private System.Timers.Timer _idleTimer;
        #endregion

        #region SECTION - INIT

        #region PERIPHERALS


        bool _isawait = false;
        public bool IsAwaitingForInput
        {
            get => _isawait;
            set => SetProperty(ref _isawait, value);
        }

        /// <summary>
        /// Set to true by PostDeviceUpdate when an UPDATE_DEVICE request is published, and cleared
        /// in the finally block of the UPDATE_DEVICE reply handling, so it stays true while a reply
        /// is outstanding.
        /// </summary>
        bool _isBussy = false;
        public bool IsBussy
        {
            get => _isBussy;
            set => SetProperty(ref _isBussy, value);
        }

        SnackbarMessageQueue messageQueuePeripheralStatus;
        public SnackbarMessageQueue MessageQueuePeripheralStatus
        {
            get => messageQueuePeripheralStatus;
            set => SetProperty(ref messageQueuePeripheralStatus, value);
        }
        #endregion

        #region MULTIFACE

        bool canPerformMultifice = false;
        public bool CanPerformMultiface
        {
            get => canPerformMultifice;
            set => SetProperty(ref canPerformMultifice, value);
        }

        bool isMultifaceEnabled = false;
        public bool IsMultifaceEnabled
        {
            get => isMultifaceEnabled;
            // Besides raising the change, the setter writes the value into the stored settings by
            // reading Settings, setting the flag and assigning Settings back. It does this on
            // every set, even when SetProperty found no change. The constructor and OnNavigatedTo
            // set it from the stored value, so those calls write the same value back.
            set
            {
                SetProperty(ref isMultifaceEnabled, value);

                Settings ins = _container.Resolve<INCheckSettings>().Settings;
                ins.IsMultifaceEnabled = value;
                ContainerLocator.Container.Resolve<INCheckSettings>().Settings = ins;
            }
        }
        #endregion

        #region MANUAL CAPTURE
        /// <summary>
        /// Mirrors the ManualEventData of the group view model at index 0; UpdatePeripheralGroups
        /// assigns it at the end of every rebuild so bindings follow the current group.
        /// </summary>
        ManualEventData _ManualEventData;
        public ManualEventData ManualEventData
        {
            get => _ManualEventData;
            set => SetProperty(ref _ManualEventData, value);
        }

        #endregion

        #endregion

        #region SECTION - CTRs

        /// <summary>
        /// Gets a logger named after the declaring type through reflection, and creates the lock
        /// object shared by all instances before any instance exists.
        /// </summary>
        static PeripheralUserControlViewModel()
        {
            Logger = NCheck.Core.LoggerUtil.LoggerManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            SyncLock = new object();
        }

        /// <summary>
        /// Wires services, event subscriptions, message queues, empty lists and the manual capture
        /// command, but starts no peripheral. The lists start empty rather than null so the update
        /// methods can filter, remove and AddRange without null checks. Capture begins only after
        /// OnNavigatedTo publishes its start requests and the server reply comes back.
        /// </summary>
        public PeripheralUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            // Set before anything is subscribed, so hardware and server events raised during
            // construction or before the first navigation are ignored.
            _isNavigatedAway = true;
            _container = ContainerLocator.Container;

            //LOCALS
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;

            // ClientInfo supplies the application name, which is compared with the STANDARD client
            // type in several places, and the device name, OS and version that PostDeviceUpdate
            // reports to the server.
            _licensingService = _container.Resolve<ILicensingService>();
            _clientInfo = _container.Resolve<ClientInfo>();

            _serverSettings = new List<ServiceSetting>();

            //SERVICES
            _cameraService = _container.Resolve<NCheck.Core.Service.Camera.ICameraService>();

            // Fingerprint and iris scanning exist only under a non-free licence; their
            // collection-change events are subscribed here alongside service resolution, so a
            // free-licence instance never reacts to those devices.
            if (!_licensingService.IsFree())
            {
                _fpScannerService = _container.Resolve<NCheck.Core.Service.Fp.IFpScannerService>();
                _fpScannerService.CollectionChanged += OnFpCollectionChanged;

                _irisService = _container.Resolve<NCheck.Core.Service.Iris.IIrisService>();
                _irisService.CollectionChanged += OnIrisCollectionChanged;
            }

            _userIdScannerService = _container.Resolve<NCheck.Core.Service.Keyboard.IUserIdScannerService>();
            _passwordScannerService = _container.Resolve<NCheck.Core.Service.Keyboard.IPasswordScannerService>();


            //APPLICATION EVENTS

            //GENERIC APP WIDE CHANGED EVENTS
            _eventAggregator.GetEvent<DevicePropertyChangedEvent>().Subscribe(OnDevicePropertyChanged);
            // Data-service replies and attendance changes are delivered on the UI thread because
            // their handlers change observable collections and group view models directly.
            // Activate and deactivate events run on a background thread so the handler can sleep
            // and hold SyncLock without blocking the UI, and it marshals the real work itself.
            // Device-property and multiface events use Prism's default publisher thread.
            _eventAggregator.GetEvent<NCheckMultifaceStateChangedEvent>().Subscribe(OnMultifaceStateChanged);
            _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Subscribe(OnDataServiceResponse, ThreadOption.UIThread);
            _eventAggregator.GetEvent<AttendanceStateChangedEvent>().Subscribe(OnAttendanceStateChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<ApplicationActivateDeactivateEvent>().Subscribe(OnApplicationActivateDeactivate, ThreadOption.BackgroundThread);

            // Camera changes are watched for every licence, unlike fingerprint and iris changes,
            // because camera peripherals and their barcode entries exist in both licence modes.
            _cameraService.CollectionChanged += OnCameraCollectionChanged;

            // Each snackbar queue shows a message for 3000 ms, which is three seconds, before the
            // next queued message appears.
            MessageQueueCamera = new MaterialDesignThemes.Wpf.SnackbarMessageQueue(TimeSpan.FromMilliseconds(3000));
            MessageQueueFp = new MaterialDesignThemes.Wpf.SnackbarMessageQueue(TimeSpan.FromMilliseconds(3000));
            MessageQueueIris = new MaterialDesignThemes.Wpf.SnackbarMessageQueue(TimeSpan.FromMilliseconds(3000));
            MessageQueueUserId = new MaterialDesignThemes.Wpf.SnackbarMessageQueue(TimeSpan.FromMilliseconds(3000));
            MessageQueuePeripheralStatus = new MaterialDesignThemes.Wpf.SnackbarMessageQueue(TimeSpan.FromMilliseconds(3000));

            Settings ins = _container.Resolve<INCheckSettings>().Settings;
            // Multiface is offered only on a device registered in "GROUP" mode under a free
            // licence. A GROUP device with a paid licence, or any other mode, gives false. The
            // same rule is recomputed in OnNavigatedTo.
            CanPerformMultiface = ((ins.RegistrationInfo.DeviceInfo.DeviceMode == "GROUP" && _licensingService.IsFree()) ? true : false);
            // Assigning through the property, not the field, also runs the setter's write-back
            // into settings with the value just read.
            IsMultifaceEnabled = ins.IsMultifaceEnabled;

            CameraList = new System.Collections.ObjectModel.ObservableCollection<IFrameSource>();
            ReusableCameraCollection = new System.Collections.ObjectModel.ObservableCollection<Common.UI.ViewModels.ReusableCameraUserControlViewModel>();

            FpScannerCollection = new System.Collections.ObjectModel.ObservableCollection<NCheck.Core.Service.FP.IFpScanner>();
            ReusableFingerCollection = new System.Collections.ObjectModel.ObservableCollection<Common.UI.ViewModels.ReusableFingerUserControlViewModel>();

            IrisList = new System.Collections.ObjectModel.ObservableCollection<NCheck.Core.Service.Iris.IIrisScanner>();
            ReusableIrisCollection = new System.Collections.ObjectModel.ObservableCollection<Common.UI.ViewModels.ReusableIrisUserControlViewModel>();

            UserIdList = new List<IKeyboardScanner>();
            ReusableUserIdScannerCollection = new System.Collections.ObjectModel.ObservableCollection<Common.UI.ViewModels.ReusableKeyboardUserControlViewModel>();

            PeripheralList = new List<Peripheral>();

            CaptureDeviceList = new List<ICaptureDevice>();
            ExternalCaptureDeviceList = new List<ExternalCaptureDeviceWrapper>();

            PeripheralGroupViewModelList = new System.Collections.ObjectModel.ObservableCollection<PeripheralGroupUserControlViewModel>();

            AvailableCameraSources = new List<IFrameSource>();
            AvailableFpSources = new List<NCheck.Core.Service.FP.IFpScanner>();
            AvailableIrisSources = new List<NCheck.Core.Service.Iris.IIrisScanner>();
            AvailableUserIdSources = new List<IKeyboardScanner>();
            AvailablePasswordSources = new List<IKeyboardScanner>();
            AvailableExternalSources = new List<ExternalCaptureDeviceWrapper>();

            // The command parameter, when given, must be a boxed EventType; null means no event
            // type. The work runs on a pool thread. It stores the event type on the first group's
            // ManualEventData and enables capture, waits one second, then on the UI thread either
            // re-enables detection on running peripherals or restarts peripherals that were
            // stopped. It re-arms the idle timer in either case. With an empty
            // PeripheralGroupViewModelList the index throws and the worker's catch logs it.
            ManualCaptureCommand = new Prism.Commands.DelegateCommand<object>
                (
                    (obj) =>
                    {
                        try
                        {
                            Task.Run(() =>
                            {
                                try
                                {

                                    EventType? eventType = null;
                                    if (obj != null)
                                    {
                                        // Unboxing cast: a parameter of any other type throws
                                        // InvalidCastException, which the worker's catch logs
                                        // before anything is changed.
                                        eventType = (EventType)obj;
                                    }

                                    // Mutates the ManualEventData instance of group 0 in place,
                                    // which is the same instance UpdatePeripheralGroups copied
                                    // into this class's ManualEventData property.
                                    PeripheralGroupViewModelList[0].ManualEventData.EventType = eventType;
                                    PeripheralGroupViewModelList[0].ManualEventData.EnableCapture = true;

                                    // The pause happens on the worker thread so the UI stays
                                    // responsive; the peripheral work that follows must run on the
                                    // dispatcher because it touches group view models.
                                    Thread.Sleep(1000);

                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        try
                                        {

                                            // Peripherals are still running, so only detection is
                                            // re-enabled. The idle countdown is restarted so that
                                            // another five minutes of inactivity must pass before
                                            // OnIdleTimerElapsed stops them.
                                            if (!_peripheralsStopped)
                                            {
                                                if (_idleTimer != null)
                                                {
                                                    // Stopping first also detaches the handler, so the
                                                    // += below leaves one subscription instead of
                                                    // stacking a second OnIdleTimerElapsed call per
                                                    // elapse.
                                                    StopIdleTimer();

                                                    _idleTimer.Elapsed += OnIdleTimerElapsed;
                                                    // 300000 ms is 5 × 60 × 1000, five minutes. Calling
                                                    // Start after Stop makes the interval count again
                                                    // from now.
                                                    _idleTimer.Interval = 300000;
                                                    _idleTimer.Start();
                                                }

                                                PeripheralGroupViewModelList[0].EnableDetectionOfAllPeripherals();
                                            }
                                            else
                                            {
                                                // Peripherals were stopped by the idle timer or by a
                                                // start-button policy, so the flag is cleared and
                                                // the group restarts its peripherals. Detection is
                                                // enabled and validated before the idle countdown
                                                // begins again.
                                                _peripheralsStopped = false;
                                                PeripheralGroupViewModelList[0].StartPeripheralsOnPeripheralUpdate();
                                                PeripheralGroupViewModelList[0].EnableDetectionOfAllPeripherals();

                                                PeripheralGroupViewModelList[0].ValidatePeripherals();

                                                _idleTimer.Elapsed += OnIdleTimerElapsed;
                                                _idleTimer.Interval = 300000;
                                                _idleTimer.Start();
                                            }
                                            // Under a non-free licence, an image is captured from
                                            // the group's first reusable camera 1.5 seconds later
                                            // on the UI thread. The extra delay runs on another
                                            // pool task so the dispatcher is not blocked while
                                            // waiting.
                                            if (!_licensingService.IsFree())
                                            {
                                                Task.Run(() =>
                                                {
                                                    Thread.Sleep(1500);
                                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                                    {
                                                        PeripheralGroupViewModelList[0].ReusableCameraCollection[0].CaptureImage();
                                                    }));
                                                });
                                            }
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }));
                                }
                                catch (Exception ex)
                                {
                                    // Catches failures that happen before the dispatcher call,
                                    // such as the invalid cast or an empty group list at index 0.
                                    Logger.Error(ex);
                                }
                            });
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex);
                        }
                    }
                );

            // Created last and left unarmed; the interval and Elapsed handler are attached only
            // where a capture policy or ManualCaptureCommand starts it.
            _idleTimer = new System.Timers.Timer();
        }

        ~PeripheralUserControlViewModel()
        {

        }
        #endregion

        #region SECTION - TIMER ELAPSED EVENT
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the work is marshalled to
        /// the dispatcher. It disarms the timer, then marks peripherals as stopped so the next
        /// ManualCaptureCommand takes the restart path. The first group is then stopped, its
        /// capture status reset and its peripherals validated.
        /// </summary>
        private void OnIdleTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                StopIdleTimer();

                _peripheralsStopped = true;
                // With no group yet, only the timer is stopped and the flag is set;
                // ManualCaptureCommand will then fail at index 0 and log it.
                if (PeripheralGroupViewModelList.Count > 0)
                {
                    PeripheralGroupViewModelList[0].StopAllPeripherals();
                    PeripheralGroupViewModelList[0].ResetCaptureStatusInfoOnUpdateSettings();
                    PeripheralGroupViewModelList[0].ValidatePeripherals();
                }
            }));
        }
        #endregion

        #region SECTION - ACCESSOR METHODS

        private void DisableDetectionOfAllPeripherals()
        {
            if (PeripheralGroupViewModelList != null)
            {
                foreach (PeripheralGroupUserControlViewModel vm in PeripheralGroupViewModelList)
                {
                    vm.DisableDetectionOfAllPeripherals();
                }
            }
        }

        private void EnableDetectionOfAllPeripherals()
        {
            if (PeripheralGroupViewModelList != null)
            {
                foreach (PeripheralGroupUserControlViewModel vm in PeripheralGroupViewModelList)
                {
                    vm.EnableDetectionOfAllPeripherals();
                }
            }
        }

        #endregion

        #region SECTION - APPLICATION EVENTS


        #region SECTION - APP ACTIVATE DEACTIVATE EVENT
        /// <summary>
        /// Runs on a background thread under SyncLock. Any state other than ACTIAVTED is treated as
        /// deactivation. The flag is updated even while navigated away, so a later
        /// UpdatePeripherals still honours it, but peripherals are started or stopped only while
        /// this view is current. Dispatcher.Invoke is synchronous, so the lock is held until the UI
        /// thread finishes the start or stop.
        /// </summary>
        private void OnApplicationActivateDeactivate(ApplicationState applicationState)
        {
            lock (SyncLock)
            {
                if (applicationState == ApplicationState.ACTIAVTED)
                {
                    _isAppDeactivated = false;
                    if (!_isNavigatedAway)
                    {
                        // A short 100 ms pause before marshalling to the UI thread; it runs inside
                        // the lock, so rapid back-to-back events are handled in arrival order.
                        Thread.Sleep(100);
                        Logger.Info("Starting peripherals on app activate");
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            StartPeripherals();
                        });
                    }
                }
                else
                {

                    _isAppDeactivated = true;
                    if (!_isNavigatedAway)
                    {
                        Thread.Sleep(100);
                        Logger.Info("Stopping peripherals on app deactivate");
                        Application.Current.Dispatcher.Invoke(() => { StopPeripherals(); });
                    }
                }
            }
        }
        #endregion
        #region SECTION - ATTENDANCE INITIATED

        /// <summary>
        /// Delivered on the UI thread. Only START and STOP act here. Other values, including the
        /// REQUEST_START and REQUEST_STOP that this class publishes on navigation, fall to default
        /// and do nothing. Unlike the other handlers this one does not check _isNavigatedAway.
        /// </summary>
        private void OnAttendanceStateChanged(AttendanceState attendanceState)
        {
            try
            {
                switch (attendanceState)
                {
                    case AttendanceState.START:
                        {
                            StartPeripherals();
                            break;
                        }
                    case AttendanceState.STOP:
                        {
                            StopPeripherals();
                            break;
                        }
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to update on attendance changed event");
                Logger.Error(ex);
            }
        }
        #endregion
        #region SECTION - DATSERVICES RESPONSE EVENT
        private void OnDataServiceResponse(NCheckDataServicePayload obj)
        {
            // Replies that arrive after navigating away are dropped entirely, including the
            // IsBussy reset done in the UPDATE_DEVICE branch.
            if (_isNavigatedAway)
            {
                return;
            }

            // Read once and shared by all three branches. LOAD_DEVICE_CONFIGURATIONS rebuilds from
            // this object's DeviceInfo rather than from the reply.
            Settings settings = _container.Resolve<INCheckSettings>().Settings;

            //UPDTAE DEVICE
            if (obj.Operation == NCheckOperation.UPDATE_DEVICE)
            {
                // Reply to the request published by PostDeviceUpdate. On success the peripherals
                // are rebuilt from the returned device, a full sync may be requested, and the
                // registered location info is republished. DEVICE_NOT_AVAILABLE sends the
                // application back to registration.
                try
                {
                    NCheckResponse<DeviceView> rsp = null;
                    // The "as" cast yields null when the payload carries a different response
                    // type, which then counts as a failed reply.
                    if (obj.Response != null)
                    {
                        rsp = obj.Response as NCheckResponse<DeviceView>;
                    }
                    if (rsp != null && NCheckResponseStatus.SUCCESS == rsp.StatusCode && rsp.ReturnValue != null)
                    {
                        UpdatePeripherals(rsp.ReturnValue.Device);

                        // The IGNORE_CONFIG_CHANGES server setting, read as a bool, decides
                        // whether a sync of all entities is requested after a successful device
                        // update; it applies only to the standard application when not in offline
                        // mode.
                        bool IsServerUpdatedDeviceConfig = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.IGNORE_CONFIG_CHANGES);
                        // string.Compare returns 0 only when the client's application name equals
                        // the name registered for the STANDARD client type; the comparison is
                        // case-sensitive.
                        bool isSameApplication = (string.Compare(_clientInfo.Application, URLUtils.ApplicationConfig.GetApplicationNameFor(URLUtils.ClientType.STANDARD)) == 0);
                        // A FREE service type is treated as offline, so no server sync is
                        // requested even when the setting asks for one.
                        bool IsOfflineMode = settings.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.FREE;
                        if (isSameApplication && !IsOfflineMode)
                        {
                            if (IsServerUpdatedDeviceConfig)
                            {
                                _eventAggregator.GetEvent<ManualDataSyncEvent>().Publish(SyncOption.ALL_ENTITIES);
                            }
                        }

                        // Built from the client info, current settings and the returned
                        // DeviceView, so listeners see the location mapping that came with this
                        // reply.
                        _eventAggregator.GetEvent<RegisteredGroupPersonLocationInfoChangedEvent>().Publish(Util.GetRegisretedGroupPersonLocationInfo(_clientInfo, settings, rsp.ReturnValue));
                    }
                    else
                    {
                        Logger.Error(rsp.StatusCode);
                    }
                    // These status checks run after both the success and failure paths, so
                    // DEVICE_NOT_AVAILABLE and INCORRECT_PASSWORD are handled whatever happened
                    // above.
                    if (rsp.StatusCode == NCheckResponseStatus.DEVICE_NOT_AVAILABLE)
                    {
                        Logger.Error(rsp.StatusDescription);

                        // Publishing REGISTER moves the application back to device registration
                        // because the server no longer knows this device.
                        _eventAggregator.GetEvent<NCheckStateChangedEvent>().Publish(NCheckState.REGISTER);
                    }
                    else if (rsp.StatusCode == NCheckResponseStatus.INCORRECT_PASSWORD)
                    {
                        Logger.Error(rsp.StatusDescription);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
                finally
                {
                    // Cleared in every outcome of an UPDATE_DEVICE reply, including exceptions, so
                    // the busy indicator raised by PostDeviceUpdate is always dropped once a reply
                    // is processed.
                    IsBussy = false;
                }
            }
            //MULTIFACE DEVICE
            else if (obj.Operation == NCheckOperation.SEARCH_DEVICE_GROUP)
            {
                // Reply carrying a bare Device rather than a DeviceView. On success with a device,
                // peripherals are rebuilt the same way as for UPDATE_DEVICE, without the sync,
                // location or IsBussy handling.
                try
                {
                    NCheckResponse<Device> rsp = null;
                    if (obj.Response != null)
                    {
                        rsp = obj.Response as NCheckResponse<Device>;
                    }
                    if (rsp != null && NCheckResponseStatus.SUCCESS == rsp.StatusCode)
                    {
                        if (rsp.ReturnValue != null)
                        {
                            UpdatePeripherals(rsp.ReturnValue);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
            }
            //PSERIPHERALS
            else if (obj.Operation == NCheckOperation.LOAD_DEVICE_CONFIGURATIONS)
            {
                // Reply to a configuration reload. A successful, non-null reply triggers a full
                // teardown and rebuild, but only when HasServerDeviceConfigChanged reports a
                // changed threshold-type setting. The returned list itself is only null-checked;
                // the comparison reads the ServiceSettings stored in settings.
                try
                {
                    NCheckResponse<List<ServiceSetting>> rsp = null;
                    if (obj.Response != null)
                    {
                        rsp = obj.Response as NCheckResponse<List<ServiceSetting>>;
                    }
                    if (rsp != null && NCheckResponseStatus.SUCCESS == rsp.StatusCode)
                    {
                        if (rsp.ReturnValue != null)
                        {
                            // This call has side effects. It updates the _serverSettings snapshot,
                            // and when a start-type or bypass setting changed it may already start
                            // or stop group 0 before the teardown below.
                            if (HasServerDeviceConfigChanged())
                            {
                                foreach (PeripheralGroupUserControlViewModel vm in PeripheralGroupViewModelList)
                                {
                                    vm.StopAllPeripherals();
                                }

                                // Clearing the group list makes the following
                                // UpdatePeripheralGroups take its create branch. PeripheralList is
                                // cleared too, so every type is rebuilt from scratch.
                                PeripheralGroupViewModelList.Clear();
                                CaptureDeviceList.Clear();
                                ExternalCaptureDeviceList.Clear();
                                PeripheralList.Clear();

                                // Sources are re-read before the rebuild so the matching in the
                                // Update* methods runs against current hardware.
                                RefreshAvailableSources();

                                // Rebuilds from the registered device stored in settings, not from
                                // the reply, so it reflects whatever peripherals that record
                                // holds.
                                UpdatePeripheralGroups(settings.RegistrationInfo.DeviceInfo);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
            }
        }

        /// <summary>
        /// Entry point for server-supplied devices. While the app is deactivated the update is
        /// dropped without being queued; the next activation calls StartPeripherals, which posts a
        /// new request and gets a fresh reply.
        /// </summary>
        private void UpdatePeripherals(Device device)
        {
            if (_isAppDeactivated)
            {
                Logger.Info("Update Peripherals ignored because App is deativated");
                return;
            }

            Device _Device = device;
            var serviceType = _container.Resolve<INCheckSettings>().Settings.RegistrationInfo.ServiceInfo.ServiceType;

            // Local sources are refreshed before the rebuild because every Update* method matches
            // the server's enabled peripherals against these lists.
            RefreshAvailableSources();
            UpdatePeripheralGroups(_Device);
        }
        #endregion
        #region SECTION - MULTIFACE STATE CHANGED EVENT

        /// <summary>
        /// Runs on the publisher's thread. VIEW_RESULTS leads to ShowMultifaceUserManipulation and
        /// RECORD_USERS to ShowMultifaceResults; other states are ignored.
        /// </summary>
        private void OnMultifaceStateChanged(NCheckMultifaceState Tstate)
        {
            switch (Tstate)
            {
                case NCheckMultifaceState.VIEW_RESULTS:
                    ShowMultifaceUserManipulation();
                    break;
                case NCheckMultifaceState.RECORD_USERS:
                    ShowMultifaceResults();
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Navigation changes the UI, so both multiface helpers marshal the request to the
        /// dispatcher synchronously before asking the region manager to show the view in
        /// "ContentRegion".
        /// </summary>
        private void ShowMultifaceResults()
        {
            Application.Current.Dispatcher.Invoke(() => { _regionManager.RequestNavigate("ContentRegion", "MutlifaceResultsUserControl"); });
        }

        private void ShowMultifaceUserManipulation()
        {
            Application.Current.Dispatcher.Invoke(() => { _regionManager.RequestNavigate("ContentRegion", "MultifaceRecordUsersManupilationUserControl"); });
        }

        private void RequestDeviceReRegistration()
        {
            _eventAggregator.GetEvent<NCheckStateChangedEvent>().Publish(NCheckState.REGISTER);
        }
        #endregion
        #region SECTION - NCHECK DEVICE PROPERTY CHANGED EVENT
        /// <summary>
        /// Rebuilds the groups from the device in the view without reporting anything to the
        /// server. Unlike UpdatePeripherals it does not check _isAppDeactivated.
        /// </summary>
        private void OnDevicePropertyChanged(DeviceView deviceView)
        {
            if (_isNavigatedAway)
            {
                return;
            }
            RefreshAvailableSources();
            UpdatePeripheralGroups(deviceView.Device);
        }
        #endregion

        #endregion

        #region SECTION - GET DETAILS


        #region SECTION -- HELPER METHODS
        /// <summary>
        /// Re-reads every local source list from its service so later matching sees current
        /// hardware. Fingerprint and iris sources are read only when their services exist, and
        /// external sources only under a non-free licence, from the ExternalScanner settings.
        /// Keyboard user ID and password sources are not refreshed here.
        /// </summary>
        private void RefreshAvailableSources()
        {
            Settings ins = _container.Resolve<INCheckSettings>().Settings;

            // Each service is asked to re-scan before GetSources, and the result is copied with
            // ToList, so the property holds a snapshot that later hardware changes do not alter.
            _cameraService.RefreshSources();
            AvailableCameraSources = _cameraService.GetSources().ToList();

            if (_fpScannerService != null)
            {
                _fpScannerService.RefreshSources();
                AvailableFpSources = _fpScannerService.GetSources().ToList();
            }

            if (_irisService != null)
            {
                _irisService.RefreshSources();
                AvailableIrisSources = _irisService.GetSources().ToList();
            }

            if (!_licensingService.IsFree())
            {
                AvailableExternalSources = ExternalCaptureDeviceWrapper.GetDeviceInstances(ins.ExternalScanner);
            }
        }

        /// <summary>
        /// Wraps GetConnectedPeripherals so an enumeration error is logged and yields an empty
        /// list. The camera refresh and progress flags are cleared in every case.
        /// </summary>
        private List<Peripheral> GetLocalPeripherals(bool isCameraChange, bool isFpChange)
        {
            List<Peripheral> localPeripherals = new List<Peripheral>();
            try
            {
                localPeripherals = GetConnectedPeripherals();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            finally
            {
                IsRefreshingCameraList = false;
                ShowProgress = false;
            }
            return localPeripherals;
        }
        #endregion

        #region SECTION ---- CAMERA
        /// <summary>
        /// Backs IsRefreshingCameraList. It also serves as the re-entry guard in UpdateCameras:
        /// while it is true, a nested call returns immediately.
        /// </summary>
        bool camerasIsBeingRefreshed = false;

        SnackbarMessageQueue messageQueueCamera;
        public SnackbarMessageQueue MessageQueueCamera
        {
            get => messageQueueCamera;
            set => SetProperty(ref messageQueueCamera, value);
        }

        ObservableCollection<Common.UI.ViewModels.ReusableCameraUserControlViewModel> reusableCameraCollection;
        public ObservableCollection<Common.UI.ViewModels.ReusableCameraUserControlViewModel> ReusableCameraCollection
        {
            get => reusableCameraCollection;
            set => SetProperty(ref reusableCameraCollection, value);
        }

        public bool IsRefreshingCameraList
        {
            get => camerasIsBeingRefreshed;
            set => SetProperty(ref camerasIsBeingRefreshed, value);
        }

        public ObservableCollection<IFrameSource> CameraList { get; set; }

        private bool cameraBroken;
        public bool CameraError
        {
            get => cameraBroken;
            set => SetProperty(ref cameraBroken, value);
        }

        private string cameraErrorMessage;
        public string CameraErrorMessage
        {
            get => cameraErrorMessage;
            set => SetProperty(ref cameraErrorMessage, value);
        }

        int cameraCount;
        public int CameraCount
        {
            get => cameraCount;
            set => SetProperty(ref cameraCount, value);
        }

        IFrameSource currentCamera = null;
        public IFrameSource CurrentCamera
        {
            get => currentCamera;
            set => SetProperty(ref currentCamera, value);
        }

        /// <summary>
        /// Snapshot of local cameras produced by RefreshSources and GetSources. UpdateCameras
        /// matches it against the server's peripherals, and GetConnectedPeripherals reports it.
        /// </summary>
        List<IFrameSource> availableCaptureSources = null;
        public List<IFrameSource> AvailableCameraSources
        {
            get => availableCaptureSources;
            set => SetProperty(ref availableCaptureSources, value);
        }

        #region SECTION ----- EVENT HANDLING
        /// <summary>
        /// A camera was plugged in or removed. Cameras are re-read and the new hardware set is
        /// reported with PostDeviceUpdate; the groups are rebuilt only when the server's
        /// UPDATE_DEVICE reply comes back.
        /// </summary>
        private void OnCamerasChanged()
        {
            //camera
            _cameraService.RefreshSources();
            AvailableCameraSources = _cameraService.GetSources().ToList();
            GetLocalPeripherals(true, false);

            PostDeviceUpdate();
        }

        /// <summary>
        /// The service may raise this on a non-UI thread, so work is marshalled synchronously to
        /// the dispatcher. Only Add and Remove trigger a refresh. Move, and the Replace and Reset
        /// cases reaching default, are ignored, as is everything while navigated away.
        /// </summary>
        private void OnCameraCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!_isNavigatedAway)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        {
                            Application.Current.Dispatcher.Invoke(() => { OnCamerasChanged(); });
                            break;
                        }
                    case NotifyCollectionChangedAction.Move:
                        {
                            break;
                        }
                    case NotifyCollectionChangedAction.Remove:
                        {
                            Application.Current.Dispatcher.Invoke(() => { OnCamerasChanged(); });
                            break;
                        }
                    default:
                        {
                            return;
                        }
                }
            }
        }
        #endregion
        #region SECTION ------ HELPER METHODS
        /// <summary>
        /// Decides whether ID-type input (user ID keyboards, barcodes) is active for a device. A
        /// null device or configuration gives false, and so does a device bound to a Person.
        /// Otherwise the mode decides.
        /// </summary>
        bool IsIdCaptureEnabled(Device a)
        {
            PeripheralConfiguration pc = a?.DefaultConfiguration;
            if (pc == null)
            {
                return false;
            }
            if (a.Person != null)
            {
                return false;
            }

            // IDENTIFICATION counts only with VerifyOnDuplicate set. For example, IDENTIFICATION
            // with VerifyOnDuplicate false gives false, while VERIFICATION, BIOMETRIC_OR_ID and
            // NONE always give true.
            if ((pc.Mode == PeripheralConfigMode.IDENTIFICATION && pc.VerifyOnDuplicate) ||
                pc.Mode == PeripheralConfigMode.VERIFICATION ||
                pc.Mode == PeripheralConfigMode.BIOMETRIC_OR_ID ||
                pc.Mode == PeripheralConfigMode.NONE)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Decides whether biometric input (face, finger, iris) is active. Unlike
        /// IsIdCaptureEnabled, a Person on the device is not checked, and NONE gives false.
        /// </summary>
        bool IsBiometricCaptureEnabled(Device a)
        {
            PeripheralConfiguration pc = a?.DefaultConfiguration;
            if (pc == null)
            {
                return false;
            }

            // BIOMETRIC_OR_ID enables both biometric and ID capture, so a camera can serve as a
            // face source and a barcode reader at once.
            if ((pc.Mode == PeripheralConfigMode.IDENTIFICATION ||
                pc.Mode == PeripheralConfigMode.VERIFICATION ||
                pc.Mode == PeripheralConfigMode.BIOMETRIC_OR_ID))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Rebuilds the FACE capture devices and the FACE and camera-barcode peripherals. For each
        /// local camera it looks for an enabled barcode peripheral coded HardwareId plus suffix,
        /// and a connected enabled FACE peripheral with the same code. A camera that matches either
        /// is kept. A nested call during the refresh returns at once, and the finally block always
        /// clears the guard.
        /// </summary>
        private void UpdateCameras(Device _Device)
        {
            Logger.Info("Update Cameras And Start Capturing");
            if (IsRefreshingCameraList)
            {
                return;
            }
            IsRefreshingCameraList = true;
            CameraError = false;
            CameraErrorMessage = string.Empty;
            try
            {
                // The mode checks below use the registered device in settings, not the _Device
                // passed in, whereas UpdateFpScanners and UpdateIrisScanners test the passed
                // device.
                Settings ins = _container.Resolve<INCheckSettings>().Settings;

                PeripheralConfigMode configMode = ins.RegistrationInfo.DeviceInfo.DefaultConfiguration.Mode;

                //DEVICE SETTINGS
                foreach (ICaptureDevice item in CaptureDeviceList.Where(x => x.PeripheralType == PeripheralType.FACE).ToList())
                {
                    // Old FACE capture devices are dropped first so a camera that disappeared or
                    // was disabled on the server does not stay active.
                    CaptureDeviceList.Remove(item);
                }
                foreach (Peripheral item in PeripheralList.Where(x => x.PeripheralType == PeripheralType.FACE).ToList())
                {
                    PeripheralList.Remove(item);
                }
                // Only barcode entries derived from cameras are removed here. Standalone barcode
                // readers, whose codes lack the suffix, belong to UpdateIdScannerPeripherals.
                foreach (Peripheral item in PeripheralList.Where(x => x.PeripheralType == PeripheralType.BARCODE && x.PeripheralCode.Contains(BarcodeExtSuffix)).ToList())
                {
                    PeripheralList.Remove(item);
                }

                List<Peripheral> CameraPPR = new List<Peripheral>();
                if (_Device.Peripherals != null)
                {
                    // FACE candidates must also be IsConnected, while the barcode lookup below
                    // does not require it.
                    CameraPPR = _Device.Peripherals.Where(x => x.PeripheralType == PeripheralType.FACE && x.IsConnected && x.Status == PeripheralStatus.ENABLED).ToList();
                }

                List<IFrameSource> camX = new List<IFrameSource>();
                foreach (IFrameSource availableScanner in AvailableCameraSources)
                {
                    Peripheral barCodePPRI = null;
                    Peripheral cameraPPR = null;
                    if (IsIdCaptureEnabled(ins.RegistrationInfo.DeviceInfo))
                    {
                        barCodePPRI = _Device.Peripherals.Where(x => x.Status == PeripheralStatus.ENABLED && x.PeripheralType == PeripheralType.BARCODE && (x.PeripheralCode == availableScanner.Camera.HardwareId + BarcodeExtSuffix)).FirstOrDefault();
                    }
                    // Example: camera "CAM1" with the registered mode NONE gives ID capture true
                    // and biometric capture false. Only "CAM1BARCODE_EXT" can match, so the camera
                    // is kept purely as a barcode reader.
                    if (IsBiometricCaptureEnabled(ins.RegistrationInfo.DeviceInfo))
                    {
                        cameraPPR = CameraPPR?.FirstOrDefault(x => x.Status == PeripheralStatus.ENABLED && availableScanner.Camera.HardwareId == x.PeripheralCode);
                    }

                    // A camera is activated when either role matched, and only the matched
                    // peripherals are added. A camera with no match is left out of
                    // CaptureDeviceList entirely.
                    if (cameraPPR != null || barCodePPRI != null)
                    {
                        if (cameraPPR != null || barCodePPRI != null)
                        {
                            Logger.Info("Added camera to active cameras " + availableScanner.Camera.Name);

                            camX.Add(availableScanner);
                            if (cameraPPR != null)
                            {
                                PeripheralList.Add(cameraPPR);
                            }
                            if (barCodePPRI != null)
                            {
                                PeripheralList.Add(barCodePPRI);
                            }
                        }
                    }
                }

                // Each IFrameSource is stored as an ICaptureDevice alongside the fingerprint, iris
                // and password devices, which the group view model receives as one list.
                CaptureDeviceList.AddRange(camX);

                CameraCount = CameraList.Count;

                //SET CAMERA SURVEILLENCE 
                UpdateSurveillanceCameraNames(_Device.Peripherals);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            finally
            {
                IsRefreshingCameraList = false;
            }
        }



        #endregion



        #endregion
        #region SECTION -- SURVEILLANCE ALIAS CAMERA/INPUT            
        /// <summary>
        /// Copies server-side names onto the locally stored surveillance cameras. A stored camera
        /// whose HardwareId equals the PeripheralCode of a FACE peripheral takes that
        /// PeripheralName. Entries are never added or removed.
        /// </summary>
        private void UpdateSurveillanceCameraNames(List<Peripheral> cameraPPR)
        {
            var serverFPConfig = cameraPPR.Where(x => x.PeripheralType == PeripheralType.FACE).ToList();

            Settings settings = _container.Resolve<INCheckSettings>().Settings;

            //UPDATE EXISTING
            foreach (SurveillanceCamera item in settings.SurveillanceCameraList)
            {
                // FACE peripheral codes are the raw camera HardwareId (see
                // GetConnectedPeripherals), so they compare directly without Base64 decoding.
                Peripheral Peripheral = serverFPConfig.Where(x => x.PeripheralCode == item.HardwareId)?.FirstOrDefault();
                if (Peripheral != null)
                {
                    item.Name = Peripheral.PeripheralName;
                }
            }

            // The modified settings object is assigned back through the settings service so the
            // new names are stored.
            ContainerLocator.Container.Resolve<INCheckSettings>().Settings = settings;
        }
        #endregion

        #region SECTION - FINGER SCANNERS


        #region SECTION --- FINGER SCANNER REALTED
        ObservableCollection<NCheck.Core.Service.FP.IFpScanner> fpScannerCollection;
        public ObservableCollection<NCheck.Core.Service.FP.IFpScanner> FpScannerCollection
        {
            get => fpScannerCollection;
            set => SetProperty(ref fpScannerCollection, value);
        }

        SnackbarMessageQueue messageQueueFp;
        public SnackbarMessageQueue MessageQueueFp
        {
            get => messageQueueFp;
            set => SetProperty(ref messageQueueFp, value);
        }

        ObservableCollection<Common.UI.ViewModels.ReusableFingerUserControlViewModel> reusableFingerCollection;
        public ObservableCollection<Common.UI.ViewModels.ReusableFingerUserControlViewModel> ReusableFingerCollection
        {
            get => reusableFingerCollection;
            set => SetProperty(ref reusableFingerCollection, value);
        }

        bool isRefreshingFpList = false;
        public bool IsRefreshingFpList
        {
            get => isRefreshingFpList;
            set => SetProperty(ref isRefreshingFpList, value);
        }

        private int fPCameraCount;
        public int FpScannerCount
        {
            get => fPCameraCount;
            set => SetProperty(ref fPCameraCount, value);
        }
        #endregion

        #region SECTION --- FINGER UPLOAD PROGRESS BAR
        bool progressEnabled = false;
        public bool ShowProgress
        {
            get => progressEnabled;
            set => SetProperty(ref progressEnabled, value);
        }

        #endregion

        #region SECTION --- FINGER ERROR MESSAGE
        string tooltip = string.Empty;
        public string Tooltip
        {
            get => tooltip;
            set => SetProperty(ref tooltip, value);
        }
        #endregion

        #region SECTION --- FINGER SCANNER REALTED
        List<NCheck.Core.Service.FP.IFpScanner> availableFpScanners = null;
        public List<NCheck.Core.Service.FP.IFpScanner> AvailableFpSources
        {
            get => availableFpScanners;
            set => SetProperty(ref availableFpScanners, value);
        }

        private string errorMessage;
        public string ErrorMessage
        {
            get => errorMessage;
            set => SetProperty(ref errorMessage, value);
        }

        private Boolean hasError = false;
        public Boolean HasError
        {
            get => hasError;
            set => SetProperty(ref hasError, value);
        }

        public ICommand RefreshFpCommand { get; set; }
        #endregion

        #region SECTION --- FINGER EVENTS

        /// <summary>
        /// Same pattern as the camera handler, subscribed only under a non-free licence. Add and
        /// Remove are marshalled to the dispatcher synchronously; everything else, and any event
        /// while navigated away, is ignored.
        /// </summary>
        private void OnFpCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!_isNavigatedAway)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        {
                            Application.Current.Dispatcher.Invoke(() => { OnFpScannersChanged(); });
                            break;
                        }
                    case NotifyCollectionChangedAction.Move:
                        {
                            break;
                        }
                    case NotifyCollectionChangedAction.Remove:
                        {
                            Application.Current.Dispatcher.Invoke(() => { OnFpScannersChanged(); });
                            break;
                        }
                    default:
                        {
                            return;
                        }
                }
            }
        }
        #endregion
        #region SECTION ---- HELPER MEHODS
        /// <summary>
        /// Returns at once under a free licence, when _fpScannerService is null. Otherwise it
        /// re-reads fingerprint sources and reports the hardware to the server, which triggers the
        /// rebuild on reply.
        /// </summary>
        private void OnFpScannersChanged()
        {
            if (_licensingService.IsFree())
            {
                return;
            }

            _fpScannerService.RefreshSources();
            AvailableFpSources = _fpScannerService.GetSources().ToList();

            GetLocalPeripherals(false, true);


            PostDeviceUpdate();
        }
        /// <summary>
        /// Rebuilds the FINGER capture devices and peripherals. Enabled server FINGER peripherals
        /// are matched against local scanners by decoding each Base64 PeripheralCode into a
        /// hardware id. The matches become capture devices and peripheral entries. There is no
        /// re-entry guard, and any exception is logged and leaves the lists as they were at that
        /// point.
        /// </summary>
        private void UpdateFpScanners(Device _Device)
        {
            try
            {
                List<Peripheral> availableFpUserDevice = new List<Peripheral>();
                if (_Device.Peripherals != null)
                {
                    // With biometric capture off for the passed device, the candidate list stays
                    // empty, so the removals below clear every fingerprint entry.
                    if (IsBiometricCaptureEnabled(_Device))
                    {
                        availableFpUserDevice = _Device.Peripherals.Where(x => x.PeripheralType == PeripheralType.FINGER && x.Status == PeripheralStatus.ENABLED).ToList();
                    }
                }

                List<NCheck.Core.Service.FP.IFpScanner> _FpScannerCollection = new List<NCheck.Core.Service.FP.IFpScanner>();
                foreach (var item in AvailableFpSources)
                {
                    foreach (var subitem in availableFpUserDevice)
                    {
                        if (subitem.PeripheralType == PeripheralType.FINGER)
                        {
                            // Codes are Base64 of the UTF-8 hardware id, the inverse of the
                            // encoding in GetConnectedPeripherals. For example, "QUJD" decodes to
                            // "ABC" and matches a scanner whose HardwareId is "ABC". A malformed
                            // code throws FormatException here, before either list is touched.
                            byte[] data = Convert.FromBase64String(subitem.PeripheralCode);
                            string devicePath = System.Text.Encoding.UTF8.GetString(data);
                            if (item.HardwareId == devicePath && subitem.Status == PeripheralStatus.ENABLED)
                            {
                                _FpScannerCollection.Add(item);
                                break;
                            }
                        }
                    }
                }

                // Removal happens only after matching succeeded, so a decode failure above leaves
                // the previous fingerprint devices in place.
                foreach (ICaptureDevice item in CaptureDeviceList.Where(x => x.PeripheralType == PeripheralType.FINGER).ToList())
                {
                    CaptureDeviceList.Remove(item);
                }

                CaptureDeviceList.AddRange(_FpScannerCollection);

                foreach (Peripheral item in PeripheralList.Where(x => x.PeripheralType == PeripheralType.FINGER).ToList())
                {
                    PeripheralList.Remove(item);
                }

                // Second pass with the same matching, this time collecting peripheral entries. The
                // break means each local scanner contributes at most one peripheral, even if
                // several server entries carry its code.
                foreach (NCheck.Core.Service.FP.IFpScanner item in AvailableFpSources)
                {
                    foreach (var subitem in availableFpUserDevice)
                    {
                        if (subitem.PeripheralType == PeripheralType.FINGER)
                        {
                            byte[] data = Convert.FromBase64String(subitem.PeripheralCode);
                            string devicePath = System.Text.Encoding.UTF8.GetString(data);
                            if (item.HardwareId == devicePath && subitem.Status == PeripheralStatus.ENABLED)
                            {
                                PeripheralList.Add(subitem);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
        #endregion

        #endregion
        #region SECTION - IRIS SCANNERS

        //PERIHPERAL RELATED

        private int irisCameraCount;
        public int IrisCount
        {
            get => irisCameraCount;
            set => SetProperty(ref irisCameraCount, value);
        }

        IIrisScanner currentIris = null;
        public IIrisScanner CurrentIris
        {
            get => currentIris;
            set => SetProperty(ref currentIris, value);
        }

        private string irisErrorMessage;
        public string IrisErrorMessage
        {
            get => irisErrorMessage;
            set => SetProperty(ref irisErrorMessage, value);
        }

        private Boolean isIrisError = false;
        public Boolean IrisError
        {
            get => isIrisError;
            set => SetProperty(ref isIrisError, value);
        }

        bool _isRefreshingIrisList = false;
        public bool IsRefreshingIrisList
        {
            get => _isRefreshingIrisList;
            set => SetProperty(ref _isRefreshingIrisList, value);
        }


        //EXTERNAL RELATED

        bool isRefreshingExternalSourcesList = false;
        public bool IsRefreshingExternalSourcesList
        {
            get => isRefreshingExternalSourcesList;
            set => SetProperty(ref isRefreshingExternalSourcesList, value);
        }

        List<IIrisScanner> availableIrisScanners = null;
        public List<IIrisScanner> AvailableIrisSources
        {
            get => availableIrisScanners;
            set => SetProperty(ref availableIrisScanners, value);
        }

        List<ExternalCaptureDeviceWrapper> availableExternalScanners;
        public List<ExternalCaptureDeviceWrapper> AvailableExternalSources
        {
            get => availableExternalScanners;
            set => SetProperty(ref availableExternalScanners, value);
        }

        ObservableCollection<Common.UI.ViewModels.ReusableIrisUserControlViewModel> reusableIrisCollection;
        public ObservableCollection<Common.UI.ViewModels.ReusableIrisUserControlViewModel> ReusableIrisCollection
        {
            get => reusableIrisCollection;
            set => SetProperty(ref reusableIrisCollection, value);
        }

        SnackbarMessageQueue messageQueueIris;
        public SnackbarMessageQueue MessageQueueIris
        {
            get => messageQueueIris;
            set => SetProperty(ref messageQueueIris, value);
        }

        #region SECTION --- IRIS EVENTS
        private System.Collections.ObjectModel.ObservableCollection<NCheck.Core.Service.Iris.IIrisScanner> irisList;
        public System.Collections.ObjectModel.ObservableCollection<NCheck.Core.Service.Iris.IIrisScanner> IrisList
        {
            get { return irisList; }
            set { irisList = value; }
        }

        #endregion
        #region SECTION --- IRIS CHNAGE EVENT


        /// <summary>
        /// Iris counterpart of the fingerprint handler, subscribed only under a non-free licence:
        /// Add and Remove re-read iris sources on the UI thread; other actions and hidden-view
        /// events are ignored.
        /// </summary>
        private void OnIrisCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!_isNavigatedAway)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        {
                            Application.Current.Dispatcher.Invoke(() => { OnIrisScannersChanged(); });
                            break;
                        }
                    case NotifyCollectionChangedAction.Move:
                        {
                            break;
                        }
                    case NotifyCollectionChangedAction.Remove:
                        {
                            Application.Current.Dispatcher.Invoke(() => { OnIrisScannersChanged(); });
                            break;
                        }
                    default:
                        {
                            return;
                        }
                }
            }
        }
        #endregion
        #region SECTION --- HELPER METHODS
        /// <summary>
        /// Re-reads iris sources and reports to the server; the groups are rebuilt when the
        /// UPDATE_DEVICE reply arrives. It relies on _irisService being non-null, which holds
        /// because this handler is subscribed only when the service was resolved.
        /// </summary>
        private void OnIrisScannersChanged()
        {
            _irisService.RefreshSources();
            AvailableIrisSources = _irisService.GetSources().ToList();

            GetLocalPeripherals(true, false);


            PostDeviceUpdate();
        }

        /// <summary>
        /// Rebuilds the external source list from the ExternalScanner settings and reports the
        /// hardware set to the server.
        /// </summary>
        private void OnExternalScannersChanged()
        {
            Settings settings = _container.Resolve<INCheckSettings>().Settings;
            AvailableExternalSources = ExternalCaptureDeviceWrapper.GetDeviceInstances(settings.ExternalScanner);

            PostDeviceUpdate();
        }


        /// <summary>
        /// Rebuilds the IRIS capture devices and peripherals the same way UpdateFpScanners does,
        /// decoding Base64 codes and matching hardware ids in two passes. It is guarded against
        /// re-entry, and the error flags are cleared before the rebuild starts.
        /// </summary>
        private void UpdateIrisScanners(Device _Device)
        {
            if (IsRefreshingIrisList)
            {
                return;
            }
            IsRefreshingIrisList = true;
            IrisError = false;
            IrisErrorMessage = string.Empty;

            try
            {
                List<Peripheral> availableIrisUserDevice = new List<Peripheral>();
                if (_Device.Peripherals != null)
                {
                    if (IsBiometricCaptureEnabled(_Device))
                    {
                        // Iris peripherals that belong to an external source are excluded here;
                        // UpdateExternalScanners matches them by raw code instead.
                        availableIrisUserDevice = _Device.Peripherals.Where(x => x.PeripheralType == PeripheralType.IRIS && !IsExternalPeripheral(x) && x.Status == PeripheralStatus.ENABLED).ToList();
                    }
                }

                List<NCheck.Core.Service.Iris.IIrisScanner> IrisScannerCollection = new List<NCheck.Core.Service.Iris.IIrisScanner>();
                foreach (NCheck.Core.Service.Iris.IIrisScanner item in AvailableIrisSources)
                {
                    foreach (Peripheral subitem in availableIrisUserDevice)
                    {
                        if (subitem.PeripheralType == PeripheralType.IRIS)
                        {
                            byte[] data = Convert.FromBase64String(subitem.PeripheralCode);
                            string devicePath = System.Text.Encoding.UTF8.GetString(data);
                            if (item.HardwareId == devicePath && subitem.Status == PeripheralStatus.ENABLED)
                            {
                                IrisScannerCollection.Add(item);
                                break;
                            }
                        }
                    }
                }

                foreach (ICaptureDevice item in CaptureDeviceList.Where(x => x.PeripheralType == PeripheralType.IRIS).ToList())
                {
                    CaptureDeviceList.Remove(item);
                }

                CaptureDeviceList.AddRange(IrisScannerCollection);

                foreach (Peripheral item in PeripheralList.Where(x => x.PeripheralType == PeripheralType.IRIS).ToList())
                {
                    PeripheralList.Remove(item);
                }

                foreach (NCheck.Core.Service.Iris.IIrisScanner item in AvailableIrisSources)
                {
                    foreach (Peripheral subitem in availableIrisUserDevice)
                    {
                        if (subitem.PeripheralType == PeripheralType.IRIS)
                        {
                            byte[] data = Convert.FromBase64String(subitem.PeripheralCode);
                            string devicePath = System.Text.Encoding.UTF8.GetString(data);
                            if (item.HardwareId == devicePath && subitem.Status == PeripheralStatus.ENABLED)
                            {
                                PeripheralList.Add(subitem);
                                break;
                            }
                        }
                    }
                }

                IrisCount = IrisList.Count;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            finally
            {
                IsRefreshingIrisList = false;
            }
        }

        /// <summary>
        /// An external peripheral is recognised by its PeripheralCode equalling an external
        /// source's raw HardwareId, with no Base64 step. A null source list gives false.
        /// </summary>
        private bool IsExternalPeripheral(Peripheral p)
        {
            return (AvailableExternalSources != null && AvailableExternalSources.Any(x => x.HardwareId == p.PeripheralCode));
        }

        /// <summary>
        /// Rebuilds ExternalCaptureDeviceList and the external entries in PeripheralList from
        /// enabled server peripherals whose codes match an external source. It runs last in
        /// UpdatePeripheralGroups, so its entries survive the per-type removals of the earlier
        /// methods. It is guarded against re-entry.
        /// </summary>
        private void UpdateExternalScanners(Device _Device)
        {
            if (IsRefreshingExternalSourcesList)
            {
                return;
            }
            IsRefreshingExternalSourcesList = true;

            try
            {
                Settings settings = _container.Resolve<INCheckSettings>().Settings;

                PeripheralConfigMode configMode = settings.RegistrationInfo.DeviceInfo.DefaultConfiguration.Mode;

                List<Peripheral> availableExternalUserDevice = new List<Peripheral>();

                // Biometric-type external peripherals (face, finger, iris) are included when the
                // registered device has biometric capture enabled.
                if (IsBiometricCaptureEnabled(settings.RegistrationInfo.DeviceInfo))
                {
                    availableExternalUserDevice.AddRange(_Device.Peripherals.Where(x => (x.PeripheralType == PeripheralType.FACE || x.PeripheralType == PeripheralType.FINGER || x.PeripheralType == PeripheralType.IRIS) && x.Status == PeripheralStatus.ENABLED && IsExternalPeripheral(x)).ToList());
                }
                // ID-type external peripherals (user ID, barcode, RFID) are added when ID capture
                // is enabled. Both sets can apply at once, for example in BIOMETRIC_OR_ID mode.
                if (IsIdCaptureEnabled(settings.RegistrationInfo.DeviceInfo))
                {
                    availableExternalUserDevice.AddRange(_Device.Peripherals.Where(x => (x.PeripheralType == PeripheralType.USER_ID || x.PeripheralType == PeripheralType.BARCODE || x.PeripheralType == PeripheralType.BARCODE || x.PeripheralType == PeripheralType.RFID) && x.Status == PeripheralStatus.ENABLED && IsExternalPeripheral(x)).ToList());
                }

                List<ExternalCaptureDeviceWrapper> fpScannerCollection = new List<ExternalCaptureDeviceWrapper>();

                // Each external source is activated at most once, on the first enabled peripheral
                // whose code equals its HardwareId.
                foreach (ExternalCaptureDeviceWrapper item in AvailableExternalSources)
                {
                    foreach (Peripheral subitem in availableExternalUserDevice)
                    {
                        if (item.HardwareId == subitem.PeripheralCode && subitem.Status == PeripheralStatus.ENABLED)
                        {
                            fpScannerCollection.Add(item);
                            break;
                        }
                    }
                }

                // The external device list is replaced wholesale rather than filtered by type,
                // since every entry in it is external.
                ExternalCaptureDeviceList.Clear();
                ExternalCaptureDeviceList.AddRange(fpScannerCollection);

                // External entries are removed regardless of peripheral type. That includes
                // FINGER, IRIS or BARCODE entries that earlier Update* methods may have added with
                // an external code.
                foreach (Peripheral item in (PeripheralList.Where(x => IsExternalPeripheral(x)).ToList()))
                {
                    PeripheralList.Remove(item);
                }

                foreach (ExternalCaptureDeviceWrapper item in AvailableExternalSources)
                {
                    foreach (Peripheral subitem in availableExternalUserDevice)
                    {
                        if (item.HardwareId == subitem.PeripheralCode && subitem.Status == PeripheralStatus.ENABLED)
                        {
                            PeripheralList.Add(subitem);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            finally
            {
                IsRefreshingExternalSourcesList = false;
            }
        }

        #endregion

        #region SECTION --- MANUAL CAPTURE
        /// <summary>
        /// Gets or sets the manual capture command.
        /// </summary>
        /// <value>The manual capture command.</value>
        public ICommand ManualCaptureCommand { get; set; }
        #endregion


        #endregion

        #region SECTION - USER ID / PASSWORD

        SnackbarMessageQueue messageQueueUserId;
        public SnackbarMessageQueue MessageQueueUserId
        {
            get => messageQueueUserId;
            set => SetProperty(ref messageQueueUserId, value);
        }

        List<IKeyboardScanner> _AvailableUserIdSources;
        public List<IKeyboardScanner> AvailableUserIdSources
        {
            get => _AvailableUserIdSources;
            set => SetProperty(ref _AvailableUserIdSources, value);
        }

        List<IKeyboardScanner> _UserIdList;
        public List<IKeyboardScanner> UserIdList
        {
            get => _UserIdList;
            set => SetProperty(ref _UserIdList, value);
        }

        List<IKeyboardScanner> _AvailablePasswordSources;
        public List<IKeyboardScanner> AvailablePasswordSources
        {
            get => _AvailablePasswordSources;
            set => SetProperty(ref _AvailablePasswordSources, value);
        }

        public ICommand RetryCommand { get; set; }

        public ICommand ChangeServerCommand { get; set; }
        #endregion

        #region SECTION --- USER ID PASSWORD COMMON CAMERA
        private ObservableCollection<Common.UI.ViewModels.ReusableKeyboardUserControlViewModel> reusableUserIdScannerCollection;
        public ObservableCollection<Common.UI.ViewModels.ReusableKeyboardUserControlViewModel> ReusableUserIdScannerCollection
        {
            get { return reusableUserIdScannerCollection; }
            set { SetProperty(ref reusableUserIdScannerCollection, value); }
        }
        #endregion
        #region SECTION --- USERID ACCESSOR METHODS
        private void LoadPasswordSources()
        {
            AvailablePasswordSources = _passwordScannerService.GetSources().ToList();
        }

        /// <summary>
        /// Copies the user ID keyboard sources; StartPeripherals calls it before posting the device
        /// update.
        /// </summary>
        private void LoadUserIdSources()
        {
            AvailableUserIdSources = _userIdScannerService.GetSources().ToList();
        }
        #endregion
        #region SECTION --- USERID USING MANUAL KEYBOARD HELPER METHODS
        private void SubmitManualUserId(string text, Common.UI.ViewModels.ReusableKeyboardUserControlViewModel obj)
        {
            try
            {
                ShowProgress = true;
                if (!Connectivity.InternetChecker.IsInternetAvailable())
                {
                    MessageQueueUserId.Enqueue("No internet connection. Please check connection settings");
                    ShowProgress = false;
                    return;
                }

                RegisterEventData registerEventInfo = new RegisterEventData
                {
                    Time = DateTime.Now,
                    TimeZone = (int)TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalSeconds,
                    RegisterEventIdData = new List<EventIdData>{
                                                new EventIdData{
                                                            TemplateData = Encoding.UTF8.GetBytes(text),
                                                            RawData = Encoding.UTF8.GetBytes(text),
                                                            Peripheral = new Peripheral
                                                                            {
                                                                                PeripheralID = -1,
                                                                                PeripheralType = PeripheralType.USER_ID
                                                                            }
                                                            }
                                                }
                };

                Task.Run(() =>
                {
                    RegisterManualEvent(registerEventInfo, obj);
                });
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                ShowProgress = false;
            }
        }
        private void RegisterManualEvent(RegisterEventData a, Common.UI.ViewModels.ReusableKeyboardUserControlViewModel obj)
        {
            try
            {

            }
            finally
            {
                ShowProgress = false;
            }
        }
        #endregion

        #region SECTION - HELPER METHODS
        /// <summary>
        /// Builds the peripheral list reported to the server. Cameras give FACE entries with their
        /// raw HardwareId, plus BARCODE entries with the suffix under a non-free licence.
        /// Fingerprint and iris scanners give Base64 codes. External devices keep their own type
        /// and raw id, and a non-free licence adds HID keyboards and serial scanners. Example:
        /// camera "CAM1" and fingerprint "ABC" give FACE "CAM1", BARCODE "CAM1BARCODE_EXT" and
        /// FINGER "QUJD".
        /// </summary>
        private List<Peripheral> GetConnectedPeripherals()
        {
            List<Peripheral> localPeripheralList = new List<Peripheral>();

            if (_cameraService != null)
            {
                List<IFrameSource> captureDeviceList = AvailableCameraSources;
                if (captureDeviceList.Count() > 0)
                {
                    foreach (IFrameSource captureDevice in captureDeviceList)
                    {
                        // Every entry is marked IsConnected, which UpdateCameras and the ID, RFID
                        // and password updates later require of server peripherals.
                        localPeripheralList.Add(new Peripheral()
                        {
                            PeripheralCode = captureDevice.Camera.HardwareId,
                            PeripheralName = captureDevice.Camera.Name,
                            PeripheralType = PeripheralType.FACE,
                            IsConnected = true
                        });
                    }

                    // The barcode entries mirror the FACE entries one for one, so with two cameras
                    // four entries are reported.
                    if (!_licensingService.IsFree())
                    {

                        foreach (IFrameSource captureDevice in captureDeviceList)
                        {
                            string tBarocde = captureDevice.Camera.HardwareId + BarcodeExtSuffix;
                            localPeripheralList.Add(new Peripheral()
                            {
                                PeripheralCode = tBarocde,
                                PeripheralName = "Barcode",
                                PeripheralType = PeripheralType.BARCODE,
                                IsConnected = true
                            });
                        }
                    }
                }
            }

            //FINGER SCANNERS
            if (_fpScannerService != null)
            {
                List<NCheck.Core.Service.FP.IFpScanner> fingerPrintScannerList = AvailableFpSources;
                if (fingerPrintScannerList.Count() > 0)
                {
                    foreach (NCheck.Core.Service.FP.IFpScanner fingerPrintScanner in fingerPrintScannerList)
                    {
                        // The Base64 encoding here must stay in step with the decoding in
                        // UpdateFpScanners, UpdateIrisScanners and UpdatePasswordScanners, or no
                        // local scanner will match its server entry.
                        string devicePath = Convert.ToBase64String(Encoding.UTF8.GetBytes(fingerPrintScanner.HardwareId));
                        localPeripheralList.Add(new Peripheral()
                        {
                            PeripheralCode = devicePath,
                            PeripheralName = fingerPrintScanner.Name,
                            PeripheralType = PeripheralType.FINGER,
                            IsConnected = true
                        });
                    }
                }
            }

            //IRIS SCANNERS
            if (_irisService != null)
            {
                List<NCheck.Core.Service.Iris.IIrisScanner> irisScannerList = AvailableIrisSources;
                if (irisScannerList.Count() > 0)
                {
                    foreach (NCheck.Core.Service.Iris.IIrisScanner irisScanner in irisScannerList)
                    {
                        string devicePath = Convert.ToBase64String(Encoding.UTF8.GetBytes(irisScanner.HardwareId));
                        localPeripheralList.Add(new Peripheral()
                        {
                            PeripheralCode = devicePath,
                            PeripheralName = irisScanner.Name,
                            PeripheralType = PeripheralType.IRIS,
                            IsConnected = true
                        });
                    }
                }
            }

            //EXTERNAL DEVICES
            if (AvailableExternalSources != null)
            {
                List<ExternalCaptureDeviceWrapper> externalPeripheralList = AvailableExternalSources;
                if (externalPeripheralList.Count() > 0)
                {
                    foreach (ExternalCaptureDeviceWrapper externalPeripheral in externalPeripheralList)
                    {
                        // External devices report their own PeripheralType, so a single external
                        // device can appear as FACE, FINGER, IRIS, USER_ID, BARCODE or RFID.
                        localPeripheralList.Add(new Peripheral() { PeripheralCode = externalPeripheral.HardwareId, PeripheralName = externalPeripheral.Name, PeripheralType = externalPeripheral.PeripheralType, IsConnected = true });
                    }
                }
            }

            if (!_licensingService.IsFree())
            {

                // HID enumeration binds to Application.Current.MainWindow and so runs on the UI
                // thread. When already on that thread, Dispatcher.Invoke runs the delegate
                // directly.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    localPeripheralList.AddRange(GetHidPeripherals());
                });

                Application.Current.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        localPeripheralList.AddRange(GetSerialScannerPeripherals());
                    }
                    catch (Exception)
                    {
                    }
                });
            }

            return localPeripheralList;
        }
        /// <summary>
        /// Turns the serial scanners stored in settings into peripherals whose type cannot be
        /// edited. Any exception is swallowed, and whatever was collected up to that point is
        /// returned.
        /// </summary>
        private IEnumerable<Peripheral> GetSerialScannerPeripherals()
        {
            Logger.Info("Getting serial scannier list");
            List<Peripheral> membership = new List<Peripheral>();
            try
            {

                List<SerialScanner> serialScanners = _container.Resolve<INCheckSettings>().Settings.SerialScannerList;

                foreach (SerialScanner serialScanner in serialScanners)
                {
                    membership.Add(new Peripheral()
                    {
                        PeripheralCode = serialScanner.HardwareId,
                        PeripheralName = serialScanner.Name,
                        PeripheralType = serialScanner.Type,
                        PeripheralTypeEditable = false,
                        IsConnected = true
                    });
                }
            }
            catch (Exception)
            {
            }

            return membership;
        }

        /// <summary>
        /// Lists keyboard-class raw input devices and reports each as an editable USER_ID
        /// peripheral whose code comes from DeviceHelper.GetBase64EncodedDeviceId on the device
        /// name. The raw input processor is disposed after the list is read; errors are logged and
        /// give the entries collected so far.
        /// </summary>
        private List<Peripheral> GetHidPeripherals()
        {
            Logger.Info("Getting HID peripherals");
            List<Peripheral> HIDPeripheralList = new List<Peripheral>();
            try
            {
                RawInputProcessor.RawPresentationInput rawInput = new RawInputProcessor.RawPresentationInput(Application.Current.MainWindow, RawInputProcessor.RawInputCaptureMode.Foreground);

                // Only devices whose Description contains "Keyboard" are kept; string.Contains
                // here is case-sensitive.
                foreach (RawInputProcessor.RawKeyboardDevice item in rawInput.GetDeviceList().Values.Where(x => x.Description.Contains("Keyboard")))
                {
                    Logger.Info("HID: " + item.Description);
                    string hardwareIdentifier = DeviceHelper.GetBase64EncodedDeviceId(item.Name);
                    HIDPeripheralList.Add(new Peripheral() { PeripheralCode = hardwareIdentifier, PeripheralName = item.Description, PeripheralType = PeripheralType.USER_ID, PeripheralTypeEditable = true, IsConnected = true });
                }

                rawInput.Dispose();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            Logger.Info("Finished Getting HID peripherals");
            return HIDPeripheralList;
        }
        #endregion
        #region SECTION - PERIPHERAL SWITCHING

        /// <summary>
        /// True while UpdatePeripheralGroups runs. It is cleared at the end of the dispatched
        /// block, or in the catch when that block throws.
        /// </summary>
        bool peripheralGroupsUpdating = false;
        public bool PeripheralGroupsUpdating
        {
            get => peripheralGroupsUpdating;
            set => SetProperty(ref peripheralGroupsUpdating, value);
        }

        /// <summary>
        /// Working list of active peripherals shared by all Update* methods. Each method removes
        /// the entries of its own types before adding, so one method's output is not wiped by
        /// another's unless their filters overlap. Its contents are copied into the group view
        /// model's PeripheralGroupInfo on every rebuild.
        /// </summary>
        List<Peripheral> peripheralList;
        public List<Peripheral> PeripheralList
        {
            get => peripheralList;
            set => SetProperty(ref peripheralList, value);
        }

        /// <summary>
        /// Active capture devices (cameras, fingerprint, iris and password scanners) assembled by
        /// the Update* methods and assigned to the group view model. StopPeripherals and
        /// configuration reloads clear it.
        /// </summary>
        List<ICaptureDevice> captureDeviceList;
        public List<ICaptureDevice> CaptureDeviceList
        {
            get => captureDeviceList;
            set => SetProperty(ref captureDeviceList, value);
        }

        List<ExternalCaptureDeviceWrapper> externalCaptureDeviceList;
        public List<ExternalCaptureDeviceWrapper> ExternalCaptureDeviceList
        {
            get => externalCaptureDeviceList;
            set => SetProperty(ref externalCaptureDeviceList, value);
        }

        /// <summary>
        /// Holds at most one group in this class: UpdatePeripheralGroups adds a group only when the
        /// list is empty. Index 0 is used everywhere as the current group.
        /// </summary>
        ObservableCollection<PeripheralGroupUserControlViewModel> peripheralGroupViewModelList;
        public ObservableCollection<PeripheralGroupUserControlViewModel> PeripheralGroupViewModelList
        {
            get => peripheralGroupViewModelList;
            set => SetProperty(ref peripheralGroupViewModelList, value);
        }

        #region SECTION --- METHOD
        private void OnPeripheralUpdateWorkerCompleted(object x, RunWorkerCompletedEventArgs result)
        {
        }

        /// <summary>
        /// Rebuilds every peripheral type from the device, then brings the single group view model
        /// in line with the registered configuration and applies the start policy. It updates the
        /// existing group if its configuration name still matches, and otherwise replaces it. The
        /// whole body runs synchronously on the UI thread.
        /// </summary>
        private void UpdatePeripheralGroups(Device _Device)
        {
            Logger.Info("Update Peripherals On UI And Start Capturing");
            PeripheralGroupsUpdating = true;
            try
            {
                // Dispatcher.Invoke blocks the caller until the UI thread finishes, and rethrows
                // anything the delegate throws, which the catch below logs.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Settings settings = _container.Resolve<INCheckSettings>().Settings;

                    if (_Device != null)
                    {
                        // Order matters because the removal filters overlap. UpdateFpScanners and
                        // UpdateIrisScanners clear FINGER and IRIS entries, including external
                        // ones, and UpdateExternalScanners runs last to put the external entries
                        // back.
                        UpdateFpScanners(_Device);
                        UpdateCameras(_Device);
                        UpdateIrisScanners(_Device);
                        UpdateIdScannerPeripherals(_Device);
                        UpdateSmartCardPeripherals(_Device);
                        UpdatePasswordScanners(_Device);
                        UpdateExternalScanners(_Device);
                    }

                    var serviceType = settings.RegistrationInfo.ServiceInfo.ServiceType;
                    // Evaluated before the group is touched. Besides returning whether a
                    // threshold-type setting changed, it records the new values and may start or
                    // stop group 0 when a start-type or bypass setting changed.
                    bool IsServerUpdatedDeviceConfig = HasServerDeviceConfigChanged();
                    if (PeripheralGroupViewModelList.Count > 0)
                    {
                        PeripheralGroupUserControlViewModel vm = PeripheralGroupViewModelList[0];


                        // A different configuration name means a different configuration, so the
                        // old group is stopped and removed and the create branch below builds a
                        // new one.
                        if (vm.PeripheralGroupInfo.PeripheralConfiguration.ConfigurationName != settings.RegistrationInfo.DeviceInfo.DefaultConfiguration.ConfigurationName)
                        {
                            vm.StopAllPeripherals();
                            PeripheralGroupViewModelList.Remove(vm);
                        }
                    }

                    if (PeripheralGroupViewModelList.Count > 0)
                    {
                        PeripheralGroupUserControlViewModel vm = PeripheralGroupViewModelList[0];

                        PeripheralConfigMode? oldConfigMode = vm.PeripheralGroupInfo.PeripheralConfiguration.Mode;
                        bool? oldCaptureIdFirst = vm.PeripheralGroupInfo.PeripheralConfiguration.CaptureIdFirst;

                        // The configuration and peripheral list are replaced in place on the
                        // existing group, after its old mode and CaptureIdFirst were saved for the
                        // comparison below.
                        vm.PeripheralGroupInfo.PeripheralConfiguration = settings.RegistrationInfo.DeviceInfo.DefaultConfiguration;
                        vm.PeripheralGroupInfo.PeripheralList.Clear();
                        vm.PeripheralGroupInfo.PeripheralList.AddRange(PeripheralList);

                        // Runs after the peripheral list is replaced, so the group can stop
                        // peripherals that are no longer in it.
                        vm.StopRemovedPeripheralsOnPeripheralUpdate();

                        vm.CaptureDeviceList = CaptureDeviceList;
                        vm.ExternalCaptureDeviceList = ExternalCaptureDeviceList;

                        // Capture status is reset when the mode changed, or when the mode stayed
                        // VERIFICATION but CaptureIdFirst changed. For example, VERIFICATION with
                        // CaptureIdFirst true becoming VERIFICATION with false resets, while
                        // IDENTIFICATION staying IDENTIFICATION keeps the status whatever
                        // CaptureIdFirst does.
                        if ((oldConfigMode == settings.RegistrationInfo.DeviceInfo.DefaultConfiguration.Mode
                            && ((oldConfigMode == PeripheralConfigMode.VERIFICATION && oldCaptureIdFirst == settings.RegistrationInfo.DeviceInfo.DefaultConfiguration.CaptureIdFirst) || (oldConfigMode != PeripheralConfigMode.VERIFICATION)))
                            == false)
                        {
                            vm.ResetCaptureStatusInfoOnUpdateSettings();
                        }

                        //REFRESh CAPTURE STATUS
                        if (IsServerUpdatedDeviceConfig)
                        {
                            // Changed thresholds or duplicate counts stop all peripherals. For a
                            // non-FREE service type the policy branches below then start them
                            // again or leave them stopped.
                            vm.StopAllPeripherals();
                        }

                        // The start policy is applied to an existing group only for a non-FREE
                        // service type. The create branch further down applies it without this
                        // check.
                        if (settings.RegistrationInfo.ServiceInfo.ServiceType != ServiceType.FREE)
                        {
                            bool isSameApplication = (string.Compare(_clientInfo.Application, URLUtils.ApplicationConfig.GetApplicationNameFor(URLUtils.ClientType.STANDARD)) == 0);
                            if (isSameApplication)
                            {
                                ManualCaptureStartTypes captureStartType = DeviceSettingsUtils.GetValueAndCovertFor<ManualCaptureStartTypes>(ServiceSettingKey.MANUAL_CAPTURE_START_TYPE);
                                bool bypassModel = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.BYPASSMODEL_ON_MANUAL_CAPTURE_WHEN_LOCATION_UNMAPPED);

                                // Policy table. With a free licence, SELECT_START_BUTTON leaves
                                // peripherals stopped until ManualCaptureCommand and any other
                                // start type starts them. With a non-free licence,
                                // CHECK_IN_CHECKOUT_SELECTION starts them and any other start type
                                // leaves them stopped. Every case arms the five-minute idle timer.
                                if (_licensingService.IsFree())
                                {
                                    if (captureStartType == ManualCaptureStartTypes.SELECT_START_BUTTON)
                                    {
                                        _peripheralsStopped = true;
                                        vm.StopAllPeripherals();
                                        vm.ResetCaptureStatusInfoOnUpdateSettings();

                                        try
                                        {
                                            // Timer setup failures are swallowed so a timer
                                            // problem cannot abort the rebuild; the peripheral
                                            // state set above stays as it is.
                                            _idleTimer.Elapsed += OnIdleTimerElapsed;
                                            _idleTimer.Interval = 300000;
                                            _idleTimer.Start();
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                    else
                                    {
                                        _peripheralsStopped = false;

                                        vm.StartPeripheralsOnPeripheralUpdate();
                                        vm.ResetCaptureStatusInfoOnUpdateSettings();

                                        try
                                        {
                                            _idleTimer.Elapsed += OnIdleTimerElapsed;
                                            _idleTimer.Interval = 300000;
                                            _idleTimer.Start();
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                }
                                else
                                {
                                    if (captureStartType == ManualCaptureStartTypes.CHECK_IN_CHECKOUT_SELECTION)
                                    {
                                        _peripheralsStopped = false;

                                        vm.StartPeripheralsOnPeripheralUpdate();
                                        vm.ResetCaptureStatusInfoOnUpdateSettings();

                                        try
                                        {
                                            _idleTimer.Elapsed += OnIdleTimerElapsed;
                                            _idleTimer.Interval = 300000;
                                            _idleTimer.Start();
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                    else
                                    {
                                        _peripheralsStopped = true;
                                        vm.StopAllPeripherals();
                                        vm.ResetCaptureStatusInfoOnUpdateSettings();

                                        try
                                        {
                                            _idleTimer.Elapsed += OnIdleTimerElapsed;
                                            _idleTimer.Interval = 300000;
                                            _idleTimer.Start();
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }

                                }
                            }
                            else
                            {
                                // Outside the standard application, peripherals start at once with
                                // no idle timer and no start-type check.
                                vm.StartPeripheralsOnPeripheralUpdate();
                            }
                        }
                    }
                    else
                    {
                        // First build, or rebuild after the group was removed: a new group is
                        // created from the registered default configuration and the current
                        // PeripheralList, CaptureDeviceList and ExternalCaptureDeviceList.
                        PeripheralConfiguration defaultConfiguration = settings.RegistrationInfo.DeviceInfo.DefaultConfiguration;
                        PeripheralGroupInfo ins = new PeripheralGroupInfo();
                        ins.PeripheralConfiguration = defaultConfiguration;
                        ins.PeripheralList.AddRange(PeripheralList);

                        PeripheralGroupUserControlViewModel vm = new PeripheralGroupUserControlViewModel(_regionManager, _eventAggregator)
                        {
                            PeripheralGroupInfo = ins,
                            CaptureDeviceList = CaptureDeviceList,
                            ExternalCaptureDeviceList = ExternalCaptureDeviceList
                        };

                        // The create branch applies the same start policy as the update branch,
                        // but for every service type, FREE included.
                        bool isSameApplication = (string.Compare(_clientInfo.Application, URLUtils.ApplicationConfig.GetApplicationNameFor(URLUtils.ClientType.STANDARD)) == 0);

                        if (isSameApplication)
                        {
                            ManualCaptureStartTypes captureStartType = DeviceSettingsUtils.GetValueAndCovertFor<ManualCaptureStartTypes>(ServiceSettingKey.MANUAL_CAPTURE_START_TYPE);
                            bool bypassModel = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.BYPASSMODEL_ON_MANUAL_CAPTURE_WHEN_LOCATION_UNMAPPED);

                            if (_licensingService.IsFree())
                            {
                                if (captureStartType == ManualCaptureStartTypes.SELECT_START_BUTTON)
                                {

                                    _peripheralsStopped = true;

                                    vm.StopAllPeripherals();
                                    vm.ResetCaptureStatusInfoOnUpdateSettings();
                                    try
                                    {
                                        _idleTimer.Elapsed += OnIdleTimerElapsed;
                                        _idleTimer.Interval = 300000;
                                        _idleTimer.Start();
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                else
                                {
                                    _peripheralsStopped = false;

                                    vm.StartPeripheralsOnPeripheralUpdate();
                                    vm.ResetCaptureStatusInfoOnUpdateSettings();

                                    try
                                    {
                                        _idleTimer.Elapsed += OnIdleTimerElapsed;
                                        _idleTimer.Interval = 300000;
                                        _idleTimer.Start();
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                            else
                            {
                                if (captureStartType == ManualCaptureStartTypes.CHECK_IN_CHECKOUT_SELECTION)
                                {
                                    _peripheralsStopped = false;

                                    vm.StartPeripheralsOnPeripheralUpdate();
                                    vm.ResetCaptureStatusInfoOnUpdateSettings();

                                    try
                                    {
                                        _idleTimer.Elapsed += OnIdleTimerElapsed;
                                        _idleTimer.Interval = 300000;
                                        _idleTimer.Start();
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                else
                                {
                                    _peripheralsStopped = true;

                                    vm.StopAllPeripherals();
                                    vm.ResetCaptureStatusInfoOnUpdateSettings();
                                    try
                                    {
                                        _idleTimer.Elapsed += OnIdleTimerElapsed;
                                        _idleTimer.Interval = 300000;
                                        _idleTimer.Start();
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Outside the standard application the new group starts and resets its
                            // status at once, and the idle timer is not armed.
                            vm.StartPeripheralsOnPeripheralUpdate();
                            vm.ResetCaptureStatusInfoOnUpdateSettings();
                        }

                        // The group is added only after its peripherals are started or stopped, so
                        // the list never shows a half-configured group.
                        PeripheralGroupViewModelList.Add(vm);
                    }

                    // Every group re-checks its peripherals after the rebuild, whichever branch
                    // ran.
                    foreach (PeripheralGroupUserControlViewModel item in PeripheralGroupViewModelList)
                    {
                        item.ValidatePeripherals();
                    }

                    // The list is non-empty here because the create branch adds a group whenever
                    // it was empty.
                    ManualEventData = PeripheralGroupViewModelList[0].ManualEventData;

                    PeripheralGroupsUpdating = false;
                });
            }
            catch (Exception ex)
            {
                // Reached when the dispatched block throws; the flag is cleared here because the
                // reset at the end of the block was skipped.
                PeripheralGroupsUpdating = false;
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Compares the watched server settings with the _serverSettings snapshot and records each
        /// new or changed value. It returns true when an own-capture, threshold, duplicate-count or
        /// verify-time setting changed. A change to the start-type or bypass setting instead
        /// re-applies the start policy to group 0 at once. Example: on the first call the snapshot
        /// is empty, so every watched key present counts as changed; a repeat call with the same
        /// values returns false and does nothing.
        /// </summary>
        bool HasServerDeviceConfigChanged()
        {
            bool IsServerUpdatedDeviceConfig = false;

            Settings ins = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;

            List<string> keyList = new List<string> { ServiceSettingKey.MANUAL_CAPTURE_ON_OWN_CAPTURE.ToString(),
                                                        ServiceSettingKey.MATCHING_FP_THRESHOLD.ToString(),
                                                        ServiceSettingKey.MATCHING_FACE_THRESHOLD.ToString(),
                                                        ServiceSettingKey.FP_DUPLICATE_COUNT.ToString(),
                                                        ServiceSettingKey.FACE_DUPLICATE_COUNT.ToString(),
                                                        ServiceSettingKey.FACE_DUPLICATE_COUNT.ToString(),
                                                        ServiceSettingKey.FP_VERIFY_TIME.ToString(),
                                                        ServiceSettingKey.BYPASSMODEL_ON_MANUAL_CAPTURE_WHEN_LOCATION_UNMAPPED.ToString(),
                                                        ServiceSettingKey.MANUAL_CAPTURE_START_TYPE.ToString()
                                                    };

            // Settings are matched by Key against the enum names produced by ToString, so a server
            // key spelled differently is never watched.
            foreach (ServiceSetting item in ins.RegistrationInfo.ServiceSettings.Where(x => keyList.Contains(x.Key)))
            {
                ServiceSetting exitingSetting = _serverSettings.Where(x => x.Key == item.Key)?.FirstOrDefault();
                // string.Compare treats null and null as equal, so an existing setting whose value
                // stays null is not counted as a change.
                if (exitingSetting == null || string.Compare(exitingSetting.Value, item.Value) != 0)
                {
                    if (exitingSetting != null)
                    {
                        _serverSettings.Remove(exitingSetting);
                    }
                    _serverSettings.Add(new ServiceSetting() { Key = item.Key, Value = item.Value });

                    // These keys only mark the configuration as changed; the caller decides what
                    // to stop or rebuild.
                    if (item.Key == ServiceSettingKey.MANUAL_CAPTURE_ON_OWN_CAPTURE.ToString() ||
                       item.Key == ServiceSettingKey.MATCHING_FP_THRESHOLD.ToString() ||
                       item.Key == ServiceSettingKey.MATCHING_FACE_THRESHOLD.ToString() ||
                       item.Key == ServiceSettingKey.FP_DUPLICATE_COUNT.ToString() ||
                       item.Key == ServiceSettingKey.FACE_DUPLICATE_COUNT.ToString() ||
                       item.Key == ServiceSettingKey.FACE_DUPLICATE_COUNT.ToString() ||
                       item.Key == ServiceSettingKey.FP_VERIFY_TIME.ToString())
                    {

                        IsServerUpdatedDeviceConfig = true;
                    }
                    else if (item.Key == ServiceSettingKey.BYPASSMODEL_ON_MANUAL_CAPTURE_WHEN_LOCATION_UNMAPPED.ToString() ||
                       item.Key == ServiceSettingKey.MANUAL_CAPTURE_START_TYPE.ToString())
                    {
                        // Start-type and bypass changes act immediately, and only in the standard
                        // application with a group present. Whichever way the policy goes, the
                        // idle timer is stopped.
                        bool isSameApplication = (string.Compare(_clientInfo.Application, URLUtils.ApplicationConfig.GetApplicationNameFor(URLUtils.ClientType.STANDARD)) == 0);

                        if (isSameApplication)
                        {
                            ManualCaptureStartTypes captureStartType = DeviceSettingsUtils.GetValueAndCovertFor<ManualCaptureStartTypes>(ServiceSettingKey.MANUAL_CAPTURE_START_TYPE);
                            bool bypassModel = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.BYPASSMODEL_ON_MANUAL_CAPTURE_WHEN_LOCATION_UNMAPPED);


                            if (PeripheralGroupViewModelList != null && PeripheralGroupViewModelList.Count > 0)
                            {
                                if (_licensingService.IsFree())
                                {
                                    if (captureStartType == ManualCaptureStartTypes.SELECT_START_BUTTON)
                                    {
                                        _peripheralsStopped = true;

                                        PeripheralGroupViewModelList[0].StopAllPeripherals();
                                        PeripheralGroupViewModelList[0].ResetCaptureStatusInfoOnUpdateSettings();
                                        PeripheralGroupViewModelList[0].ValidatePeripherals();
                                        StopIdleTimer();

                                    }
                                    else
                                    {
                                        _peripheralsStopped = false;

                                        PeripheralGroupViewModelList[0].StartPeripheralsOnPeripheralUpdate();
                                        PeripheralGroupViewModelList[0].ResetCaptureStatusInfoOnUpdateSettings();
                                        PeripheralGroupViewModelList[0].ValidatePeripherals();
                                        StopIdleTimer();
                                    }
                                }
                                else
                                {
                                    // Under a non-free licence this path is decided by the bypass
                                    // flag, not the start type. False starts and validates
                                    // peripherals; true stops them and marks them stopped for
                                    // ManualCaptureCommand.
                                    if (!bypassModel)
                                    {
                                        _peripheralsStopped = false;

                                        PeripheralGroupViewModelList[0].StartPeripheralsOnPeripheralUpdate();
                                        PeripheralGroupViewModelList[0].ResetCaptureStatusInfoOnUpdateSettings();
                                        PeripheralGroupViewModelList[0].ValidatePeripherals();

                                        StopIdleTimer();
                                    }
                                    else
                                    {
                                        _peripheralsStopped = true;
                                        PeripheralGroupViewModelList[0].StopAllPeripherals();
                                        PeripheralGroupViewModelList[0].ResetCaptureStatusInfoOnUpdateSettings();
                                        PeripheralGroupViewModelList[0].ValidatePeripherals();

                                        StopIdleTimer();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return IsServerUpdatedDeviceConfig;
        }
        /// <summary>
        /// True while capture is stopped by the idle timer or a start-button or bypass policy.
        /// ManualCaptureCommand reads it to choose between restarting peripherals and re-enabling
        /// detection.
        /// </summary>
        bool _peripheralsStopped = false;
        /// <summary>
        /// Stops the timer and removes one OnIdleTimerElapsed subscription. Exceptions are
        /// swallowed so disarming never interrupts the caller.
        /// </summary>
        private void StopIdleTimer()
        {
            if (_idleTimer != null)
            {
                try
                {
                    _idleTimer.Stop();
                    _idleTimer.Elapsed -= OnIdleTimerElapsed;
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Rebuilds the USER_ID and standalone BARCODE peripherals from enabled, connected server
        /// entries when ID capture is enabled on the passed device. These inputs add peripheral
        /// entries only and never touch CaptureDeviceList. The serial scanner names are refreshed
        /// afterwards.
        /// </summary>
        private void UpdateIdScannerPeripherals(Device _Device)
        {
            try
            {
                List<Peripheral> availableIdUserDevice = new List<Peripheral>();

                if (_Device.Peripherals != null)
                {
                    if (IsIdCaptureEnabled(_Device))
                    {
                        // Barcode entries carrying the camera suffix are left to UpdateCameras, so
                        // the two methods never remove each other's barcodes.
                        availableIdUserDevice = _Device.Peripherals.Where(x => (x.PeripheralType == PeripheralType.USER_ID || (x.PeripheralType == PeripheralType.BARCODE && !x.PeripheralCode.Contains(BarcodeExtSuffix))) && x.Status == PeripheralStatus.ENABLED).ToList();
                    }
                }

                // Old entries are removed even when ID capture is now off, so switching the mode
                // away clears these inputs.
                foreach (Peripheral item in PeripheralList.Where(x => x.PeripheralType == PeripheralType.USER_ID || (x.PeripheralType == PeripheralType.BARCODE && !x.PeripheralCode.Contains(BarcodeExtSuffix))).ToList())
                {
                    PeripheralList.Remove(item);
                }

                PeripheralList.AddRange(availableIdUserDevice.Where(x => x.IsConnected).ToList());

                // Runs on every rebuild so stored serial scanner names follow the server's names.
                UpdateSerialScannerNames(_Device.Peripherals);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void UpdateBarcodePeripherals(Device _Device)
        {
            try
            {
                List<Peripheral> availableUserDevice = new List<Peripheral>();

                if (_Device.Peripherals != null)
                {
                    availableUserDevice = _Device.Peripherals.Where(x => x.PeripheralType == PeripheralType.BARCODE && x.Status == PeripheralStatus.ENABLED).ToList();
                }

                foreach (Peripheral item in PeripheralList.Where(x => x.PeripheralType == PeripheralType.BARCODE).ToList())
                {
                    PeripheralList.Remove(item);
                }

                PeripheralList.AddRange(availableUserDevice.Where(x => x.IsConnected).ToList());
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// RFID peripherals are taken from enabled, connected server entries regardless of the
        /// capture mode, unlike user ID and barcode inputs.
        /// </summary>
        private void UpdateSmartCardPeripherals(Device _Device)
        {
            try
            {
                List<Peripheral> availableUserDevice = new List<Peripheral>();

                if (_Device.Peripherals != null)
                {
                    availableUserDevice = _Device.Peripherals.Where(x => x.PeripheralType == PeripheralType.RFID && x.Status == PeripheralStatus.ENABLED).ToList();
                }


                foreach (Peripheral item in PeripheralList.Where(x => x.PeripheralType == PeripheralType.RFID).ToList())
                {
                    PeripheralList.Remove(item);
                }

                PeripheralList.AddRange(availableUserDevice.Where(x => x.IsConnected).ToList());
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }


        /// <summary>
        /// Rebuilds the SECRET peripherals and their capture devices. Server codes are
        /// Base64-decoded and matched against local password sources. CaptureDeviceList is updated
        /// by difference rather than rebuilt, so scanner instances that stay active are kept.
        /// </summary>
        private void UpdatePasswordScanners(Device _Device)
        {
            try
            {
                List<Peripheral> availablePasswordUserDevice = new List<Peripheral>();
                if (_Device.Peripherals != null)
                {
                    availablePasswordUserDevice = _Device.Peripherals.Where(x => x.PeripheralType == PeripheralType.SECRET && x.Status == PeripheralStatus.ENABLED).ToList();
                }

                List<IKeyboardScanner> activePasswordScannerToDisplay = new List<IKeyboardScanner>();
                // Each local password source is activated at most once, on the first enabled
                // SECRET entry whose decoded code equals its HardwareId.
                foreach (IKeyboardScanner item in AvailablePasswordSources)
                {
                    foreach (Peripheral subitem in availablePasswordUserDevice)
                    {
                        if (subitem.PeripheralType == PeripheralType.SECRET)
                        {
                            byte[] data = Convert.FromBase64String(subitem.PeripheralCode);
                            string devicePath = Encoding.UTF8.GetString(data);
                            if (item.HardwareId == devicePath && subitem.Status == PeripheralStatus.ENABLED)
                            {
                                activePasswordScannerToDisplay.Add(item);
                                break;
                            }
                        }
                    }
                }

                // Example: the list holds scanners A and B and the active set is now B and C. C is
                // added, A is removed, and B's existing instance stays untouched.
                List<IKeyboardScanner> passwordScannersToAdd = activePasswordScannerToDisplay.Where(x => !CaptureDeviceList.Where(y => y.PeripheralType == PeripheralType.SECRET).ToList().Any(y => y.HardwareId == x.HardwareId)).ToList();
                List<ICaptureDevice> toBeRemovedPassword = CaptureDeviceList.Where(x => x.PeripheralType == PeripheralType.SECRET).ToList().Where(x => !activePasswordScannerToDisplay.Any(y => y.HardwareId == x.HardwareId)).ToList();

                CaptureDeviceList.AddRange(passwordScannersToAdd);

                foreach (ICaptureDevice item in toBeRemovedPassword)
                {
                    ICaptureDevice toBeRemovedItem = CaptureDeviceList.Where(x => x.PeripheralType == PeripheralType.SECRET).ToList().Where(x => x.HardwareId == item.HardwareId).ToList().FirstOrDefault();
                    CaptureDeviceList.Remove(toBeRemovedItem);
                }

                foreach (Peripheral item in PeripheralList.Where(x => x.PeripheralType == PeripheralType.SECRET).ToList())
                {
                    PeripheralList.Remove(item);
                }

                // Every enabled and connected SECRET entry is listed, even one with no matching
                // local source, since the list is not filtered by the match above.
                PeripheralList.AddRange(availablePasswordUserDevice.Where(x => x.IsConnected).ToList());
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }


        /// <summary>
        /// Copies server names onto the serial scanners stored in settings, matching BARCODE
        /// peripheral codes to each scanner's raw HardwareId, then stores the settings again.
        /// Entries are renamed only, never added or removed.
        /// </summary>
        private void UpdateSerialScannerNames(List<Peripheral> tValues)
        {
            Settings ins = _container.Resolve<INCheckSettings>().Settings;

            List<Peripheral> serialScannerServerList = tValues.Where(x => x.PeripheralType == PeripheralType.BARCODE || x.PeripheralType == PeripheralType.BARCODE).ToList();

            //UPDATE EXISTING
            foreach (SerialScanner item in ins.SerialScannerList)
            {
                Peripheral Peripheral = serialScannerServerList.Where(x => x.PeripheralCode == item.HardwareId)?.FirstOrDefault();
                if (Peripheral != null)
                {
                    item.Name = Peripheral.PeripheralName;
                }
            }

            ContainerLocator.Container.Resolve<INCheckSettings>().Settings = ins;
        }
        #endregion


        #endregion

        #endregion

        #region SECTION - NAVIGTAION

        /// <summary>
        /// Returning true makes Prism reuse this instance on every navigation to the view, so
        /// subscriptions and lists persist across visits.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Marks the view as hidden so handlers stop reacting, and asks for attendance to stop. The
        /// stop itself happens when a START or STOP attendance event comes back to
        /// OnAttendanceStateChanged.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            try
            {
                _isNavigatedAway = true;

                _eventAggregator.GetEvent<AttendanceStateChangedEvent>().Publish(AttendanceState.REQUEST_STOP);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
        /// <summary>
        /// Stops and discards every group and clears the capture device lists, so the next rebuild
        /// creates a fresh group. PeripheralList is kept. Errors are swallowed.
        /// </summary>
        private void StopPeripherals()
        {
            // While any group has its location bypass dialog open the whole stop is skipped, so
            // the dialog's peripherals keep running.
            if (PeripheralGroupViewModelList.Any(x => x.IsLocationBypassDialogOpen))
            {
                return;
            }
            try
            {
                foreach (PeripheralGroupUserControlViewModel vm in PeripheralGroupViewModelList)
                {
                    vm.StopAllPeripherals();
                }

                PeripheralGroupViewModelList.Clear();
                CaptureDeviceList.Clear();
                ExternalCaptureDeviceList.Clear();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Clears the hidden flag first so replies to the requests published below are processed.
        /// It then recomputes the multiface flags, and for a non-free licence announces biometric
        /// start. Finally it requests attendance start and shows the results view.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            _isNavigatedAway = false;

            Settings ins = _container.Resolve<INCheckSettings>().Settings;
            CanPerformMultiface = ((ins.RegistrationInfo.DeviceInfo.DeviceMode == "GROUP" && _licensingService.IsFree()) ? true : false);
            IsMultifaceEnabled = ins.IsMultifaceEnabled;

            if (!_licensingService.IsFree())
            {
                _eventAggregator.GetEvent<NCheckStateChangedEvent>().Publish(NCheckState.START_BIOMETRIC);
            }
            // Only a request is published here; peripherals start when an AttendanceState.START
            // event reaches OnAttendanceStateChanged.
            _eventAggregator.GetEvent<AttendanceStateChangedEvent>().Publish(AttendanceState.REQUEST_START);
            ShowResultsView();
        }

        /// <summary>
        /// In masked event-data mode the results region shows PausedUserControl; otherwise it shows
        /// ResultsControl with a skipIfNavigated parameter.
        /// </summary>
        private void ShowResultsView()
        {
            bool IsServeEventDataMaskedMode = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.IsServeEventDataMaskedMode);
            if (!IsServeEventDataMaskedMode)
            {
                NavigationParameters np = new NavigationParameters();
                np.Add("skipIfNavigated", true);
                Application.Current.Dispatcher.Invoke(() => { _regionManager.RequestNavigate("ResultsRegion", "ResultsControl", np); });
                return;
            }
            Application.Current.Dispatcher.Invoke(() => { _regionManager.RequestNavigate("ResultsRegion", "PausedUserControl"); });
        }

        /// <summary>
        /// Re-reads local sources for every type the licence allows and reports them to the server.
        /// Peripherals are actually activated later, when the UPDATE_DEVICE reply reaches
        /// OnDataServiceResponse.
        /// </summary>
        private void StartPeripherals()
        {

            //SCANNER AND PERIPHERAL
            Settings settings = _container.Resolve<INCheckSettings>().Settings;

            //Scanner
            _cameraService.RefreshSources();
            AvailableCameraSources = _cameraService.GetSources().ToList();

            // Fingerprint, iris and external sources are refreshed only under a non-free licence,
            // matching the services resolved in the constructor.
            if (!_licensingService.IsFree())
            {
                _fpScannerService.RefreshSources();
                AvailableFpSources = _fpScannerService.GetSources().ToList();

                _irisService.RefreshSources();
                AvailableIrisSources = _irisService.GetSources().ToList();

                AvailableExternalSources = ExternalCaptureDeviceWrapper.GetDeviceInstances(settings.ExternalScanner);
            }

            LoadUserIdSources();

            PostDeviceUpdate();
        }

        /// <summary>
        /// Publishes an UPDATE_DEVICE request describing this machine and its connected
        /// peripherals, and raises IsBussy until the reply is handled. The application label is
        /// "NCHECK" unless this is the standard application under a free licence, which reports
        /// "BIO_ATTENDANCE".
        /// </summary>
        private void PostDeviceUpdate()
        {
            try
            {
                //POST DEVICE
                string application = "NCHECK";
                if (string.Compare(_clientInfo.Application, URLUtils.ApplicationConfig.GetApplicationNameFor(URLUtils.ClientType.STANDARD)) == 0 && _licensingService.IsFree())
                {
                    application = "BIO_ATTENDANCE";
                }
                Settings settings = _container.Resolve<INCheckSettings>().Settings;
                // A device that is not registered yet has no DeviceCode, so nothing is sent and
                // IsBussy stays unchanged.
                if (settings.RegistrationInfo?.DeviceInfo?.DeviceCode == null)
                {
                    return;
                }
                // The peripheral list is built fresh from the current source snapshots, so callers
                // must refresh those sources first, as StartPeripherals and the hardware-change
                // handlers do.
                Device _Device = new Device()
                {
                    DeviceCode = settings.RegistrationInfo.DeviceInfo.DeviceCode,
                    HardwareId = _clientInfo.DeviceName,
                    Description = _clientInfo.DeviceName,
                    OperatingSystem = _clientInfo.ClientOS,
                    OsVersion = _clientInfo.ClientOSVersion,
                    Application = application,
                    AppVersion = _clientInfo.AppVersion.ToString(),
                    Peripherals = GetConnectedPeripherals()
                };


                // Raised before publishing; the UPDATE_DEVICE branch of OnDataServiceResponse
                // clears it when the reply is processed.
                IsBussy = true;

                var context = new NCheckDataServicePayload
                {
                    Operation = NCheckOperation.UPDATE_DEVICE,
                    Request = _Device,
                };

                // The request goes out through the event aggregator; the data service's answer
                // arrives later as an NCheckDataServiceResponseEvent.
                _eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(context);

                Logger.Info("Call UPDATE DEVICE");
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
            }
        }
        #endregion
    }

}
