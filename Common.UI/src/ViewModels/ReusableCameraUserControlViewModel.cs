/*
 * Turns a live camera feed into a WPF preview and into captures or barcode scans for whoever
 * subscribes. Frames arrive through OnImageCaptured. FrameQueue keeps only the newest one and
 * hands it to SetImageSource on a worker, which copies it into a frozen WriteableBitmap and may
 * decode a barcode with ZXing. Face results from the frame source update the tracked FaceObjects
 * and compliance indicators, and with automatic capture they raise OnImageCapturedEvent.
 * IsAwaitingResult blocks further sends until the host calls SetResult. StartCapturing needs
 * CurrentCamera already assigned, and StopCapturing undoes its subscriptions before disposing the
 * camera.
 */
using Neurotec.Biometrics;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Windows.Media.Imaging;
using NCheck.Core.Model;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Resources;
using System.Collections.ObjectModel;
using Common.UI.Views.Camera;
using System.Collections.Generic;
using System.Windows.Media;
using System.IO;
using NCheck.Core.Service.Camera;
using System.Drawing;
using System.Drawing.Imaging;
using NCheck.Core.Service;
using NCheck.Core.Util;
using Common.UI.Domain;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Common.UI.EventAggregators;
using System.Threading;
using System.Linq;
using System.Web;
using ZXing;
using ZXing.Common;
using MaterialDesignThemes.Wpf;
using System.Collections.Concurrent;
using System.Diagnostics.Eventing.Reader;

namespace Common.UI.ViewModels
{
    /// <summary>
    /// Holds what the camera view binds to: the image, oval geometry, rotation, messages and
    /// indicators. It also holds state shared by the frame worker thread, the frame source's
    /// callbacks and the WPF dispatcher.
    /// </summary>
    public class ReusableCameraUserControlViewModel : BindableBase, PeripheralBase
    {
        /// <summary>
        /// Logger keyed by the declaring type, which is read by reflection so the call needs no
        /// type name.
        /// </summary>
        private static readonly ILogger Log = LoggerManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Win32 block copy that moves raw pixel rows from a locked GDI+ bitmap into the WPF back
        /// buffer in one call; count is in bytes.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CopyMemory")]
        public static extern void CopyMemory(IntPtr dest, IntPtr src, uint count);

