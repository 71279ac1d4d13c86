/*
 * Relays fingerprint results from an IFpScanner to subscribers. StartCapturing hooks the scanner's
 * image and message events and starts capture. Each image result moves to a worker task and then
 * to the UI dispatcher, where only Extracted results raise OnImageCapturedEvent and set
 * IsAwaitingResult until SetResult clears it. StopCapturing unhooks the handlers, stops and drops
 * the scanner, and halts the message timer.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using Common.UI.Properties;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Service;
using NCheck.Core.Service.FP;
using NCheck.Core.Service.Iris;
using NCheck.Core.Model;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;

namespace Common.UI.ViewModels
{
  public class ReusableFingerUserControlViewModel: BindableBase, PeripheralBase
  {
    [DllImport("kernel32.dll", EntryPoint = "CopyMemory")]
    public static extern void CopyMemory(IntPtr dest, IntPtr src, uint count);

    private static readonly ILogger Log =
        LoggerManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Clears EventStatusMessage two seconds after a message appears, once StartCapturing has set
    /// the interval.
    /// </summary>
    private Timer _timer;
    private bool _shuttingDown;
    private bool _isTimerRunning;
    private IFpScanner _currentFinger;

    public IFpScanner CurrentFinger
    {
      get { return _currentFinger; }
      set {  SetProperty(ref _currentFinger, value);
      }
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

    private bool _isAwaitingResult;

    public bool IsAwaitingResult
    {
      get { return _isAwaitingResult; }
      set { SetProperty(ref _isAwaitingResult, value); }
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
        // Only a non-empty message starts the countdown, and only when none is running, so a later
        // message does not extend the display time.
        if (!_isTimerRunning && !string.IsNullOrEmpty(value)) {
          _isTimerRunning = true;
          _timer.Start();
        }

        SetProperty(ref _eventStatusMessage, value);
      }
    }

    private bool _enableDetectFingers;

    public bool EnableDetectFingers
    {
      get { return _enableDetectFingers; }
      set { SetProperty(ref _enableDetectFingers, value); }
    }

    public event Action<BiometricResultEventArgs, ReusableFingerUserControlViewModel> OnImageCapturedEvent;
    
    /// <summary>
    /// Only clears the pending flag, so a subscriber can signal that it has handled the result.
    /// </summary>
    public void SetResult(bool value, bool continueCapture = true)
    {
      IsAwaitingResult = false;
    }

    /// <summary>
    /// Runs on a worker task, and the dispatcher hop puts subscribers on the UI thread. Results
    /// that are not Extracted are dropped without notice, and a throwing handler resets the pending
    /// flag.
    /// </summary>
    private void OnFingerResultAvailable(BiometricResultEventArgs fpEvent)
    {
      if (_shuttingDown)
      {
        return;
      }


      Application.Current.Dispatcher.BeginInvoke(new Action(() =>
      {
        try
        {
          if (fpEvent.Result == BiometricResult.Extracted)
          {
            try
            {
              IsAwaitingResult = true;
              OnImageCapturedEvent?.Invoke(fpEvent, this);
            }
            catch (Exception e)
            {
              IsAwaitingResult = false;
              Log.Error(e);
            }
          }
        }
        catch (Exception e)
        {
          Log.Error(e);
        }
      }), null);
    }

    /// <summary>
    /// With EnableDetectFingers false, results are discarded before they reach subscribers.
    /// </summary>
    public void OnImageCaptured(object sender, BiometricResultEventArgs eArg)
    {
      if (EnableDetectFingers){
        Task.Run(()=> {
          OnFingerResultAvailable(eArg);
        });
      }
    }

    /// <summary>
    /// Only messages from the sender "Neurotec" are checked. Codes -200 and -91 pass without
    /// logging, and every other code is logged as an error.
    /// </summary>
    private void CurrentFinger_NotifyMessage(string sender, int code)
    {
      try
      {
        if (sender.Equals("Neurotec"))
        {
          if (code != -200
          && code != -91)
          {
            Log.Error("Unhandled Neurotec code:" + code);
          }
        }
      }
      catch (Exception e)
      {
        Log.Error(e);
      }
    }

    /// <summary>
    /// Detection is on by default. The timer interval is left for StartCapturing to set.
    /// </summary>
    public ReusableFingerUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator )
    {
      _timer = new Timer();
      EnableDetectFingers = true;
    }

    ~ReusableFingerUserControlViewModel() {
      _shuttingDown = true;
      StopCapturing();
    }

    public void UpdatePeripheral(Peripheral updatedFp)
    {
      Peripheral.PeripheralName = updatedFp.PeripheralName;
      RaisePropertyChanged(nameof(Peripheral));
    }

    /// <summary>
    /// Does nothing without CurrentFinger. IsCapturing takes whatever StartCapture returns.
    /// </summary>
    public void StartCapturing()
    {
      try
      {
        if (CurrentFinger == null)
        {
          return;
        }

        CurrentFinger.OnImageCaptured += this.OnImageCaptured;
        CurrentFinger.NotifyMessage += this.CurrentFinger_NotifyMessage;
        IsCapturing = CurrentFinger.StartCapture();
        _timer.Elapsed += timer_Tick;
        _timer.Interval = 2000;
      }
      catch (Exception e)
      {
        Log.Error(e);
      }
    }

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
    /// Unhooks the scanner handlers before stopping so no late results reach this object. It also
    /// removes the timer handler that StartCapturing added and ends any running countdown.
    /// </summary>
    public void StopCapturing()
    {
      try
      {
        if (CurrentFinger != null)
        {
          this.CurrentFinger.OnImageCaptured -= this.OnImageCaptured;
          this.CurrentFinger.NotifyMessage -= this.CurrentFinger_NotifyMessage;
          this.CurrentFinger.StopCapture();
          CurrentFinger = null;
        }

        if (_timer != null) { 
          _timer.Elapsed -= timer_Tick;
          _timer.Stop();
          _isTimerRunning = false;
        }
      }
      catch (Exception e)
      {
        Log.Error(e);
      }
    }
  }
}
