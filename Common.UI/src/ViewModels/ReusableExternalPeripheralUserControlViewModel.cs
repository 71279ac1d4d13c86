/*
 * Drives one external capture device, shows its images and turns its data into biometric results.
 * StartCapturing registers this object as the device listener, picks an MQTT or Bluetooth SPP
 * service from the device URI scheme, connects and requests capture. The device then reports
 * status through onDeviceStatusReceived and data through onCaptureDataReceived. Images are drawn
 * into ModalityImage on the UI thread. Data that is not a preview is split: finger and iris
 * records go through the biometric service, while other records pass straight through, and then
 * OnImageCapturedEvent fires with the combined result. The subscriber answers through SetResult,
 * which clears the pending state and blanks the image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Common.UI.Domain;
using Common.UI.Properties;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Service.FP;
using NCheck.Core.Service.Iris;
using Neurotec.NCheck.PeripheralSDK;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Prism.Events;

namespace Common.UI.ViewModels
{
  public class ReusableExternalPeripheralUserControlViewModel: BindableBase, ICaptureDeviceListener, PeripheralBase
  {
    /// <summary>
    /// Win32 block memory copy that SetImageSource uses to move raw pixel rows from a locked GDI+
    /// bitmap into the WPF back buffer.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "CopyMemory")]
    public static extern void CopyMemory(IntPtr dest, IntPtr src, uint count);

    private static readonly ILogger Log =
      LoggerManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Resolved only when the licence is not free, and stays null otherwise.
    /// </summary>
    private IBiometricService _biometricService;
    private ILicensingService _licensingService;
    /// <summary>
    /// Clears EventStatusMessage after it has been shown for a while. StartCapturing attaches the
    /// Elapsed handler and sets the interval, and the EventStatusMessage setter starts the timer.
    /// </summary>
    private Timer _timer;
    private bool _allowManualCapture;
    /// <summary>
    /// Stops the timer from restarting while a message is already counting down. timer_Tick resets
    /// it.
    /// </summary>
    private bool _isTimerRunning;
    private ExternalCaptureDeviceWrapper _currentScanner;
    /// <summary>
    /// The finalizer sets this so that ExtractCapturedData drops data arriving after shutdown has
    /// begun.
    /// </summary>
    private bool _shuttingDown;

    public bool AllowManualCapture
    {
      get { return _allowManualCapture; }
      set { SetProperty(ref _allowManualCapture, value); }
    }

    public ExternalCaptureDeviceWrapper CurrentScanner
    {
      get { return _currentScanner; }
      set { SetProperty(ref _currentScanner, value); }
    }

    /// <summary>
    /// True from the start of extraction until SetResult is called. Together with IsStarted it
    /// gates CaptureCommand.
    /// </summary>
    private bool _isAwaitingResult;

    public bool IsAwaitingResult
    {
      get { return _isAwaitingResult; }
      set { SetProperty(ref _isAwaitingResult, value); }
    }
    
    private bool _automaticCapture;

    public bool AutomaticCapture
    {
      get { return _automaticCapture; }
      set { SetProperty(ref _automaticCapture, value); }
    }

    private bool _isStarted;

    public bool IsStarted
    {
      get { return _isStarted; }
      set { SetProperty(ref _isStarted, value); }
    }
    
    private bool _isReady;

    public bool IsReady
    {
      get { return _isReady; }
      set { SetProperty(ref _isReady, value); }
    }
    
    private bool _isCapturing;

    public bool IsCapturing
    {
      get { return _isCapturing; }
      set
      {
        SetProperty(ref _isCapturing, value);
      }
    }

    private WriteableBitmap _modalityImage;

    public WriteableBitmap ModalityImage
    {
      get { return _modalityImage; }
      set { SetProperty(ref _modalityImage, value); }
    }

    private bool _noModalityError;

    public bool NoModalityError
    {
      get { return _noModalityError; }
      set { SetProperty(ref _noModalityError, value); }
    }



    private string _biometricUserGuideMessage;
    public string BiometricUserGuideMessage
    {
      get { return _biometricUserGuideMessage; }
      set { SetProperty(ref _biometricUserGuideMessage, value); }
    }

    private Peripheral _peripheral;

    public Peripheral Peripheral
    {
      get { return _peripheral; }
      set { SetProperty(ref _peripheral, value); }
    }

    private string _eventStatusMessage;

    public string EventStatusMessage
    {
      get { return _eventStatusMessage; }
      set
      {
        // A null or empty value never starts the countdown, and a second message inside the window
        // does not extend it. The first tick clears whatever message is current at that moment.
        if (!_isTimerRunning && !string.IsNullOrEmpty(value)) {
          _isTimerRunning = true;
          _timer.Start();
        }

        SetProperty(ref _eventStatusMessage, value);
      }
    }

    private bool _enableDetectModalities;

    public bool EnableDetectModalities
    {
      get { return _enableDetectModalities; }
      set { SetProperty(ref _enableDetectModalities, value); }
    }

    public bool IsForEnroll { get; set; }
    public ICommand CaptureCommand { get; set; }
    /// <summary>
    /// Raised on the UI thread with the extraction result and this view model. IsAwaitingResult
    /// stays true until SetResult is called.
    /// </summary>
    public event Action<BiometricResultEventArgs, ReusableExternalPeripheralUserControlViewModel> OnImageCapturedEvent;

    /// <summary>
    /// Services come from Prism's ContainerLocator, not from the constructor parameters.
    /// </summary>
    public ReusableExternalPeripheralUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator ) {
      var container = ContainerLocator.Container;
      _licensingService = container.Resolve<ILicensingService>();

      if (!_licensingService.IsFree()) _biometricService = container.Resolve<IBiometricService>();

      _timer = new Timer();

      AllowManualCapture = false;
      AutomaticCapture = true;
      EnableDetectModalities = true;

      // CanExecute is re-evaluated whenever IsStarted or IsAwaitingResult changes.
      CaptureCommand = new DelegateCommand(CaptureImage, CanCaptureImage).ObservesProperty(() => IsStarted)
        .ObservesProperty(() => IsAwaitingResult);
    }

    /// <summary>
    /// Ends a pending result and fills the preview with white through SetImageSource(null). While
    /// capture is started, passing continueCapture false turns off AutomaticCapture, and the device
    /// is told the event completed with a zero count and zeroed times.
    /// </summary>
    public void SetResult(bool value, bool continueCapture = true)
    {
      IsAwaitingResult = false;
      SetImageSource(null);
      
      if (IsStarted)
      {
        if (!continueCapture)
        {
          AutomaticCapture = false;
        }
        CurrentScanner.ShowResults("Event Complete.", 0, "00:00:00", "00:00:00");
      }
    }

    /// <summary>
    /// Runs on a thread-pool thread raised by System.Timers.Timer. Clearing the flag after stopping
    /// lets the next non-empty message start a new countdown.
    /// </summary>
    private void timer_Tick(object sender, ElapsedEventArgs e)
    {
      try
      {
        EventStatusMessage = "";
        _timer.Stop();
        _isTimerRunning = false;        
      }
      catch (Exception exception)
      {
        Log.Error(exception);
      }
    }

    /// <summary>
    /// Records other than FINGER or IRIS become the event list unchanged and mark it Extracted.
    /// FINGER and IRIS records go through Extract, and those that end up with TemplateData are
    /// appended. For example, one FACE record plus two FINGER records, of which one yields a
    /// template, gives an Extracted event with two entries. If finger or iris records are present
    /// but none get a template, the result becomes NotExtracted even when image records were found.
    /// </summary>
    private async void ExtractCapturedData(List<EventIdData> data, string customData) {

      if (_shuttingDown)
      {
        return;
      }

      // Set before extraction so CaptureCommand stays disabled while a result is pending.
      IsAwaitingResult = true;

      var modalityEvent = new BiometricResultEventArgs()
      {
        Result = BiometricResult.NotExtracted, EventIdData = new List<EventIdData>()
      };

      if (data != null) {

          var imageData = data.Where(x => x.PeripheralType != PeripheralType.FINGER && x.PeripheralType != PeripheralType.IRIS).ToList();
          if (imageData.Count > 0) {
            modalityEvent = new BiometricResultEventArgs()
            {
              Result = BiometricResult.Extracted,
              EventIdData = imageData,
            };
            modalityEvent.Result = BiometricResult.Extracted;
          }

          List<EventIdData> biometricData = data.Where(x => x.PeripheralType == PeripheralType.FINGER || x.PeripheralType == PeripheralType.IRIS).ToList();
          if (biometricData.Count > 0) {

            // The template check below reads TemplateData from these same record objects, so
            // Extract's output is taken from the records themselves.
            await Task.Run(() => {
              _biometricService.Extract(biometricData, IsForEnroll);
            });

            // customData is attached only on the finger and iris path. An event that holds only
            // image records carries none.
            if (customData != null && data != null) {
              modalityEvent.customData = customData;
            }

            if (biometricData.Where(x => x.TemplateData != null).Count() > 0) {
              modalityEvent.EventIdData.AddRange(biometricData.Where(x => x.TemplateData != null));
              modalityEvent.Result = BiometricResult.Extracted;
            }
            else {
              modalityEvent.Result = BiometricResult.NotExtracted;
            }
          }
      }

      if (modalityEvent == null)
      {
        SetResult(true);
        return;
      }

      // Clearing the message first lets the check at the end detect an error set during this
      // dispatch. A null value does not start the timer.
      EventStatusMessage = null;

      await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
      {
        try
        {

          if (modalityEvent.Result == BiometricResult.Extracted)
          {
            try
            {
              OnImageCapturedEvent?.Invoke(modalityEvent, this);
            }
            catch (Exception e)
            {
              EventStatusMessage = "Extraction Error.";
              Log.Error(e);
            }
          }
          else
          {
            EventStatusMessage = "Extraction Failed.";
          }
        }
        catch (Exception e)
        {
          EventStatusMessage = "Extraction Error.";
          Log.Error(e);
        }

        // If a failure branch above set a message, the pending state ends at once. After a
        // successful handler call, ending it is left to SetResult.
        if (EventStatusMessage != null)
        {
          SetResult(true);
        }
      }), null);
    }

    /// <summary>
    /// Marks shutdown so that late ExtractCapturedData calls return early, then stops the device.
    /// </summary>
    ~ReusableExternalPeripheralUserControlViewModel() {
      _shuttingDown = true;
      StopCapturing();
    }

    private void StartBiometricService()
    {
      _ = _biometricService;
    }

    /// <summary>
    /// Does nothing when there is no scanner or capture has already started. The URI scheme chooses
    /// the transport: "mqtt" and "btspp" install the matching service before Connect, and any other
    /// scheme keeps the Service the wrapper already has. Capture then requests default data with a
    /// 500 by 500 point.
    /// </summary>
    public void StartCapturing()
    {
      if (CurrentScanner == null)
      {
        return;
      }

      try
      {
        if (!IsStarted)
        {
          IsStarted = true;
          StartBiometricService();
          NoModalityError = true;
          // Routes device callbacks to onDeviceStatusReceived and onCaptureDataReceived on this
          // object.
          CurrentScanner.SetCaptureDeviceListener(this);
          if(CurrentScanner.Uri != null && CurrentScanner.Uri.Scheme == "mqtt")
          {
            CurrentScanner.Service = new MQTTExternalDeviceService(CurrentScanner.Uri, CurrentScanner.PeripheralType);
          }
          if (CurrentScanner.Uri != null && CurrentScanner.Uri.Scheme == "btspp")
          {
            CurrentScanner.Service = new BTSPPExternalDeviceService(CurrentScanner.Uri, CurrentScanner.PeripheralType);
          }
          CurrentScanner.Connect();
          CurrentScanner.Capture(CaptureDataType.DEFAULT, new Point(500, 500));
          _timer.Elapsed += timer_Tick;
          // Each status message stays visible for four seconds.
          _timer.Interval = 4000;
        }
      }
      catch (Exception e)
      {
        Log.Error(e);
      }
    }

    /// <summary>
    /// Compares the GDI+ pixel format case by case and returns the matching WPF format. DontCare
    /// maps to Default. Any format not listed throws NotSupportedException, which SetImageSource
    /// catches before falling back to PixelFormats.Default.
    /// </summary>
    public static System.Windows.Media.PixelFormat Convert(System.Drawing.Imaging.PixelFormat pixelFormat)
    {
      if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format16bppGrayScale)
        return System.Windows.Media.PixelFormats.Gray16;
      if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format16bppRgb555)
        return System.Windows.Media.PixelFormats.Bgr555;
      if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format16bppRgb565)
        return System.Windows.Media.PixelFormats.Bgr565;
      if (pixelFormat == System.Drawing.Imaging.PixelFormat.Indexed)
        return System.Windows.Media.PixelFormats.Bgr101010;
      if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format1bppIndexed)
        return System.Windows.Media.PixelFormats.Indexed1;
      if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format4bppIndexed)
        return System.Windows.Media.PixelFormats.Indexed4;
      if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
        return System.Windows.Media.PixelFormats.Indexed8;
      if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb)
        return System.Windows.Media.PixelFormats.Bgr24;
      if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format32bppArgb)
        return System.Windows.Media.PixelFormats.Bgr32;
      if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format32bppPArgb)
        return System.Windows.Media.PixelFormats.Pbgra32;
      if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format32bppRgb)
        return System.Windows.Media.PixelFormats.Bgr32;
      if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format48bppRgb)
        return System.Windows.Media.PixelFormats.Rgb48;
      if (pixelFormat == System.Drawing.Imaging.PixelFormat.Format64bppArgb)
        return System.Windows.Media.PixelFormats.Prgba64;
      if (pixelFormat == System.Drawing.Imaging.PixelFormat.DontCare)
        return System.Windows.Media.PixelFormats.Default;
      throw new System.NotSupportedException("Convertion not supported with " + pixelFormat.ToString());
    }

    /// <summary>
    /// Dispatcher.Invoke blocks the caller until the copy finishes on the UI thread. A null bitmap
    /// does nothing when there is no image yet; otherwise it draws a white bitmap of the current
    /// size. ModalityImage is reallocated only when the size changes, so frames of the same size
    /// reuse the existing WriteableBitmap and its pixel format. The source bitmap is disposed after
    /// a successful copy, and exceptions are swallowed.
    /// </summary>
    private void SetImageSource(System.Drawing.Bitmap viewBmp)
    {
      Application.Current.Dispatcher.Invoke(new Action(() =>
      {
        try
        {
          System.Drawing.Bitmap bmp = viewBmp;
          if (bmp == null)
          {
            if (ModalityImage == null)
            {
              return;
            }
            else {
              // ModalityImage.Width is in device-independent units, and at the 96 dpi used below
              // it equals pixels.
              bmp = new System.Drawing.Bitmap((int)ModalityImage.Width, (int)ModalityImage.Height);

              using (System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(bmp))
              {
                gr.FillRectangle(System.Drawing.Brushes.White, 0, 0, bmp.Width, bmp.Height);
              }
            }
          }

          if (ModalityImage == null || ModalityImage.Width != bmp.Width || ModalityImage.Height != bmp.Height)
          {
            System.Windows.Media.PixelFormat pixelFormat = System.Windows.Media.PixelFormats.Default;
            try 
            {
              pixelFormat = ReusableExternalPeripheralUserControlViewModel.Convert(bmp.PixelFormat);
            }
            catch (Exception pixelFormatException) {
              Log.Error("Media format not found");
              Log.Error(pixelFormatException);
            }

            ModalityImage = new WriteableBitmap(bmp.Width, bmp.Height, 96, 96, pixelFormat, null);
          }

          // Locking in the bitmap's own format makes Scan0 point at its native pixel rows.
          System.Drawing.Imaging.BitmapData src = bmp.LockBits(
            new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height),
            System.Drawing.Imaging.ImageLockMode.ReadOnly,
            bmp.PixelFormat);

          ModalityImage.Lock();

          // Copies the destination stride times height bytes, which requires the source and
          // destination rows to have the same layout. For example, a 640 by 480 Bgr24 image has a
          // stride of 1920, so 921,600 bytes are copied.
          ReusableExternalPeripheralUserControlViewModel.CopyMemory(ModalityImage.BackBuffer, src.Scan0, (uint)(ModalityImage.BackBufferStride * bmp.Height));
          // Marking the whole area dirty makes WPF redraw the new pixels after Unlock.
          ModalityImage.AddDirtyRect(new Int32Rect(0, 0, bmp.Width, bmp.Height));
          ModalityImage.Unlock();

          bmp.Dispose();

        }
        catch (Exception) { }
      }));
    }

    /// <summary>
    /// Acts only while capture is started. It cancels capture, disconnects, and drops the scanner,
    /// so a later StartCapturing needs CurrentScanner assigned again. IsCapturing is cleared even
    /// if a device call throws.
    /// </summary>
    public void StopCapturing()
    {
      if (IsStarted)
      {
        IsStarted = false;
        try
        {
          if (CurrentScanner != null)
          {
            CurrentScanner.CancelCapture(CaptureDataType.DEFAULT);
            CurrentScanner.Disconnect();
            CurrentScanner = null;
          }
        }
        catch (Exception e)
        {
          Log.Error(e);
        }
        finally
        {
          IsCapturing = false;
        }
      }
    }

    /// <summary>
    /// Under a non-free licence this only turns AutomaticCapture back on. No request goes to the
    /// device here.
    /// </summary>
    private void CaptureImage()
    {
      try
      {
        if (!_licensingService.IsFree())
        {
          AutomaticCapture = true;
          StartBiometricService();
        }
      }
      catch (Exception e)
      {
        Log.Error(e);
      }
    }

    private bool CanCaptureImage()
    {
      return IsStarted && !IsAwaitingResult;
    }

    /// <summary>
    /// Copies only the name into the existing Peripheral, which must not be null, then raises
    /// notifications so bindings read it again.
    /// </summary>
    public void UpdatePeripheral(Peripheral updatedIrisp)
    {
      Peripheral.PeripheralName = updatedIrisp.PeripheralName;
      RaisePropertyChanged(nameof(Peripheral));
      RaisePropertyChanged(nameof(Peripheral.PeripheralName));
    }

    /// <summary>
    /// DISCONECTED clears both flags. READY and NOT_READY leave IsCapturing unchanged, and
    /// CAPTURING leaves IsReady unchanged.
    /// </summary>
    public void onDeviceStatusReceived(CaptureDeviceStatus status)
    {
      if (status == CaptureDeviceStatus.NOT_READY)
      {
        IsReady = false;
      }

      if (status == CaptureDeviceStatus.READY)
      {
        IsReady = true;
      }

      if (status == CaptureDeviceStatus.CAPTURING)
      {
        IsCapturing = true;
      }

      if (status == CaptureDeviceStatus.DISCONECTED)
      {
        IsCapturing = false;
        IsReady = false;
      }
    }

    /// <summary>
    /// For JSON, each element of "authenticationdata" becomes a record: "image" fills RawData,
    /// "modality" is parsed by name into PeripheralType, and "customdata" travels along. For other
    /// types, image bytes are shown. For types that are not previews, the raw bytes and any
    /// non-error text, encoded as a UTF-8 template, become records for extraction. Any exception is
    /// swallowed.
    /// </summary>
    public async void onCaptureDataReceived(CaptureDataType dataType, byte[] imageData, string strData, byte[] templateData)
    {
      try
      {
        var itemList = new List<EventIdData>();
        if (dataType == CaptureDataType.JSON && strData != null)
        {

          JObject payload = JsonConvert.DeserializeObject<JObject>(strData);

          if (payload != null  && (JArray)payload["authenticationdata"] != null)
          {
            var authenticationData = (JArray)payload["authenticationdata"];
            foreach (var child in authenticationData.Children())
            {
              EventIdData eventIdData = new EventIdData();
              eventIdData.RawData = child["image"].ToObject<byte[]>();
              // Enum.Parse is case-sensitive and throws for an unknown name, which abandons the
              // whole payload.
              eventIdData.PeripheralType = (PeripheralType)Enum.Parse(typeof(PeripheralType), child["modality"].ToObject<string>());
              itemList.Add(eventIdData);
            }
          }

          // When "authenticationdata" is absent, the list is empty and the outcome is "Extraction
          // Failed."
          ExtractCapturedData(itemList, payload["customdata"]?.ToString());
        }
        else 
        {
          if (imageData != null)
          {
            System.Drawing.Image img = null;
            System.Drawing.Bitmap bmpImage = null;
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(imageData))
            {
              img = System.Drawing.Image.FromStream(ms);

              // Redrawing into Format24bppRgb means Convert always maps the preview to Bgr24,
              // whatever encoding the device sent.
              bmpImage = new System.Drawing.Bitmap(img.Width, img.Height,
                System.Drawing.Imaging.PixelFormat.Format24bppRgb);

              System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmpImage);
              g.DrawImage(img, 0, 0, img.Width, img.Height);
              g.Dispose();
            }
          
            await System.Windows.Application.Current?.Dispatcher?.BeginInvoke(new Action(() => {
              SetImageSource(bmpImage);
            }));

            if (dataType != CaptureDataType.PREVIEW)
            {
              itemList.Add(new EventIdData()
              {
                RawData = imageData, 
                PeripheralType = ExternalCaptureDeviceWrapper.FromCaptureType(dataType)
              });
            }

          }

          if (!string.IsNullOrWhiteSpace(strData))
          {
            // Error text is logged and shown, which starts the clear timer. An ERROR call still
            // goes on to extraction with any image record added above.
            if (dataType == CaptureDataType.ERROR)
            {
              Log.Error("Error: "+ strData);
              EventStatusMessage = strData;
            }
            else
            {
              if (dataType != CaptureDataType.PREVIEW)
              {
                itemList.Add(new EventIdData() {
                  TemplateData = System.Text.Encoding.UTF8.GetBytes(strData),
                  PeripheralType = ExternalCaptureDeviceWrapper.FromCaptureType(dataType)
                });
              } 
            }
          }
          
          if (dataType != CaptureDataType.PREVIEW)
          {
            ExtractCapturedData(itemList, null);
          }
        }
      }
      catch (Exception)
      {

      }
    }

    /// <summary>
    /// Device information is ignored.
    /// </summary>
    public void onDeviceInfoReceived(string name, List<CaptureDataType> dataTypes, List<System.Windows.Point> resolutions)
    {
      
    }
  }
}
