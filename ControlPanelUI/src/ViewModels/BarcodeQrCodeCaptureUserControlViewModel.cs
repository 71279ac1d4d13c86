/*
 * Shows one live camera preview for reading a barcode or QR code and passes the decoded text back
 * through an enrollment-state event. Camera discovery flows from the camera service into
 * CameraList, and RefreshCameraList builds one ReusableCameraUserControlViewModel for the selected
 * camera when none exists, subscribing to its barcode and settings events. A decoded code lands in
 * CapturedCode, which enables Continue. Continue or Cancel stops capture and publishes a Data or
 * Cancelled state. Device add/remove notifications, camera switching and capture-settings changes
 * all route back through RefreshCameraList, and navigation attaches and detaches the device
 * subscription.
 */
using Common.UI.EventAggregators;
using Common.UI.ViewModels;
using NCheck.Core;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using NCheck.Core.Service.Camera;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ControlPanelUI.ViewModels
{
    public class BarcodeQrCodeCaptureUserControlViewModel : BindableBase, INavigationAware
    {
        #region Logging
        /// <summary>
        /// The logger is keyed to the declaring type, found through reflection at static
        /// initialization.
        /// </summary>
        private static readonly ILogger Log = LoggerManager.GetLogger(
                        System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region Private

        readonly IRegionManager _regionManager;
        IEventAggregator _eventAggregator;
        ClientInfo _clientInfo;
        readonly Settings _settings;
        readonly ICameraService _cameraService;
        /// <summary>
        /// This code adds a control only when the collection is empty, which is why other methods
        /// work on index 0 alone.
        /// </summary>
        ObservableCollection<ReusableCameraUserControlViewModel> reusableCameraCollection;
        /// <summary>
        /// Set from CameraList using _currentCameraIndex during a refresh, and reset to null when
        /// capture stops.
        /// </summary>
        IFrameSource _currentCamera;
        /// <summary>
        /// Re-entrancy guard for RefreshCameraList, also exposed for binding.
        /// </summary>
        bool _isRefreshing;
        bool _cameraError;
        string _cameraErrorMessage;
        /// <summary>
        /// Copied from CameraList.Count after each refresh so that SwitchCameraCommand, which
        /// observes this property, re-evaluates when the number of cameras changes.
        /// </summary>
        int _cameraCount;
        string _capturedCode;
        private bool _isPreviewing;
        private bool _isProcessing;
        /// <summary>
        /// Set only from the navigation parameter. When true, a captured code triggers Continue
        /// immediately.
        /// </summary>
        bool _isVisitorRegistration;
        #endregion

        #region Public
        public ObservableCollection<ReusableCameraUserControlViewModel> ReusableCameraCollection
        {
            get { return reusableCameraCollection; }
            set { SetProperty(ref reusableCameraCollection, value); }
        }
        /// <summary>
        /// Filled and emptied in place by refresh logic and never reassigned after construction.
        /// </summary>
        public ObservableCollection<IFrameSource> CameraList { get; set; }

        public IFrameSource CurrentCamera
        {
            get { return _currentCamera; }
            set { SetProperty(ref _currentCamera, value); }
        }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { SetProperty(ref _isRefreshing, value); }
        }

        public bool CameraError
        {
            get { return _cameraError; }
            set { SetProperty(ref _cameraError, value); }
        }

        public string CameraErrorMessage
        {
            get { return _cameraErrorMessage; }
            set { SetProperty(ref _cameraErrorMessage, value); }
        }

        public int CameraCount
        {
            get { return _cameraCount; }
            set { SetProperty(ref _cameraCount, value); }
        }

        public string CapturedCode
        {
            get { return _capturedCode; }
            set { SetProperty(ref _capturedCode, value); }
        }

        public bool IsPreviewing
        {
            get { return _isPreviewing; }
            set { SetProperty(ref _isPreviewing, value); }
        }
        public bool IsProcessing
        {
            get { return _isProcessing; }
            set { SetProperty(ref _isProcessing, value); }
        }
        #endregion

        public ICommand ContinueCommand { get; set; }

        public ICommand ClearCapturedCodeCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        public ICommand RefreshCommand { get; set; }
        public ICommand SwitchCameraCommand { get; set; }
        public ICommand CameraSettingsCommand { get; set; }

        /// <summary>
        /// Position in CameraList of the camera to open. It survives refreshes, wraps around in
        /// SwitchCamera, and is reset to 0 when it falls past the end of the list.
        /// </summary>
        private int _currentCameraIndex = 0;

        public BarcodeQrCodeCaptureUserControlViewModel(IRegionManager regionManager,
                                                         IEventAggregator eventAggregator)
        {
            // Services come from the static container locator rather than constructor injection.
            IContainerProvider container = ContainerLocator.Container;
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _clientInfo = container.Resolve<ClientInfo>();
            _settings = container.Resolve<INCheckSettings>().Settings;
            _cameraService = container.Resolve<ICameraService>();
            // OnNavigatedTo removes and re-adds this same handler, so it ends up attached only
            // once.
            _cameraService.CollectionChanged += CameraDeviceCllectionChanged;
            CameraList = new ObservableCollection<IFrameSource>();
            CurrentCamera = null;

            ReusableCameraCollection = new ObservableCollection<ReusableCameraUserControlViewModel>();
            // ObservesProperty makes Continue re-check CanContniue whenever CapturedCode changes.
            ContinueCommand = new DelegateCommand(Continue, CanContniue).ObservesProperty(()=> CapturedCode);
            ClearCapturedCodeCommand = new DelegateCommand(ClearCapturedCode);
            CancelCommand = new DelegateCommand<object>(ReturnBack);
            RefreshCommand = new DelegateCommand(RefreshCameras);
            // Switching is re-evaluated whenever the error flag or the camera count changes.
            SwitchCameraCommand = new DelegateCommand(SwitchCamera, CanSwitchCamera).ObservesProperty(() => CameraError).ObservesProperty(()=> CameraCount);
        }

        /// <summary>
        /// Reconciles CameraList with the service's sources by HardwareId, then makes sure a
        /// capture control runs for the current camera. It returns false if a refresh is already
        /// running or an exception occurs, and true otherwise.
        /// </summary>
        private bool RefreshCameraList()
        {
            // Skips the call when it arrives during another refresh, such as a device
            // notification, instead of running two refreshes at once.
            if (IsRefreshing)
                return false;
            IsRefreshing = true;
            CameraError = false;
            CameraErrorMessage = string.Empty;
            try
            {
                _cameraService.RefreshSources();
                var sourceList = _cameraService.GetSources();
                // Example: if CameraList holds A and B and the service reports A and C, then C is
                // new and B is removed.
                var newCamList = sourceList.Where(x => !CameraList.Any(y => x.HardwareId == y.HardwareId)).ToList();
                var remCamList = CameraList.Where(x => !sourceList.Any(y => y.HardwareId == x.HardwareId)).ToList();
                // Holds registered camera peripherals whose code contains "BARCODE_EXT". A failed
                // lookup is logged and leaves this null, so the refresh still goes on.
                List<Peripheral> barcodePeriph = null;
                try
                {
                    if (_settings != null)
                        if (_settings.RegistrationInfo != null)
                            if (_settings.RegistrationInfo.DeviceInfo != null)
                                if (_settings.RegistrationInfo.DeviceInfo.Peripherals != null)
                                    barcodePeriph = _settings.RegistrationInfo.DeviceInfo.Peripherals.
                                                              Where(x => x.PeripheralType == PeripheralType.Camera && x.PeripheralCode.Contains("BARCODE_EXT")).ToList();
                }
                catch (Exception ex) {
                    Log.Error(ex);
                }
                foreach (var cam in newCamList)
                {
                    CameraList.Add(cam);
                }

                foreach (var remCam in remCamList)
                {
                    // A control showing a camera that has disappeared is unsubscribed and stopped
                    // before it is removed, so no further barcode events reach this view model.
                    var crtl = ReusableCameraCollection.Where(x => x.CurrentCamera.HardwareId == remCam.HardwareId).FirstOrDefault();
                    if (crtl != null)
                    {
                        crtl.OnBarcodeCapturedEvent -= AddCapturedBarcode;
                        crtl.OnCaptureSettingsChangedEvent -= RestartCameraOnCaptureSettingsChanged;
                        crtl.StopCapturing();
                        ReusableCameraCollection.Remove(crtl);
                    }
                    CameraList.Remove(remCam);
                }

                if (CameraList.Count > 0)
                {
                    // An existing preview is kept as it is, even when new cameras have been added.
                    if (ReusableCameraCollection.Count < 1)
                    {
                        // Example: with the index at 2 and only two cameras left, the index falls
                        // back to 0.
                        if (_currentCameraIndex < CameraList.Count)
                        {
                            CurrentCamera = CameraList.ElementAt(_currentCameraIndex);
                        }
                        else
                        {
                            _currentCameraIndex = 0;
                            CurrentCamera = CameraList.ElementAt(_currentCameraIndex);
                        }

                        Peripheral periph = null;
                        if (barcodePeriph != null)
                            periph = barcodePeriph.Where(x => x.PeripheralCode == CurrentCamera.Camera.HardwareId + "BARCODE_EXT").FirstOrDefault();
                        if (periph == null)
                            periph = new Peripheral { PeripheralName = CurrentCamera.Camera.Name };

                        // Configures automatic barcode detection only, with no face detection and
                        // no manual capture. The events are hooked up before capture starts so
                        // that early results are not lost.
                        var crtl = new ReusableCameraUserControlViewModel(_regionManager, _eventAggregator, true);
                        crtl.AutomaticCapture = true;
                        crtl.EnableBarcodeCapture = true;
                        crtl.EnableDetectFaces = false;
                        crtl.EnableDetectBarcode = true;
                        crtl.AllowManualCapture = false;
                        crtl.IsMultiFaceEnabled = false;
                        crtl.Peripheral.Add(PeripheralType.Camera, periph);
                        crtl.OnBarcodeCapturedEvent += AddCapturedBarcode;
                        crtl.OnCaptureSettingsChangedEvent += RestartCameraOnCaptureSettingsChanged;
                        crtl.CurrentCamera = CurrentCamera;
                        crtl.StartCapturing();
                        ReusableCameraCollection.Add(crtl);
                    }
                }
                else
                {
                    // With no cameras, the error flag also disables SwitchCameraCommand.
                    CameraErrorMessage = Resource.CameraNotDetecting_Str;
                    CameraError = true;
                }
                CameraCount = CameraList.Count;

                return true;
            }
            catch (Exception ex)
            {
                // The exception message is shown to the user and the guard is still cleared in
                // finally.
                Log.Error(ex);
                CameraErrorMessage = ex.Message;
                CameraError = true;
                return false;
            }
            finally
            {
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// Any capture-settings change rebuilds both the camera list and the control from scratch.
        /// </summary>
        private void RestartCameraOnCaptureSettingsChanged(ReusableCameraUserControlViewModel obj)
        {
            RefreshCameras();
        }

        private void ClearCapturedCode()
        {
            CapturedCode = "";
        }

        /// <summary>
        /// Switching needs more than one camera and no current error.
        /// </summary>
        private bool CanSwitchCamera()
        {
            return !CameraError && CameraCount > 1;
        }

        /// <summary>
        /// Tears down the active control, advances the index cyclically and refreshes. CameraList
        /// is left intact, so the diff finds nothing, the control collection is empty, and a new
        /// control opens at the new index. Example: with three cameras, index 2 wraps to 0.
        /// </summary>
        private void SwitchCamera()
        {
            if (ReusableCameraCollection != null)
            {
                if (ReusableCameraCollection.Count > 0)
                {
                    ReusableCameraCollection[0].OnBarcodeCapturedEvent -= AddCapturedBarcode;
                    ReusableCameraCollection[0].OnCaptureSettingsChangedEvent -= RestartCameraOnCaptureSettingsChanged;
                    ReusableCameraCollection[0].StopCapturing();
                    ReusableCameraCollection.Clear();
                }
            }
            if (_currentCameraIndex < CameraList.Count - 1)
            {
                ++_currentCameraIndex;
            }
            else
            {
                _currentCameraIndex = 0;
            }

            Refresh();
        }


        /// <summary>
        /// Unsubscribes and stops every control but leaves them in the collection. IsPreviewing is
        /// cleared even if stopping throws.
        /// </summary>
        private void StopCapturing()
        {
            try
            {
                if (ReusableCameraCollection != null)
                {
                    foreach(var ctrl in ReusableCameraCollection)
                    {
                        ctrl.OnBarcodeCapturedEvent -= AddCapturedBarcode;
                        ctrl.OnCaptureSettingsChangedEvent -= RestartCameraOnCaptureSettingsChanged;
                        ctrl.StopCapturing();
                    }
                }

                CurrentCamera = null;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                IsPreviewing = false;
            }
        }

        private void ReturnBack(object obj)
        {
            try
            {
                // Capture is stopped before the Cancelled state is published, so the camera is
                // released first.
                StopCapturing();
                _eventAggregator.GetEvent<NCheckBiometricEnrollStateChangedEvent>().Publish(new NCheckBiometricEnrollData { EnrollState =  BiometircEnrollState.Cancelled});
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Publishes the captured code under the "code" key after capture has stopped.
        /// </summary>
        private void Continue()
        {
            try
            {
                StopCapturing();

                NavigationParameters param = new NavigationParameters();
                param.Add("code", CapturedCode);
                _eventAggregator.GetEvent<NCheckBiometricEnrollStateChangedEvent>().Publish(new NCheckBiometricEnrollData { EnrollState =  BiometircEnrollState.Data, Data = param});
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private bool CanContniue()
        {
            return !string.IsNullOrEmpty(CapturedCode);
        }


        /// <summary>
        /// Stores the decoded text and acknowledges it to the sending control through
        /// SetResult(true). IsProcessing is set and cleared within this same call.
        /// </summary>
        private void AddCapturedBarcode(string barcode, ReusableCameraUserControlViewModel ctrl)
        {
            try
            {
                IsProcessing = true;
                CapturedCode = barcode;
            }
            catch (Exception ex) {
                Log.Error(ex);
            }
            finally
            {
                IsProcessing = false;
                if (ctrl != null)
                    ctrl.SetResult(true);
                // In visitor registration the first captured code is submitted without waiting for
                // the user.
                if (_isVisitorRegistration)
                    Continue();
            }
        }

        /// <summary>
        /// Unlike SwitchCamera, this also clears CameraList, so every source is treated as new and
        /// the control is rebuilt at the current index.
        /// </summary>
        private void RefreshCameras()
        {

            if (ReusableCameraCollection != null)
            {
                if (ReusableCameraCollection.Count > 0)
                {
                    ReusableCameraCollection[0].OnBarcodeCapturedEvent -= AddCapturedBarcode;
                    ReusableCameraCollection[0].OnCaptureSettingsChangedEvent -= RestartCameraOnCaptureSettingsChanged;
                    ReusableCameraCollection[0].StopCapturing();
                    ReusableCameraCollection.Clear();
                }
            }
            CameraList.Clear();
            Refresh();
        }

        /// <summary>
        /// Device changes are marshalled to the UI thread because both collections are bound to the
        /// view. Actions other than Add and Remove are ignored.
        /// </summary>
        private void CameraDeviceCllectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    Application.Current.Dispatcher.Invoke(() => 
                    {
                        Refresh();
                    });
                    break;

                case NotifyCollectionChangedAction.Remove:
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Refresh();
                    });
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// The success flag is discarded, since errors are already reflected in CameraError and
        /// CameraErrorMessage.
        /// </summary>
        private void Refresh()
        {
            var result = RefreshCameraList();
        }
        

        #region INavigationAware
        /// <summary>
        /// Prism reuses this same instance for every navigation to this view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Releases the camera and stops device notifications while the view is not shown.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            StopCapturing();
            ReusableCameraCollection.Clear();
            _cameraService.CollectionChanged -= CameraDeviceCllectionChanged;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Removing before adding keeps one subscription, whether or not the constructor or an
            // earlier visit already attached it.
            _cameraService.CollectionChanged -= CameraDeviceCllectionChanged;
            _cameraService.CollectionChanged += CameraDeviceCllectionChanged;
            _isVisitorRegistration = false;
            // Visitor mode is turned on only when the "visitorRegsitration" parameter equals the
            // string "true". A missing parameter or any other value leaves it off.
            if(navigationContext != null)
                if(navigationContext.Parameters.Count() > 0)
                    if (navigationContext.Parameters["visitorRegsitration"] !=null)
                        if ((string)navigationContext.Parameters["visitorRegsitration"] == "true")
                            _isVisitorRegistration = true;
            // Clears any code from an earlier visit so that Continue starts disabled.
            CapturedCode = "";


            var result = RefreshCameraList();
        }
        #endregion

        /// <summary>
        /// As a last resort, stops capture and detaches from the camera service when the instance
        /// is collected.
        /// </summary>
        ~BarcodeQrCodeCaptureUserControlViewModel()
        {
            StopCapturing();
            _cameraService.CollectionChanged -= CameraDeviceCllectionChanged;
        }
    }
}
