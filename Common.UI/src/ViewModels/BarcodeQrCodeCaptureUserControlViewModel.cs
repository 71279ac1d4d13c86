/*
 * Runs a camera preview that scans for a barcode or QR code, keeps the list of attached cameras in
 * sync with the camera service and drives at most one capture control at a time. The constructor
 * resolves settings and the camera service from the Prism container, subscribes to device add and
 * remove notifications, and calls Refresh, which goes through RefreshCameraList. RefreshCameraList
 * compares CameraList with the service's sources by HardwareId and, when no capture control
 * exists, builds one for the camera at _currentCameraIndex and wires its barcode and settings
 * events back here. A captured code lands in CapturedCode and, in dialog mode, closes the
 * "RootDialog" host. The refresh and switch commands stop the running control and rebuild it,
 * sharing _currentCameraIndex and the IsRefreshing guard.
 */
using Common.UI.ViewModels;
using MaterialDesignThemes.Wpf;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service.Camera;
using NCheck.Core.Service;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using NCheck.Core.Resources;
using System.Collections.Specialized;

namespace Common.UI.ViewModels
{
	public class BarcodeQrCodeCaptureUserControlViewModel : BindableBase
	{


		#region Constructors

		/// <summary>
		/// isDialog decides whether a captured code also closes the dialog host; the remaining
		/// dependencies come from ContainerLocator rather than constructor parameters.
		/// </summary>
		public BarcodeQrCodeCaptureUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, bool isDialog = false)
		{
			#region Variables Declaration

			var container = ContainerLocator.Container;
			_regionManager = regionManager;
			_eventAggregator = eventAggregator;
			_settings = container.Resolve<INCheckSettings>().Settings;
			_clientInfo = container.Resolve<ClientInfo>();
			IsInvokedAsDialog = isDialog;
			Title = Resource.SHOWYOURPASS_Str;
            _cameraService = container.Resolve<ICameraService>();
            #endregion

            #region WMI Device Change Notifications


            // CameraList is created before the device-change subscription, because any
            // notification calls Refresh, which reads and edits this list.
            CameraList = new ObservableCollection<IFrameSource>();
            // subscribe to usb device changes
            _cameraService.CollectionChanged += CameraDeviceCllectionChanged;
            CurrentCamera = null;

            #endregion

            // This collection must exist before Refresh runs, since RefreshCameraList reads its
            // Count without a null check.
            ReusableCameraCollection = new ObservableCollection<ReusableCameraUserControlViewModel>();

            #region Commands Declaration

            RefreshCommand = new DelegateCommand(RefreshCameras);
			// The switch button is enabled only when there is no camera error and more than one
			// camera; ObservesProperty re-checks CanSwitchCamera whenever either of those
			// properties changes.
			SwitchCameraCommand = new DelegateCommand(SwitchCamera, CanSwitchCamera).ObservesProperty(() => CameraError).ObservesProperty(() => CameraCount);

			#endregion

			_currentCameraIndex = 0;
			// Capture starts at once from the constructor, on the first camera if one is present.
			Refresh();
		}

		/// <summary>
		/// Handler for the capture control's barcode event. The return inside try still runs the
		/// finally block, so every call stores the code, sets IsProcessing back to false, reports
		/// success to the control and, in dialog mode, closes the dialog.
		/// </summary>
		private void AddCapturedBarcode(string barcode, ReusableCameraUserControlViewModel ctrl)
		{
			try
			{

				IsProcessing = true;

				CapturedCode = barcode;
				return;

			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}
			finally
			{
				IsProcessing = false;

				// ctrl may be null here, in which case no result is reported.
				ctrl?.SetResult(true);

				if (IsInvokedAsDialog)
				{
					try
					{
						Close();
					}
					catch(Exception ex)
					{
						Log.Error(ex);
					}
				}
			}
		}

