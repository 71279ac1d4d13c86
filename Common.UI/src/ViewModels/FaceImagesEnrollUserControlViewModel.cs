/*
 * Drives a face-enrollment dialog: it shows one live camera preview, collects accepted face
 * captures as bitmaps with their biometric templates, and lets the user delete captures, switch
 * cameras, refresh or cancel. The constructor resolves settings, camera and matching services from
 * the Prism container, subscribes to camera device changes and calls Refresh. Refresh rebuilds
 * CameraList and, when no preview exists yet, creates a single ReusableCameraUserControlViewModel
 * for the camera at the stored index. Captures come back through AddCapturedImage, which checks
 * non-visitor captures against the matching service before storing them. StopCapturing detaches
 * handlers and the device subscription, and OnNavigatedTo subscribes again and restarts the
 * existing preview.
 */
using Common.UI.ViewModels;
using NCheck.Core;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using NCheck.Core.Service.Camera;
using NCheck.Core.Util;
using Neurotec.Biometrics;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace Common.UI.ViewModels
{
    public class FaceImagesEnrollUserControlViewModel : BindableBase
    {
        #region Card Visibility flags
        /// <summary>
        /// True only while AddCapturedImage is running; its finally block clears it even when
        /// processing throws.
        /// </summary>
        private bool _isProcessing;

        public bool IsProcessing
        {
            get { return _isProcessing; }
            set { SetProperty(ref _isProcessing, value); }
        }

        private bool _isVisitorRegistration;

        public bool IsVisitorRegistration
        {
            get { return _isVisitorRegistration; }
            set { SetProperty(ref _isVisitorRegistration, value); }
        }

        /// <summary>
        /// The sizes are strings so that layout values such as "Auto" can be bound, as visitor mode
        /// does for CameraViewHeight; visitor mode also shrinks 400x600 to 200x400.
        /// </summary>
        private string _minHeight = "400";

        public string MinHeight
        {
            get { return _minHeight; }
            set { SetProperty(ref _minHeight, value); }
        }

        private string _cameraViewHeight = "480";

        public string CameraViewHeight
        {
            get { return _cameraViewHeight; }
            set { SetProperty(ref _cameraViewHeight, value); }
        }

        private string _minWidth = "600";

        public string MinWidth
        {
            get { return _minWidth; }
            set { SetProperty(ref _minWidth, value); }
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

        /// <summary>
        /// Only ever set to false here, in the finally block of StopCapturing.
        /// </summary>
        private bool _isPreviewing;

        public bool IsPreviewing
        {
            get { return _isPreviewing; }
            set { SetProperty(ref _isPreviewing, value); }
        }

        /// <summary>
        /// Set to true when a capture is accepted and recomputed from CapturedImages.Count when one
        /// is deleted.
        /// </summary>
        private bool _hasImages;

        public bool HasImages
        {
            get { return _hasImages; }
            set { SetProperty(ref _hasImages, value); }
        }

        /// <summary>
        /// Reentry guard for RefreshCameraList; a call made while a refresh is running returns
        /// false without doing anything.
        /// </summary>
        private bool _isRefreshing;

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { SetProperty(ref _isRefreshing, value); }
        }

        #endregion

        /// <summary>
        /// Mirrors the camera service's sources, matched by HardwareId. The insertion order defines
        /// the index that the stored CurrentFaceCameraIndex setting refers to.
        /// </summary>
        public ObservableCollection<IFrameSource> CameraList { get; set; }

        private IFrameSource _currentCamera;

        public IFrameSource CurrentCamera
        {
            get { return _currentCamera; }
            set { SetProperty(ref _currentCamera, value); }
        }

        /// <summary>
        /// Written at the end of each successful RefreshCameraList. SwitchCameraCommand observes
        /// it, so the command is enabled only when more than one camera exists.
        /// </summary>
        private int _cameraCount;

        public int CameraCount
        {
            get { return _cameraCount; }
            set { SetProperty(ref _cameraCount, value); }
        }

        /// <summary>
        /// Holds at most one preview, because RefreshCameraList creates one only when the
        /// collection is empty. For that reason other methods work on element 0.
        /// </summary>
        private ObservableCollection<ReusableCameraUserControlViewModel> reusableCameraCollection;

        public ObservableCollection<ReusableCameraUserControlViewModel> ReusableCameraCollection
        {
            get { return reusableCameraCollection; }
            set { SetProperty(ref reusableCameraCollection, value); }
        }
        /// <summary>
        /// Maps each accepted Bitmap instance, the same object placed in CapturedImages, to the
        /// template bytes from the same capture. DeleteItem relies on this to remove both entries
        /// together.
        /// </summary>
        private Dictionary<Bitmap, byte[]> _imageTemaplateData;

        public Dictionary<Bitmap, byte[]> ImageTemaplateData
        {
            get { return _imageTemaplateData; }
            set { SetProperty(ref _imageTemaplateData, value); }
        }


        private ObservableCollection<Bitmap> _capturedImages;

        public ObservableCollection<Bitmap> CapturedImages
        {
            get { return _capturedImages; }
            set { SetProperty(ref _capturedImages, value); }
        }

        private string _errorMessage;

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { SetProperty(ref _errorMessage, value); }
        }

        private bool _hasError;

        public bool HasError
        {
            get { return _hasError; }
            set { SetProperty(ref _hasError, value); }
        }

        private string _title;

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public ICommand ContinueCommand { get; set; }

        public ICommand DeleteItemCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        public ICommand RefreshCommand { get; set; }


        public ICommand SwitchCameraCommand { get; set; }

        public ICommand CameraSettingsCommand { get; set; }

        private readonly IRegionManager _regionManager;
        private IEventAggregator _eventAggregator;
        private readonly Settings _settings;
        private readonly ICameraService _cameraService;
        private IBiometricMatchingService _biometricMatchingService;
        /// <summary>
        /// Copied into the AuthenticationData that the duplicate check receives.
        /// </summary>
        public long PersonID { get; set; }

        /// <summary>
        /// The whole body is wrapped in a try, so a failure is logged and leaves the object partly
        /// initialized. The hint replaces the title only in visitor mode; a null hint falls back to
        /// the default visitor prompt.
        /// </summary>
        public FaceImagesEnrollUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, bool isVisitorRegistration = false, string hint = null)
        {
            try
            {
                var containerProvider = ContainerLocator.Container;
                _regionManager = regionManager;
                _eventAggregator = eventAggregator;
                _settings = containerProvider.Resolve<INCheckSettings>().Settings;

                Title = Resource.ENROLLFACEIMAGES_Str;

                IsVisitorRegistration = isVisitorRegistration;
                if (IsVisitorRegistration)
                {
                    MinHeight = "200";
                    MinWidth = "400";
                    CameraViewHeight = "Auto";
                    Title = hint == null ? Resource.SHOWYOURFACE_Str : hint;
                }

                _cameraService = containerProvider.Resolve<ICameraService>();

                try
                {
                    // Resolved by name. If resolution fails, the error is logged and construction
                    // continues with the field left null.
                    _biometricMatchingService = containerProvider.Resolve<IBiometricMatchingService>("BiometricMatchingService");
                }
                catch (Exception)
                {
                    Log.Error("Biometric matching service not resolved");
                }

                CapturedImages = new ObservableCollection<Bitmap>();
                CameraList = new ObservableCollection<IFrameSource>();
                // Plugging or unplugging a camera raises this event, which leads to a refresh of
                // the list and preview.
                _cameraService.CollectionChanged += CameraDeviceCllectionChanged;
                CurrentCamera = null;

                ImageTemaplateData = new Dictionary<Bitmap, byte[]>();
                ReusableCameraCollection = new ObservableCollection<ReusableCameraUserControlViewModel>();
                DeleteItemCommand = new DelegateCommand<object>(DeleteItem);
                RefreshCommand = new DelegateCommand(RefreshCameras);
                CancelCommand = new DelegateCommand(Cancel);
                // ObservesProperty makes the command re-query CanSwitchCamera whenever CameraError
                // or CameraCount changes.
                SwitchCameraCommand = new DelegateCommand(SwitchCamera, CanSwitchCamera).ObservesProperty(() => CameraError).ObservesProperty(() => CameraCount);
                // Builds the initial camera list and starts the preview for the selected camera.
                Refresh();
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        /// <summary>
        /// Forces a full rebuild. It tears down the current preview and empties CameraList, so
        /// RefreshCameraList treats every source as new and creates a fresh preview. When no
        /// preview exists, nothing happens. It runs from RefreshCommand and after capture settings
        /// change.
        /// </summary>
        private void RefreshCameras()
        {
            if (ReusableCameraCollection != null)
            {
                if (ReusableCameraCollection.Count > 0)
                {
                    // The handler is detached before stopping, so captures still pending in the
                    // old control no longer reach AddCapturedImage.
                    ReusableCameraCollection[0].OnImageCapturedEvent -= AddCapturedImage;
                    ReusableCameraCollection[0].StopCapturing();

                    ReusableCameraCollection.Clear();
                    CameraList.Clear();
                    Refresh();
                }
            }
        }


        /// <summary>
        /// Only Add and Remove trigger a refresh; Reset, Replace and Move are ignored. The work is
        /// marshalled to the UI dispatcher because it changes collections bound to the view, and
        /// Invoke blocks the raising thread until the refresh finishes.
        /// </summary>
        private void CameraDeviceCllectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    Application.Current.Dispatcher.Invoke(() =>   // UI thread
                    {
                        Refresh();
                    });
                    break;
                case NotifyCollectionChangedAction.Remove:
                    Application.Current.Dispatcher.Invoke(() =>   // UI thread
                    {
                        Refresh();
                    });
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Stops every preview and then closes the enclosing DialogHost with a null result;
        /// exceptions are logged rather than rethrown.
        /// </summary>
        public void Cancel()
        {
            try
            {
                StopCapturing();
                MaterialDesignThemes.Wpf.DialogHost.CloseDialogCommand.Execute(null, null);
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        private bool CanSwitchCamera()
        {
            // For example, one camera, or any camera error, disables switching.
            return !CameraError && CameraCount > 1;
        }

        /// <summary>
        /// Tears down the preview, advances the persisted camera index cyclically and refreshes.
        /// Because the collection is now empty, RefreshCameraList creates a preview for the new
        /// index. CameraList itself is not cleared, so the index keeps referring to the same
        /// ordering.
        /// </summary>
        void SwitchCamera()
        {
            int position = 0;
            if (ReusableCameraCollection != null)
            {
                if (ReusableCameraCollection.Count > 0)
                {
                    ReusableCameraCollection[0].OnImageCapturedEvent -= AddCapturedImage;
                    ReusableCameraCollection[0].StopCapturing();
                    ReusableCameraCollection.Clear();
                }
            }

            position = DeviceSettingsUtils.GetValueAndCovertFor<int>(ServiceSettingKey.CurrentFaceCameraIndex, 0);
            // Wraps around at the last camera. With 3 cameras, a stored 1 becomes 2 and a stored 2
            // becomes 0; an out-of-range stored 5 also becomes 0.
            if (position >= CameraList.Count - 1)
                position = 0;
            else
                position = position + 1;

            // Persisted so that RefreshCameraList, which reads the same key, picks this camera,
            // and so the choice survives later refreshes.
            DeviceSettingsUtils.SetServiceSetting(new ServiceSetting()
            {
                Key = ServiceSettingKey.CurrentFaceCameraIndex.ToString(),
                Value = position.ToString()
            });
            Refresh();
        }

        private void Refresh()
        {
            RefreshCameraList();
        }

        /// <summary>
        /// The parameter comes from the view; anything that is not a Bitmap is ignored. The bitmap
        /// is removed from both collections and then disposed, so it must not be used afterwards.
        /// </summary>
        private void DeleteItem(object obj)
        {
            try
            {
                var bitmap = obj as Bitmap;
                if (bitmap != null)
                {
                    CapturedImages.Remove(bitmap);
                    // FirstOrDefault on a KeyValuePair yields a default pair with a null Key when
                    // nothing matches, which is what the null check detects.
                    var data = ImageTemaplateData.Where(x => x.Key == bitmap).FirstOrDefault();
                    if (data.Key != null)
                        ImageTemaplateData.Remove(data.Key);
                    HasImages = CapturedImages.Count > 0;
                    bitmap.Dispose();
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        /// <summary>
        /// Called by the preview control for each capture; only the first entry of EventIdData is
        /// used. Visitor captures are accepted without a check. Other captures must pass
        /// CanAssignAuthenticationData; otherwise the duplicate error is shown and nothing is
        /// stored.
        /// </summary>
        private void AddCapturedImage(BiometricResultEventArgs eventArgs, ReusableCameraUserControlViewModel ctrl, List<ComplianceValue> complienceValues)
        {
            try
            {
                IsProcessing = true;
                HasError = false;
                ErrorMessage = string.Empty;

                var converter = new ImageConverter();

                AuthenticationData auDt = new AuthenticationData()
                {
                    Image = eventArgs.EventIdData[0].RawData,
                    Template = eventArgs.EventIdData[0].TemplateData,
                    Modality = BiometricType.FACE,
                    Person = null, //no access to person, not needed either
                    PersonID = PersonID,
                    Status = AuthenticationDataStatus.PENDING_ENROLLMENT
                };

                //In case of visitor registrtion, no need to authenticate.
                bool assign = true;
                if (!IsVisitorRegistration)
                {
                    assign = _biometricMatchingService.CanAssignAuthenticationData(auDt);
                }

                if (assign)
                {
                    Bitmap bmp;
                    // Image.FromStream needs its stream to stay open for the image's lifetime, so
                    // the decoded image is copied into a new Bitmap before the stream is disposed.
                    using (var ms = new MemoryStream(eventArgs.EventIdData[0].RawData))
                    {
                        using (var img = Image.FromStream(ms))
                        {
                            bmp = new Bitmap(img);
                        }
                    }

                    // The bound collection is updated on the UI dispatcher. The unbound
                    // ImageTemaplateData is updated on the calling thread.
                    Application.Current.Dispatcher.Invoke(() => {    //  UI Thread
                        CapturedImages.Add(bmp);
                    });
                    ImageTemaplateData.Add(bmp, eventArgs.EventIdData[0].TemplateData);
                    HasImages = true;
                }
                else
                {
                    HasError = true;
                    ErrorMessage = Resource.FaceRejectedDuplicateFound_Str;
                }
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
                    // The capturing control gets the same SetResult arguments whether the capture
                    // was accepted, rejected or failed.
                    ctrl.SetResult(true, false);
                }

                // In visitor mode, every capture ends the dialog. This view model is passed as the
                // dialog result, so the caller can read CapturedImages and ImageTemaplateData from
                // it.
                if(IsVisitorRegistration)
                {
                    try
                    {
                        Application.Current.Dispatcher.Invoke(() => {    //  UI Thread
                            MaterialDesignThemes.Wpf.DialogHost.CloseDialogCommand.Execute(this, null);
                        });
                    }
                    catch(Exception e)
                    {
                        Log.Error(e);
                    }
                }
            }
        }

        /// <summary>
        /// While the handler is subscribed, the camera service's event keeps this object reachable,
        /// so in practice this finalizer runs only after StopCapturing has unsubscribed, or after
        /// the service itself becomes unreachable.
        /// </summary>
        ~FaceImagesEnrollUserControlViewModel()
        {
            StopCapturing();
            _cameraService.CollectionChanged -= CameraDeviceCllectionChanged;
        }

        /// <summary>
        /// Removing the handler before adding it prevents a double subscription when navigation
        /// happens without a prior StopCapturing. Capture restarts only if the refresh ran, since a
        /// refresh already in progress returns false, and a preview exists. StopCapturing keeps the
        /// preview in the collection, so this path restarts that preview instead of building a new
        /// one.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            CapturedImages.Clear();
            _cameraService.CollectionChanged -= CameraDeviceCllectionChanged;
            _cameraService.CollectionChanged += CameraDeviceCllectionChanged;

            if (RefreshCameraList() && ReusableCameraCollection.Count > 0)
            {
                ReusableCameraCollection[0].EnableDetectFaces = true;
                ReusableCameraCollection[0].StartCapturing();
            }
        }

        /// <summary>
        /// Returning true makes Prism reuse this instance for every navigation to the view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            StopCapturing();
        }



        /// <summary>
        /// Returns true if the camera list was processed, false if an error parsing cameras happened.
        /// Will not do anything if this is already refreshing the camera list
        /// </summary>
        /// <returns></returns>
        private bool RefreshCameraList()
        {
            if (IsRefreshing)
                return false;

            IsRefreshing = true;
            CameraError = false;
            CameraErrorMessage = string.Empty;
            try
            {
                // Sources are rescanned first so that GetSources reflects the devices currently
                // attached.
                _cameraService.RefreshSources();

                var sourceList = _cameraService.GetSources();

                // Diffs by HardwareId. If CameraList holds A,B and the sources are B,C, then C is
                // added and A is removed, while B and its running preview are left alone.
                var addList = sourceList.Where(x => !CameraList.Any(y => x.HardwareId == y.HardwareId)).ToList();
                var remList = CameraList.Where(x => !sourceList.Any(y => y.HardwareId == x.HardwareId)).ToList();

                // Face peripherals registered for this device; one is matched to the selected
                // camera through PeripheralCode equals HardwareId.
                var cameras = _settings.RegistrationInfo.DeviceInfo.Peripherals.Where(x => x.PeripheralType == PeripheralType.FACE).ToList();


                foreach (var src in addList)
                {
                    CameraList.Add(src);
                }

                foreach (var remCam in remList)
                {
                    // A preview is matched through its own CurrentCamera. Only the preview showing
                    // a removed camera is torn down.
                    var recUC = ReusableCameraCollection.Where(x => x.CurrentCamera.HardwareId == remCam.HardwareId).FirstOrDefault();
                    if (recUC != null)
                    {
                        recUC.OnImageCapturedEvent -= AddCapturedImage;
                        recUC.StopCapturing();
                        ReusableCameraCollection.Remove(recUC);
                    }
                    CameraList.Remove(remCam);
                }

                if (CameraList.Count > 0)
                {
                    // Creates a preview only when none exists, so plugging in an extra camera does
                    // not interrupt the one running.
                    if (ReusableCameraCollection.Count < 1)
                    {
                        // An out-of-range stored index falls back to 0 without being persisted.
                        // For example, a stored 2 with two cameras selects index 0.
                        int position = DeviceSettingsUtils.GetValueAndCovertFor<int>(ServiceSettingKey.CurrentFaceCameraIndex, 0);
                        if (position < CameraList.Count)
                        {
                            CurrentCamera = CameraList.ElementAt(position);
                        }
                        else
                        {
                            position = 0;
                            CurrentCamera = CameraList.ElementAt(position);
                        }

                        // This is null when no registered face peripheral matches the camera, and
                        // it is added to the control as is.
                        var peripheralFrameSource = cameras.FirstOrDefault(x=> x.PeripheralCode == CurrentCamera.HardwareId);
                        
                        ReusableCameraUserControlViewModel returnCtr =
                            new ReusableCameraUserControlViewModel(_regionManager, _eventAggregator, true);
                        
                        // Visitors are captured automatically with the manual button hidden;
                        // enrollment instead uses manual capture only.
                        if (IsVisitorRegistration)
                        {
                            returnCtr.AutomaticCapture = true;
                            returnCtr.AllowManualCapture = false;
                        }
                        else
                        {
                            returnCtr.AutomaticCapture = false;
                            returnCtr.AllowManualCapture = true;
                        }

                        returnCtr.EnableCameraCapture = true;
                        returnCtr.IsMultiFaceEnabled = false;

                        returnCtr.Peripheral.Add(PeripheralType.FACE, peripheralFrameSource);

                        returnCtr.OnImageCapturedEvent += AddCapturedImage;
                        // A change in capture settings leads to RefreshCameras, which rebuilds the
                        // preview from scratch.
                        returnCtr.OnCaptureSettingsChangedEvent += RestartCameraOnCaptureSettingsChanged;
                        returnCtr.CurrentCamera = CurrentCamera;
                        returnCtr.EnableDetectFaces = true;
                        returnCtr.StartCapturing();
                        ReusableCameraCollection.Add(returnCtr);
                    }
                }
                else
                {
                    // With no cameras at all, the view shows this message and switching is
                    // disabled through CameraError.
                    CameraErrorMessage = Resource.CameraNotDetecting_Str;
                    CameraError = true;
                }
                // Updated on every successful pass so that SwitchCameraCommand re-evaluates
                // whether it can run.
                CameraCount = CameraList.Count;

                return true;
            }
            catch (Exception e)
            {
                Log.Error(e);
                return false;
            }
            finally
            {
                // Cleared in finally, so an exception does not block every later refresh.
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// The argument is ignored; any control's settings change rebuilds the single preview.
        /// </summary>
        private void RestartCameraOnCaptureSettingsChanged(ReusableCameraUserControlViewModel obj)
        {
            RefreshCameras();
        }

        /// <summary>
        /// Stops every preview but leaves them in ReusableCameraCollection. It also drops the
        /// device-change subscription, so hot-plug events are ignored until OnNavigatedTo
        /// subscribes again. Errors are logged, and IsPreviewing is cleared either way.
        /// </summary>
        public void StopCapturing()
        {
            try
            {
                if(ReusableCameraCollection != null)
                {
                    foreach (var item in ReusableCameraCollection)
                    {
                        item.OnImageCapturedEvent -= AddCapturedImage;
                        item.StopCapturing();
                    }
                }
                if (_cameraService != null)
                    _cameraService.CollectionChanged -= CameraDeviceCllectionChanged;
                CurrentCamera = null;
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            finally
            {
                IsPreviewing = false;
            }
        }

        /// <summary>
        /// A static logger named after the declaring class. It is also used by the instance
        /// members, including the constructor.
        /// </summary>
        private static readonly ILogger Log = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
