/*
 * Face enrollment view model: it lists the cameras that the camera service detects, pairs each
 * with a FACE peripheral, runs one capture control on the selected camera and collects the face
 * bitmaps it captures. RefreshCameraList is the hub. It rebuilds both lists and clears the
 * selection, then sets a new selection, whose setter stops any running control and starts a new
 * one. Device add or remove events, camera switching and capture setting changes all end in that
 * refresh. Continue and Cancel stop capture and publish an NCheckBiometricEnrollStateChangedEvent.
 * Navigating in clears images and resubscribes to device changes; navigating out stops capture and
 * unsubscribes.
 */
using CefSharp;
using Common.UI;
using Common.UI.Domain;
using Common.UI.EventAggregators;
using Common.UI.ViewModels;
using Common.UI.Views;
using NCheck.Core;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using NCheck.Core.Service.Camera;
using NCheck.Core.Util;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Input;
using System.Windows.Media;

namespace ControPanelLiteUI.ViewModels
{
    public class FaceEnrollUserControlViewModel : BindableBase, INavigationAware
    {
        private static readonly ILogger Log = LoggerManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #region Properties

        /// <summary>
        /// Position in ReusablePeipheralVMDataCollection that a refresh selects. SwitchCamera
        /// advances it with wraparound, and a refresh resets it to 0 when it is past the end of the
        /// rebuilt list.
        /// </summary>
        private int _currentCameraIndex = 0;
        private bool _isProcessing;
        public bool IsProcessing
        {
            get { return _isProcessing; }
            set { SetProperty(ref _isProcessing, value); }
        }

        private bool _cameraError;
        public bool CameraError
        {
            get { return _cameraError; }
            set { SetProperty(ref _cameraError, value); }
        }

        private string _cameraErrorMessage;
        public string CameraErrorMessage
        {
            get { return _cameraErrorMessage; }
            set { SetProperty(ref _cameraErrorMessage, value); }
        }

        private bool _isPreviewing;
        public bool IsPreviewing
        {
            get { return _isPreviewing; }
            set { SetProperty(ref _isPreviewing, value); }
        }

        private bool _hasImages;
        public bool HasImages
        {
            get { return _hasImages; }
            set { SetProperty(ref _hasImages, value); }
        }

        /// <summary>
        /// Guard against re-entering RefreshCameraList, because setting the selection inside a
        /// refresh starts a camera, and the capture control's settings-changed callback calls
        /// refresh again.
        /// </summary>
        private bool _isRefreshing;
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { SetProperty(ref _isRefreshing, value); }
        }

        /// <summary>
        /// Backed by _isSelectionEnabled in the Fields region, which starts as true; a refresh sets
        /// it to false when no camera is found.
        /// </summary>
        public bool IsSelectionEnabled
        {
            get { return _isSelectionEnabled; }
            set { SetProperty(ref _isSelectionEnabled, value); }
        }

        public ObservableCollection<IFrameSource> CameraList { get; set; }
        private IFrameSource _currentCamera;
        public IFrameSource CurrentCamera
        {
            get { return _currentCamera; }
            set { SetProperty(ref _currentCamera, value); }
        }

        private int _cameraCount;
        public int CameraCount
        {
            get { return _cameraCount; }
            set { SetProperty(ref _cameraCount, value); }
        }


        private ObservableCollection<ReusableCameraUserControlViewModel> reusableCameraCollection;
        public ObservableCollection<ReusableCameraUserControlViewModel> ReusableCameraCollection
        {
            get { return reusableCameraCollection; }
            set { SetProperty(ref reusableCameraCollection, value); }
        }

        private ReusablePeipheralVMData _selectedReusablePeipheralVMData;
        public ReusablePeipheralVMData SelectedReusablePeipheralVMData
        {
            get { return _selectedReusablePeipheralVMData; }
            // SelectionChanged runs even when SetProperty reports no change, so reassigning the
            // same item restarts that camera.
            set { SetProperty(ref _selectedReusablePeipheralVMData, value); SelectionChanged(); }
        }

        private ObservableCollection<ReusablePeipheralVMData> _reusablePeipheralVMDataCollection;
        public ObservableCollection<ReusablePeipheralVMData> ReusablePeipheralVMDataCollection
        {
            get { return _reusablePeipheralVMDataCollection; }
            set { SetProperty(ref _reusablePeipheralVMDataCollection, value); }
        }

