/*
 * Connects an iris scanner to a WPF view: it shows live preview frames, turns scanner results and
 * manual captures into one capture event, and keeps the scanner's capture position in saved
 * settings. The scanner's callbacks arrive off the UI thread. They are passed to the dispatcher
 * before they touch bound properties or the preview bitmap. StartCapturing and StopCapturing must
 * be called as a pair, because they attach and detach the scanner and timer handlers. Consumers
 * handle OnImageCapturedEvent, then call SetResult to clear IsAwaitingResult so the next capture
 * can proceed.
 */
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using NCheck.Core.Service.Iris;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System.Drawing;
using System.Drawing.Imaging;

namespace Common.UI.ViewModels
{
    /// <summary>
    /// Bindable view model for one iris peripheral; the scanner and peripheral are assigned from
    /// outside through CurrentIris and Peripheral.
    /// </summary>
    public class ReusableIrisUserControlViewModel : BindableBase, PeripheralBase
    {
        private static readonly ILogger Log = LoggerManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private ILicensingService _licensingService;
        private readonly IContainerProvider _container;
        /// <summary>
        /// Clears EventStatusMessage after a delay; the interval and Elapsed handler are set in
        /// StartCapturing, and both are removed or stopped in StopCapturing.
        /// </summary>
        private Timer _timer;
        private bool _allowManualCapture;
        /// <summary>
        /// Keeps the EventStatusMessage setter from restarting the timer while a clear is already
        /// pending; timer_Tick and StopCapturing reset it.
        /// </summary>
        private bool _isTimerRunning = false;
        private IIrisScanner _currentIris;
        /// <summary>
        /// Set only by the finalizer, so scanner results still in flight are dropped instead of
        /// updating a view model being collected.
        /// </summary>
        private bool _shuttingDown;
        private bool _isAwaitingResult;
        private bool _automaticCapture;
        private bool _isCapturing;
        private WriteableBitmap _irisImage;
        private bool _noIrisError;
        private string _biometricUserGuideMessage;
        private Peripheral _peripheral;
        private string _eventStatusMessage;
        private bool _enableDetectIrises;
        private bool _isSettingsOpen;
        private string _capturePosition;
        public ICommand IrisSettingsCommand { get; set; }
        public bool AllowManualCapture { get { return _allowManualCapture; } set { SetProperty(ref _allowManualCapture, value); } }
        public IIrisScanner CurrentIris
        {
            get { return _currentIris; }
            set
            {
                // The callback runs only when the scanner reference actually changes, so the bound
                // position list is rebuilt once per new scanner.
                SetProperty(ref _currentIris, value, () =>
                {
                    RaisePropertyChanged("SupportedPositions");
                });

                //load the scanner settings from the saved settings
                if (CurrentIris != null)
                {
                    var container = ContainerLocator.Container;
                    var settings = _container.Resolve<INCheckSettings>().Settings.IrisScannerSettings;
                    // Matches saved entries whose Key equals the peripheral's code, or null when
                    // Peripheral is unset, so Peripheral should be assigned before CurrentIris for
                    // the saved position to be found.
                    var savedSettings = settings?.Where(x => x.Key == Peripheral?.PeripheralCode).FirstOrDefault();
                    if (savedSettings != null)
                    {
                        // Pushes the saved position into the scanner and mirrors it in
                        // CapturePosition, so the settings selector opens showing what the scanner
                        // will use.
                        CurrentIris.CurrentPosition = savedSettings.IrisPosition;
                        CapturePosition = CurrentIris.CurrentPosition;
                    }
                }
            }
        }
        public bool IsAwaitingResult
        {
            get { return _isAwaitingResult; }
            set
            {
                SetProperty(ref _isAwaitingResult, value);
            }
        }

        public bool AutomaticCapture
        {
            get { return _automaticCapture; }
            set
            {
                SetProperty(ref _automaticCapture, value);
            }
        }

