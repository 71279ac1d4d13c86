/*
 * Lets a user pick a face, finger or iris capture device, hosts that device's capture control
 * inside a grid of the view, and gathers captured images with their templates until the user
 * continues or cancels. Once the view has loaded, RefreshScannerList builds the device list for
 * EnrollType and selects the first entry. The selection setter stops the old device's capture
 * before starting the new one. Capture callbacks append to three collections kept in step: images,
 * image-to-template map and raw id data. Continue hands a copy of the id data to a closing dialog
 * or to an aggregator event. Device add or remove events from the services rebuild the list on the
 * UI thread, so OnNavigatedTo must set EnrollType before the view loads.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common.UI.Domain;
using Common.UI.EventAggregators;
using Common.UI.Views;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using NCheck.Core.Service.Camera;
using NCheck.Core.Service.FP;
using NCheck.Core.Service.Fp;
using NCheck.Core.Service.Iris;
using MaterialDesignThemes.Wpf;
using System.Text;
using System.Web;

namespace Common.UI.ViewModels
{
    public class BiometricEnrollUserControlViewModel : BindableBase, INavigationAware
    {
        /// <summary>
        /// Logger for the whole class; every catch block here logs and swallows the exception
        /// instead of rethrowing.
        /// </summary>
        private static readonly ILogger Log = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IRegionManager _regionManager;
        /// <summary>
        /// Used both to build child capture view models and to publish enroll-state events from
        /// ReturnBack and ContniueImageEnrollment.
        /// </summary>
        private IEventAggregator _eventAggregator;
        private ClientInfo _clientInfo;
        private readonly Settings _settings;
        private ILicensingService _licensingService;
        private readonly ICameraService _cameraService;
        /// <summary>
        /// Only resolved when the licence is not free; otherwise it stays null, and the finalizer
        /// repeats the same licence check before unsubscribing.
        /// </summary>
        private readonly IFpScannerService _fpScannerService;
        /// <summary>
        /// Resolved under the same licence condition as the fingerprint service above.
        /// </summary>
        private readonly IIrisService _irisScannerService;

        /// <summary>
        /// Panel named "captureGrid" in the hosting view, found in OnUILoaded. It holds at most the
        /// one capture control added for the current selection, and StopAllCapturing empties it.
        /// </summary>
        private Grid grid;

        /// <summary>
        /// Displayed captures. Index i here matches index i in IdData, and DeleteItem relies on
        /// that alignment to remove the right bitmap.
        /// </summary>
        private ObservableCollection<Bitmap> _capturedImages;

        public ObservableCollection<Bitmap> CapturedImages
        {
            get { return _capturedImages; }
            set { SetProperty(ref _capturedImages, value); }
        }

        /// <summary>
        /// Maps each displayed bitmap to its template bytes. Bitmap does not override Equals, so
        /// lookups are by reference to the exact instance stored in CapturedImages.
        /// </summary>
        private Dictionary<Bitmap, byte[]> _imageTemaplateData;

        public Dictionary<Bitmap, byte[]> ImageTemaplateData
        {
            get { return _imageTemaplateData; }
            set { SetProperty(ref _imageTemaplateData, value); }
        }

        /// <summary>
        /// Raw capture records in capture order; this list, not the bitmaps, is what Continue
        /// passes on.
        /// </summary>
        private ObservableCollection<EventIdData> _idData;

        public ObservableCollection<EventIdData> IdData
        {
            get { return _idData; }
            set { SetProperty(ref _idData, value); }
        }

        private ReusablePeipheralVMData _selectedReusablePeipheralVMData;

        public ReusablePeipheralVMData SelectedReusablePeipheralVMData
        {
            get { return _selectedReusablePeipheralVMData; }
            // Order matters: capture on the previous device is stopped and its handlers detached
            // while the old value is still readable, then the new value is stored and capture
            // starts on it. Assigning null only stops.
            set { StopAllCapturing(); SetProperty(ref _selectedReusablePeipheralVMData, value); SelectionChanged(); }
        }

        private ObservableCollection<ReusablePeipheralVMData> _reusablePeipheralVMDataCollection;

        public ObservableCollection<ReusablePeipheralVMData> ReusablePeipheralVMDataCollection
        {
            get { return _reusablePeipheralVMDataCollection; }
            set { SetProperty(ref _reusablePeipheralVMDataCollection, value); }
        }

        private bool _modalityError;

        public bool ModalityError
        {
            get { return _modalityError; }
            set { SetProperty(ref _modalityError, value); }
        }

        private string _modalityErrorMessage;

        public string ModalityErrorMessage
        {
            get { return _modalityErrorMessage; }
            set { SetProperty(ref _modalityErrorMessage, value); }
        }

        /// <summary>
        /// Plain auto-property set around each capture handler; it raises no change notification.
        /// </summary>
        public bool IsProcessing { get; private set; }

        private bool _hasImages;

        public bool HasImages
        {
            get { return _hasImages; }
            set { SetProperty(ref _hasImages, value); }
        }

        private bool _isRefreshingScannerList;

        public bool IsRefreshingScannerList
        {
            get { return _isRefreshingScannerList; }
            set { SetProperty(ref _isRefreshingScannerList, value); }
        }

        /// <summary>
        /// Chooses how Continue and Cancel report back: closing the MaterialDesign DialogHost when
        /// true, or publishing NCheckBiometricEnrollStateChangedEvent when false.
        /// </summary>
        public bool IsDialog { get; set; }

        /// <summary>
        /// Turned off when a refresh finds no device at all, and back on when at least one is
        /// found.
        /// </summary>
        private bool _isSelectionEnabled = true;

        public bool IsSelectionEnabled
        {
            get { return _isSelectionEnabled; }
            set { SetProperty(ref _isSelectionEnabled, value); }
        }




        public ICommand ContinueCommand { get; set; }

        public ICommand DeleteItemCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        public ICommand RefreshCommand { get; set; }

        public ICommand UILoadedCommand { get; set; }

        /// <summary>
        /// Decides which device family RefreshScannerList lists and StartScannerOnSelectionChanged
        /// starts; set from the "enrollType" navigation parameter.
        /// </summary>
        private BiometricType _enrollType;

        public BiometricType EnrollType
        {
            get { return _enrollType; }
            set { SetProperty(ref _enrollType, value); }
        }


        /// <summary>
        /// Number of entries in the device list after the last refresh, internal and external
        /// together.
        /// </summary>
        private int _scannerCount;

        public int ScannerCount
        {
            get { return _scannerCount; }
            set { SetProperty(ref _scannerCount, value); }
        }

        public BiometricEnrollUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            try
            {
                // Services other than the two Prism ones come from the global container instead of
                // constructor parameters.
                var container = ContainerLocator.Container;

                _regionManager = regionManager;
                _eventAggregator = eventAggregator;
                _clientInfo = container.Resolve<ClientInfo>();
                _settings = container.Resolve<INCheckSettings>().Settings;
                _licensingService = container.Resolve<ILicensingService>();
                _cameraService = container.Resolve<ICameraService>();
                // Camera list changes are watched on every licence; fingerprint and iris changes
                // are watched only on paid licences below.
                _cameraService.CollectionChanged += CameraDeviceCllectionChanged;

               

                if (!_licensingService.IsFree())
                {
                    _fpScannerService = container.Resolve<IFpScannerService>();
                    _fpScannerService.CollectionChanged += FpDeviceCollectionChanged;

                    _irisScannerService = container.Resolve<IIrisService>();
                    _irisScannerService.CollectionChanged += IrisDeviceCollectionChanged;
                }


                // The three capture collections are created once here and only cleared afterwards,
                // so bindings to them stay attached across navigations.
                CapturedImages = new ObservableCollection<Bitmap>();
                ImageTemaplateData = new Dictionary<Bitmap, byte[]>();
                IdData = new ObservableCollection<EventIdData>();

                ReusablePeipheralVMDataCollection = new ObservableCollection<ReusablePeipheralVMData>();

                

                // ObservesProperty re-evaluates CanContniueImageEnrollment whenever HasImages
                // raises a change, so Continue is enabled only while at least one capture is held.
                ContinueCommand = new DelegateCommand(
                    ContniueImageEnrollment,
                    CanContniueImageEnrollment
                ).ObservesProperty(() => HasImages);

                DeleteItemCommand = new DelegateCommand<object>(DeleteItem);
                CancelCommand = new DelegateCommand<object>(ReturnBack);

                RefreshCommand = new DelegateCommand(RefreshScannerList);

                UILoadedCommand = new DelegateCommand<object>(OnUILoaded);
            }
            catch (Exception e)
            {
                // A failure part way through leaves later commands or collections unassigned; the
                // error is only logged.
                Log.Error(e);
            }
        }

        /// <summary>
        /// Bound to the view's loaded event with the view as parameter. It locates the host grid
        /// first, because both starting and stopping capture use it, and only then builds the
        /// device list.
        /// </summary>
        private void OnUILoaded(object view)
        {
            UserControl ucView = view as UserControl;
            grid = (System.Windows.Controls.Grid)ucView.FindName("captureGrid");
            if (grid == null)
            {
                // Without the named grid there is nowhere to host a capture control, so no device
                // list is built.
                return;
            }
            RefreshScannerList();
        }

        private void SelectionChanged()
        {
            // Called from the selection setter after the new value is stored.
            StartScannerOnSelectionChanged();
        }

        /// <summary>
        /// Detaches this class's capture handler from the current device's view model and stops it,
        /// so a late capture from a device no longer shown cannot add images. The branch is picked
        /// from the peripheral's own type and IsExternal flag. It ends by removing the hosted
        /// control. Nothing happens when there is no selection.
        /// </summary>
        private void StopAllCapturing()
        {
            if (SelectedReusablePeipheralVMData != null)
            {

                if (SelectedReusablePeipheralVMData.Peripheral.PeripheralType == PeripheralType.FACE)
                {
                    if (!SelectedReusablePeipheralVMData.IsExternal)
                    {

                        // A cast that fails, as before any control was created for this entry,
                        // just skips the stop.
                        var w = SelectedReusablePeipheralVMData.ReusablePerihperalVM as ReusableCameraUserControlViewModel;

                        if (w != null)
                        {
                            w.OnImageCapturedEvent -= AddCapturedFaceImage;
                            // Only the built-in camera view model has this second subscription to
                            // undo.
                            w.OnCaptureSettingsChangedEvent -= RestartCameraOnCaptureSettingsChanged;
                            w.StopCapturing();
                        }
                    }
                    else
                    {

                        // External devices of every type share one view model class and one
                        // capture handler.
                        var extdevicevm = SelectedReusablePeipheralVMData.ReusablePerihperalVM as ReusableExternalPeripheralUserControlViewModel;

                        if (extdevicevm != null)
                        {
                            extdevicevm.OnImageCapturedEvent -= AddExternalPeripheralCapturedModality;
                            extdevicevm.StopCapturing();
                        }

                    }
                }

                if (SelectedReusablePeipheralVMData.Peripheral.PeripheralType == PeripheralType.FINGER)
                {
                    if (!SelectedReusablePeipheralVMData.IsExternal)
                    {

                    var w = SelectedReusablePeipheralVMData.ReusablePerihperalVM as ReusableFingerUserControlViewModel;
                    if (w != null)
                    {
                        w.OnImageCapturedEvent -= AddCapturedFingerImage;
                        w.StopCapturing();
                    }
                    }
                    else
                    {

                        var extdevicevm = SelectedReusablePeipheralVMData.ReusablePerihperalVM as ReusableExternalPeripheralUserControlViewModel;

                        if (extdevicevm != null)
                        {
                            extdevicevm.OnImageCapturedEvent -= AddExternalPeripheralCapturedModality;
                            extdevicevm.StopCapturing();
                        }

                    }
                }

                if (SelectedReusablePeipheralVMData.Peripheral.PeripheralType == PeripheralType.IRIS)
                {
                    if (!SelectedReusablePeipheralVMData.IsExternal)
                    {
                        var w = SelectedReusablePeipheralVMData.ReusablePerihperalVM as ReusableIrisUserControlViewModel;

                        if (w != null)
                        {
                            w.OnImageCapturedEvent -= AddCapturedIrisImage;
                            w.StopCapturing();
                        }
                    }
                    else
                    {
                        var extdevicevm = SelectedReusablePeipheralVMData.ReusablePerihperalVM as ReusableExternalPeripheralUserControlViewModel;

                        if (extdevicevm != null)
                        {
                            extdevicevm.OnImageCapturedEvent -= AddExternalPeripheralCapturedModality;
                            extdevicevm.StopCapturing();
                        }
                    }
                }
                // Removes the previous capture view so the next selection starts from an empty
                // grid.
                grid.Children.Clear();
            }




        }
        /// <summary>
        /// Builds and starts the capture control for the current selection, choosing the branch
        /// from EnrollType. For internal devices it re-queries the service and matches the
        /// selection's PeripheralCode, encoded exactly as the list builder did. If no live device
        /// matches, for example because it was unplugged after listing, it returns without adding a
        /// control and the grid stays empty. External entries go to ExternalScannerSelected.
        /// </summary>
        private void StartScannerOnSelectionChanged()
        {
            if (SelectedReusablePeipheralVMData != null)
            {
                if (EnrollType == BiometricType.FACE)
                {
                    if (!SelectedReusablePeipheralVMData.IsExternal)
                    {
                        // Sources are refreshed so a camera attached or detached since the list
                        // was built is found or missed correctly.
                        _cameraService.RefreshSources();
                        // Camera codes are the raw hardware id, with no encoding, matching
                        // UpdateReusablePeipheralVMDataWithCameraScanners.
                        var currentCam = _cameraService.GetSources().Where(x => x.Camera.HardwareId == SelectedReusablePeipheralVMData.Peripheral.PeripheralCode).FirstOrDefault();

                        if (currentCam == null)
                        {
                            return;
                        }

                        // Configured for manual capture of a single detected face; the third
                        // constructor argument is passed through as shown.
                        ReusableCameraUserControlViewModel ctrlModel = new ReusableCameraUserControlViewModel(_regionManager, _eventAggregator, true);
                        ctrlModel.AllowManualCapture = true;
                        ctrlModel.AutomaticCapture = false;
                        ctrlModel.EnableCameraCapture = true;
                        ctrlModel.EnableDetectFaces = true;
                        ctrlModel.IsMultiFaceEnabled = false;

                        ctrlModel.Peripheral.Add(PeripheralType.FACE, SelectedReusablePeipheralVMData.Peripheral);
                        ctrlModel.OnImageCapturedEvent += AddCapturedFaceImage;
                        ctrlModel.OnCaptureSettingsChangedEvent += RestartCameraOnCaptureSettingsChanged;

                        ctrlModel.CurrentCamera = currentCam;
                        // Flags the camera wrapper for enrollment capture before capture starts.
                        ctrlModel.CurrentCamera.Camera.isCaptureForEnroll = true;

                        Common.UI.Views.ReusableCameraUserControl ctrl = new Views.ReusableCameraUserControl();
                        ctrl.DataContext = ctrlModel;

                        // Stored on the entry so StopAllCapturing can later cast it back and
                        // detach the handlers added here.
                        SelectedReusablePeipheralVMData.ReusablePerihperalVM = ctrlModel;

                        // Capture starts before the view enters the grid, and both happen after
                        // the handlers are attached, so no early capture event is missed.
                        ctrlModel.StartCapturing();
                        grid.Children.Add(ctrl);
                    }
                    else
                    {
                        ExternalScannerSelected(SelectedReusablePeipheralVMData.Peripheral);
                    }

                }
                else if (EnrollType == BiometricType.FINGER)
                {
                    if (!SelectedReusablePeipheralVMData.IsExternal)
                    {
                        _fpScannerService.RefreshSources();
                        // Fingerprint codes are Base64 of the UTF-8 hardware id, the same form the
                        // list builder stores. For example, a hardware id "AB" gives bytes 0x41
                        // 0x42, which encode to "QUI=".
                        var currentFpScanner = _fpScannerService.GetSources()
                    .Where(x => Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(x.HardwareId)) == SelectedReusablePeipheralVMData.Peripheral.PeripheralCode).FirstOrDefault();

                        if (currentFpScanner == null)
                        {
                            return;
                        }

                        ReusableFingerUserControlViewModel ctrlModel = new ReusableFingerUserControlViewModel(_regionManager, _eventAggregator);
                        ctrlModel.OnImageCapturedEvent += AddCapturedFingerImage;
                        ctrlModel.CurrentFinger = currentFpScanner;

                        Common.UI.Views.ReusableFingerUserControl ctrl = new Views.ReusableFingerUserControl();
                        ctrl.DataContext = ctrlModel;

                        SelectedReusablePeipheralVMData.ReusablePerihperalVM = ctrlModel;

                        // Set on the scanner wrapper only after it has been assigned to the view
                        // model.
                        ctrlModel.CurrentFinger.isCaptureForEnroll = true;

                        ctrlModel.StartCapturing();
                        grid.Children.Add(ctrl);
                    }
                    else
                    {
                        ExternalScannerSelected(SelectedReusablePeipheralVMData.Peripheral);
                    }
                }
                else if (EnrollType == BiometricType.IRIS)
                {

                    if (!SelectedReusablePeipheralVMData.IsExternal)
                    {

                        _irisScannerService.RefreshSources();
                        // Same Base64-of-UTF-8 comparison as the fingerprint branch, matching
                        // UpdateReusablePeipheralVMDataWithIrisScanners.
                        var currentIrisScanner = _irisScannerService.GetSources()
                    .Where(x => Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(x.HardwareId)) == SelectedReusablePeipheralVMData.Peripheral.PeripheralCode).FirstOrDefault();

                        if (currentIrisScanner == null)
                        {
                            return;
                        }

                        ReusableIrisUserControlViewModel ctrlModel = new ReusableIrisUserControlViewModel(_regionManager, _eventAggregator);
                        ctrlModel.OnImageCapturedEvent += AddCapturedIrisImage;


                        Common.UI.Views.ReusableIrisUserControl ctrl = new Views.ReusableIrisUserControl();
                        ctrl.DataContext = ctrlModel;

                        SelectedReusablePeipheralVMData.ReusablePerihperalVM = ctrlModel;
                        // The iris view model receives the whole Peripheral object, not only the
                        // scanner wrapper.
                        ctrlModel.Peripheral = SelectedReusablePeipheralVMData.Peripheral;
                        ctrlModel.CurrentIris = currentIrisScanner;

                        ctrlModel.CurrentIris.isCaptureForEnroll = true;

                        ctrlModel.StartCapturing();
                        grid.Children.Add(ctrl);
                    }
                    else
                    {
                        ExternalScannerSelected(SelectedReusablePeipheralVMData.Peripheral);
                    }
                }
            }

        }

        /// <summary>
        /// Starts an external device chosen from the list. It looks the device up again among the
        /// configured external sources of the same type by raw hardware id, with no Base64 step,
        /// because UpdateExternalSources stores that id as is. If the device is gone it returns
        /// without adding a control.
        /// </summary>
        private void ExternalScannerSelected(Peripheral peripheral)
        {
            ExternalCaptureDeviceWrapper extr = GetAvailableExternalCaptureSources(peripheral.PeripheralType).FirstOrDefault(x => x.HardwareId == peripheral.PeripheralCode);

            if (extr == null)
            {
                return;
            }

            ReusableExternalPeripheralUserControlViewModel ctrlModel = new ReusableExternalPeripheralUserControlViewModel(_regionManager, _eventAggregator);
            // Marks the external capture as an enrollment capture and enables modality detection
            // with manual, not automatic, capture.
            ctrlModel.IsForEnroll = true;

            ctrlModel.OnImageCapturedEvent += AddExternalPeripheralCapturedModality;

            ctrlModel.CurrentScanner = extr;
            ctrlModel.EnableDetectModalities = true;
            ctrlModel.AllowManualCapture = true;
            ctrlModel.AutomaticCapture = false;

            ReusableExternalPeripheralUserControl ctrl = new ReusableExternalPeripheralUserControl();
            ctrl.DataContext = ctrlModel;

            SelectedReusablePeipheralVMData.ReusablePerihperalVM = ctrlModel;

            ctrlModel.StartCapturing();
            grid.Children.Add(ctrl);
        }

        /// <summary>
        /// A change to the camera's capture settings rebuilds the whole device list, which stops
        /// and restarts capture through the selection setter.
        /// </summary>
        private void RestartCameraOnCaptureSettingsChanged(ReusableCameraUserControlViewModel obj)
        {
            RefreshScannerList();
        }

        /// <summary>
        /// Accepts every record in an iris result, not only the first, adding one bitmap, template
        /// entry and id record for each, in the same order in all three collections. The finally
        /// block always reports back to the sending control, even when decoding failed, with the
        /// arguments shown.
        /// </summary>
        private void AddCapturedIrisImage(BiometricResultEventArgs eventArgs, ReusableIrisUserControlViewModel ctrl)
        {
            try
            {
                IsProcessing = true;
                foreach(EventIdData e in eventArgs.EventIdData)
                {
                    Bitmap bm;
                    // The pixels are copied into a new Bitmap inside the using block, because an
                    // image loaded with Image.FromStream needs its stream kept open, and the copy
                    // does not.
                    using (System.Drawing.Image img = System.Drawing.Image.FromStream(new MemoryStream(e.RawData)))
                    {
                        bm = new Bitmap(img);
                    }
                    CapturedImages.Add(bm);
                    ImageTemaplateData.Add(bm, e.TemplateData);
                    IdData.Add(e);
                }

                // Set even when the result held no records, which keeps Continue enabled with
                // nothing newly added.
                HasImages = true;
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            finally
            {
                IsProcessing = false;
                if (ctrl != null)
                {
                    ctrl.SetResult(true, true);
                }
            }
        }

        /// <summary>
        /// Only the first record of a face result is used; an empty record list throws, which is
        /// logged, and the control still gets its result. The compliance values are not read here.
        /// </summary>
        private void AddCapturedFaceImage(BiometricResultEventArgs eventArgs, ReusableCameraUserControlViewModel ctrl, List<ComplianceValue> complienceValues)
        {
            try
            {

                IsProcessing = true;
                Bitmap  bm =  null;
                using (System.IO.MemoryStream ms = new MemoryStream(eventArgs.EventIdData[0].RawData))
                using (System.Drawing.Image img = System.Drawing.Image.FromStream(ms))
                {
                    bm = new System.Drawing.Bitmap(img);
                }
                // The two bound collections are changed on the UI thread through the dispatcher,
                // while the template map, which is not bound, is written on the calling thread.
                Application.Current.Dispatcher.Invoke(() => {
                    CapturedImages.Add(bm);
                    IdData.Add(eventArgs.EventIdData[0]);
                });

                ImageTemaplateData.Add(bm, eventArgs.EventIdData[0].TemplateData);
                HasImages = true;
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            finally
            {
                IsProcessing = false;
                if (ctrl != null)
                {
                    ctrl.SetResult(true, false);
                }
            }
        }

        /// <summary>
        /// Same flow as the face handler without dispatching: only the first record of the
        /// fingerprint result is decoded and stored.
        /// </summary>
        private void AddCapturedFingerImage(BiometricResultEventArgs eventArgs, ReusableFingerUserControlViewModel ctrl)
        {

            try
            {
                IsProcessing = true;
                Bitmap bm = null;
                using (System.IO.MemoryStream ms = new MemoryStream(eventArgs.EventIdData[0].RawData))
                using (System.Drawing.Image img = System.Drawing.Image.FromStream(ms))
                {
                    bm = new System.Drawing.Bitmap(img);
                }
                CapturedImages.Add(bm);
                ImageTemaplateData.Add(bm, eventArgs.EventIdData[0].TemplateData);
                IdData.Add(eventArgs.EventIdData[0]);
                HasImages = true;
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            finally
            {
                IsProcessing = false;
                if (ctrl != null)
                {
                    ctrl.SetResult(true, false);
                }
            }
        }

        /// <summary>
        /// Handles external devices of any type, storing every record in the result. HasImages is
        /// set inside the loop, so an empty result leaves it unchanged.
        /// </summary>
        private void AddExternalPeripheralCapturedModality(BiometricResultEventArgs eventArgs, ReusableExternalPeripheralUserControlViewModel ctr)
        {
            try
            {
                IsProcessing = true;
                foreach (EventIdData e in eventArgs.EventIdData)
                {
                    Bitmap bm = null;
                    using (System.IO.MemoryStream ms = new MemoryStream(e.RawData))
                    using (System.Drawing.Image img = System.Drawing.Image.FromStream(ms))
                    {
                        bm = new System.Drawing.Bitmap(img);
                    }
                    CapturedImages.Add(bm);
                    ImageTemaplateData.Add(bm, e.TemplateData);
                    IdData.Add(e);
                    HasImages = true;
                }

            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            finally
            {
                IsProcessing = false;
                if (ctr != null)
                {
                    ctr.SetResult(true, false);
                }
            }
        }

        /// <summary>
        /// On collection, capture is stopped on the UI thread when an application still exists, and
        /// the service subscriptions made in the constructor are removed.
        /// </summary>
        ~BiometricEnrollUserControlViewModel()
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    StopAllCapturing();

                });
            }

            _cameraService.CollectionChanged -= CameraDeviceCllectionChanged;

            // Mirrors the constructor: these two services were only subscribed when the licence is
            // not free.
            if (!_licensingService.IsFree())
            {
                _fpScannerService.CollectionChanged -= FpDeviceCollectionChanged;
                _irisScannerService.CollectionChanged -= IrisDeviceCollectionChanged;
            }

        }

        /// <summary>
        /// Rebuilds the device list on the UI thread when an iris scanner is added or removed.
        /// Other collection actions such as Reset, Replace or Move are ignored.
        /// </summary>
        private void IrisDeviceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        RefreshScannerList();
                    });
                    break;
                case NotifyCollectionChangedAction.Remove:
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        RefreshScannerList();
                    });
                    break;
            }
        }

        /// <summary>
        /// Same handling for fingerprint scanner changes: only Add and Remove trigger a rebuild.
        /// </summary>
        private void FpDeviceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        RefreshScannerList();
                    });
                    break;
                case NotifyCollectionChangedAction.Remove:
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        RefreshScannerList();
                    });
                    break;
            }
        }

        /// <summary>
        /// Same handling for camera changes: only Add and Remove trigger a rebuild.
        /// </summary>
        private void CameraDeviceCllectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        RefreshScannerList();
                    });
                    break;
                case NotifyCollectionChangedAction.Remove:
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        RefreshScannerList();
                    });
                    break;
            }
        }


        /// <summary>
        /// Cancel: stops capture first so no capture lands after leaving, then closes the dialog
        /// with no result or publishes CANCEL_ENROLL. Captured data is left as is here;
        /// OnNavigatedTo clears it on the next visit.
        /// </summary>
        private void ReturnBack(object obj)
        {
            try
            {
                StopAllCapturing();
                if (IsDialog)
                {
                    DialogHost.CloseDialogCommand.Execute(null, null);
                }
                else
                {
                    _eventAggregator
                   .GetEvent<NCheckBiometricEnrollStateChangedEvent>()
                   .Publish(new NCheckBiometricEnrollData { EnrollState = BiometircEnrollState.CANCEL_ENROLL });
                }

            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }
        private bool CanContniueImageEnrollment()
        {
            return HasImages;
        }
        /// <summary>
        /// Continue: stops capture, then passes a copy of IdData made with ToList, so later clears
        /// of IdData do not empty what was handed out. In dialog mode the copy becomes the dialog
        /// result; otherwise it travels as the "biometricData" navigation parameter of a
        /// START_ENROLL event.
        /// </summary>
        private void ContniueImageEnrollment()
        {
            try
            {
                StopAllCapturing();
                if (IsDialog)
                {
                    DialogHost.CloseDialogCommand.Execute(IdData.ToList(), null);
                }
                else
                { 
                    NavigationParameters navigationParameters = new NavigationParameters();

                    navigationParameters.Add("biometricData", IdData.ToList());

                    _eventAggregator
                    .GetEvent<NCheckBiometricEnrollStateChangedEvent>()
                    .Publish(new NCheckBiometricEnrollData { EnrollState = BiometircEnrollState.START_ENROLL, Data = navigationParameters });
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        /// <summary>
        /// Removes one capture using its id record. It finds the record's index in IdData and
        /// removes the bitmap at the same index from CapturedImages and from the template map, then
        /// disposes it. For example, with records [a, b, c], deleting b uses index 1. Arguments
        /// that are not EventIdData, or not present, are ignored.
        /// </summary>
        private void DeleteItem(object obj)
        {
            try
            {
                EventIdData eventIdData = obj as EventIdData;
                if (eventIdData != null && IdData.Contains(eventIdData))
                {
                    int index = IdData.IndexOf(eventIdData);
                    // Guards against the image list being shorter than IdData; in that case only
                    // the id record is removed.
                    if (index < CapturedImages.Count)
                    {
                        Bitmap bitmap = CapturedImages[index];
                        ImageTemaplateData.Remove(bitmap);
                        CapturedImages.RemoveAt(index);
                        bitmap.Dispose();
                    }
                    IdData.Remove(eventIdData);
                    // Recomputed from the remaining records, which also updates whether Continue
                    // can run.
                    HasImages = IdData.Count > 0;
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }

        }

        /// <summary>
        /// Rebuilds the device list for EnrollType. Clearing the list and nulling the selection
        /// stops any running capture first. Each builder then selects the first entry, which starts
        /// capture, or raises the not-detected message. The IsRefreshingScannerList flag drops,
        /// rather than queues, calls that arrive while a rebuild is running, such as device events
        /// raised during it.
        /// </summary>
        private void RefreshScannerList()
        {
            if (IsRefreshingScannerList)
            {
                return;
            }

            IsRefreshingScannerList = true;

            ModalityError = false;
            ModalityErrorMessage = string.Empty;

            ReusablePeipheralVMDataCollection.Clear();
            // Assigning null goes through the selection setter, so the current device is stopped
            // and its control removed before the list is refilled.
            SelectedReusablePeipheralVMData = null;

            try
            {
                if (EnrollType == BiometricType.FACE)
                {
                    UpdateReusablePeipheralVMDataWithCameraScanners();
                }
                else if (EnrollType == BiometricType.FINGER)
                {
                    UpdateReusablePeipheralVMDataWithFingerScanners();
                }
                else if (EnrollType == BiometricType.IRIS)
                {
                    UpdateReusablePeipheralVMDataWithIrisScanners();
                }

            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            finally
            {
                // Reset in finally so an exception in a builder cannot block every later refresh.
                IsRefreshingScannerList = false;
            }

        }

        /// <summary>
        /// Lists built-in iris scanners from a fresh query, followed by configured external iris
        /// devices. Codes are Base64 of the UTF-8 hardware id, the form
        /// StartScannerOnSelectionChanged compares against. The first entry is then selected, which
        /// starts capture; an empty list disables selection and shows the iris not-detected
        /// message.
        /// </summary>
        private void UpdateReusablePeipheralVMDataWithIrisScanners()
        {
            _irisScannerService.RefreshSources();
            foreach (var scanner in _irisScannerService.GetSources())
            {


                ReusablePeipheralVMData reusablePeipheralVMData = new ReusablePeipheralVMData
                {
                    IsExternal = false,
                    Peripheral = new Peripheral
                    {
                        PeripheralType = PeripheralType.IRIS,
                        PeripheralName = scanner.Name,
                        PeripheralCode = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(scanner.HardwareId))
                    }
                };
                ReusablePeipheralVMDataCollection.Add(reusablePeipheralVMData);
            }

            // External devices go after built-in ones, so a built-in scanner is preferred as the
            // default selection.
            UpdateExternalSources(PeripheralType.IRIS);

            if (ReusablePeipheralVMDataCollection.Count > 0)
            {
                IsSelectionEnabled = true;
                SelectedReusablePeipheralVMData = ReusablePeipheralVMDataCollection[0];
            }
            else
            {
                IsSelectionEnabled = false;
                ModalityErrorMessage = Resource.IrisScannerNotDetecting_Str;
                ModalityError = true;
            }
            ScannerCount = ReusablePeipheralVMDataCollection.Count;
        }

        /// <summary>
        /// Appends one external entry per configured external device of the given type, keeping the
        /// raw hardware id as the code.
        /// </summary>
        private void UpdateExternalSources(PeripheralType pType)
        {
            foreach (ExternalCaptureDeviceWrapper d in GetAvailableExternalCaptureSources(pType))
            {
                ReusablePeipheralVMData reusablePeipheralVMData = new ReusablePeipheralVMData
                {
                    IsExternal = true,
                    Peripheral = new Peripheral
                    {
                        PeripheralType = pType,
                        PeripheralName = d.Name,
                        PeripheralCode = d.HardwareId
                    }
                };

                ReusablePeipheralVMDataCollection.Add(reusablePeipheralVMData);
            }
        }

        /// <summary>
        /// Fingerprint counterpart of the iris builder: built-in scanners with Base64-encoded
        /// codes, then external ones, then default selection or the fingerprint not-detected
        /// message.
        /// </summary>
        private void UpdateReusablePeipheralVMDataWithFingerScanners()
        {
            _fpScannerService.RefreshSources();

            foreach (var scanner in _fpScannerService.GetSources())
            {
                ReusablePeipheralVMData reusablePeipheralVMData = new ReusablePeipheralVMData
                {
                    IsExternal = false,
                    Peripheral = new Peripheral
                    {
                        PeripheralType = PeripheralType.FINGER,
                        PeripheralName = scanner.Name,
                        PeripheralCode = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(scanner.HardwareId))
                    }
                };

                ReusablePeipheralVMDataCollection.Add(reusablePeipheralVMData);
            }

            UpdateExternalSources(PeripheralType.FINGER);

            if (ReusablePeipheralVMDataCollection.Count > 0)
            {
                IsSelectionEnabled = true;
                SelectedReusablePeipheralVMData = ReusablePeipheralVMDataCollection[0];
            }
            else
            {
                IsSelectionEnabled = false;
                ModalityErrorMessage = Resource.FingerScannerNotDetecting_Str;
                ModalityError = true;
            }
            ScannerCount = ReusablePeipheralVMDataCollection.Count;
        }

        /// <summary>
        /// Lists cameras, reusing the Peripheral stored in the registration settings when a
        /// registered face peripheral has the camera's hardware id as its code. Otherwise it builds
        /// a new Peripheral from the camera's name and raw id. External face devices follow, then
        /// the first entry is selected or the camera not-detected message is raised.
        /// </summary>
        private void UpdateReusablePeipheralVMDataWithCameraScanners()
        {
            _cameraService.RefreshSources();
            var allCams = _cameraService.GetSources();

            List<Peripheral> cameraAssociatedWithPeripherals = null;

            // A failure while reading the settings is only logged; every camera then gets a
            // freshly built Peripheral.
            try
            {
                if (_settings != null && _settings.RegistrationInfo != null && _settings.RegistrationInfo.DeviceInfo != null && _settings.RegistrationInfo.DeviceInfo.Peripherals != null)
                {
                    cameraAssociatedWithPeripherals = _settings.RegistrationInfo.DeviceInfo.Peripherals.Where(x => x.PeripheralType == PeripheralType.FACE).ToList();
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }

            foreach (var cam in allCams)
            {
                Peripheral peripheral = null;

                if (cameraAssociatedWithPeripherals != null)
                {
                    peripheral = cameraAssociatedWithPeripherals.Where(x => x.PeripheralCode == cam.Camera.HardwareId).FirstOrDefault();
                }


                if (peripheral == null)
                {
                    peripheral = new Peripheral
                    {
                        PeripheralName = cam.Camera.Name,
                        PeripheralType = PeripheralType.FACE,
                        PeripheralCode = cam.Camera.HardwareId
                    };
                }

                ReusablePeipheralVMData reusablePeipheralVMData = new ReusablePeipheralVMData
                {
                    IsExternal = false,
                    Peripheral = peripheral
                };
                ReusablePeipheralVMDataCollection.Add(reusablePeipheralVMData);
            }

            UpdateExternalSources(PeripheralType.FACE);

            if (ReusablePeipheralVMDataCollection.Count > 0)
            {
                IsSelectionEnabled = true;
                SelectedReusablePeipheralVMData = ReusablePeipheralVMDataCollection[0];
            }
            else
            {
                IsSelectionEnabled = false;
                ModalityErrorMessage = Resource.CameraNotDetecting_Str;
                ModalityError = true;
            }
            ScannerCount = ReusablePeipheralVMDataCollection.Count;
        }

        /// <summary>
        /// Reads "enrollType" case-insensitively into EnrollType and resets all captured data. If
        /// parsing fails, TryParse overwrites the variable with the enum's zero value, so the FACE
        /// initializer does not survive. A value that is not a string becomes null through the as
        /// cast and fails the same way.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext != null && navigationContext.Parameters.Count() > 0 && navigationContext.Parameters["enrollType"] != null)
            {
                BiometricType biometricType = BiometricType.FACE;
                Enum.TryParse(navigationContext.Parameters["enrollType"] as String, true, out biometricType);
                EnrollType = biometricType;
            }

            // Captures from an earlier visit are dropped each time the view is navigated to,
            // whether or not a type was passed.
            CapturedImages.Clear();
            ImageTemaplateData.Clear();
            IdData.Clear();
            HasImages = false;
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Always true, so Prism reuses this instance for every navigation to the view instead
            // of creating a new one.
            return true;
        }

        /// <summary>
        /// Leaving the view stops capture and clears the selection, so the device is released while
        /// the view is not shown.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            StopAllCapturing();

            SelectedReusablePeipheralVMData = null;
        }


        /// <summary>
        /// Returns the configured external devices whose type equals pType. The list is empty when
        /// the ExternalScanner setting is blank or whitespace, or when no instances are returned
        /// for it.
        /// </summary>
        private IList<ExternalCaptureDeviceWrapper> GetAvailableExternalCaptureSources(PeripheralType pType)
        {
            IList<ExternalCaptureDeviceWrapper> externalCaptureDeviceWrappers = new List<ExternalCaptureDeviceWrapper>();
            if (!String.IsNullOrWhiteSpace(_settings.ExternalScanner))
            {
                var extscanner = ExternalCaptureDeviceWrapper.GetDeviceInstances(_settings.ExternalScanner);
                if (extscanner != null)
                {
                    foreach (ExternalCaptureDeviceWrapper d in extscanner)
                    {
                        if (pType == d.PeripheralType)
                        {
                            externalCaptureDeviceWrappers.Add(d);
                        }
                    }
                }
            }
            return externalCaptureDeviceWrappers;
        }
    }
}