        /// <summary>
        /// Each bitmap is a decoded copy made in AddCapturedImage; DeleteItem removes entries, and
        /// Continue hands on a list copy of this collection.
        /// </summary>
        private ObservableCollection<System.Drawing.Bitmap> _capturedImages;
        public ObservableCollection<System.Drawing.Bitmap> CapturedImages
        {
            get { return _capturedImages; }
            set { SetProperty(ref _capturedImages, value); }
        }

        public ICommand ContinueCommand { get; set; }
        public ICommand DeleteItemCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand RefreshCommand { get; set; }
        public ICommand SwitchCameraCommand { get; set; }
        public ICommand CameraSettingsCommand { get; set; }
        #endregion

        #region Fields
        private readonly IRegionManager _regionManager;
        private IEventAggregator _eventAggregator;
        private bool _isSelectionEnabled = true;
        private readonly NCheck.Core.Model.Settings _settings;
        private readonly ICameraService _cameraService;
        #endregion

        #region Constructors
        /// <summary>
        /// Settings and the camera service come from ContainerLocator rather than the constructor
        /// parameters. Any exception is only logged, so construction ends with whatever fields were
        /// assigned before the throw.
        /// </summary>
        public FaceEnrollUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            try
            {
                var container = ContainerLocator.Container;
                _regionManager = regionManager;
                _eventAggregator = eventAggregator;

                _settings = container.Resolve<INCheckSettings>().Settings;
                _cameraService = container.Resolve<ICameraService>();
                // OnNavigatedTo removes this handler before adding it again, so the subscription
                // made here is not doubled.
                _cameraService.CollectionChanged += CameraDeviceCllectionChanged;

                CapturedImages = new ObservableCollection<System.Drawing.Bitmap>();
                CameraList = new ObservableCollection<IFrameSource>();
                CurrentCamera = null;
                ReusableCameraCollection = new ObservableCollection<ReusableCameraUserControlViewModel>();

                ReusablePeipheralVMDataCollection = new ObservableCollection<ReusablePeipheralVMData>();

                // ObservesProperty makes the command re-query CanContniueImageEnrollment whenever
                // HasImages raises PropertyChanged.
                ContinueCommand = new DelegateCommand(ContniueImageEnrollment, CanContniueImageEnrollment)
                    .ObservesProperty(() => HasImages);
                DeleteItemCommand = new DelegateCommand<object>(DeleteItem);
                CancelCommand = new DelegateCommand<object>(ReturnBack);
                RefreshCommand = new DelegateCommand(RefreshCameraList);
                CameraSettingsCommand = new DelegateCommand(ShowCameraSettings, CanShowCameraSettings)
                    .ObservesProperty(() => CameraError)
                    .ObservesProperty(() => CurrentCamera);
                SwitchCameraCommand = new DelegateCommand(SwitchCamera, CanSwitchCamera)
                    .ObservesProperty(() => CameraError)
                    .ObservesProperty(() => CameraCount);

            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private void SelectionChanged()
        {
            StartCameraOnSelectionChanged();
        }

        /// <summary>
        /// Finds a camera whose HardwareId equals the selected peripheral's PeripheralCode. If none
        /// matches, it returns after StopAllCapturing with nothing capturing and CurrentCamera
        /// null. Entries marked IsExternal start nothing, and every entry a refresh builds has
        /// IsExternal false.
        /// </summary>
        private void StartCameraOnSelectionChanged()
        {
            if (SelectedReusablePeipheralVMData != null)
            {
                StopAllCapturing();
                if (!SelectedReusablePeipheralVMData.IsExternal)
                {
                    _cameraService.RefreshSources();
                    var cam = _cameraService.GetSources().Where(x => x.Camera.HardwareId == SelectedReusablePeipheralVMData.Peripheral.PeripheralCode).FirstOrDefault();
                    if (cam == null)
                        return;

                    // Configures manual capture of a single face with face detection on. Handlers
                    // are attached before StartCapturing so the first capture reaches
                    // AddCapturedImage.
                    var ctrl = new ReusableCameraUserControlViewModel(_regionManager, _eventAggregator, false);
                    ctrl.AutomaticCapture = false;
                    ctrl.EnableCameraCapture = true;
                    ctrl.AllowManualCapture = true;
                    ctrl.IsMultiFaceEnabled = false;
                    ctrl.Peripheral.Add(PeripheralType.FACE, SelectedReusablePeipheralVMData.Peripheral);
                    ctrl.OnImageCapturedEvent += AddCapturedImage;
                    ctrl.OnCaptureSettingsChangedEvent += RestartCameraOnCaptureSettingsChanged;
                    ctrl.CurrentCamera = cam;
                    ctrl.EnableDetectFaces = true;
                    ctrl.StartCapturing();
                    ReusableCameraCollection.Add(ctrl);
                    // Set after the control is added, so CameraSettingsCommand, which observes
                    // CurrentCamera, only enables once ReusableCameraCollection[0] exists.
                    CurrentCamera = cam;
                }
            }
        }

        private void RestartCameraOnCaptureSettingsChanged(ReusableCameraUserControlViewModel obj)
        {
            RefreshCameraList();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Detaches both handlers before stopping each control, so a stopped control no longer adds
        /// images or triggers refreshes. The collection is then emptied and CurrentCamera cleared.
        /// </summary>
        private void StopAllCapturing()
        {
            if (ReusableCameraCollection != null && ReusableCameraCollection.Count > 0)
            {
                foreach (var ctrl in ReusableCameraCollection)
                {
                    ctrl.OnImageCapturedEvent -= AddCapturedImage;
                    ctrl.OnCaptureSettingsChangedEvent -= RestartCameraOnCaptureSettingsChanged;
                    ctrl.StopCapturing();
                }
            }
            CurrentCamera = null;
            ReusableCameraCollection.Clear();
        }

        /// <summary>
        /// Both actions run RefreshCameraList through Dispatcher.Invoke, so the bound collections
        /// change on the UI thread. Replace, Move and Reset actions are ignored.
        /// </summary>
        private void CameraDeviceCllectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            RefreshCameraList();
                        });
                        break;
                    }
                case NotifyCollectionChangedAction.Remove:
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            RefreshCameraList();
                        });
                        break;
                    }
            }
        }

        /// <summary>
        /// Switching needs at least two cameras, since with one the index would wrap back to the
        /// same entry.
        /// </summary>
        private bool CanSwitchCamera()
        {
            return !CameraError && CameraCount > 1;
        }
        /// <summary>
        /// Stops only the first control, then advances the index and lets the refresh select and
        /// start the camera at it. Example: with CameraList.Count of 2 and index 1, 1 &gt;= 1
        /// resets it to 0; with index 0 it becomes 1.
        /// </summary>
        private void SwitchCamera()
        {
            if (ReusableCameraCollection != null && ReusableCameraCollection.Count > 0)
            {
                var ctrl = ReusableCameraCollection[0];
                ctrl.OnImageCapturedEvent -= AddCapturedImage;
                ctrl.OnCaptureSettingsChangedEvent -= RestartCameraOnCaptureSettingsChanged;
                ctrl.StopCapturing();
                ReusableCameraCollection.Clear();
            }
            if (_currentCameraIndex >= CameraList.Count - 1)
            {
                _currentCameraIndex = 0;
            }
            else
            {
                _currentCameraIndex++;
            }
            RefreshCameraList();
        }

        private bool CanShowCameraSettings()
        {
            return !CameraError && CurrentCamera != null;
        }

        /// <summary>
        /// Opens the capture settings dialog in the "RootDialog" host, bound to a view model built
        /// from the first capture control. The awaited result is not used: settings are applied in
        /// CaptureSettingsClosingEventHandler.
        /// </summary>
        private async void ShowCameraSettings()
        {
            try
            {
                var ctrl = new CaptureSettingsUserControl();
                var vm = new CaptureSettingsUserControlViewModel(ReusableCameraCollection[0]);
                ctrl.DataContext = vm;
                var dialogresult = await MaterialDesignThemes.Wpf.DialogHost.Show(ctrl, "RootDialog", CaptureSettingsClosingEventHandler);

            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Acts only when the dialog closes with a CaptureSettingsUserControlViewModel as its
        /// parameter and the new settings differ from the stored ones by Equals. In that case it
        /// stores them in the shared settings, stops the current control and refreshes, so capture
        /// restarts under the new settings. Any other close leaves everything unchanged.
        /// </summary>
        private void CaptureSettingsClosingEventHandler(object sender, MaterialDesignThemes.Wpf.DialogClosingEventArgs eventArgs)
        {
            try
            {
                if (eventArgs != null)
                {
                    if (eventArgs.Parameter != null)
                    {
                        var vm = eventArgs.Parameter as CaptureSettingsUserControlViewModel;
                        if (vm != null)
                        {
                            var newCaptureSetting = vm.GetCaptureSettings();
                            var oldCaptureetting = _settings.CaptureSettings;
                            if (!newCaptureSetting.Equals(oldCaptureetting))
                            {
                                _settings.CaptureSettings = newCaptureSetting;
                                ReusableCameraCollection[0].StopCapturing();
                                RefreshCameraList();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }


        /// <summary>
        /// Capture is stopped before CANCEL_ENROLL is published, so the camera is released before a
        /// listener switches views.
        /// </summary>
        private void ReturnBack(object obj)
        {
            try
            {
                StopAllCapturing();
                _eventAggregator.GetEvent<NCheckBiometricEnrollStateChangedEvent>().Publish(new NCheckBiometricEnrollData() { EnrollState = BiometircEnrollState.CANCEL_ENROLL });
            }
            catch (Exception checkinEx)
            {
                Log.Error(checkinEx);
            }
        }

        /// <summary>
        /// The command parameter must be one of the captured Bitmaps; other objects are ignored.
        /// Recomputing HasImages disables Continue when the last image is deleted.
        /// </summary>
        private void DeleteItem(object obj)
        {
            try
            {
                if (obj is System.Drawing.Bitmap imFace)
                {
                    CapturedImages.Remove(imFace);
                    HasImages = CapturedImages.Count > 0;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Stops capture, then publishes START_ENROLL with the images under the "faceImages" key.
        /// ToList passes a new list, so the CapturedImages.Clear in a later OnNavigatedTo does not
        /// empty it, although the Bitmap objects are shared.
        /// </summary>
        private void ContniueImageEnrollment()
        {
            try
            {
                StopAllCapturing();
                NavigationParameters parameters = new NavigationParameters();
                parameters.Add("faceImages", CapturedImages.ToList());
                _eventAggregator.GetEvent<NCheckBiometricEnrollStateChangedEvent>().Publish(new NCheckBiometricEnrollData() { EnrollState = BiometircEnrollState.START_ENROLL, Data = parameters });
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private bool CanContniueImageEnrollment()
        {
            return HasImages;
        }

        private bool CanCaptureImage()
        {
            return IsPreviewing;
        }

        /// <summary>
        /// Only the first EventIdData entry is decoded. Copying into a new Bitmap inside the using
        /// blocks detaches the image from the stream, which GDI+ otherwise needs open for an image
        /// loaded by Image.FromStream.
        /// </summary>
        private void AddCapturedImage(NCheck.Core.Model.BiometricResultEventArgs eventArgs, ReusableCameraUserControlViewModel ctrl, List<ComplianceValue> complienceValues)
        {
            try
            {
                IsProcessing = true;
                System.Drawing.Bitmap image;
                using (var ms = new MemoryStream(eventArgs.EventIdData[0].RawData))
                using (var decoded = System.Drawing.Image.FromStream(ms))
                {
                    image = new System.Drawing.Bitmap(decoded);
                }
                CapturedImages.Add(image);
                HasImages = true;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                // The finally block reports SetResult(true, false) to the control even when
                // decoding threw, and clears IsProcessing either way.
                IsProcessing = false;
                if (ctrl != null)
                {
                    ctrl.SetResult(true, false);
                }
            }
        }


        /// <summary>
        /// The finalizer does not run on the UI thread, so StopAllCapturing is queued with
        /// InvokeAsync and only while an Application exists. Unsubscribing here releases the camera
        /// service's reference to the handler.
        /// </summary>
        ~FaceEnrollUserControlViewModel()
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    StopAllCapturing();
                });
            }
            _cameraService.CollectionChanged -= CameraDeviceCllectionChanged;
        }

        /// <summary>
        /// Each visit starts with no images. The remove-then-add keeps exactly one device-change
        /// subscription, and the refresh starts the camera at the remembered index.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            CapturedImages.Clear();
            HasImages = false;
            _cameraService.CollectionChanged -= CameraDeviceCllectionChanged;
            _cameraService.CollectionChanged += CameraDeviceCllectionChanged;
            RefreshCameraList();
        }

        /// <summary>
        /// Returning true lets Prism reuse this instance for every navigation to the view, so
        /// _currentCameraIndex survives between visits.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// StopAllCapturing already clears ReusableCameraCollection; unsubscribing stops device
        /// changes from restarting a camera while the view is away.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            StopAllCapturing();
            ReusableCameraCollection.Clear();
            _cameraService.CollectionChanged -= CameraDeviceCllectionChanged;
        }

        /// <summary>
        /// Rebuilds CameraList and one ReusablePeipheralVMData per camera, then selects an entry,
        /// which starts its camera. With no cameras it sets CameraError and the not-detected
        /// message instead. CameraCount is assigned last, which re-evaluates SwitchCameraCommand.
        /// Exceptions are logged, and the finally block clears IsRefreshing so later refreshes are
        /// not blocked.
        /// </summary>
        private void RefreshCameraList()
        {
            if (IsRefreshing)
                return;
            IsRefreshing = true;
            CameraError = false;
            CameraErrorMessage = string.Empty;
            CameraList.Clear();
            ReusablePeipheralVMDataCollection.Clear();

            // StartCameraOnSelectionChanged ignores null, so this does not stop the running
            // control; it is stopped when the new selection is set below.
            SelectedReusablePeipheralVMData = null;
            try
            {
                _cameraService.RefreshSources();

                var cameraList = _cameraService.GetSources();
                List<Peripheral> peripheralMapList = null;
                // A separate try lets a failure reading registration settings still list the
                // cameras, each then getting a synthesized peripheral.
                try
                {
                    if (_settings != null && _settings.RegistrationInfo != null && _settings.RegistrationInfo.DeviceInfo != null && _settings.RegistrationInfo.DeviceInfo.Peripherals != null)
                    {
                        // Only FACE peripherals registered for this device are candidates for
                        // matching cameras.
                        peripheralMapList = _settings.RegistrationInfo.DeviceInfo.Peripherals.Where(x => x.PeripheralType == PeripheralType.FACE).ToList();
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }

                foreach (var cam in cameraList)
                {
                    CameraList.Add(cam);
                }
                foreach (var cam in CameraList)
                {
                    Peripheral peripheral = null;
                    if (peripheralMapList != null)
                    {
                        // A camera is matched when its HardwareId equals a registered
                        // PeripheralCode; otherwise a peripheral is built from the camera's name
                        // and HardwareId. Example: two cameras with one registered yields one
                        // registered peripheral and one synthesized one.
                        peripheral = peripheralMapList.Where(x => x.PeripheralCode == cam.Camera.HardwareId).FirstOrDefault();
                        if (peripheral == null)
                        {
                            peripheral = new Peripheral() { PeripheralName = cam.Camera.Name, PeripheralType = PeripheralType.FACE, PeripheralCode = cam.Camera.HardwareId };
                        }
                    }
                    else
                    {
                        peripheral = new Peripheral() { PeripheralName = cam.Camera.Name, PeripheralType = PeripheralType.FACE, PeripheralCode = cam.Camera.HardwareId };
                    }
                    ReusablePeipheralVMData vMData = new ReusablePeipheralVMData();
                    vMData.IsExternal = false;
                    vMData.Peripheral = peripheral;
                    ReusablePeipheralVMDataCollection.Add(vMData);
                }

                if (CameraList.Count > 0)
                {
                    IsSelectionEnabled = true;
                    // Keeps the index valid after a device is removed. Example: index 2 with only
                    // one camera left resets to 0, so the first camera is selected.
                    if (_currentCameraIndex >= ReusablePeipheralVMDataCollection.Count)
                        _currentCameraIndex = 0;
                    SelectedReusablePeipheralVMData = ReusablePeipheralVMDataCollection[_currentCameraIndex];
                }
                else
                {
                    IsSelectionEnabled = false;
                    CameraErrorMessage = NCheck.Core.Resources.Resource.CameraNotDetecting_Str;
                    CameraError = true;
                }
                CameraCount = CameraList.Count;

            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                IsRefreshing = false;
            }

        }
        #endregion
    }
}
