/*
 * Collects ID input from three sources and reports each captured value through OnUserIdSubmitEvent
 * as a KeyboardInputWrapper naming the matching Peripheral. Text typed into the bound box goes
 * through UserId and SubmitUserIdCommand. Keystrokes from raw-input devices are buffered per
 * device in OnKeyPressed and finished by OnDeviceCaptureComplete. Serial scanners listed in
 * settings report tags through Reader_OnScanCompleted. All three paths look devices up in
 * Peripherals, which must be set before input arrives, and share _inputPeripheral as the last
 * device seen; EnableEnter gates every path, and StartWndProcHandler and StartSerialScanning begin
 * capture that StopCapturing undoes.
 */
using Common.UI.Domain;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Service.Keyboard;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using RawInputProcessor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Timers;
using System.Windows;
using System.Windows.Input;

namespace Common.UI.ViewModels
{
    public class ReusableKeyboardUserControlViewModel : BindableBase, PeripheralBase
    {
        /// <summary>
        /// Resolved once in the constructor; StartSerialScanning reads its SerialScannerList.
        /// </summary>
        private Settings _settings;
        /// <summary>
        /// Clears EventStatusMessage two seconds after a non-empty message is set, but its interval
        /// and Elapsed handler are attached only by StartWndProcHandler.
        /// </summary>
        private Timer _timer;
        /// <summary>
        /// Last peripheral matched by any input path; SubmitUserId reuses it, so a text-box
        /// submission is tagged with whichever device most recently sent a key or scan.
        /// </summary>
        private Peripheral _inputPeripheral;
        /// <summary>
        /// Stops EventStatusMessage from restarting the timer while it is already counting down.
        /// </summary>
        private bool _isTimerRunning;

        private string _userId;

        public string UserId
        {
            get { return _userId; }
            // Writes are dropped while EnableEnter is false, so the value cannot change while
            // input is disabled.
            set
            {
                if (EnableEnter)
                    SetProperty(ref _userId, value);
            }
        }
        
        private string _keyboardUserGuideMessage =
            NCheck.Core.Resources.Resource.KeyboardIDGuidanceMessage_Str;


        private Peripheral _peripheralInfo;

        public Peripheral PeripheralInfo
        {
            get => _peripheralInfo;
            set => SetProperty(ref _peripheralInfo, value);
        }

        private IKeyboardScanner _currentUserIdScanner;

        public IKeyboardScanner CurrentUSerIdScanner
        {
            get => _currentUserIdScanner;
            set => SetProperty(ref _currentUserIdScanner, value);
        }

        private List<Peripheral> _peripherals;

        public List<Peripheral> Peripherals
        {
            get { return _peripherals; }
            set { SetProperty(ref _peripherals, value); }
        }

        private KeyboardInputWrapper _keyboardInputWrapper;

        public KeyboardInputWrapper KeyboardInputWrapper
        {
            get { return _keyboardInputWrapper; }
            set { SetProperty(ref _keyboardInputWrapper, value); }
        }

        /// <summary>
        /// Input buffer keyed by raw device name, so keystrokes interleaved from two scanners stay
        /// in separate entries.
        /// </summary>
        private Dictionary<string, string> data = new Dictionary<string, string>();
        
        /// <summary>
        /// Win32 MapVirtualKey; OnKeyPressed passes map type 2, which translates a virtual-key code
        /// into its character value.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "MapVirtualKey")]
        static extern int MapVirtualKey(int uCode, uint uMapType);
        private bool _enableEnter;

        public bool EnableEnter
        {
            get { return _enableEnter; }
            set { SetProperty(ref _enableEnter, value); }
        }

        /// <summary>
        /// Raised once per completed entry from any path, with the wrapper and this view model as
        /// arguments.
        /// </summary>
        public event Action<KeyboardInputWrapper, ReusableKeyboardUserControlViewModel> OnUserIdSubmitEvent;