		/// <summary>
		/// Stops and drops the current control, then clears CameraList so every source is treated
		/// as newly added and capture restarts on the first camera.
		/// </summary>
		private void RefreshCameras()
		{

			if (ReusableCameraCollection != null && ReusableCameraCollection.Count > 0)
			{
				// The handlers are detached before stopping, so the stopped control no longer
				// calls back into this view model.
				ReusableCameraCollection[0].OnBarcodeCapturedEvent -= AddCapturedBarcode;
				ReusableCameraCollection[0].OnCaptureSettingsChangedEvent -= RestartCameraOnCaptureSettingsChanged;

				ReusableCameraCollection[0].StopCapturing();
				ReusableCameraCollection.Clear();
			}
			CameraList.Clear();
			_currentCameraIndex = 0;
			Refresh();

		}
		/// <summary>
		/// Add and Remove both trigger a full Refresh, marshalled synchronously onto the UI thread
		/// because the bound collections are edited there; other actions such as Reset or Move are
		/// ignored.
		/// </summary>
		private void CameraDeviceCllectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
					Application.Current.Dispatcher.Invoke(() =>
					{
						Refresh();

					});
					break;
				case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
					Application.Current.Dispatcher.Invoke(() =>
					{
						Refresh();

					});
					break;
			}
		}
		/// <summary>
		/// Detaches from device notifications and stops capture before the dialog host is asked to
		/// close, with this view model passed as the close parameter; the close itself is queued on
		/// the dispatcher.
		/// </summary>
		private void Close()
		{
			try
			{
				_cameraService.CollectionChanged -= CameraDeviceCllectionChanged;
				StopCapturing();
				Application.Current.Dispatcher.InvokeAsync(() => DialogHost.Close("RootDialog", this));
			}
			catch(Exception ex)
			{

				Log.Error(ex);
			}
		}

		private bool CanSwitchCamera()
		{
			// For example, two cameras and no error enable switching; one camera, or any camera
			// error, disables it.
			return !CameraError && CameraCount > 1;
		}

		private void SwitchCamera()
		{
			if (ReusableCameraCollection != null && ReusableCameraCollection.Count > 0)
			{
				ReusableCameraCollection[0].OnBarcodeCapturedEvent -= AddCapturedBarcode;
				ReusableCameraCollection[0].OnCaptureSettingsChangedEvent -= RestartCameraOnCaptureSettingsChanged;

				ReusableCameraCollection[0].StopCapturing();
				ReusableCameraCollection.Clear();
			}
			// Cycles through the cameras with wrap-around: with three cameras, index 1 becomes 2
			// and index 2 becomes 0. With an empty list, Count - 1 is -1, so the index resets to
			// 0.
			if (_currentCameraIndex >= CameraList.Count - 1)
			{
				_currentCameraIndex = 0;
			}
			else
			{
				_currentCameraIndex++;
			}

			Refresh();
		}

		/// <summary>
		/// Refreshes and updates the camera list.
		/// </summary>
		private void Refresh()
		{
			RefreshCameraList();

		}

		/// <summary>
		/// Finalizer repeating the teardown done in Close: capture controls are stopped and the
		/// device-change handler is detached.
		/// </summary>
		~BarcodeQrCodeCaptureUserControlViewModel()
		{
			StopCapturing();
			#region WMI Device Change Notifications
			_cameraService.CollectionChanged -= CameraDeviceCllectionChanged;
			#endregion
		}

		/// <summary>
		/// Returns false when a refresh is already running or when an exception is logged, and true
		/// otherwise; Refresh discards this value.
		/// </summary>
		private bool RefreshCameraList()
		{
			// Re-entry guard: a device notification arriving during a refresh is dropped instead
			// of running a second pass; the flag is cleared in finally.
			if (IsRefreshing)
			{
				return false;
			}

			IsRefreshing = true;
			// The error state is cleared up front and is set again only if no camera is found.
			CameraError = false;
			CameraErrorMessage = string.Empty;
			try
			{
				_cameraService.RefreshSources();
				var sourceList = _cameraService.GetSources() ;

				// Both differences are materialised with ToList before CameraList changes. For
				// example, with CameraList {A, B} and sources {B, C}, C is added and A is removed.
				var addList = sourceList.Where(x => !CameraList.Any(y => x.HardwareId == y.HardwareId)).ToList();
				var remList = CameraList.Where(x => !sourceList.Any(y => y.HardwareId == x.HardwareId)).ToList();

                List<Peripheral> bmPeripherals = null;

                try
                {
                    // A failed or incomplete lookup leaves bmPeripherals null, and the later
                    // fallback peripheral is used instead.
                    if (_settings != null && _settings.RegistrationInfo != null && _settings.RegistrationInfo.DeviceInfo != null && _settings.RegistrationInfo.DeviceInfo.Peripherals != null)
                    {
                        // Only BARCODE peripherals whose code contains "BARCODE_EXT" are kept as
                        // candidates for the camera being set up.
                        bmPeripherals = _settings.RegistrationInfo.DeviceInfo.Peripherals.Where(x => x.PeripheralType == PeripheralType.BARCODE && ( x.PeripheralCode.Contains("BARCODE_EXT")
                        )).ToList();
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }

                foreach (var cam in addList)
				{

                    CameraList.Add(cam);
                }

                foreach (var remCam in remList)
                {


                    // If the removed camera is the one being captured, its control is stopped and
                    // removed, so the check below builds a new control for a remaining camera.
                    var reusableCam = ReusableCameraCollection.Where(x => x.CurrentCamera.HardwareId == remCam.HardwareId).FirstOrDefault();

                    if (reusableCam != null)
                    {
                        reusableCam.OnBarcodeCapturedEvent -= AddCapturedBarcode;
                        reusableCam.OnCaptureSettingsChangedEvent -= RestartCameraOnCaptureSettingsChanged;
                        reusableCam.StopCapturing();
                        ReusableCameraCollection.Remove(reusableCam);

                    }


                    CameraList.Remove(remCam);
                }

                if (CameraList.Count > 0)
				{
                    // A new control is built only when none exists, so a refresh that keeps the
                    // active camera leaves its capture running.
                    if (ReusableCameraCollection.Count < 1)
                    {

                        // After cameras are removed, the saved index may point past the end; for
                        // example, index 2 with two cameras left falls back to 0.
                        if (_currentCameraIndex < CameraList.Count)
                        {
                            CurrentCamera = CameraList.ElementAt(_currentCameraIndex);
                        }
                        else
                        {
                            _currentCameraIndex = 0;
                            CurrentCamera = CameraList.ElementAt(_currentCameraIndex);
                        }

                        Peripheral peripheral = null;

                        if (bmPeripherals != null)
                        {
                            // The matching registered peripheral has a code made of the camera's
                            // hardware id followed by "BARCODE_EXT".
                            peripheral = bmPeripherals.Where(x => x.PeripheralCode == CurrentCamera.Camera.HardwareId + "BARCODE_EXT").FirstOrDefault();
                        }
                        if (peripheral == null)
                        {
                            // With no registered match, a peripheral carrying only the camera's
                            // name is used.
                            peripheral = new Peripheral { PeripheralName = CurrentCamera.Camera.Name };
                        }

                        // The control is set up for automatic barcode detection only: no face
                        // detection, no multi-face mode and no manual capture.
                        var ctrl = new ReusableCameraUserControlViewModel(_regionManager, _eventAggregator, true);
                        ctrl.AutomaticCapture = true;
                        ctrl.EnableBarcodeCapture = true;
                        ctrl.EnableDetectFaces = false;
                        ctrl.EnableDetectBarcode = true;
                        ctrl.AllowManualCapture = false;
                        ctrl.IsMultiFaceEnabled = false;
                        ctrl.Peripheral.Add(PeripheralType.BARCODE, peripheral);
                        // Both event handlers are attached before capture starts; every teardown
                        // path detaches them again.
                        ctrl.OnBarcodeCapturedEvent += AddCapturedBarcode;
                        ctrl.OnCaptureSettingsChangedEvent += RestartCameraOnCaptureSettingsChanged;
                        ctrl.CurrentCamera = CurrentCamera;
                        ctrl.StartCapturing();
                        ReusableCameraCollection.Add(ctrl);
                    }

                }
                else
                {
                    // When no camera is present, the message and flag are set, and the switch
                    // command becomes disabled through its observed CameraError.
                    CameraErrorMessage = Resource.CameraNotDetecting_Str;
                    CameraError = true;
                }

                // CameraCount is updated on every successful pass and feeds the switch command's
                // enabled state.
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
				IsRefreshing = false;
			}
		}

		/// <summary>
		/// A change of capture settings rebuilds the whole camera setup from the first camera.
		/// </summary>
		private void RestartCameraOnCaptureSettingsChanged(ReusableCameraUserControlViewModel obj)
		{
			RefreshCameras();
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Stops capturing media from the current camera, if any.
		/// </summary>
		public void StopCapturing()
		{
			try
			{
				// Every control is detached and stopped but stays in the collection; IsPreviewing
				// is reset in finally even if stopping throws.
				if (ReusableCameraCollection != null)
				{
					foreach (var cam in ReusableCameraCollection)
					{
						cam.OnBarcodeCapturedEvent -= AddCapturedBarcode;
						cam.OnCaptureSettingsChangedEvent -= RestartCameraOnCaptureSettingsChanged;
						cam.StopCapturing();
					}
				}
				CurrentCamera = null;
			}
			catch (Exception exc)
			{
				Log.Error(exc);
			}
			finally
			{
				IsPreviewing = false;
			}
		}
		#endregion

		#region Fields

		/// <summary>
		/// The logger is named after this declaring type.
		/// </summary>
		private static readonly ILogger Log = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private readonly IRegionManager _regionManager;
		private IEventAggregator _eventAggregator;
		private readonly Settings _settings;
		private ClientInfo _clientInfo;
		private readonly ICameraService _cameraService;
		/// <summary>
		/// Index into CameraList of the camera to capture from. SwitchCamera advances it,
		/// RefreshCameras resets it, and RefreshCameraList resets it when it is out of range.
		/// </summary>
		private int _currentCameraIndex;
		private bool _isProcessing;
		private string _capturedCode;
		private bool _isInvokedAsDialog;
		private bool _cameraError;
		private string _cameraErrorMessage;
		private bool _isPreviewing;
		private bool _isRefreshing;
		private IFrameSource _currentCamera;
		private int _cameraCount;
		private ObservableCollection<ReusableCameraUserControlViewModel> reusableCameraCollection;
		private string _errorMessage;
		private bool _hasError;
		private string _title;

		#region Properties

		/// <summary>
		/// Sets or gets the property that determines if the captured page is being processed or not.
		/// </summary>
		public bool IsProcessing
		{
			get => _isProcessing;
			set => SetProperty(ref _isProcessing, value);
		}

		public string CapturedCode
		{
			get => _capturedCode;
			set => SetProperty(ref _capturedCode, value);
		}

		public bool IsInvokedAsDialog
		{
			get => _isInvokedAsDialog;
			set => SetProperty(ref _isInvokedAsDialog, value);
		}

		/// <summary>
		/// Sets or gets the property that determines if there has been an error with the camera.
		/// </summary>
		public bool CameraError
		{
			get => _cameraError;
			set => SetProperty(ref _cameraError, value);
		}

		/// <summary>
		/// Sets or gets the error message associated with the camera.
		/// </summary>
		public string CameraErrorMessage
		{
			get => _cameraErrorMessage;
			set => SetProperty(ref _cameraErrorMessage, value);
		}

		/// <summary>
		/// Sets or gets the property that determines if the camera is being previewed.
		/// </summary>
		public bool IsPreviewing
		{
			get => _isPreviewing;
			set => SetProperty(ref _isPreviewing, value);
		}

		/// <summary>
		/// Sets or gets the property that determines if the camera list is being refreshed.
		/// </summary>
		public bool IsRefreshing
		{
			get => _isRefreshing;
			set => SetProperty(ref _isRefreshing, value);
		}

		/// <summary>
		/// Gets the list of cameras available.
		/// </summary>
		public ObservableCollection<IFrameSource> CameraList { get; set; }

		/// <summary>
		/// Sets or gets the property that gets the current camera.
		/// </summary>
		public IFrameSource CurrentCamera
		{
			get => _currentCamera;
			set => SetProperty(ref _currentCamera, value);
		}

		/// <summary>
		/// Sets or gets the property that gets the count of cameras available.
		/// </summary>
		public int CameraCount
		{
			get => _cameraCount;
			set => SetProperty(ref _cameraCount, value);
		}


		/// <summary>
		/// Sets or gets the collection of camera controls used for capturing.
		/// </summary>
		public ObservableCollection<ReusableCameraUserControlViewModel> ReusableCameraCollection
		{
			get => reusableCameraCollection;
			set => SetProperty(ref reusableCameraCollection, value);
		}

		public string ErrorMessage
		{
			get => _errorMessage;
			set => SetProperty(ref _errorMessage, value);
		}

		public bool HasError
		{
			get => _hasError;
			set => SetProperty(ref _hasError, value);
		}


		public string Title { get => _title; set => SetProperty(ref _title, value); }

		#endregion
		#endregion

		#region Commands

		public ICommand DeleteItemCommand { get; set; }

		public ICommand RefreshCommand { get; set; }

		public ICommand SwitchCameraCommand { get; set; }

		#endregion


	}
}