        public bool IsCapturing
        {
            get { return _isCapturing; }
            set { SetProperty(ref _isCapturing, value); }
        }
        public WriteableBitmap IrisImage
        {
            get { return _irisImage; }
            set { SetProperty(ref _irisImage, value); }
        }

        public bool NoIrisError
        {
            get { return _noIrisError; }
            set { SetProperty(ref _noIrisError, value); }
        }

        public string BiometricUserGuideMessage
        {
            get { return _biometricUserGuideMessage; }
            set { SetProperty(ref _biometricUserGuideMessage, value); }
        }
        public Peripheral Peripheral
        {
            get { return _peripheral; }
            set { SetProperty(ref _peripheral, value); }
        }

        public string EventStatusMessage
        {
            get { return _eventStatusMessage; }
            set
            {
                // A non-empty message starts the clearing timer only if none is pending; an empty
                // message, as timer_Tick sets, never restarts it.
                if (_isTimerRunning == false && !string.IsNullOrEmpty(value))
                {
                    _isTimerRunning = true;
                    _timer.Start();
                }

                SetProperty(ref _eventStatusMessage, value);
            }
        }

        public bool EnableDetectIrises
        {
            get { return _enableDetectIrises; }
            set { SetProperty(ref _enableDetectIrises, value); }
        }
        public bool IsSettingsOpen
        {
            get { return _isSettingsOpen; }
            set { SetProperty(ref _isSettingsOpen, value); }
        }

        public string CapturePosition
        {
            get { return _capturePosition; }
            set { SetProperty(ref _capturePosition, value); }
        }
        public Dictionary<string, string> SupportedPositions
        {
            get
            {
                // Maps the scanner's position strings to localized labels; any string other than
                // the four recognized ones is skipped. For example, Left, Both, Other yields two
                // entries. With no scanner the list is empty.
                var positions = new Dictionary<string, string>();
                // This may occur when the iris scanner is not supported
                // or the license does not allow the use of the iris scanner
                if (_currentIris != null)
                {
                    foreach (var position in _currentIris.SupportedPositions)
                    {
                        if ("Left".Equals(position))
                        {
                            positions.Add(position, Resource.IrisPositionLeft_str);
                        }
                        if ("Right".Equals(position))
                        {
                            positions.Add(position, Resource.IrisPositionRight_str);
                        }
                        if ("Both".Equals(position))
                        {
                            positions.Add(position, Resource.IrisPositionBoth_str);
                        }
                        if ("Unknown".Equals(position))
                        {
                            positions.Add(position, Resource.IrisPositionUnknown_str);
                        }
                    }
                }
                return positions;
            }
        }

        /// <summary>
        /// Reset the class to start
        /// </summary>
        /// <param name="value"></param>
        /// <param name="continueCapture"></param>
        public void SetResult(bool value, bool continueCapture = true)
        {
            // Clearing IsAwaitingResult re-enables CaptureCommand and lets the next automatic
            // result through; passing continueCapture false also turns AutomaticCapture off, so
            // later extracted results are ignored until it is set again. The value argument is not
            // read.
            IsAwaitingResult = false;
            if (!continueCapture)
            {
                AutomaticCapture = false;
            }
        }

