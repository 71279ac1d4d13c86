/*
 * Runs a capture screen that collects one code, either a barcode (from cameras or keyboard-style
 * scanners) or an RFID tag, and announces it through an enroll-state event. OnNavigatedTo picks
 * the mode from the "isBarcode" parameter. The UI-loaded command finds the host grid and builds
 * the scanner lists: one keyboard scanner view model for the matching enabled peripherals, plus in
 * barcode mode one entry per registered camera. Selecting a camera stops the previous one and
 * places a new camera control in the grid. A code from either path reaches SendCode, which
 * publishes START_ENROLL; cancel publishes CANCEL_ENROLL. Camera device changes reported by the
 * camera service trigger a camera-only refresh on the UI dispatcher.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System.Windows.Controls;
using System.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using Common.UI.EventAggregators;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using NCheck.Core.Service.Camera;
using NCheck.Core.Service.Keyboard;
using Common.UI.Domain;
using System.Windows.Threading;
using Common.UI.Views;
using System.Collections.Specialized;

namespace Common.UI.ViewModels
{
    public class BarcodeRFIDCaptureUserControlViewModel : BindableBase, INavigationAware
    {
        /// <summary>
        /// One logger for the whole class, named after the declaring type found by reflection.
        /// </summary>
        private static readonly ILogger Log = LoggerManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        private readonly IRegionManager _regionManager;
        private IEventAggregator _eventAggregator;
        private ClientInfo _clientInfo;
        private readonly Settings _settings;
        private readonly ICameraService _cameraService;
        private IUserIdScannerService _userIdScannerService;
        /// <summary>
        /// Currently chosen camera entry; the grid shows the camera control of this entry only.
        /// </summary>
        private ReusablePeipheralVMData _selectedReusablePeipheralVMData;
        private ObservableCollection<ReusablePeipheralVMData> _reusablePeipheralVMDataCollection;
        private ObservableCollection<ReusableKeyboardUserControlViewModel> _reusableKeyboardUserControlViewModelCollection;
        private bool _modalityError;
        private string _modalityErrorMessage;
        /// <summary>
        /// Starts true and is set false when a refresh finds no camera entries, so the camera
        /// picker can be disabled.
        /// </summary>
        private bool _isSelectionEnabled = true;
        /// <summary>
        /// Re-entrancy guard: a refresh requested while another is running returns at once.
        /// </summary>
        private bool _isRefreshingScannerList;
        /// <summary>
        /// Starts true and can be changed only by OnNavigatedTo. It decides between BARCODE and
        /// RFID peripherals, the parameter key in SendCode and the error text. Cameras are listed
        /// only while it is true.
        /// </summary>
        private bool _isBarcodeCapture = true;
        /// <summary>
        /// Sum of camera entries and keyboard scanner view models, set by ValidateScanners.
        /// </summary>
        private int _scannerCount;
        /// <summary>
        /// Host for the camera control, looked up by the name "captureGrid" in OnUILoaded; camera
        /// controls are added to it and cleared from it.
        /// </summary>
        private Grid grid;

        public ReusablePeipheralVMData SelectedReusablePeipheralVMData
        {
            get => _selectedReusablePeipheralVMData;
            // The order matters: StopCameraCapturing runs before SetProperty, so it still sees the
            // old entry, unsubscribes it and clears the grid. Only then is the new entry stored
            // and started. Example: switching from camera A to B stops A, then starts B. Setting
            // null stops A and starts nothing.
            set
            {
                StopCameraCapturing();
                SetProperty(ref _selectedReusablePeipheralVMData, value);
                SelectionChanged();
            }
        }

        public ObservableCollection<ReusablePeipheralVMData> ReusablePeipheralVMDataCollection
        {
            get => _reusablePeipheralVMDataCollection;
            set => SetProperty(ref _reusablePeipheralVMDataCollection, value);
        }

        public ObservableCollection<ReusableKeyboardUserControlViewModel> ReusableKeyboardUserControlViewModelCollection
        {
            get => _reusableKeyboardUserControlViewModelCollection;
            set => SetProperty(ref _reusableKeyboardUserControlViewModelCollection, value);
        }

        public bool ModalityError
        {
            get => _modalityError;
            set => SetProperty(ref _modalityError, value);
        }

        public string ModalityErrorMessage
        {
            get => _modalityErrorMessage;
            set => SetProperty(ref _modalityErrorMessage, value);
        }

        public bool IsRefreshingScannerList
        {
            get => _isRefreshingScannerList;
            set => SetProperty(ref _isRefreshingScannerList, value);
        }

        public bool IsSelectionEnabled
        {
            get => _isSelectionEnabled;
            set => SetProperty(ref _isSelectionEnabled, value);
        }

        public int ScannerCount
        {
            get => _scannerCount;
            set => SetProperty(ref _scannerCount, value);
        }

        public ICommand CancelCommand { get; set; }
        public ICommand UILoadedCommand { get; set; }
        public ICommand RefreshCommand { get; set; }

        public BarcodeRFIDCaptureUserControlViewModel(IRegionManager regionManager,IEventAggregator eventAggregator)
        {
            // Only the region manager and event aggregator are injected; the other services come
            // from the global container.
            var containerProvider = ContainerLocator.Container;
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _clientInfo = containerProvider.Resolve<ClientInfo>();
            _settings = containerProvider.Resolve<INCheckSettings>().Settings;
            _cameraService = containerProvider.Resolve<ICameraService>();
            // This subscription is removed in the finalizer.
            _cameraService.CollectionChanged += CameraDeviceCllectionChanged;
            _userIdScannerService = containerProvider.Resolve<IUserIdScannerService>();
            ReusablePeipheralVMDataCollection = new ObservableCollection<ReusablePeipheralVMData>();
            ReusableKeyboardUserControlViewModelCollection = new ObservableCollection<ReusableKeyboardUserControlViewModel>();
            RefreshCommand = new DelegateCommand(RefreshCameraList);
            CancelCommand = new DelegateCommand<object>(ReturnBack);
            UILoadedCommand = new DelegateCommand<object>(OnUILoaded);
        }

        /// <summary>
        /// Bound to RefreshCommand; it rebuilds only the camera list and leaves the keyboard
        /// scanners running.
        /// </summary>
        private void RefreshCameraList()
        {
            Log.Info("Refreshing cameras");
            RefreshScannerList(true, false);
        }

        /// <summary>
        /// Scanning starts only once the named grid is found; without it the method returns and no
        /// scanner is started.
        /// </summary>
        private void OnUILoaded(object view)
        {
            Log.Info("Capture UI loaded");
            UserControl userControl = view as UserControl;
            grid = (Grid)userControl.FindName("captureGrid");

            if (grid == null)
            {
                return;
            }

            RefreshScannerList(true, true);
        }

        /// <summary>
        /// Clears any earlier error, optionally rebuilds keyboard scanners, optionally rebuilds
        /// cameras, and then recomputes ScannerCount and the error. Any exception is logged, and
        /// the finally block always resets the guard so later refreshes can still run.
        /// </summary>
        private void RefreshScannerList(bool shouldRefreshCamera, bool shouldRefreshKeyboardScanners)
        {
            Log.Info("Refreshing scanner list");
            if (IsRefreshingScannerList)
            {
                return;
            }
            try
            {
                IsRefreshingScannerList = true;
                ModalityError = false;
                ModalityErrorMessage = string.Empty;
                if (shouldRefreshKeyboardScanners)
                {
                    UpdateReusableRFIDandBarcodeScanners();
                }

                // Cameras are rebuilt only in barcode mode; in RFID mode the camera flag has no
                // effect.
                if (_isBarcodeCapture && shouldRefreshCamera)
                {
                    // The list is cleared before the selection is nulled, but the setter still
                    // reads the old entry from its field, so the old camera is stopped and the
                    // grid is cleared.
                    ReusablePeipheralVMDataCollection.Clear();
                    SelectedReusablePeipheralVMData = null;
                    UpdateReusablePeipheralVMDataWithCameraScanners();
                }
                ValidateScanners();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                IsRefreshingScannerList = false;
            }
        }

        /// <summary>
        /// Creates at most one keyboard scanner view model that serves every matching peripheral.
        /// In barcode mode the matches are enabled BARCODE peripherals whose code lacks
        /// "BARCODE_EXT", since camera entries carry that suffix. In RFID mode the matches are
        /// enabled RFID peripherals.
        /// </summary>
        private void UpdateReusableRFIDandBarcodeScanners()
        {
            Log.Info("Updating rfid and barcode scanners");
            try
            {
                List<Peripheral> peripherals = null;

                List<IKeyboardScanner> list = _userIdScannerService.GetSources().ToList();
                if (_isBarcodeCapture)
                {
                    // Each link in the settings chain is checked, so missing registration data
                    // leaves peripherals null and no scanner is created.
                    if (_settings != null && _settings.RegistrationInfo != null && _settings.RegistrationInfo.DeviceInfo != null && _settings.RegistrationInfo.DeviceInfo.Peripherals != null)
                    {
                        peripherals = _settings.RegistrationInfo.DeviceInfo.Peripherals.Where(x => x.PeripheralType == PeripheralType.BARCODE && !x.PeripheralCode.Contains("BARCODE_EXT") && x.Status == PeripheralStatus.ENABLED).ToList();
                    }

                }
                else
                {
                    if (_settings != null && _settings.RegistrationInfo != null && _settings.RegistrationInfo.DeviceInfo != null && _settings.RegistrationInfo.DeviceInfo.Peripherals != null)
                    {
                        peripherals = _settings.RegistrationInfo.DeviceInfo.Peripherals.Where(x => x.PeripheralType == PeripheralType.RFID && x.Status == PeripheralStatus.ENABLED).ToList();
                    }

                }
                // When nothing matches, no keyboard view model is added, so ScannerCount counts
                // cameras alone.
                if (peripherals != null && peripherals.Count > 0)
                {
                    ReusableKeyboardUserControlViewModel ctr = new ReusableKeyboardUserControlViewModel(_regionManager, _eventAggregator);
                    ctr.CodeString = "Code";
                    // Submitted input comes back through AddCaptureCodeFromKeyBoard;
                    // StopBarcodeRFIDCapturing removes this handler.
                    ctr.OnUserIdSubmitEvent += AddCaptureCodeFromKeyBoard;
                    ctr.EnableEnter = true;
                    ctr.Peripherals = new List<Peripheral>();
                    foreach (Peripheral peripheral in peripherals)
                    {
                        ctr.Peripherals.Add(peripheral);
                    }
                    // The window-procedure handler is started before the view model is added to
                    // the collection, and serial scanning only after it.
                    ctr.StartWndProcHandler();
                    ReusableKeyboardUserControlViewModelCollection.Add(ctr);
                    ctr.StartSerialScanning();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Accepts input only when its peripheral code matches an enabled peripheral of the current
        /// mode, using the same filter as UpdateReusableRFIDandBarcodeScanners. Input from any
        /// other device is dropped.
        /// </summary>
        private void AddCaptureCodeFromKeyBoard(KeyboardInputWrapper wrapper, ReusableKeyboardUserControlViewModel ctr)
        {
            Log.Info("Received capture code from keyboard");
            if (wrapper.Peripheral == null)
            {
                return;
            }

            Peripheral peripheral = null;
            if (_isBarcodeCapture)
            {
                peripheral = _settings.RegistrationInfo.DeviceInfo.Peripherals.Where(x => x.PeripheralType == PeripheralType.BARCODE && !x.PeripheralCode.Contains("BARCODE_EXT") && x.Status == PeripheralStatus.ENABLED).ToList().Where(y => y.PeripheralCode == wrapper.Peripheral.PeripheralCode).FirstOrDefault();
            }
            else
            {
                peripheral = _settings.RegistrationInfo.DeviceInfo.Peripherals.Where(x => x.PeripheralType == PeripheralType.RFID && x.Status == PeripheralStatus.ENABLED).ToList().Where(y => y.PeripheralCode == wrapper.Peripheral.PeripheralCode).FirstOrDefault();
            }

            if (peripheral == null)
            {
                return;
            }

            // Stop-and-send runs on a pool thread. The stop helpers pass their work to the UI
            // dispatcher, while SendCode publishes from the pool thread. The log line below can
            // run before this task finishes.
            Task.Run(() =>
            {
                StopAllCapturing();
                SendCode(wrapper.Value);
            });
            Log.Info("Finished received capture code from keyboard");
        }

        /// <summary>
        /// The data goes under "barcodeData" in barcode mode and under "rfidData" in RFID mode.
        /// Only that one key is sent with START_ENROLL.
        /// </summary>
        private void SendCode(string data)
        {
            Log.Info("Sending captured code");
            NavigationParameters navigationParameters = new NavigationParameters();
            if (_isBarcodeCapture)
            {
                navigationParameters.Add("barcodeData", data);
            }
            else
            {
                navigationParameters.Add("rfidData", data);
            }

            _eventAggregator.GetEvent<NCheckBarcodeRFIDEnrollStateChangedEvent>()
                .Publish(new NCheckBarcodeRFIDEnrollData()
                { EnrollState = BarcodeRFIDEnrollState.START_ENROLL, Data = navigationParameters });
            Log.Info("Finished sending captured code");
        }

        /// <summary>
        /// Refreshes the camera service, then keeps only cameras whose HardwareId plus
        /// "BARCODE_EXT" equals the code of an enabled BARCODE peripheral. For example, a camera
        /// with HardwareId "X" needs a peripheral coded "XBARCODE_EXT". Cameras without such a
        /// peripheral are skipped.
        /// </summary>
        private void UpdateReusablePeipheralVMDataWithCameraScanners()
        {
            Log.Info("Updating camera scanners");
            _cameraService.RefreshSources();
            IEnumerable<IFrameSource> sources = _cameraService.GetSources();
            List<Peripheral> peripherals = null;
            try
            {
                // A failure reading settings is logged and leaves peripherals null, so the loop
                // adds no entries and selection is disabled.
                if (_settings != null && _settings.RegistrationInfo != null && _settings.RegistrationInfo.DeviceInfo != null && _settings.RegistrationInfo.DeviceInfo.Peripherals != null)
                {
                    peripherals = _settings.RegistrationInfo.DeviceInfo.Peripherals.Where(x => x.PeripheralType == PeripheralType.BARCODE && x.PeripheralCode.Contains("BARCODE_EXT") && x.Status == PeripheralStatus.ENABLED).ToList();
                }
                
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            
            foreach (IFrameSource cam in sources)
            {
                Peripheral peripheral = null;
                if (peripherals != null)
                {

                    peripheral = peripherals.Where(x => x.PeripheralCode == cam.Camera.HardwareId + "BARCODE_EXT").FirstOrDefault();
                }
                if (peripheral != null)
                {
                    // This overwrites the name on the peripheral object held in settings with the
                    // camera's name.
                    peripheral.PeripheralName = cam.Camera.Name;
                    ReusablePeipheralVMData reusablePeipheralVMData = new ReusablePeipheralVMData();
                    reusablePeipheralVMData.IsExternal = false;
                    reusablePeipheralVMData.Peripheral = peripheral;

                    ReusablePeipheralVMDataCollection.Add(reusablePeipheralVMData);
                }
            }

            if (ReusablePeipheralVMDataCollection.Count > 0)
            {
                IsSelectionEnabled = true;
                // Selecting the first entry goes through the property setter, so that camera
                // starts capturing right away.
                SelectedReusablePeipheralVMData = ReusablePeipheralVMDataCollection[0];
            }
            else
            {
                IsSelectionEnabled = false;
            }
        }

        /// <summary>
        /// Example: no cameras and one keyboard view model give a count of 1 and no error. Zero of
        /// both sets the error, with barcode or RFID text depending on the mode.
        /// </summary>
        private void ValidateScanners()
        {
            Log.Info("Validating scanners");
            ScannerCount = ReusablePeipheralVMDataCollection.Count + ReusableKeyboardUserControlViewModelCollection.Count;
            if (ScannerCount > 0)
            {
                ModalityError = false;
                ModalityErrorMessage = "";
            }
            else
            {
                ModalityError = true;
                if (_isBarcodeCapture)
                {
                    ModalityErrorMessage = Resource.ControlPanel_NoBarcode_error_Str;
                }
                else
                {
                    ModalityErrorMessage = Resource.ControlPanel_NoRFID_error_Str;
                }
            }
        }

        /// <summary>
        /// Handles only internal (non-external) entries. The camera is looked up again by the same
        /// HardwareId + "BARCODE_EXT" rule, and if it has since disappeared nothing is shown.
        /// </summary>
        private void StartScannerOnSelectionChanged()
        {
            Log.Info("Start scanner on selection change");
            if (SelectedReusablePeipheralVMData != null && !SelectedReusablePeipheralVMData.IsExternal)
            {
                _cameraService.RefreshSources();

                var camera = _cameraService.GetSources().Where(x => x.Camera.HardwareId + "BARCODE_EXT" == SelectedReusablePeipheralVMData.Peripheral.PeripheralCode).FirstOrDefault();
                if (camera == null)
                {
                    return;
                }
                // The camera view model is set up for automatic barcode detection only: no faces,
                // no manual capture, and a single barcode peripheral.
                ReusableCameraUserControlViewModel view = new ReusableCameraUserControlViewModel(_regionManager, _eventAggregator, true);
                view.AutomaticCapture = true;
                view.EnableBarcodeCapture = true;
                view.EnableDetectFaces = false;
                view.EnableDetectBarcode = true;
                view.AllowManualCapture = false;
                view.IsMultiFaceEnabled = false;
                view.Peripheral.Add(PeripheralType.BARCODE, SelectedReusablePeipheralVMData.Peripheral);
                view.OnBarcodeCapturedEvent += AddCapturedBarcodeFromCamera;
                view.OnCaptureSettingsChangedEvent += RestartCameraOnCaptureSettingsChanged;
                view.CurrentCamera = camera;

                ReusableCameraUserControl reusableCameraUserControl = new ReusableCameraUserControl();
                reusableCameraUserControl.DataContext = view;
                // Keeping the view model on the entry lets StopCameraCapturing find it later to
                // unsubscribe and stop it.
                SelectedReusablePeipheralVMData.ReusablePerihperalVM = view;

                view.StartCapturing();
                
                // Capturing starts before the control is placed in the grid.
                grid.Children.Add(reusableCameraUserControl);
            }
        }

        /// <summary>
        /// Any capture-settings change rebuilds the whole camera list, which stops the current
        /// camera and reselects the first entry.
        /// </summary>
        private void RestartCameraOnCaptureSettingsChanged(ReusableCameraUserControlViewModel obj)
        {
            RefreshCameraList();
        }

        /// <summary>
        /// Marks the camera result, then publishes the code. Unlike the keyboard path, it does not
        /// stop other capturing first. Exceptions are only logged.
        /// </summary>
        private void AddCapturedBarcodeFromCamera(string data, ReusableCameraUserControlViewModel ctrl)
        {
            Log.Info("Received capture code from camera");
            try
            {
                if (ctrl != null)
                {
                    ctrl.SetResult(true, false);
                }
                
                SendCode(data);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private void SelectionChanged()
        {
            StartScannerOnSelectionChanged();
        }

        /// <summary>
        /// Bound to CancelCommand: it stops every scanner, then publishes CANCEL_ENROLL with no
        /// data.
        /// </summary>
        private void ReturnBack(object obj)
        {
            try
            {
                StopAllCapturing();
                _eventAggregator.GetEvent<NCheckBarcodeRFIDEnrollStateChangedEvent>().Publish(new NCheckBarcodeRFIDEnrollData() { EnrollState = BarcodeRFIDEnrollState.CANCEL_ENROLL });
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // If the parameter is absent, the current mode is kept. If it is present, TryParse
            // writes false on failure, so "True" means barcode, while "yes" or an empty string
            // means RFID.
            if (navigationContext != null && navigationContext.Parameters.Count() > 0 && navigationContext.Parameters["isBarcode"] != null)
            {
                _ = bool.TryParse((string)navigationContext.Parameters["isBarcode"], out _isBarcodeCapture);
            }

        }

        /// <summary>
        /// Always true, so Prism reuses this instance on every navigation to the view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// StopAllCapturing already empties the keyboard collection. Setting the selection to null
        /// runs the camera stop path a second time for the same entry before the lists are cleared.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            StopAllCapturing();
            SelectedReusablePeipheralVMData = null;
            ReusablePeipheralVMDataCollection.Clear();
            ReusableKeyboardUserControlViewModelCollection.Clear();
        }

        /// <summary>
        /// Only Add and Remove actions trigger a refresh; Replace, Move and Reset are ignored. The
        /// camera-only refresh runs synchronously on the UI dispatcher.
        /// </summary>
        private void CameraDeviceCllectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    Application.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        RefreshScannerList(true, false);
                    }));
                    break;

                case NotifyCollectionChangedAction.Remove:
                    Application.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        RefreshScannerList(true, false);
                    }));
                    break;
            }
        }

        /// <summary>
        /// Cameras are stopped first, then keyboard and serial scanners.
        /// </summary>
        private void StopAllCapturing()
        {
            StopCameraCapturing();
            StopBarcodeRFIDCapturing();

        }

        private void StopBarcodeRFIDCapturing()
        {
            Log.Info("Stop Barcode RFID Capturing");
            Application.Current.Dispatcher.Invoke(new System.Action(() =>
            {
                // The loop walks a copy because it removes items from the collection it is
                // enumerating.
                foreach (ReusableKeyboardUserControlViewModel ctr in ReusableKeyboardUserControlViewModelCollection.ToList())
                {
                    // The handler is detached before stopping, so no input reaches
                    // AddCaptureCodeFromKeyBoard during shutdown.
                    ctr.OnUserIdSubmitEvent -= AddCaptureCodeFromKeyBoard;
                    ctr.StopCapturing();
                    ReusableKeyboardUserControlViewModelCollection.Remove(ctr);
                }
            }));

        }

        /// <summary>
        /// Only an internal barcode camera gets its handlers removed and its capture stopped. The
        /// grid is cleared whenever a selection exists, and all of this runs on the UI dispatcher.
        /// </summary>
        private void StopCameraCapturing()
        {
            Log.Info("Stopping cameras");
            Application.Current.Dispatcher.Invoke(new System.Action(() =>
            {
                if (SelectedReusablePeipheralVMData != null)
                {
                    if (SelectedReusablePeipheralVMData.Peripheral.PeripheralType == PeripheralType.BARCODE)
                    {
                        if (!SelectedReusablePeipheralVMData.IsExternal)
                        {
                            ReusableCameraUserControlViewModel ctrl = SelectedReusablePeipheralVMData.ReusablePerihperalVM as ReusableCameraUserControlViewModel;
                            if (ctrl != null)
                            {
                                ctrl.OnBarcodeCapturedEvent -= AddCapturedBarcodeFromCamera;
                                ctrl.OnCaptureSettingsChangedEvent -= RestartCameraOnCaptureSettingsChanged;
                                ctrl.StopCapturing();
                            }
                        }
                    }
                    grid.Children.Clear();
                }
            }));
        }

        /// <summary>
        /// Stops capturing only while an application object still exists, then detaches from the
        /// camera service event subscribed in the constructor.
        /// </summary>
        ~BarcodeRFIDCaptureUserControlViewModel()
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    StopAllCapturing();
                }));
            }
            _cameraService.CollectionChanged -= CameraDeviceCllectionChanged;
        }
    }
}