        private bool _isTextBoxFocused;
        private static readonly ILogger Log = LoggerManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public bool IsTextBoxFocused
        {
            get { return _isTextBoxFocused; }
            // Setting the current value again first raises a change to false and then back, so
            // bindings see a transition every time; each submission sets true to return focus to
            // the box.
            set
            {
                if (_isTextBoxFocused == value)
                {
                    _isTextBoxFocused = false;
                    RaisePropertyChanged(nameof(IsTextBoxFocused));
                }

                _isTextBoxFocused = value;
                RaisePropertyChanged(nameof(IsTextBoxFocused));
            }
        }

        private string _codeString;

        public string CodeString
        {
            get { return _codeString; }
            set { SetProperty(ref _codeString, value); }
        }



        public string KeyboardUserGuideMessage
        {
            get => _keyboardUserGuideMessage;
            set => SetProperty(ref _keyboardUserGuideMessage, value);
        }

        public ReusableKeyboardUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            var container = ContainerLocator.Container;
            _settings         = container.Resolve<INCheckSettings>().Settings;
            _timer                  = new Timer();

            SubmitUserIdCommand = new DelegateCommand(SubmitUserId);
            // Focus starts in the text box, input starts enabled, and CodeString takes the
            // localized employee-code label.
            IsTextBoxFocused = true;
            EnableEnter = true;
            CodeString = NCheck.Core.Resources.Resource.EmployeeCode_Str;

            _serialPortReaders = new List<Domain.SerialPortReader>();
        }

        /// <summary>
        /// Runs on a timer thread. Setting an empty message does not restart the timer, so the
        /// cycle ends here.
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

        private List<SerialPortReader> _serialPortReaders;
        private string _eventStatusMessage;

        public string EventStatusMessage
        {
            get => _eventStatusMessage;
            set
            {
                // Only a non-empty message starts the countdown, and a message set while it runs
                // does not extend it; for example, messages set at 0 s and 1.5 s are both cleared
                // at 2 s.
                if (!_isTimerRunning && !string.IsNullOrEmpty(value))
                {
                    _isTimerRunning = true;
                    _timer.Start();
                }

                SetProperty(ref _eventStatusMessage, value);
            }
        }

        private RawPresentationInput _rawInput;

        /// <summary>
        /// Needs Application.Current.MainWindow to exist and must run before StopCapturing; it
        /// hooks raw keyboard input for the foreground window and arms the 2000 ms status timer.
        /// </summary>
        public void StartWndProcHandler()
        {
            var window = Application.Current.MainWindow;
            _rawInput = new RawPresentationInput(window, RawInputCaptureMode.Foreground);
            _rawInput.KeyPressed += OnKeyPressed;
            _timer.Elapsed += timer_Tick;
            _timer.Interval = 2000;
        }

        /// <summary>
        /// Undoes StartWndProcHandler and StartSerialScanning, and any exception is logged rather
        /// than thrown.
        /// </summary>
        public void StopCapturing()
        {
            Log.Info("Stop keyboard capturing");
            try
            {
                _rawInput.KeyPressed -= OnKeyPressed;
                _rawInput.Dispose();
                if (_timer != null)
                {
                    _timer.Elapsed -= timer_Tick;
                    _timer.Stop();
                    _isTimerRunning = false;
                }

                // Each reader is unsubscribed and stopped, then the list is emptied so a later
                // StartSerialScanning starts from nothing.
                foreach (var serialPortReader in _serialPortReaders)
                {
                    serialPortReader.OnScanCompleted -= Reader_OnScanCompleted;
                    serialPortReader.StopReading();
                }

                _serialPortReaders.Clear();
            }
            catch (Exception err)
            {
                Log.Error(err);
            }

            Log.Info("Finished Stop keyboard capturing");
        }