        /// <summary>
        /// Called on the FrameQueue worker for each frame that survives the queue, and it owns bmp.
        /// It copies the pixels into a WriteableBitmap, publishes it as CameraImage and, if
        /// enabled, tries a barcode decode on the same frame. Its finally block disposes the bitmap
        /// and switches the camera's face extraction on or off to match the current flags.
        /// </summary>
        private void SetImageSource(Bitmap bmp)
        {
            try
            {
                if (bmp == null)
                {
                    return;
                }
                // If Convert has no mapping it throws; the error is logged and the frame is still
                // shown using the Default format rather than being dropped.
                var pixelFormat = System.Windows.Media.PixelFormats.Default;
                try
                {
                    pixelFormat = Convert(bmp.PixelFormat);
                }
                catch (Exception mediaPixelEx)
                {
                    Log.Error("Media format not found");
                    Log.Error(mediaPixelEx);
                }
                // The oval is recalculated from every frame's size, so a resolution or rotation
                // change shows up on the next displayed frame.
                UpdateFaceOvel(bmp.Width, bmp.Height);
                // 96 DPI makes one source pixel one device-independent unit at standard scaling;
                // no palette is passed.
                var bi = new WriteableBitmap(bmp.Width, bmp.Height, 96, 96, pixelFormat, null);
                // LockBits in the bitmap's own format makes Scan0 point at rows laid out as the
                // pixelFormat chosen above.
                BitmapData srcData = bmp.LockBits(new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, bmp.PixelFormat);
                bi.Lock();
                // The byte count is the destination stride times the height, so both buffers must
                // share one row layout. A 640-pixel-wide 24-bit frame has 1920-byte rows, and 480
                // rows make 921,600 bytes.
                CopyMemory(bi.BackBuffer, srcData.Scan0, (uint)bi.BackBufferStride * (uint)bmp.Height);
                // Marking the full area dirty makes WPF re-render the whole image, not a region.
                bi.AddDirtyRect(new Int32Rect(0, 0, bmp.Width, bmp.Height));
                bi.Unlock();
                // Freeze comes after Unlock; a frozen bitmap can be read by the UI thread even
                // though this worker thread created it.
                bi.Freeze();
                // Only the locked bits are released here; the Bitmap object itself is disposed in
                // the finally block.
                bmp.UnlockBits(srcData);

                CameraImage = bi;

                // Decoding needs barcode capture and barcode detection both on and no pending
                // result, so a code is not re-sent while the host is still handling the previous
                // one.
                if (EnableBarcodeCapture && !IsAwaitingResult && EnableDetectBarcode)
                {
                    try
                    {
                        if (bmp != null)
                        {
                            // decode the current frame
                            try
                            {
                                // The same GDI+ bitmap is decoded before it is disposed; decode
                                // exceptions are swallowed so an unreadable frame does not
                                // interrupt the preview.
                                var result = reader.Decode(bmp);
                                if (result != null)
                                {
                                    // A non-null result means ZXing found a code in this frame;
                                    // throttling happens in the handler.
                                    OnBarcodeCaptureResultAvailable(result);
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                // Every frame that reaches this method ends here, whether or not it was displayed.
                bmp.Dispose();
                // Extraction stays on only while camera capture, automatic capture and face
                // detection are enabled and nothing is awaited. _isFaceExtracting records the last
                // state so SetExtraction runs only on a change, not on every frame. When
                // IsAwaitingResult turns true, the next frame switches extraction off. After
                // SetResult clears it, the next frame switches it back on.
                if (EnableCameraCapture && AutomaticCapture && !IsAwaitingResult && EnableDetectFaces)
                {
                    if (!_isFaceExtracting)
                    {
                        CurrentCamera?.Camera.SetExtraction(true);
                        _isFaceExtracting = !_isFaceExtracting;
                    }
                }
                else if (_isFaceExtracting)
                {
                    CurrentCamera?.Camera.SetExtraction(false);
                    _isFaceExtracting = !_isFaceExtracting;
                }
            }
        }

        /// <summary>
        /// Maps a GDI+ pixel format to the WPF format used for the WriteableBitmap. The formats are
        /// compared for equality one at a time, so their order does not matter. A format not listed
        /// throws NotSupportedException, which SetImageSource catches before falling back to
        /// Default.
        /// </summary>
        public static System.Windows.Media.PixelFormat Convert(System.Drawing.Imaging.PixelFormat pixelFormat)
        {
            if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format16bppGrayScale)
            {
                return System.Windows.Media.PixelFormats.Gray16;
            }
            if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format16bppRgb555)
            {
                return System.Windows.Media.PixelFormats.Bgr555;
            }
            if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format16bppRgb565)
            {
                return System.Windows.Media.PixelFormats.Bgr565;
            }
            if (pixelFormat == System.Drawing.Imaging.PixelFormat.Indexed)
            {
                return System.Windows.Media.PixelFormats.Bgr101010;
            }
            if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format1bppIndexed)
            {
                return System.Windows.Media.PixelFormats.Indexed1;
            }
            if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format4bppIndexed)
            {
                return System.Windows.Media.PixelFormats.Indexed4;
            }
            if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
            {
                return System.Windows.Media.PixelFormats.Indexed8;
            }
            if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb)
            {
                return System.Windows.Media.PixelFormats.Bgr24;
            }
            // Both sides use four bytes per pixel, so the row layout matches the copy in
            // SetImageSource; Bgr32 does not use the fourth byte when drawing.
            if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format32bppArgb)
            {
                return System.Windows.Media.PixelFormats.Bgr32;
            }
            if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format32bppPArgb)
            {
                return System.Windows.Media.PixelFormats.Pbgra32;
            }
            if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format32bppRgb)
            {
                return System.Windows.Media.PixelFormats.Bgr32;
            }
            if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format48bppRgb)
            {
                return System.Windows.Media.PixelFormats.Rgb48;
            }
            if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format64bppArgb)
            {
                return System.Windows.Media.PixelFormats.Prgba64;
            }
            // Undefined gives Default instead of an exception.
            if (pixelFormat == System.Drawing.Imaging.PixelFormat.Undefined)
            {
                return System.Windows.Media.PixelFormats.Default;
            }
            throw new NotSupportedException("Convertion not supported with " + pixelFormat.ToString());
        }

        #region BARCODE

        /// <summary>
        /// Passes decoded barcode text to subscribers, at most one send per pending result. When
        /// registration info exists it also requires more than 2 seconds since the last send, a
        /// timestamp shared with face captures. A scan at t=0 is sent. The same code at t=1.5 is
        /// ignored. At t=2.1 it is sent, provided SetResult has already cleared IsAwaitingResult.
        /// </summary>
        private void OnBarcodeCaptureResultAvailable(ZXing.Result result)
        {
            // Once the finalizer has started, late results are dropped.
            if (_shuttingDown)
            {
                return;
            }

            try
            {
                var sendToService = true;
                if (_settings.RegistrationInfo != null)
                {
                    // The comparison is strictly greater than 2 seconds; the initial MinValue
                    // timestamp lets the first scan through.
                    sendToService = (DateTime.Now - _previousScanSentTime).TotalSeconds > 2;
                }
                if (sendToService && !IsAwaitingResult)
                {
                    // The flag is set before invoking, so frames processed during or after the
                    // handler see it and do not send again; only SetResult or an exception clears
                    // it.
                    IsAwaitingResult = true;
                    OnBarcodeCapturedEvent?.Invoke(result.Text, this);
                    _previousScanSentTime = DateTime.Now;
                }
            }
            catch (Exception ex)
            {
                // If a subscriber throws, the flag is cleared so scanning resumes instead of
                // staying blocked.
                IsAwaitingResult = false;
                Log.Error(ex);
            }
            finally
            {
                // While a result is awaited the guidance text is left unchanged.
                if (!IsAwaitingResult)
                {
                    UpdateGuidanceMeessage();
                }
            }
        }

        #endregion
        /// <summary>
        /// Brush for the oval outline. It stays transparent until the first frame-level face result
        /// sets it to green or gray.
        /// </summary>
        private System.Windows.Media.Brush _ovelStrokeColor = System.Windows.Media.Brushes.Transparent;

        /// <summary>
        /// Single handoff between the camera thread and the display worker; it holds at most the
        /// newest unprocessed frame.
        /// </summary>
        private FrameQueue _previewQueue;

        /// <summary>
        /// ZXing reader built once in the constructor with default options and reused for every
        /// frame.
        /// </summary>
        private BarcodeReader reader;

        #region ORIGINAL CAMERA PROPERTIES
        /// <summary>
        /// True while the clear timer for EventStatusMessage is counting, so a second message does
        /// not start it again.
        /// </summary>
        private bool _isTimerRunning = false;
        /// <summary>
        /// Capture rotation in degrees; UpdateFaceOvel swaps width and height when it is 90 or 270.
        /// </summary>
        private int _cameraRotation;
        public int CameraRotation
        {
            get { return _cameraRotation; }
            set { SetProperty(ref _cameraRotation, value); }
        }
        public System.Windows.Media.Brush OvelStrokeColor
        {
            get { return _ovelStrokeColor; }
            set { SetProperty(ref _ovelStrokeColor, value); }
        }
        private bool _showOvel;
        public bool ShowOvel
        {
            get { return _showOvel; }
            set { SetProperty(ref _showOvel, value); }
        }

        private float _faceOvelY;
        public float FaceOvelY
        {
            get { return _faceOvelY; }
            set { SetProperty(ref _faceOvelY, value); }
        }

        private float _faceOvelX;
        public float FaceOvelX
        {
            get { return _faceOvelX; }
            set { SetProperty(ref _faceOvelX, value); }
        }

        /// <summary>
        /// The oval radii are normalised so the larger one is exactly 1 and the other is at most 1;
        /// UpdateFaceOvel sets them together with FaceOvelX and FaceOvelY.
        /// </summary>
        private float _faceOvelRadiusY;
        public float FaceOvelRadiusY
        {
            get { return _faceOvelRadiusY; }
            set { SetProperty(ref _faceOvelRadiusY, value); }
        }

        private float _faceOvelRadiusX;
        public float FaceOvelRadiusX
        {
            get { return _faceOvelRadiusX; }
            set { SetProperty(ref _faceOvelRadiusX, value); }
        }

        /// <summary>
        /// Always the negative of CameraRotation; both are set together in StartCapturing and
        /// CaptureSettingsChanged.
        /// </summary>
        private int _displayRotation;

        public int DisplayRotation
        {
            get { return _displayRotation; }
            set { SetProperty(ref _displayRotation, value); }
        }
        /// <summary>
        /// +1 normally, -1 when CaptureMirrored is set; it is set together with the camera's
        /// FlipHorizontal.
        /// </summary>
        private int _flipX = 1;

        public int FlipX
        {
            get { return _flipX; }
            set { SetProperty(ref _flipX, value); }
        }
        /// <summary>
        /// One timestamp throttles both face and barcode sends; MinValue ensures the first send
        /// passes the 2-second check.
        /// </summary>
        private DateTime _previousScanSentTime = DateTime.MinValue;

        #endregion

        #region NCHECK SPECIFIC PROPS

        /// <summary>
        /// Frame source assigned by the owner before StartCapturing; StopCapturing disposes its
        /// camera and sets this back to null.
        /// </summary>
        private IFrameSource _currentCamera;

        public IFrameSource CurrentCamera
        {
            get { return _currentCamera; }
            set { SetProperty(ref _currentCamera, value); }
        }

        /// <summary>
        /// Latest frozen preview frame; CaptureImage also encodes it for manual captures.
        /// </summary>
        private WriteableBitmap _cameraImage;

        public WriteableBitmap CameraImage
        {
            get
            {
                return _cameraImage;
            }
            set
            {
                SetProperty(ref _cameraImage, value);
            }
        }

        /// <summary>
        /// Holds the return value of StartFrameCapture. CaptureCommand observes it, and
        /// StopCapturing always resets it to false.
        /// </summary>
        private bool _isCapturing;

        public bool IsCapturing
        {
            get
            {
                return _isCapturing;
            }
            set
            {
                SetProperty(ref _isCapturing, value);
            }
        }

        /// <summary>
        /// True between handing a capture or barcode to subscribers and the host calling SetResult,
        /// or an exception. While true no further sends happen, CaptureCommand is disabled and the
        /// next frame turns face extraction off.
        /// </summary>
        private bool _isAwaitingResult;

        public bool IsAwaitingResult
        {
            get
            {
                return _isAwaitingResult;
            }
            set
            {
                SetProperty(ref _isAwaitingResult, value);
            }
        }

        /// <summary>
        /// Set in the constructor for non-free licences. With a free licence, CaptureImage sets it
        /// instead of taking a picture. SetResult with continueCapture false turns it off.
        /// </summary>
        private bool _automaticCapture;

        public bool AutomaticCapture
        {
            get
            {
                return _automaticCapture;
            }
            set
            {
                SetProperty(ref _automaticCapture, value);
            }
        }

        private bool _allowManualCapture;

        public bool AllowManualCapture
        {
            get
            {
                return _allowManualCapture;
            }
            set
            {
                SetProperty(ref _allowManualCapture, value);
            }
        }


        /// <summary>
        /// Face detection starts enabled; the setter also refreshes the guidance text.
        /// </summary>
        private bool _enableDetectFaces = true;

        # endregion

        /// <summary>
        /// Raised for automatic face captures with their compliance list, and for free-licence
        /// manual captures with a null list.
        /// </summary>
        public event Action<BiometricResultEventArgs, ReusableCameraUserControlViewModel, List<ComplianceValue>> OnImageCapturedEvent;

        /// <summary>
        /// Carries the decoded barcode text and this view model, so the host can answer through
        /// SetResult.
        /// </summary>
        public event Action<String, ReusableCameraUserControlViewModel> OnBarcodeCapturedEvent;

        public event Action<ReusableCameraUserControlViewModel> OnCaptureSettingsChangedEvent;

        private bool _enableCameraCapture;

        public bool EnableCameraCapture
        {
            get { return _enableCameraCapture; }
            set { SetProperty(ref _enableCameraCapture, value); }
        }

        private bool _enableBarcodeCapture;

        public bool EnableBarcodeCapture
        {
            get { return _enableBarcodeCapture; }
            set { SetProperty(ref _enableBarcodeCapture, value); }
        }

        private string _biometricUserGuideMessage;

        public string BiometricUserGuideMessage
        {
            get { return _biometricUserGuideMessage; }
            set
            {
                if (value != _biometricUserGuideMessage)
                {
                    SetProperty(ref _biometricUserGuideMessage, value);
                }
            }
        }

        /// <summary>
        /// Faces currently tracked, one entry per TrackingId. In this class the collection is
        /// changed on the dispatcher under _faceObjectsLock and read under the same lock.
        /// </summary>
        public ObservableCollection<FaceViewModel> _faceObjects;

        public ObservableCollection<FaceViewModel> FaceObjects
        {
            get { return _faceObjects; }
            set { SetProperty(ref _faceObjects, value); }
        }

        private string _cameraErrorMessage;

        public string CameraErrorMessage
        {
            get { return _cameraErrorMessage; }
            set { SetProperty(ref _cameraErrorMessage, value); }
        }

        private bool _showHatDetection;

        public bool ShowHatDetection
        {
            get { return _showHatDetection; }
            set { SetProperty(ref _showHatDetection, value); }
        }

        /// <summary>
        /// -1, 0 or 1 as returned by UpdateMaskStatus; MaskDetectionIndicateLevel uses the same
        /// scale.
        /// </summary>
        private int _hatDetectionIndicateLevel;

        public int HatDetectionIndicateLevel
        {
            get { return _hatDetectionIndicateLevel; }
            set { SetProperty(ref _hatDetectionIndicateLevel, value); }
        }

        private bool _showFaceMaskDetection;

        public bool ShowFaceMaskDetection
        {
            get { return _showFaceMaskDetection; }
            set { SetProperty(ref _showFaceMaskDetection, value); }
        }

        private int _maskDetectionIndicateLevel;

        public int MaskDetectionIndicateLevel
        {
            get { return _maskDetectionIndicateLevel; }
            set { SetProperty(ref _maskDetectionIndicateLevel, value); }
        }

        /// <summary>
        /// True means the camera is usable: StartCapturing sets it, the camera-in-use code clears
        /// it, and CanCaptureImage requires it.
        /// </summary>
        private bool _noCameraError = false;

        public bool NoCameraError
        {
            get { return _noCameraError; }
            set { SetProperty(ref _noCameraError, value); }
        }

        /// <summary>
        /// Peripherals keyed by type. PeripheralName reads the FACE and BARCODE entries, and group
        /// identification uses whichever entry comes first.
        /// </summary>
        private Dictionary<PeripheralType, Peripheral> _peripheral;

        public Dictionary<PeripheralType, Peripheral> Peripheral
        {
            get { return _peripheral; }
            set { SetProperty(ref _peripheral, value); }
        }

        /// <summary>
        /// Resolves a display name in a fixed order. First comes the FACE entry's name. Next, if
        /// there is a BARCODE entry, comes the FACE peripheral among the registered device
        /// peripherals whose code plus "BARCODE_EXT" equals the barcode code. Last comes the
        /// camera's own name. A barcode entry coded "CAM1BARCODE_EXT" therefore takes the name of
        /// face peripheral "CAM1". The barcode case needs RegistrationInfo set.
        /// </summary>
        public string PeripheralName
        {
            get
            {
                string pName = "";
                Peripheral p = null;
                Peripheral.TryGetValue(PeripheralType.FACE, out p);
                if (p != null)
                {
                    pName = p.PeripheralName;
                }
                else
                {
                    p = null;
                    Peripheral.TryGetValue(PeripheralType.BARCODE, out p);
                    if (p != null)
                    {
                        // The lambda reads p while FirstOrDefault runs, before the assignment
                        // completes, so the comparison uses the barcode peripheral's code.
                        p = _settings.RegistrationInfo.DeviceInfo.Peripherals
                            .Where(x => x.PeripheralType == PeripheralType.FACE && x.PeripheralCode + "BARCODE_EXT" == p.PeripheralCode)
                            .FirstOrDefault();
                        if (p != null)
                        {
                            pName = p.PeripheralName;
                        }
                    }
                }

                // An empty name from every peripheral lookup falls back to the camera's own name,
                // which needs CurrentCamera set.
                if (string.IsNullOrEmpty(pName))
                {
                    pName = CurrentCamera.Camera.Name;
                }

                return pName;

            }
        }

        private Peripheral _relatedBarcodePeripheral;

        public Peripheral RelatedBarcodePeripheral
        {
            get { return _relatedBarcodePeripheral; }
            set { SetProperty(ref _relatedBarcodePeripheral, value); }
        }

        private LivenessUserControlViewModel _livenessUserControlViewModel;

        public LivenessUserControlViewModel LivenessUserControlViewModel
        {
            get { return _livenessUserControlViewModel; }
            set { SetProperty(ref _livenessUserControlViewModel, value); }
        }

        /// <summary>
        /// Snackbar messages stay for 3000 ms; group identification failures are posted here.
        /// </summary>
        private SnackbarMessageQueue _messageQueueCaptureStatus;

        public SnackbarMessageQueue MessageQueueCaptureStatus
        {
            get { return _messageQueueCaptureStatus; }
            set { SetProperty(ref _messageQueueCaptureStatus, value); }
        }

        /// <summary>
        /// Asks the current frame source to force an extraction; it needs CurrentCamera to be set
        /// when executed.
        /// </summary>
        public ICommand ICAOForceCommand { get; set; }

        public ICommand CaptureCommand { get; set; }

        /// <summary>
        /// Clears EventStatusMessage after a delay. StartCapturing sets its 2000 ms interval and
        /// Elapsed handler; Elapsed fires on a thread-pool thread.
        /// </summary>
        private System.Timers.Timer _timer;

        private bool _canChangeCameraSettings;

        public bool CanChangeCameraSettings
        {
            get { return _canChangeCameraSettings; }
            set { SetProperty(ref _canChangeCameraSettings, value); }
        }

        private bool _isMultiFaceEnabled;

        public bool IsMultiFaceEnabled
        {
            get { return _isMultiFaceEnabled; }
            set { SetProperty(ref _isMultiFaceEnabled, value); }
        }

        /// <summary>
        /// The guidance text includes the face hint only when this flag is on, so the setter
        /// rebuilds it.
        /// </summary>
        public bool EnableDetectFaces
        {
            get { return _enableDetectFaces; }
            set
            {
                SetProperty(ref _enableDetectFaces, value);
                UpdateGuidanceMeessage();
            }
        }
        private bool _enableDetectBarcode;
        /// <summary>
        /// The setter rebuilds the guidance text, which adds the barcode hint when this flag is on.
        /// </summary>
        public bool EnableDetectBarcode
        {
            get { return _enableDetectBarcode; }
            set
            {
                SetProperty(ref _enableDetectBarcode, value);
                UpdateGuidanceMeessage();
            }
        }

        private string _eventStatusMessage;

        /// <summary>
        /// A non-empty message starts the clear timer unless it is already running, and timer_Tick
        /// then blanks it. A message set while the timer runs does not restart it: with a 2000 ms
        /// interval, a message at t=0 followed by another at t=1.5 is cleared at t=2.
        /// </summary>
        public string EventStatusMessage
        {
            get { return _eventStatusMessage; }
            set
            {
                if (!_isTimerRunning && !string.IsNullOrEmpty(value))
                {
                    _isTimerRunning = true;
                    _timer.Start();
                }
                SetProperty(ref _eventStatusMessage, value);
            }
        }

        private bool _isExtractWithICAO;

        /// <summary>
        /// True when any command-line argument starts with "icao"; StartCapturing uses it to hide
        /// the oval.
        /// </summary>
        public bool IsExtractWithICAO
        {
            get { return _isExtractWithICAO; }
            set { SetProperty(ref _isExtractWithICAO, value); }
        }

        private CaptureSettingsUserControlViewModel _captureSettingVM;

        /// <summary>
        /// Created lazily on first read with this view model as its owner, so the same instance is
        /// returned afterwards.
        /// </summary>
        public CaptureSettingsUserControlViewModel CaptureSettingVM
        {
            get
            {
                if (_captureSettingVM != null)
                {
                    return _captureSettingVM;
                }

                return _captureSettingVM = new CaptureSettingsUserControlViewModel(this);
            }
            set
            {
                SetProperty(ref _captureSettingVM, value);
            }
        }

        private readonly IRegionManager _regionManager;
        private IEventAggregator _eventAggregator;
        private ILicensingService _licensingService;
        private readonly Settings _settings;
        /// <summary>
        /// Resolves licensing and settings through Prism's ContainerLocator, which must already be
        /// set up. It creates the reader, timer, commands, liveness view model, face list and
        /// preview queue. It does not start the camera; StartCapturing does.
        /// </summary>
        public ReusableCameraUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, bool canChangeCameraSettings = true)
        {
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            var ContainerProvider = ContainerLocator.Container;
            _licensingService = ContainerProvider.Resolve<ILicensingService>();
            _settings = ContainerProvider.Resolve<INCheckSettings>().Settings;
            reader = new BarcodeReader();
            _timer = new System.Timers.Timer();
            Peripheral = new Dictionary<PeripheralType, Peripheral>();

            // Non-free licences capture automatically from face results; free licences rely on
            // CaptureCommand.
            if (!_licensingService.IsFree())
            {
                AutomaticCapture = true;
            }

            // CanExecute is re-evaluated whenever IsCapturing or IsAwaitingResult raises
            // PropertyChanged.
            CaptureCommand = new DelegateCommand(CaptureImage, CanCaptureImage)
                .ObservesProperty(() => IsCapturing)
                .ObservesProperty(() => IsAwaitingResult);

            ICAOForceCommand = new DelegateCommand(() => { this.CurrentCamera.ForceExtraction(); });

            this.LivenessUserControlViewModel = new LivenessUserControlViewModel();
            this.FaceObjects = new ObservableCollection<FaceViewModel>();
            this.CanChangeCameraSettings = canChangeCameraSettings;
            // Snackbar messages are shown for 3000 ms, i.e. three seconds.
            MessageQueueCaptureStatus = new SnackbarMessageQueue(new TimeSpan(0, 0, 0, 0, 3000));

            // The camera callback only enqueues; conversion, display and barcode decoding happen
            // on the queue's worker.
            _previewQueue = new FrameQueue(new Action<Bitmap>((x) =>
            {
                this.SetImageSource(x);
            }));
        }
        /// <summary>
        /// Runs on a thread-pool thread. It blanks the message, stops the timer and clears the
        /// flag, so the next non-empty message starts a fresh countdown. Setting the empty string
        /// does not restart the timer, because the setter ignores empty values.
        /// </summary>
        private void timer_Tick(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                EventStatusMessage = "";
                _timer.Stop();
                _isTimerRunning = false;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Fits a 3:4 (width:height) oval into the rotated frame and scales it by 0.9. For 640×480
        /// at rotation 0, 640 &gt; 480×0.75=360, so RadiusY=1, RadiusX=360/640=0.5625,
        /// FaceOvelX=0.5625×640×0.9=324 and FaceOvelY=480×0.9=432. At rotation 90 the sizes swap to
        /// 480×640, where 480 &gt; 480 is false, so both radii are 1. It runs only while a face is
        /// tracked; otherwise the previous values stay.
        /// </summary>
        private void UpdateFaceOvel(int width, int height)
        {
            if (FaceObjects.Any())
            {
                // For 90 and 270 degrees the frame's width and height trade places before fitting.
                var captureResolutionWidth = CameraRotation % 180 == 0 ? width : height;
                var captureResolutionHeight = CameraRotation % 180 == 0 ? height : width;
                if (captureResolutionWidth > captureResolutionHeight * 0.75f)
                {
                    FaceOvelRadiusY = 1f;
                    FaceOvelRadiusX = captureResolutionHeight * 0.75f / captureResolutionWidth;
                }
                else
                {
                    FaceOvelRadiusX = 1f;
                    FaceOvelRadiusY = captureResolutionWidth / (captureResolutionHeight * 0.75f);
                }

                FaceOvelX = FaceOvelRadiusX * (float)captureResolutionWidth * 0.9f;
                FaceOvelY = FaceOvelRadiusY * (float)captureResolutionHeight * 0.9f;
            }
        }

        /// <summary>
        /// Handles two kinds of callback, told apart by sender. An ICamera sender carries a
        /// frame-level result: the tracked ids, the extraction outcome and a compliance list. A
        /// string sender is a tracking id carrying one named attribute for that face. Only the
        /// ICamera branch can raise OnImageCapturedEvent. It runs on the caller's thread, and
        /// FaceObjects changes are marshalled to the dispatcher.
        /// </summary>
        private void _biometricService_OnFaceResultAvailable(object sender, EventArgs e)
        {
            if (_shuttingDown)
            {
                return;
            }

            // Without a current WPF Application there is no dispatcher to marshal to, so the event
            // is ignored.
            if (Application.Current != null)
            {
                try
                {
                    var faceEvent = e as BiometricResultEventArgs;
                    if (sender != null && sender is ICamera)
                    {
                        if (faceEvent.Objects != null)
                        {
                            // BeginInvoke queues the update without blocking the camera thread;
                            // the bound ObservableCollection has to be changed on the UI thread.
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                lock (_faceObjectsLock)
                                {
                                // An empty id list clears every face. Otherwise the collection is
                                // reconciled: ids missing from the event are removed and new ids
                                // are added, while kept entries retain their accumulated
                                // attributes. Tracked {A,B} with event {B,C} removes A, adds C and
                                // leaves B's rectangle intact.
                                if (faceEvent.Objects.Count == 0)
                                {
                                    FaceObjects.Clear();
                                }
                                else
                                {
                                    var toRemove = FaceObjects.Where(x => !faceEvent.Objects.Contains(x.TrackingId)).ToList();
                                    foreach (var r in toRemove)
                                    {
                                        FaceObjects.Remove(r);
                                    }
                                    var toAdd = faceEvent.Objects.Where(y => !FaceObjects.Any(x => x.TrackingId.Equals(y))).ToList();
                                    foreach (var a in toAdd)
                                    {
                                        FaceObjects.Add(new FaceViewModel()
                                        {
                                            TrackingId = a as string
                                        });
                                    }
                                }
                                }

                                // Green while any face is tracked, gray otherwise.
                                OvelStrokeColor = FaceObjects.Count > 0 ? System.Windows.Media.Brushes.Green : System.Windows.Media.Brushes.Gray;
                            }));
                        }

                        // Both outcomes take the capture path; a failed liveness check is reported
                        // from the compliance list below.
                        if (faceEvent.Result == BiometricResult.Extracted || faceEvent.Result == BiometricResult.SpoofDetected)
                        {
                            try
                            {
                                if (AutomaticCapture)
                                {
                                    // Each tuple holds a compliance type, a detection mode and two
                                    // bytes. A REQUIRED entry fails when Item4 is below Item3:
                                    // REQUIRED MASK with Item3=50 and Item4=30 fails and produces
                                    // the no-mask message.
                                    var listAttr = faceEvent.Attribute.Item2 as List<(ComplianceValueType, FacePropertyDetectionModes, byte, byte)>;
                                    var failedResults = listAttr.Where(x => x.Item2 == FacePropertyDetectionModes.REQUIRED && x.Item4 < x.Item3).ToList();
                                    if (failedResults != null && failedResults.Count > 0)
                                    {
                                        // Failure messages are joined with newlines: LIVENESS
                                        // gives the spoof text, MASK the no-mask text and any
                                        // other type the no-hat text. They only set the status
                                        // message; the send below still happens.
                                        EventStatusMessage = failedResults.Select(x =>
                                        {
                                            return x.Item1 == ComplianceValueType.LIVENESS ?
                                                Resource.SpoofDetected_Str :
                                                x.Item1 == ComplianceValueType.MASK ? Resource.NoMaskDetected_Str : Resource.NoSafetyHatDetected_Str;
                                        }).Aggregate((x, y) => { return x + "\n" + y; });
                                    }

                                    // Same throttle as barcodes: with registration info, more than
                                    // 2 seconds since the last send of either kind.
                                    var sendToService = true;

                                    if (_settings.RegistrationInfo != null)
                                    {
                                        sendToService = (DateTime.Now - _previousScanSentTime).TotalSeconds > 2;
                                    }
                                    if (sendToService && !IsAwaitingResult)
                                    {
                                        IsAwaitingResult = true;
                                        // The tuple fields are passed to ComplianceValue in the
                                        // order type, Item4, Item3, mode.
                                        OnImageCapturedEvent?.Invoke(faceEvent, this, listAttr.Select(
                                            x => new ComplianceValue(x.Item1, x.Item4, x.Item3, x.Item2)
                                            ).ToList());
                                        _previousScanSentTime = DateTime.Now;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // On failure the flag is cleared so later results can be sent.
                                IsAwaitingResult = false;
                                Log.Error(ex);
                            }
                        }
                        else
                        {
                            // Any other outcome produces no capture, only a status message;
                            // results not listed leave the message unchanged.
                            if (faceEvent.Result == BiometricResult.SpoofDetected)
                            {
                                EventStatusMessage = Resource.SpoofDetected_Str;
                            }
                            else if (faceEvent.Result == BiometricResult.Timeout)
                            {
                                EventStatusMessage = Resource.LivenessTimeout_Str;
                            }
                            else if (faceEvent.Result == BiometricResult.NotExtracted)
                            {
                                EventStatusMessage = Resource.PoorQualityFaceImageOrCheckLighting_Str;
                            }
                            else if (faceEvent.Result == BiometricResult.NotDetected)
                            {
                                EventStatusMessage = Resource.NoFacesAvailable_Str;
                            }
                        }
                    }

                    // Per-face attribute updates apply only while camera capture is enabled and
                    // the id matches a tracked face.
                    if (sender != null && sender.GetType() == typeof(string) && EnableCameraCapture)
                    {
                        FaceViewModel trackedFace;
                        lock (_faceObjectsLock)
                        {
                            // The lookup runs under the lock so it does not race the dispatcher
                            // reconciliation above; the found entry is updated outside it.
                            trackedFace = FaceObjects.FirstOrDefault(x => x.TrackingId.Equals(sender));
                        }
                        if (trackedFace != null && faceEvent != null)
                        {
                            var attr = faceEvent.Attribute;
                            if (attr.Item1 != null || attr.Item2 != null)
                            {
                                // Each case casts Item2 to the type expected for that attribute
                                // name; a mismatched type throws and is logged by the outer catch.
                                // Names without a case change nothing here but can still reach the
                                // confidence update below.
                                switch (faceEvent.Attribute.Item1)
                                {
                                    case "BoundingRect":
                                        trackedFace.Rect = (Rectangle)attr.Item2;
                                        break;
                                    case "Yaw":
                                        trackedFace.Yaw = (float)attr.Item2;
                                        break;
                                    case "LivenessAction":
                                        trackedFace.LivenessAction = (List<string>)attr.Item2;
                                        break;
                                    case "LivenessTargetYaw":
                                        trackedFace.LivenessTargetYaw = (float)attr.Item2;
                                        break;
                                    case "Roll":
                                        trackedFace.Roll = (float)attr.Item2;
                                        break;
                                    case "IcaoWarnings":
                                        trackedFace.UpdateWarnings(attr.Item2 as List<string>);
                                        break;
                                    case "FaceMask":
                                        // The threshold is looked up on each event with a default
                                        // of 50; mode NONE hides the indicator instead of
                                        // computing a level.
                                        var maskThreshold = DeviceSettingsUtils.GetComplianceThreshold(ComplianceValueType.MASK, 50);
                                        if (maskThreshold.Item1 != FacePropertyDetectionModes.NONE)
                                        {
                                            ShowFaceMaskDetection = true;
                                            byte maskConfidence = (byte)attr.Item2;
                                            MaskDetectionIndicateLevel = UpdateMaskStatus(maskConfidence, maskThreshold.Item1, maskThreshold.Item2);
                                        }
                                        else
                                        {
                                            ShowFaceMaskDetection = false;
                                        }
                                        break;
                                    case "HeadCovering":
                                        var hatThreshold = DeviceSettingsUtils.GetComplianceThreshold(ComplianceValueType.HAT, 50);
                                        if (hatThreshold.Item1 != FacePropertyDetectionModes.NONE)
                                        {
                                            ShowHatDetection = true;
                                            byte hatConfidence = (byte)attr.Item2;
                                            HatDetectionIndicateLevel = UpdateMaskStatus(hatConfidence, hatThreshold.Item1, hatThreshold.Item2);
                                        }
                                        else
                                        {
                                            ShowHatDetection = false;
                                        }
                                        break;

                                }
                                // Any attribute whose value is a boxed byte is also passed to the
                                // face's ICAO data under the attribute name, including FaceMask
                                // and HeadCovering.
                                if ((attr.Item2 as byte?).HasValue)
                                {
                                    trackedFace?.ICAOData?.UpdateConfidence(attr.Item1, (byte)attr.Item2);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
                finally
                {
                    // Guidance is refreshed after every callback unless a result is awaited.
                    if (!IsAwaitingResult)
                    {
                        UpdateGuidanceMeessage();
                    }
                }
            }
        }
        /// <summary>
        /// Applies new settings only when this camera's hardware id already has a stored entry and
        /// the values differ. It writes them into the entry and assigns the settings object back to
        /// INCheckSettings. It then pushes resolution, frame rate, rotation and mirroring to the
        /// camera and the view. If capture is running, it stops and restarts it 500 ms later on a
        /// thread-pool continuation whose result is not awaited.
        /// </summary>
        public void CaptureSettingsChanged(CaptureSettings newSettings)
        {
            try
            {
                var camSettings = _settings.CameraCaptureSettings.Where(x => x.Key == CurrentCamera.Camera.HardwareId).FirstOrDefault();
                if (camSettings != null && !newSettings.Equals(camSettings.Value))
                {
                    camSettings.Value = newSettings;
                    ContainerLocator.Container.Resolve<INCheckSettings>().Settings = _settings;
                    CurrentCamera.Camera.CaptureWidth = newSettings.CaptureWidth;
                    CurrentCamera.Camera.CaptureHeight = newSettings.CaptureHeight;
                    CurrentCamera.Camera.Fps = newSettings.Fps;
                    CurrentCamera.Camera.Rotate = newSettings.RotationAngle;
                    CameraRotation = newSettings.RotationAngle;
                    DisplayRotation = newSettings.RotationAngle * -1;
                    FlipX = newSettings.CaptureMirrored ? -1 : 1;
                    CurrentCamera.Camera.FlipHorizontal = newSettings.CaptureMirrored;
                    if (IsCapturing)
                    {
                        CurrentCamera?.StopFrameCapture();
                        Task.Delay(500).ContinueWith(x =>
                        {
                            return CurrentCamera?.StartFrameCapture();
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }
        /// <summary>
        /// Runs on the finalizer thread. _shuttingDown makes the barcode and face handlers return
        /// at once for any late callback before capture is stopped.
        /// </summary>
        ~ReusableCameraUserControlViewModel()
        {
            this._shuttingDown = true;
            StopCapturing();
        }

        /// <summary>
        /// Returns -1 when mode is NONE or confidence is exactly 254. In DETECT mode it returns 1
        /// if confidence exceeds threshold, else 0. In any other mode it returns -1 if confidence
        /// exceeds threshold, else 1. With threshold 50, DETECT gives 80→1 and 40→0, and REQUIRED
        /// gives 80→-1 and 50→1 because the test is strict.
        /// </summary>
        private int UpdateMaskStatus(byte confidence, FacePropertyDetectionModes maskDetectionMode, byte threshold)
        {
            int level = -1;
            if (maskDetectionMode != FacePropertyDetectionModes.NONE)
            {
                if (confidence == 254)
                {
                    level = -1;
                }
                else if (maskDetectionMode == FacePropertyDetectionModes.DETECT)
                {
                    if (threshold < confidence)
                    {
                        level = 1;
                    }
                    else
                    {
                        level = 0;
                    }
                }
                else
                {
                    if (threshold < confidence)
                    {
                        level = -1;
                    }
                    else
                    {
                        level = 1;
                    }
                }
            }
            return level;
        }

        /// <summary>
        /// Builds the guidance text: the face hint (settings text, or the resource default when it
        /// is empty) when face detection is on or the licence is free, then "/" and the barcode
        /// hint when barcode detection is on, e.g. "&lt;face&gt;/&lt;barcode&gt;". With
        /// ShowCameraGuidanceMessage off, only the barcode-waiting text is shown. Each step assigns
        /// the property, so bindings can see intermediate values.
        /// </summary>
        public void UpdateGuidanceMeessage()
        {
            if (_settings.ShowCameraGuidanceMessage)
            {
                BiometricUserGuideMessage = string.Empty;
                // The licence service is resolved from the container on every call.
                if (EnableDetectFaces || ContainerLocator.Container.Resolve<ILicensingService>().IsFree())
                {
                    BiometricUserGuideMessage = string.IsNullOrEmpty(_settings.CameraGuidanceMessage) ? Resource.CameraGuidanceMessage_Str : _settings.CameraGuidanceMessage;
                }
                if (EnableDetectBarcode)
                {
                    if (!string.IsNullOrEmpty(BiometricUserGuideMessage))
                    {
                        BiometricUserGuideMessage += "/";
                    }
                    BiometricUserGuideMessage += Resource.BarcodeGuidanceMessage_Str;
                }
            }
            else
            {
                BiometricUserGuideMessage = Resource.BarcodeGuidanceWaiting_Str;
            }
        }

        /// <summary>
        /// NewFrame handler, called on the capture side. The original image is handed to the queue
        /// only when a WPF dispatcher exists. The queue then owns it, disposing it either when it
        /// is superseded or in SetImageSource.
        /// </summary>
        public void OnImageCaptured(IFrameSource frameSource, Frame frame, double fps)
        {
            try
            {
                if (frame != null)
                {
                    if (frame.OriginalImage != null)
                    {
                        if (Application.Current != null && Application.Current.Dispatcher != null)
                        {
                            _previewQueue.Enqueue(frame.OriginalImage);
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
        /// Renames the entry whose PeripheralCode matches, changing the stored object itself. It
        /// raises both notifications even without a match, so bindings re-read PeripheralName.
        /// </summary>
        public void UpdatePeripheral(Peripheral updatedCam)
        {
            var cam = Peripheral.Values.Where(x => x.PeripheralCode == updatedCam.PeripheralCode).FirstOrDefault();
            if (cam != null)
            {
                cam.PeripheralName = updatedCam.PeripheralName;
            }

            RaisePropertyChanged("Peripheral");
            RaisePropertyChanged("PeripheralName");
        }
        /// <summary>
        /// Only messages from the "Neurotec" sender are handled. Code -200 is ignored. Code -91
        /// shows the camera-in-use message and clears NoCameraError, which CanCaptureImage
        /// requires. Every other code is logged.
        /// </summary>
        private void CurrentCamera_NotifyMessage(string sender, int code)
        {
            try
            {
                if (sender.Equals("Neurotec"))
                {
                    if (code != -200)
                    {
                        if (code == -91)
                        {
                            NoCameraError = false;
                            CameraErrorMessage = Resource.CameraIsInUseByAnotherApplication_Str;
                        }
                        else
                        {
                            Log.Error("Unhandled Neurotec code:" + code);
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
        /// Decides whether to show the oval from the liveness mode and the ICAO flag. With a camera
        /// it clears errors, loads or creates this hardware's stored settings (default 640×480,
        /// 32-bit, 30 fps, no rotation or mirroring) and pushes them to the camera and the view. It
        /// then subscribes the handlers, starts capture and configures the timer. Handlers are
        /// added with +=, so each call is meant to pair with StopCapturing.
        /// </summary>
        public void StartCapturing()
        {
            var livenessSettings = GetLivenessSettings();
            var livenessDetectionMode = livenessSettings.Item1;
            this.IsExtractWithICAO = Array.FindAll(Environment.GetCommandLineArgs(), x => x.StartsWith("icao")).Any();
            // The oval shows only outside ICAO mode and when a liveness mode other than NONE is
            // configured.
            ShowOvel = !(IsExtractWithICAO || livenessDetectionMode == FacePropertyDetectionModes.NONE);
            Log.Info("Start capturing");
            try
            {
                if (CurrentCamera != null)
                {
                    NoCameraError = true;
                    CameraErrorMessage = string.Empty;
                    UpdateGuidanceMeessage();
                    var settings = new CaptureSettings()
                    {
                        CaptureHeight = 480,
                        CaptureWidth = 640,
                        CaptureMirrored = false,
                        RotationAngle = 0,
                        ColorDepth = 32,
                        Fps = 30
                    };
                    var camSettings = _settings.CameraCaptureSettings.Where(x => x.Key == CurrentCamera.Camera.HardwareId).FirstOrDefault();
                    if (camSettings != null)
                    {
                        settings = camSettings.Value;
                    }
                    else
                    {
                        // A camera seen for the first time gets the defaults stored under its
                        // hardware id, and the settings object is assigned back.
                        _settings.CameraCaptureSettings.Add(new CameraSettingsKeyValuePair()
                        {
                            Key = CurrentCamera.Camera.HardwareId,
                            Value = settings
                        });
                        ContainerLocator.Container.Resolve<INCheckSettings>().Settings = _settings;
                    }
                    CurrentCamera.Camera.CaptureWidth = settings.CaptureWidth;
                    CurrentCamera.Camera.CaptureHeight = settings.CaptureHeight;
                    CurrentCamera.Camera.CaptureBitsPerPixel = settings.ColorDepth;
                    CurrentCamera.Camera.FlipHorizontal = settings.CaptureMirrored;
                    CameraRotation = settings.RotationAngle;
                    DisplayRotation = settings.RotationAngle * -1;
                    FlipX = settings.CaptureMirrored ? -1 : 1;
                    CurrentCamera.Camera.Rotate = settings.RotationAngle;
                    CurrentCamera.Camera.Fps = settings.Fps;

                    // Handlers are attached before StartFrameCapture so the first frames and
                    // results are not missed.
                    CurrentCamera.NewFrame += OnImageCaptured;
                    CurrentCamera.OnResultAvailable += _biometricService_OnFaceResultAvailable;
                    CurrentCamera.NotifyMessage += CurrentCamera_NotifyMessage;

                    IsCapturing = CurrentCamera.StartFrameCapture();
                    // The tick handler is added on every start and removed in StopCapturing; the
                    // interval is 2000 ms.
                    _timer.Elapsed += timer_Tick;
                    _timer.Interval = 2000;
                }
                else
                {
                    // Without a camera the method returns here, so "End start capturing" is not
                    // logged and IsCapturing keeps its value.
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            Log.Info("End start capturing");
        }

        /// <summary>
        /// Uses the client liveness mode and threshold (defaults NONE and 50). If the client mode
        /// has no value but FACE_LIVENESS_MODE does, it falls back: "NONE" gives NONE, any other
        /// value gives REQUIRED, and the threshold comes from FACE_LIVENESS_THRESHOLD (default 50).
        /// </summary>
        private static (FacePropertyDetectionModes, byte) GetLivenessSettings()
        {
            var livenessDetectionMode = DeviceSettingsUtils.GetValueAndCovertFor<FacePropertyDetectionModes>(ServiceSettingKey.CLIENT_FACE_LIVENESS_MODE, FacePropertyDetectionModes.NONE);
            var livenessThreshold = DeviceSettingsUtils.GetValueAndCovertFor(ServiceSettingKey.CLIENT_FACE_LIVENESS_CONFIDENCE_THRESHOLD, (byte)50);
            if (DeviceSettingsUtils.GetValueFor(ServiceSettingKey.CLIENT_FACE_LIVENESS_MODE)?.Value == null && DeviceSettingsUtils.GetValueFor(ServiceSettingKey.FACE_LIVENESS_MODE)?.Value != null)
            {
                livenessDetectionMode = DeviceSettingsUtils.GetValueAndCovertFor(ServiceSettingKey.FACE_LIVENESS_MODE, "NONE").Equals("NONE") ? FacePropertyDetectionModes.NONE : FacePropertyDetectionModes.REQUIRED;
                livenessThreshold = DeviceSettingsUtils.GetValueAndCovertFor(ServiceSettingKey.FACE_LIVENESS_THRESHOLD, (byte)50);
            }

            return (livenessDetectionMode, livenessThreshold);
        }
        /// <summary>
        /// Detaches the handlers first so no frames or results arrive during teardown. It then
        /// stops capture, disposes the camera and clears CurrentCamera, so a new frame source must
        /// be assigned before the next StartCapturing. It also stops the clear timer, and
        /// IsCapturing ends false even if a step throws.
        /// </summary>
        public void StopCapturing()
        {
            Log.Info("Stop capturing");
            try
            {
                if (CurrentCamera != null)
                {
                    CurrentCamera.NewFrame -= OnImageCaptured;
                    CurrentCamera.OnResultAvailable -= _biometricService_OnFaceResultAvailable;
                    CurrentCamera.NotifyMessage -= CurrentCamera_NotifyMessage;

                    CurrentCamera.StopFrameCapture();

                    CurrentCamera.Camera.Dispose();
                    CurrentCamera = null;
                }

                if(_timer != null)
                {
                    _timer.Elapsed -= timer_Tick;
                    _timer.Stop();
                    _isTimerRunning = false;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                IsCapturing = false;
            }

            Log.Info("End stop capturing");
        }

        /// <summary>
        /// Manual capture needs a running camera, no pending result and no camera error.
        /// </summary>
        private bool CanCaptureImage()
        {
            return IsCapturing && !IsAwaitingResult && NoCameraError;
        }

        /// <summary>
        /// The host's acknowledgment of a sent capture or scan. Clearing IsAwaitingResult
        /// re-enables sending and extraction. With continueCapture false, automatic capture is
        /// switched off instead of the guidance being refreshed.
        /// </summary>
        public void SetResult(bool value, bool continueCapture = true)
        {
            IsAwaitingResult = false;
            if (continueCapture)
            {
                UpdateGuidanceMeessage();
            }
            else
            {
                this.AutomaticCapture = false;
            }
        }
        /// <summary>
        /// async void command handler, so every exception is caught here. With a free licence it
        /// encodes CameraImage as JPEG with a counter-rotation and reloads it as a GDI+ Bitmap. It
        /// then either runs group identification, when multiface is enabled, or sends the JPEG
        /// bytes through OnImageCapturedEvent. With any other licence it only turns on automatic
        /// capture.
        /// </summary>
        public async void CaptureImage()
        {
            try
            {
                if (_licensingService.IsFree())
                {
                    var requestData = new IdentifyReportParams();
                    using (var outStream = new MemoryStream())
                    {
                        var bitmapEncoder = new JpegBitmapEncoder();

                        // Encoder rotation is the opposite of the camera's: 90 becomes 270, 270
                        // becomes 90, 180 stays 180, and any other value applies none.
                        switch (CurrentCamera.Camera.Rotate)
                        {
                            case 270: bitmapEncoder.Rotation = System.Windows.Media.Imaging.Rotation.Rotate90; break;
                            case 180: bitmapEncoder.Rotation = System.Windows.Media.Imaging.Rotation.Rotate180; break;
                            case 90: bitmapEncoder.Rotation = System.Windows.Media.Imaging.Rotation.Rotate270; break;
                            default: bitmapEncoder.Rotation = System.Windows.Media.Imaging.Rotation.Rotate0; break;
                        }


                        bitmapEncoder.Frames.Add(BitmapFrame.Create(this.CameraImage));
                        bitmapEncoder.Save(outStream);
                        // The stream is rewound so the Bitmap constructor reads the JPEG from its
                        // start.
                        outStream.Position = 0;

                        using (var bmp = new Bitmap(outStream))
                        {
                            if (_licensingService.IsFree() && _settings.IsMultifaceEnabled)
                            {
                                // An identification already in progress makes this call return
                                // without doing anything; the using blocks still dispose the
                                // stream and bitmap.
                                if (IsAwaitingResult)
                                {
                                    return;
                                }
                                else
                                {
                                    IsAwaitingResult = true;
                                    // Cloning to 32-bit ARGB gives a separate bitmap that outlives
                                    // the using block. MultifaceCaptureHelper takes ownership of
                                    // it after disposing any previous image.
                                    var clonedBm = bmp.Clone(new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                                    if(clonedBm != null)
                                    {
                                        if(MultifaceCaptureHelper.MultifaceImage != null)
                                        {
                                            MultifaceCaptureHelper.MultifaceImage.Dispose();
                                        }
                                        MultifaceCaptureHelper.MultifaceImage = clonedBm;
                                    }
                                    bool success = false;
                                    try
                                    {
                                        success = await GetGroupPersonLIstAndUploadImage(clonedBm);
                                    }
                                    finally
                                    {
                                        // The flag is cleared even if the upload throws; the
                                        // exception then reaches the outer catch and is logged.
                                        IsAwaitingResult = false;
                                    }
                                    if (success)
                                    {
                                        // Only a successful identification moves the app into
                                        // multiface attendance.
                                        _eventAggregator.GetEvent<NCheckStateChangedEvent>().Publish(NCheckState.START_MULTIFACE_ATTENDANCE);
                                    }
                                }
                            }
                            else
                            {
                                // Stays set until the host calls SetResult.
                                IsAwaitingResult = true;
                                byte[] sendingData = null;
                                using (var clonedBm = bmp.Clone(new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.PixelFormat.Format32bppArgb))
                                {
                                    using (var streamSave = new MemoryStream())
                                    {
                                        clonedBm.Save(streamSave, ImageFormat.Jpeg);
                                        sendingData = streamSave.ToArray();
                                    }
                                }
                                var eventData = new EventIdData()
                                {
                                    PeripheralType = PeripheralType.FACE,
                                    RawData = sendingData
                                };
                                // Manual captures are reported as Extracted with the JPEG bytes as
                                // raw face data and no compliance list.
                                OnImageCapturedEvent?.Invoke(new BiometricResultEventArgs()
                                {
                                    EventIdData = new List<EventIdData>() { eventData },
                                    Result = BiometricResult.Extracted
                                }, this, null);
                            }
                        }
                    }
                }
                else
                {
                    AutomaticCapture = true;

                    UpdateGuidanceMeessage();
                }

            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Runs on the thread pool. It fetches the group users, rebuilds
        /// MultifaceCaptureHelper.GroupPersonList, saves the image to a temp JPEG and asks the
        /// service to identify users in that file. It stores the returned list with
        /// IsAutomaticallyFaceIdentified set where a Person was matched. Each failure posts a
        /// snackbar message, logs and makes the result false; the lambda writes success before it
        /// is returned after the await.
        /// </summary>
        private async Task<bool> GetGroupPersonLIstAndUploadImage(Bitmap clonedBm)
        {
            bool success = true;
            await Task.Run(() =>
            {
                var ncheckService = ContainerLocator.Container.Resolve<INCheckService>("NCheckRemoteService");
                var groupUserList = ncheckService?.GetGroupUsers(-1, -1, null);
                if (groupUserList != null && groupUserList.StatusCode == NCheckResponseStatus.SUCCESS && groupUserList.ReturnValue != null && groupUserList.ReturnValue.Data != null)
                {
                    // Uses the first entry of the peripheral map, so at least one peripheral must
                    // be registered.
                    MultifaceCaptureHelper.Peripheral = Peripheral.ElementAt(0).Value;
                    MultifaceCaptureHelper.GroupPersonList.Clear();
                    foreach (var p in groupUserList.ReturnValue.Data)
                    {
                        MultifaceCaptureHelper.GroupPersonList.Add(new GroupPerson()
                        {
                            Person = p,
                        });
                    }

                    try
                    {
                        // GetTempPath ends with a directory separator, so the fixed file name is
                        // appended directly and overwritten on each capture.
                        var path = System.IO.Path.GetTempPath() + "multiface.jpeg";

                        clonedBm.Save(path, ImageFormat.Jpeg);

                        var identifiedUserList = ncheckService?.GetIdentifyUsersInGroup(path);
                        if (identifiedUserList.StatusCode == NCheckResponseStatus.SUCCESS && identifiedUserList.ReturnValue != null)
                        {
                            MultifaceCaptureHelper.IdentifiedPersonList.Clear();
                            // Both lists are reset before the identified list is replaced with the
                            // service result.
                            MultifaceCaptureHelper.UnIdentifiedPersonList = null;
                            MultifaceCaptureHelper.IdentifiedPersonList = identifiedUserList.ReturnValue;

                            foreach (var item in MultifaceCaptureHelper.IdentifiedPersonList)
                            {
                                item.IsAutomaticallyFaceIdentified = item.Person != null;
                            }
                        }
                        else
                        {
                            MessageQueueCaptureStatus.Enqueue(Resource.FailedToIdentifyUsersAssignedToGroup_Str);
                            success = false;
                            Log.Error(identifiedUserList.StatusDescription);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageQueueCaptureStatus.Enqueue(Resource.ErorOccurredWhenIdentifyingUsersInGroup_Str);
                        success = false;
                        Log.Error(ex);
                    }
                }
                else
                {
                    MessageQueueCaptureStatus.Enqueue(Resource.FailedToRetrieveUsersAssignedToGroup_Str);
                    success = false;
                    Log.Error(groupUserList?.StatusDescription);
                }
            });

            return success;
        }

        private bool _shuttingDown;

        private bool _isFaceExtracting = false;
        private readonly object _faceObjectsLock = new object();
        /// <summary>
        /// Latest-frame-wins handoff between the camera thread and one worker. Enqueue disposes any
        /// frame not yet taken, adds the new one and starts a worker if none is running. The worker
        /// runs the action on each dequeued frame in turn, waiting for each to finish. Frames
        /// arriving meanwhile replace one another, so at most one waits.
        /// </summary>
        private class FrameQueue
        {
            private Task executor;
            private ConcurrentQueue<Bitmap> queue = new ConcurrentQueue<Bitmap>();
            private Action<Bitmap> action;
            public FrameQueue(Action<Bitmap> action)
            {
                this.action = action;
            }

            public void Enqueue(Bitmap frame)
            {
                Bitmap temp = null;
                // Stale frames are disposed here because nothing else would release them once they
                // leave the queue.
                while (!queue.IsEmpty)
                {
                    queue.TryDequeue(out temp);
                    temp?.Dispose();
                    temp = null;
                }
                queue.Enqueue(frame);
                // The lock stops two concurrent Enqueue calls from both starting a worker; the
                // worker clears executor itself when the queue runs dry.
                lock (this)
                {
                    if (this.executor == null || this.executor.IsCompleted)
                    {
                        this.executor = Task.Run(() =>
                        {
                            Bitmap inQueue = null;
                            // The loop ends at the first failed dequeue; the next Enqueue then
                            // finds the task completed or null and starts a new one.
                            while (queue.TryDequeue(out inQueue) && inQueue != null)
                            {
                                // The delegate runs asynchronously and WaitOne blocks the worker
                                // until it completes, so frames reach SetImageSource strictly one
                                // at a time.
                                action.BeginInvoke(inQueue, null, null).AsyncWaitHandle.WaitOne();
                            }
                            this.executor = null;
                        });
                    }
                }
            }
        }
    }
}