        /// <summary>
        /// An iris image is available for processing
        /// </summary>
        /// <param name="irisEvent"></param>
        private void OnIrisResultAvailable(BiometricResultEventArgs irisEvent)
        {
            // Reached through Task.Run from OnImageCaptured, so this check and the dispatcher hop
            // below run on a pool thread.
            if (_shuttingDown == true)
                return;

            // Bound properties and the event handlers run on the UI thread through BeginInvoke;
            // the call returns without waiting.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (irisEvent.Result == BiometricResult.Extracted)
                    {
                        try
                        {
                            // Results arriving while AutomaticCapture is off are dropped.
                            // IsAwaitingResult is set before the event is raised so CaptureCommand
                            // is disabled while the consumer processes the image.
                            if (AutomaticCapture)
                            {
                                IsAwaitingResult = true;
                                BiometricUserGuideMessage = Resource.EyeCaptured_Str;
                                OnImageCapturedEvent?.Invoke(irisEvent, this);
                            }
                        }
                        catch (Exception ex)
                        {
                            IsAwaitingResult = false;
                            Log.Error(ex);
                        }
                    }
                    else if (irisEvent.Result == BiometricResult.NotExtracted)
                    {
                        EventStatusMessage = "Iris capture failed.";
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
            }));
        }

        /// <summary>
        /// Raised when a captured iris image is ready to be processed
        /// </summary>
        public event Action<BiometricResultEventArgs, ReusableIrisUserControlViewModel> OnImageCapturedEvent;

        /// <summary>
        /// Raw byte copy used by SetImageSource to move GDI+ pixel rows into the WPF back buffer.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CopyMemory")]
        public static extern void CopyMemory(IntPtr dest, IntPtr src, uint count);

        /// <summary>
        /// Scanner callback attached in StartCapturing. When EnableDetectIrises is false, results
        /// are discarded here before any thread hop.
        /// </summary>
        public void OnImageCaptured(object sender, BiometricResultEventArgs eArg)
        {
            try
            {
                if (EnableDetectIrises)
                {
                    Task.Run(() => OnIrisResultAvailable(eArg));
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Scanner status callback. Only messages whose sender equals the literal below are
        /// handled, and code -200 is ignored. Code -91 clears NoIrisError, which disables
        /// CaptureCommand through CanCaptureImage; any other code is only logged.
        /// </summary>
        private void CurrentIris_NotifyMessage(string sender, int code)
        {
            try
            {
                if (sender.Equals("Neurotec") && code != -200)
                {
                    if (code == -91)
                    {
                        NoIrisError = false;
                    }
                    else
                    {
                        Log.Error("Unhandled Neurotec code:" + code);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        public void StartCapturing()
        {
            lock (this)
            {
                try
                {
                    // A missing scanner or an active capture makes this a no-op, so repeated calls
                    // while capturing do not attach handlers twice.
                    if (CurrentIris == null || IsCapturing == true)
                        return;

                    // Starts true so manual capture is allowed until a scanner message clears it.
                    NoIrisError = true;
                    CurrentIris.OnImageCaptured += OnImageCaptured;
                    CurrentIris.OnCapturePreview += OnCapturePreview;
                    CurrentIris.NotifyMessage += CurrentIris_NotifyMessage;
                    // IsCapturing reflects what the scanner reports; if StartCapture returns
                    // false, the handlers stay attached but the command remains disabled.
                    IsCapturing = CurrentIris.StartCapture();

                    // Status messages are cleared about two seconds after they appear; this
                    // handler is removed again in StopCapturing.
                    _timer.Elapsed += timer_Tick;
                    _timer.Interval = 2000;
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread via OnCapturePreview, because the WriteableBitmap belongs to the
        /// dispatcher thread. Decodes the frame with GDI+ and copies its pixels into a reused 8-bit
        /// grayscale bitmap.
        /// </summary>
        private void SetImageSource(byte[] image)
        {
            try
            {
                if (image == null || CurrentIris == null)
                    return;

                using (MemoryStream ms = new MemoryStream(image))
                // Load image
                using (var sourceImageBitmap = new Bitmap(ms))
                {
                    // A new bitmap is created only on the first frame or a size change; for a
                    // steady 640x480 stream the same bitmap is reused and only its pixels change.
                    if (IrisImage == null || IrisImage.Width != sourceImageBitmap.Width || IrisImage.Height != sourceImageBitmap.Height)
                    {
                        IrisImage = new WriteableBitmap(sourceImageBitmap.Width, sourceImageBitmap.Height, 96, 96,
                            System.Windows.Media.PixelFormats.Gray8, null);
                    }

                    var rect = new System.Drawing.Rectangle(0, 0, sourceImageBitmap.Width, sourceImageBitmap.Height);

                    // Locking gives a fixed pointer (Scan0) to the decoded pixels for the copy; it
                    // is released after the WPF buffer is unlocked.
                    BitmapData bitmapData = sourceImageBitmap.LockBits(rect, ImageLockMode.ReadOnly, sourceImageBitmap.PixelFormat);

                    IrisImage.Lock();
                    // Copies stride times height bytes; for a 640x480 frame with a 640-byte stride
                    // that is 307,200 bytes.
                    CopyMemory(IrisImage.BackBuffer, bitmapData.Scan0, (uint)(IrisImage.BackBufferStride * sourceImageBitmap.Height));
                    // Marks the whole frame as changed so WPF redraws it once Unlock is called.
                    IrisImage.AddDirtyRect(new System.Windows.Int32Rect(0, 0, sourceImageBitmap.Width, sourceImageBitmap.Height));
                    IrisImage.Unlock();

                    sourceImageBitmap.UnlockBits(bitmapData);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private void OnCapturePreview(object sender, byte[] imageData)
        {
            // Frames arriving when there is no application or dispatcher are dropped.
            if (imageData == null || Application.Current == null || Application.Current.Dispatcher == null)
                return;

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                SetImageSource(imageData);
            }));
        }

        public void StopCapturing()
        {
            lock (this)
            {
                try
                {
                    // Handlers are detached even when not capturing, so a later StartCapturing
                    // starts from a single subscription.
                    if (CurrentIris != null)
                    {
                        CurrentIris.OnImageCaptured -= OnImageCaptured;
                        CurrentIris.OnCapturePreview -= OnCapturePreview;
                        CurrentIris.NotifyMessage -= CurrentIris_NotifyMessage;
                        // StopCapture is called on the scanner only if StartCapture had reported
                        // success.
                        if (IsCapturing == true)
                            CurrentIris.StopCapture();
                    }

                    if (_timer != null)
                    {
                        _timer.Elapsed -= timer_Tick;
                        _timer.Stop();
                        _isTimerRunning = false;
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
                finally
                {
                    // In the finally block, so IsCapturing is reset even when detaching or
                    // stopping throws.
                    IsCapturing = false;
                }
            }
        }
        /// <summary>
        /// Dependencies are taken from the static container locator; the injected parameters are
        /// not used. Defaults are automatic capture on, manual capture off and result detection on.
        /// </summary>
        public ReusableIrisUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            _container = ContainerLocator.Container;
            _licensingService = _container.Resolve<ILicensingService>();
            _timer = new Timer();

            AllowManualCapture = false;
            AutomaticCapture = true;

            EnableDetectIrises = true;

            // CanCaptureImage is re-evaluated whenever any of the three observed properties raises
            // a change.
            CaptureCommand = new DelegateCommand(CaptureImage, CanCaptureImage)
                .ObservesProperty(() => IsCapturing)
                .ObservesProperty(() => IsAwaitingResult)
                .ObservesProperty(() => NoIrisError);

            IrisSettingsCommand = new DelegateCommand<bool?>(ChangeIrisSettings);
        }

        /// <summary>
        /// Runs on a timer thread after the interval; clears the status message and stops the timer
        /// so the next message starts a new countdown.
        /// </summary>
        private void timer_Tick(object sender, ElapsedEventArgs e)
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

        public ICommand CaptureCommand { get; set; }

        /// <summary>
        /// Manual capture needs an active scanner, no result still pending, and NoIrisError still
        /// true.
        /// </summary>
        private bool CanCaptureImage()
        {
            return IsCapturing == true && !IsAwaitingResult && NoIrisError;
        }

        /// <summary>
        /// Copies only the name into the existing Peripheral, which must not be null. Since the
        /// reference does not change, the change notification is raised by hand.
        /// </summary>
        public void UpdatePeripheral(Peripheral updatedIrisp)
        {
            Peripheral.PeripheralName = updatedIrisp.PeripheralName;
            RaisePropertyChanged("Peripheral");
        }

        /// <summary>
        /// Manual capture of the current preview frame. When IsFree returns false, no image is sent
        /// and automatic capture is switched back on instead.
        /// </summary>
        private void CaptureImage()
        {
            try
            {
                if (_licensingService.IsFree())
                {
                    var params1 = new IdentifyReportParams();
                    using (MemoryStream destination = new MemoryStream())
                    {
                        // Encodes the WPF bitmap to BMP in memory so GDI+ can load it and re-save
                        // it as JPEG.
                        var encoder = new BmpBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(IrisImage));
                        encoder.Save(destination);
                        using (var image = new Bitmap(destination))
                        {
                            // Set before the event so the command disables and automatic results
                            // are blocked until SetResult is called.
                            IsAwaitingResult = true;

                            byte[] imageByte = null;
                            using (MemoryStream ms = new MemoryStream())
                            {
                                image.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                                imageByte = ms.ToArray();
                            }

                            var data = new EventIdData() { PeripheralType = PeripheralType.IRIS, RawData = imageByte };
                            // Builds the same event shape as an extracted scanner result, a single
                            // IRIS entry holding JPEG bytes, so consumers handle manual and
                            // automatic captures alike.
                            OnImageCapturedEvent?.Invoke(new BiometricResultEventArgs() { EventIdData = new List<EventIdData>() { data }, Result = BiometricResult.Extracted }, this);
                        }
                    }
                }
                else
                {
                    AutomaticCapture = true;
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        ~ReusableIrisUserControlViewModel()
        {
            // Marks shutdown before stopping so dispatcher work already queued returns early.
            _shuttingDown = true;
            StopCapturing();
        }

        /// <summary>
        /// Bound to the settings dialog: true applies CapturePosition, false or null reverts it to
        /// the scanner's value, and either way closes the dialog.
        /// </summary>
        private async void ChangeIrisSettings(bool? param)
        {
            if (param == true)
            {
                // Outside enrollment, the position is saved per peripheral code, updating the
                // existing entry or adding one.
                if (CurrentIris.isCaptureForEnroll == false)
                {
                    var settings = _container.Resolve<INCheckSettings>().Settings;
                    var savedSetting = settings.IrisScannerSettings.Where(x => x.Key == Peripheral?.PeripheralCode).FirstOrDefault();
                    if (savedSetting == null)
                    {
                        savedSetting = new IrisSettingsKeyValuePair()
                        {
                            Key = Peripheral?.PeripheralCode,
                            IrisPosition = CapturePosition
                        };
                        settings.IrisScannerSettings.Add(savedSetting);
                    }
                    else
                    {
                        savedSetting.IrisPosition = CapturePosition;
                    }
                    // Assigns the settings object back through the container rather than only
                    // changing the entry in place.
                    ContainerLocator.Container.Resolve<INCheckSettings>().Settings = settings;
                }
                // If it is in use for enrollment, the setting is for that session
                CurrentIris.CurrentPosition = CapturePosition;

                // Reset the scanner, unpredicatable results when changing settings in the middle
                try
                {
                    // Raised during the restart so CaptureCommand stays disabled while capture is
                    // stopped and resumed.
                    IsAwaitingResult = true;
                    StopCapturing();
                    // Waits one second between stopping and starting the scanner; await returns
                    // control to the UI thread meanwhile.
                    await Task.Delay(1000);
                    StartCapturing();
                }
                finally
                {
                    // Cleared in finally so the command is re-enabled even if the restart throws.
                    IsAwaitingResult = false;
                }
            }
            else
            {

                // Restore the value from the scanner
                CapturePosition = CurrentIris.CurrentPosition;
            }
            IsSettingsOpen = false;
        }
    }
}