        private void OnKeyPressed(object sender, RawInputEventArgs e)
        {
            try
            {
                // The id is the Base64-encoded form of the raw device name, which is the form
                // compared against PeripheralCode.
                var id = DeviceHelper.GetBase64EncodedDeviceId(e.Device.Name);
                _inputPeripheral = Peripherals
                    .Where(x => x.PeripheralCode == id)
                    .FirstOrDefault();

                //Collect value until valid Enter is found;
                var canHandle = Peripherals.Where(x =>
                        x.PeripheralType == PeripheralType.RFID ||
                        x.PeripheralType == PeripheralType.BARCODE)
                    .ToList()
                    .Any(x => x.PeripheralCode == id);

                // Only key-down events count while input is enabled. Return ends an entry;
                // LeftShift also ends one but drops the last buffered character. For example, 1,
                // 2, 3, Return passes "123", while 1, 2, 3, LeftShift passes "12".
                if (EnableEnter && e.KeyPressState == KeyPressState.Down)
                    if (e.Key == Key.Return || e.Key == Key.LeftShift)
                    {
                        if (data.TryGetValue(e.Device.Name, out var dataValue))
                        {
                            // The buffer is removed before use, so the next entry from this device
                            // starts empty even if completion fails.
                            data.Remove(e.Device.Name);
                            if (e.Key == Key.LeftShift)
                            {
                                // A buffer exists only after at least one printable key, so Length
                                // is at least 1; a one-character buffer becomes empty and is
                                // skipped by the check below.
                                dataValue = dataValue.Remove(dataValue.Length - 1, 1);
                            }

                            // The key is marked handled only when OnDeviceCaptureComplete reports
                            // that it consumed the value.
                            if (!string.IsNullOrEmpty(dataValue))
                                if (OnDeviceCaptureComplete(dataValue, e.Device))
                                    e.Handled = true;
                        }
                    }
                    else if (e.VirtualKey >= 32 && e.VirtualKey < 127)
                    {
                        // Printable ASCII virtual keys (32 to 126) are mapped to characters and
                        // appended. A buffer already longer than 150 characters restarts with the
                        // new character, which bounds the buffer for a device that never sends
                        // Return.
                        if (data.TryGetValue(e.Device.Name, out var value))
                            if (data[e.Device.Name].Length > 150)
                                data[e.Device.Name] = ((char)MapVirtualKey(e.VirtualKey, 2)).ToString() ?? "";
                            else
                                data[e.Device.Name] += ((char)MapVirtualKey(e.VirtualKey, 2)).ToString();
                        else
                            data[e.Device.Name] = ((char)MapVirtualKey(e.VirtualKey, 2)).ToString() ?? "";
                    }

                //We are not allowing dotnet to handle peripheral input because we are handling capturing.
                if (canHandle)
                {
                    // This covers every key and key state from RFID or barcode devices, even while
                    // EnableEnter is false.
                    e.Handled = true;
                }
            }
            catch (Exception err)
            {
                Log.Error(err);
            }
        }

        /// <summary>
        /// Returns true only for a known peripheral whose type is not USER_ID. USER_ID input is
        /// stored in KeyboardInputWrapper without raising the event and falls through to false,
        /// which leaves the Return key unhandled so it reaches the focused control. Unknown devices
        /// and exceptions also return false.
        /// </summary>
        private bool OnDeviceCaptureComplete(string value, RawKeyboardDevice device)
        {
            try
            {
                var id = DeviceHelper.GetBase64EncodedDeviceId(device.Name);
                _inputPeripheral = Peripherals.Where(x => x.PeripheralCode == id).ToList().FirstOrDefault();
                if (_inputPeripheral == null)
                    return false;

                if (_inputPeripheral!.PeripheralType == PeripheralType.USER_ID)
                {
                    KeyboardInputWrapper = new KeyboardInputWrapper()
                    {
                        Peripheral = _inputPeripheral,
                        Value = value
                    };
                }
                else
                {
                    // RFID and BARCODE raise the event, clear UserId and refocus the box. Any
                    // other non-USER_ID type raises nothing but still returns true.
                    switch (_inputPeripheral.PeripheralType)
                    {
                        case PeripheralType.RFID:
                            KeyboardInputWrapper = new KeyboardInputWrapper()
                            {
                                Peripheral = _inputPeripheral,
                                Value = value
                            };
                            OnUserIdSubmitEvent?.Invoke(KeyboardInputWrapper, this);
                            UserId = "";
                            IsTextBoxFocused = true;

                            break;
                        case PeripheralType.BARCODE:
                            KeyboardInputWrapper = new KeyboardInputWrapper()
                            {
                                Peripheral = _inputPeripheral,
                                Value = value
                            };
                            OnUserIdSubmitEvent?.Invoke(KeyboardInputWrapper, this);
                            UserId = "";
                            IsTextBoxFocused = true;

                            break;
                    }

                    return true;
                }
            }
            catch (Exception exp)
            {
                Log.Error(exp);
            }

            return false;
        }

