/*
 * Shows and manages a live camera view: on navigation or refresh it asks the camera service for
 * the available frame sources, picks one by the saved camera index, and wraps it in a single
 * ReusableCameraUserControlViewModel that detects faces and captures frames. CameraList,
 * ReusableCameraCollection, CurrentCamera, CameraCount and the error fields are all rebuilt
 * together by RefreshDevices, and capture is started only after that rebuild succeeds. The switch
 * command and the capture-settings dialog both change the shared Settings object, assign it back
 * through INCheckSettings, and then run the same rebuild so the new choice takes effect. Problems
 * are shown through CameraError/CameraErrorMessage or as snackbar messages.
 */
using Common.UI.ViewModels;
using MaterialDesignThemes.Wpf;
using NCheck.Core;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Service.Camera;
using CyviLin.Events;
using CyviLin.Views;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace CyviLin.ViewModels
{
    public class CameraUserControlViewModel : BindableBase, INavigationAware
    {
        /// <summary>
        /// One logger for the whole class, keyed by the declaring type found through reflection.
        /// </summary>
        private static readonly ILogger _logger = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #region Properties
        /// <summary>
        /// True only while RefreshDevices runs; a second refresh started meanwhile returns false at
        /// once and changes nothing.
        /// </summary>
        private bool _isRefreshing;
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { SetProperty(ref _isRefreshing, value); }
        }

        private bool _isAwaitingForInput;
        public bool IsAwaitingForInput
        {
            get { return _isAwaitingForInput; }
            set { SetProperty(ref _isAwaitingForInput, value); }
        }

        /// <summary>
        /// The setter raises no change notification. The constructor assigns the collection once,
        /// and later code only clears and refills that same instance, which the
        /// ObservableCollection reports by itself.
        /// </summary>
        private ObservableCollection<IFrameSource> _cameraList;
        public ObservableCollection<IFrameSource> CameraList
        {
            get { return _cameraList; }
            set { _cameraList = value; }
        }

        /// <summary>
        /// Set to true only when source enumeration finds no camera. Both the settings and the
        /// switch commands observe it, so they become disabled while it is true.
        /// </summary>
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
        /// Copied from CameraList.Count at the end of every successful RefreshDevices. The switch
        /// command is enabled only when it is above 1.
        /// </summary>
        private int _CameraCount;
        public int CameraCount
        {
            get { return _CameraCount; }
            set { SetProperty(ref _CameraCount, value); }
        }

        /// <summary>
        /// The command properties have plain setters without notification; each is assigned once in
        /// the constructor.
        /// </summary>
        private ICommand _RefreshCommand;
        public ICommand RefreshCommand
        {
            get { return _RefreshCommand; }
            set { _RefreshCommand = value; }
        }

        private ICommand _SwitchCameraCommand;
        public ICommand SwitchCameraCommand
        {
            get { return _SwitchCameraCommand; }
            set { _SwitchCameraCommand = value; }
        }

        private ICommand _CameraSettingsCommand;
        public ICommand CameraSettingsCommand
        {
            get { return _CameraSettingsCommand; }
            set { _CameraSettingsCommand = value; }
        }

        private void ReusableCameraUserControlViewModel_OnIdentificationResultEvent(IdentifyReportParams param, ReusableCameraUserControlViewModel ctrl)
        {
            try
            {
                var request = param.Image;

                if (param.Template != null)
                {
                    param.Image = null;
                }

                ServerResponse<NCheckResponse<EventReport>> response = null;

                if (response != null)
                {
                    if (response.ClientConnectionFailed)
                    {
                        MessageQueue.Enqueue("Failed to connect the server. Please retry");
                    }
                    else if (response.Response.StatusCode == HttpStatusCode.OK)
                    {
                        if (response.ReturnValue != null)
                        {
                            if (response.ReturnValue.StatusCode == NCheckResponseStatus.SUCCESS)
                            {
                                _eventAggregator.GetEvent<EventReportAvailableEvent>().Publish(response.ReturnValue.ReturnValue);
                            }
                            else if (response.ReturnValue.StatusCode == NCheckResponseStatus.LOCATION_RESTRICTED)
                            {
                                MessageQueue.Enqueue("Location restricted");
                            }
                            else if (response.ReturnValue.StatusCode == NCheckResponseStatus.CUSTOMER_BLOCKED)
                            {
                                MessageQueue.Enqueue("Customer account is blocked");
                            }
                            else if (response.ReturnValue.StatusCode == NCheckResponseStatus.PERSON_BLOCKED)
                            {
                                MessageQueue.Enqueue("User is blocked");
                            }
                            else if (response.ReturnValue.StatusCode == NCheckResponseStatus.FAILED_TO_EXTRACT)
                            {
                                MessageQueue.Enqueue("Failed to extract the image.Image quality may be low.");
                            }
                            else if (response.ReturnValue.StatusCode == NCheckResponseStatus.NO_MATCH_FOUND)
                            {
                                if (_settings.RegistrationInfo.DeviceInfo.Person.PersonID > 0)
                                {
                                    MessageQueue.Enqueue("Failed to verify the face");
                                }
                                else
                                {
                                    MessageQueue.Enqueue("Failed to identify the face");
                                }
                            }
                            else if (response.ReturnValue.StatusCode == NCheckResponseStatus.MATCHING_SERVER_ERROR)
                            {
                                MessageQueue.Enqueue("Cannot connect to Service. Please retry");
                            }
                            else if (response.ReturnValue.StatusCode == NCheckResponseStatus.DEVICE_NOT_AVAILABLE)
                            {
                                MessageQueue.Enqueue("Device not registered. Please inform administrator");
                            }
                            else if (response.ReturnValue.StatusCode == NCheckResponseStatus.INVALID_CLIENT_TIME)
                            {
                                MessageQueue.Enqueue("Time difference detected, Check device time settings");
                            }
                            else if (response.ReturnValue.StatusCode == NCheckResponseStatus.NO_TEMPLATES_AVAILABLE)
                            {
                                MessageQueue.Enqueue("No templates available for user");
                            }
                            else if (response.ReturnValue.StatusCode == NCheckResponseStatus.INVALID_SHIFT)
                            {
                                MessageQueue.Enqueue("No shifts available. Please inform administrator");
                            }
                            else if (response.ReturnValue.StatusCode == NCheckResponseStatus.FAILED_TO_EXTRACT)
                            {
                                MessageQueue.Enqueue("User not found for the face");
                            }
                            else if (response.ReturnValue.StatusCode == NCheckResponseStatus.ATTENDANCE_NOT_ALLOWED)
                            {
                                MessageQueue.Enqueue("Attendance time is restricted");
                            }
                            else
                            {
                                _logger.Info("Code" + response.ReturnValue.StatusCode.ToString());
                                MessageQueue.Enqueue("User not found");
                            }
                        }
                        else
                        {
                            MessageQueue.Enqueue("Operation failed. Please retry");
                        }
                    }
                    else if (response.Response.StatusCode == HttpStatusCode.InternalServerError)
                    {
                        MessageQueue.Enqueue("Internal server error. Please retry");
                    }
                    else
                    {
                        MessageQueue.Enqueue("Service reported error. Please retry. Contact support if the problem persists.");
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            finally
            {
                ctrl.SetResult(true, true);
            }
        }

        private object _resultView;
        public object ResultView
        {
            get { return _resultView; }
            set { SetProperty(ref _resultView, value); }
        }

        /// <summary>
        /// Snackbar queue created in the constructor with a 3000 ms display time per message.
        /// </summary>
        private SnackbarMessageQueue _messageQueue;
        public SnackbarMessageQueue MessageQueue
        {
            get { return _messageQueue; }
            set { SetProperty(ref _messageQueue, value); }
        }
        /// <summary>
        /// _settings is the Settings object read once in the constructor. Edits are made on it
        /// directly and then assigned back to INCheckSettings.Settings.
        /// </summary>
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly Settings _settings;
        private readonly ICameraService _deviceInformationService;
        private ILicensingService _licensingService;
        /// <summary>
        /// After RefreshDevices this holds at most one entry, because it is cleared and then given
        /// a single view model only when a camera was found. The code therefore always works with
        /// index 0.
        /// </summary>
        private ObservableCollection<ReusableCameraUserControlViewModel> _reusableCameraCollection;
        private IFrameSource _currentCamera;
        #endregion
        #region Commands

        /// <summary>
        /// Opens the capture-settings dialog for the first camera on the "RootDialog" host and uses
        /// Loaded as the closing handler. Index 0 exists whenever the command can run, because
        /// CanShowSettings needs CurrentCamera, and RefreshDevices sets that in the same branch
        /// that adds the entry. Any exception is logged instead of being thrown.
        /// </summary>
        private async void ShowSettings()
        {
            try
            {
                var control = new Common.UI.Views.CaptureSettingsUserControl()
                {
                    DataContext = new CaptureSettingsUserControlViewModel(ReusableCameraCollection[0])
                };
                await DialogHost.Show(control, "RootDialog", Loaded);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        private void PublishEventReport(EventReport report, ReusableCameraUserControlViewModel ctrl)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    _eventAggregator.GetEvent<EventReportAvailableEvent>().Publish(report);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                }
            }));
        }

        private void DialogHost_DialogOpened(object sender, DialogOpenedEventArgs eventArgs)
        {
            try
            {
                Task.Delay(TimeSpan.FromSeconds(5))
                .ContinueWith((t, _) => eventArgs.Session.Close(false),
                    null,
                    TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch (Exception) { }
        }

        private void ReportDialog_OnSubmitDetails(object sender, DialogClosingEventArgs eventargs)
        {
        }

        /// <summary>
        /// Closing handler for the settings dialog. Only a CaptureSettingsUserControlViewModel
        /// passed as the close parameter counts; a null parameter or any other object leaves
        /// everything unchanged.
        /// </summary>
        private void Loaded(object sender, DialogClosingEventArgs eventargs)
        {
            try
            {
                if (eventargs != null)
                {
                    if (eventargs.Parameter != null)
                    {
                        var viewModel = eventargs.Parameter as CaptureSettingsUserControlViewModel;
                        
                        if (viewModel != null)
                        {
                            var captureSettings = viewModel.GetCaptureSettings();
                            var settings2 = _settings.CaptureSettings;

                            // When the new settings equal the stored ones (by Equals), nothing is
                            // saved or restarted. Otherwise they are stored, assigned back, and
                            // the camera is stopped and rebuilt so capture restarts under the new
                            // settings.
                            if (!captureSettings.Equals(settings2)) {
                                _settings.CaptureSettings = captureSettings;
                                ContainerLocator.Container.Resolve<INCheckSettings>().Settings = _settings;

                                ReusableCameraCollection[0].StopCapturing();
                                Refresh();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        private void EnterEmployeeDetails_Dialog_Closing(object sender, DialogClosingEventArgs eventargs)
        {
            try
            {
                IsAwaitingForInput = false;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Rebuilds the camera list and then starts face detection and capture on the first camera.
        /// Nothing starts if the rebuild was skipped or threw, or if it finished with no camera
        /// found; in that last case it returns true but the collection is empty.
        /// </summary>
        private void Refresh()
        {
            if (RefreshDevices())
            {
                if (ReusableCameraCollection != null && ReusableCameraCollection.Count > 0)
                {
                    ReusableCameraCollection[0].EnableDetectFaces = true;
                    ReusableCameraCollection[0].StartCapturing();
                }
            }
        }

        private void ReportLocationRestrictionEvent(ReusableCameraUserControlViewModel ctrl, IdentifyReportParams param)
        {
            IsAwaitingForInput = true;
            Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
            {
                try
                {
                    var control = new LocationRestrictionByPassMessageUserControl();

                    control.DataContext = new LocationRestrictionByPassMessageUserControlViewModel();
                    await DialogHost.Show(control, "RootDialog", EnterEmployeeDetails_Dialog_Closing);

                    var bypasscomment = (control.DataContext as LocationRestrictionByPassMessageUserControlViewModel).Comment;
                    if (!string.IsNullOrEmpty(bypasscomment))
                    {
                        param.BypassMessage = bypasscomment;
                    }

                    ctrl.SetResult(true, true);
                    await Task.Run(() =>
                    {
                        ReusableCameraUserControlViewModel_OnIdentificationResultEvent(param, ctrl);
                    });
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                }
            }));
        }
        #endregion
        #region Constructor
        public ObservableCollection<ReusableCameraUserControlViewModel> ReusableCameraCollection
        {
            get { return _reusableCameraCollection; }
            set { SetProperty(ref _reusableCameraCollection, value); }
        }
        public IFrameSource CurrentCamera
        {
            get { return _currentCamera; }
            set { SetProperty(ref _currentCamera, value); }
        }

        /// <summary>
        /// Services and settings come from the static ContainerLocator, not from constructor
        /// parameters; only the region manager and event aggregator are injected.
        /// </summary>
        public CameraUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            var container = ContainerLocator.Container;
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _licensingService = container.Resolve<ILicensingService>();
            _deviceInformationService = container.Resolve<ICameraService>();
            _settings = container.Resolve<INCheckSettings>().Settings;
            MessageQueue = new SnackbarMessageQueue(TimeSpan.FromMilliseconds(3000));
            CameraList = new ObservableCollection<IFrameSource>();
            ReusableCameraCollection = new ObservableCollection<ReusableCameraUserControlViewModel>();
            RefreshCommand = new DelegateCommand(Refresh);
            // ObservesProperty makes each DelegateCommand check its CanExecute again whenever the
            // named properties raise PropertyChanged. This is why those properties use
            // SetProperty.
            CameraSettingsCommand = new DelegateCommand(ShowSettings, CanShowSettings
                ).ObservesProperty(() => CameraError
                ).ObservesProperty(() => CurrentCamera);
            SwitchCameraCommand = new DelegateCommand(SwitchCamera, CanSwitchCamera
                ).ObservesProperty(() => CameraError
                ).ObservesProperty(() => CameraCount);
        }

        ~CameraUserControlViewModel()
        {
            if (ReusableCameraCollection != null)
            {
                foreach (var v in ReusableCameraCollection)
                {
                    v.StopCapturing();
                }
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Example: with one camera, CameraCount is 1, so switching is disabled; with two or more
        /// cameras and no error, it is enabled.
        /// </summary>
        private bool CanSwitchCamera()
        {
            return !CameraError && CameraCount > 1;
        }

        /// <summary>
        /// Moves the saved index one step forward and wraps around. Example with 3 cameras: index 0
        /// becomes 1, index 1 becomes 2, and index 2 becomes 0, because Count - 1 = 2 is not
        /// greater than 2. A saved index that is already out of range, such as 5, also falls back
        /// to 0.
        /// </summary>
        private void SwitchCamera()
        {
            try
            {
                int currentCameraIndex = _settings.CurrentCameraIndex;
                int camIndex = currentCameraIndex;

                if (CameraList != null && CameraList.Count - 1 > currentCameraIndex)
                {
                    camIndex++;
                }
                else
                {
                    camIndex = 0;
                }

                // The settings are written back and the camera rebuilt only when the index really
                // changed, so a single-camera list triggers no restart.
                if (currentCameraIndex != camIndex)
                {
                    _settings.CurrentCameraIndex = camIndex;
                    ContainerLocator.Container.Resolve<INCheckSettings>().Settings = _settings;
                    Refresh();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        private bool CanShowSettings()
        {
            return !CameraError && CurrentCamera != null;
        }

        /// <summary>
        /// Returning true lets Prism reuse this existing instance for every navigation to the view,
        /// so its state and commands are kept across visits.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Stops every camera and drops the view models on leaving the view. Clearing CurrentCamera
        /// also disables the settings command until the next refresh.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            try
            {
                if (ReusableCameraCollection != null)
                {
                    if (ReusableCameraCollection.Count > 0)
                    {
                        foreach (var v in ReusableCameraCollection)
                        {
                            v.StopCapturing();
                        }
                    }
                }
                CurrentCamera = null;
                ReusableCameraCollection.Clear();
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Same steps as Refresh: rebuild the camera list, then start face detection and capture on
        /// the first camera if one was found.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (RefreshDevices())
            {
                if (ReusableCameraCollection != null)
                {
                    if (ReusableCameraCollection.Count() > 0)
                    {
                        ReusableCameraCollection[0].EnableDetectFaces = true;
                        ReusableCameraCollection[0].StartCapturing();
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when enumeration finished, even if no camera was found. It returns false
        /// when a refresh is already running or an exception was thrown and logged. The error state
        /// is reset first, so a camera that has been reconnected clears an earlier error.
        /// </summary>
        private bool RefreshDevices()
        {
            if (IsRefreshing)
                return false;

            IsRefreshing = true;
            CameraError = false;
            CameraErrorMessage = string.Empty;
            try
            {
                // Running captures are stopped before the collection is cleared, so no camera
                // keeps capturing after its view model is removed.
                if (ReusableCameraCollection != null)
                {
                    if (ReusableCameraCollection.Count > 0)
                    {
                        foreach (var v in ReusableCameraCollection)
                        {
                            v.StopCapturing();
                        }
                    }
                }
                CameraList.Clear();
                ReusableCameraCollection.Clear();
                CurrentCamera = null;
                // The service rescans first, and its current sources are then copied into
                // CameraList.
                _deviceInformationService.RefreshSources();
                foreach (var v in _deviceInformationService.GetSources())
                {
                    CameraList.Add(v);
                }
                if (CameraList.Count > 0)
                {
                    int currentCameraIndex = _settings.CurrentCameraIndex;
                    // Uses the saved index when it is in range and falls back to the first camera
                    // otherwise. Example: a saved index of 2 with two cameras selects
                    // CameraList[0].
                    if (currentCameraIndex < CameraList.Count)
                    {
                        CurrentCamera = CameraList.ElementAt(currentCameraIndex);
                    }
                    else
                    {
                        CurrentCamera = CameraList.First();
                    }

                    var ctrl = new ReusableCameraUserControlViewModel(_regionManager, _eventAggregator, true);
                    // With a free license the camera view model also allows manual capture, in
                    // addition to face detection.
                    if (_licensingService.IsFree())
                    {
                        ctrl.AllowManualCapture = true;
                    }

                    ctrl.EnableDetectFaces = true;
                    ctrl.CurrentCamera = CurrentCamera;
                    ReusableCameraCollection.Add(ctrl);
                }
                else
                {
                    CameraErrorMessage = "Unable to detect the camera. Please verify the camera is connected and functioning properly.";
                    CameraError = true;
                }

                // Set after the list is filled, so the switch command's CanExecute sees the final
                // count.
                CameraCount = CameraList.Count;
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return false;
            }
            finally
            {
                // Runs on success and on failure, so an exception cannot leave refreshing blocked
                // for later calls.
                IsRefreshing = false;
            }
        }
        #endregion
    }
}