        /// <summary>
        /// Bound to SubmitUserIdCommand and ignores empty input or disabled entry. If no device has
        /// been seen yet, it falls back to the first USER_ID peripheral, which may also be null.
        /// </summary>
        private void SubmitUserId()
        {
            if (!string.IsNullOrEmpty(UserId) && EnableEnter)
            {
                if (_inputPeripheral == null)
                {
                    _inputPeripheral = Peripherals.Where(x => x.PeripheralType == PeripheralType.USER_ID)
                        .ToList()
                        .FirstOrDefault();
                }

                KeyboardInputWrapper = new KeyboardInputWrapper()
                {
                    Peripheral = _inputPeripheral,
                    Value = UserId
                };

                OnUserIdSubmitEvent?.Invoke(KeyboardInputWrapper, this);
                // Clearing and refocusing after the handlers return readies the box for the next
                // ID.
                UserId         = "";
                IsTextBoxFocused = true;
            }
        }

        public ICommand SubmitUserIdCommand { get; set; }

        /// <summary>
        /// Can be called repeatedly because existing readers are stopped and unsubscribed first, so
        /// each scanner gets one reader and one handler. A reader is created only for a settings
        /// scanner whose HardwareId matches some PeripheralCode in Peripherals.
        /// </summary>
        public void StartSerialScanning()
        {
            try
            {
                Log.Info("Starting serial scanning");
                foreach (var serialPortReader in _serialPortReaders)
                {
                    serialPortReader.OnScanCompleted -= Reader_OnScanCompleted;
                    serialPortReader.StopReading();
                }

                _serialPortReaders.Clear();

                foreach (var serialScanner in _settings.SerialScannerList)
                    if (Peripherals.Where(x => x.PeripheralCode == serialScanner.HardwareId).FirstOrDefault() !=
                        null)
                    {
                        var reader = new Domain.SerialPortReader(serialScanner);
                        reader.OnScanCompleted += Reader_OnScanCompleted;
                        reader.StartReading();
                        _serialPortReaders.Add(reader);
                    }
            }
            catch (Exception exp)
            {
                Log.Error(exp);
            }
        }

        /// <summary>
        /// Called by a SerialPortReader with the scanned tag. Unlike the other paths it leaves
        /// UserId and focus untouched, and an unknown scanner or disabled entry only logs an error
        /// and drops the tag.
        /// </summary>
        private void Reader_OnScanCompleted(SerialScanner serialScanner, string tag)
        {
            try
            {
                var peripherals = Peripherals.Where(x => x.PeripheralCode == serialScanner.HardwareId).ToList();

                _inputPeripheral = peripherals.FirstOrDefault();


                if (_inputPeripheral != null && EnableEnter)
                {
                    KeyboardInputWrapper = new KeyboardInputWrapper()
                    {
                        Peripheral = _inputPeripheral,
                        Value = tag
                    };

                    OnUserIdSubmitEvent?.Invoke(KeyboardInputWrapper, this);
                }
                else
                {
                    Log.Error($"No serial peripheral can not be found");
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }




        public void SetResult(bool value, bool continueCapture)
        {
        }

    }
}
