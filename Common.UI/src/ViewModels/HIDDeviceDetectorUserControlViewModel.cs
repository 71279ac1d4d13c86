/*
 * Holds the bindable state for a view that sets up a scanner device, which is either found by
 * scanning or configured over a serial port. Every property raises change notification through
 * Prism's SetProperty, so bound controls refresh when a value changes. The constructor fills the
 * choice lists once: two device types, the system's serial port names and seven fixed baud rates.
 * Turning serial mode on ends scanning and marks the device as new; the capture, save,
 * existing-device and error flags are only stored here.
 */
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using Prism.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.IO.Ports;

namespace Common.UI.ViewModels
{
    public class HIDDeviceDetectorUserControlViewModel : BindableBase
    {
        private ObservableCollection<string> deviceTypes;
        /// <summary>
        /// Reflection gives the declaring type, so log entries name this class.
        /// </summary>
        private static readonly ILogger Log = LoggerManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public ObservableCollection<string> DeviceTypes
        {
            get { return deviceTypes; }
            set { SetProperty(ref deviceTypes, value); }
        }

        private ObservableCollection<string> comPorts;
        public ObservableCollection<string> ComPorts
        {
            get { return comPorts; }
            set { SetProperty(ref comPorts, value); }
        }

        private ObservableCollection<int> baudRate;
        public ObservableCollection<int> BaudRate
        {
            get { return baudRate; }
            set { SetProperty(ref baudRate, value); }
        }

        private bool scanning;
        public bool Scanning
        {
            get { return scanning; }
            set { SetProperty(ref scanning, value); }
        }

        private bool captureFinished;
        public bool CaptureFinished
        {
            get { return captureFinished; }
            set { SetProperty(ref captureFinished, value); }
        }

        private bool saveSuccess;
        public bool SaveSuccess
        {
            get { return saveSuccess; }
            set { SetProperty(ref saveSuccess, value); }
        }

        private bool existingDevice;
        public bool ExistingDevice
        {
            get { return existingDevice; }
            set { SetProperty(ref existingDevice, value); }
        }

        private bool newDevice;
        public bool NewDevice
        {
            get { return newDevice; }
            set { SetProperty(ref newDevice, value); }
        }

        private Peripheral currentPeripheral;
        public Peripheral CurrentPeripheral
        {
            get => currentPeripheral;
            set => SetProperty(ref currentPeripheral, value);
        }

        private string currentDeviceDescription;
        public string CurrentDeviceDescription
        {
            get => currentDeviceDescription;
            set => SetProperty(ref currentDeviceDescription, value);
        }

        private string errorMessage;
        public string ErrorMessage
        {
            get => errorMessage;
            set => SetProperty(ref errorMessage, value);
        }

        private bool hasError;
        public bool HasError
        {
            get => hasError;
            set => SetProperty(ref hasError, value);
        }

        private bool serialMode;
        public bool SerialMode
        {
            get { return serialMode; }
            set
            {
                // SetProperty runs first so the check below reads the new value; turning serial
                // mode off leaves Scanning and NewDevice as they were.
                SetProperty(ref serialMode, value);
                if (SerialMode)
                {
                    Scanning = false;
                    NewDevice = true;
                }

            }
        }

        /// <summary>
        /// The lists are built before any binding reads them, so the view sees filled collections
        /// rather than null.
        /// </summary>
        public HIDDeviceDetectorUserControlViewModel()
        {
            DeviceTypes = new ObservableCollection<string>();
            DeviceTypes.Add("RFID Scanner");
            DeviceTypes.Add("Barcode scanner");
            FillComPorts();

            BaudRate = new ObservableCollection<int>();
            // Baud rates go in ascending order from 4800 to 230400, and the view shows them in
            // that order.
            BaudRate.Add(4800);
            BaudRate.Add(9600);
            BaudRate.Add(19200);
            BaudRate.Add(38400);
            BaudRate.Add(57600);
            BaudRate.Add(115200);
            BaudRate.Add(230400);
        }


        /// <summary>
        /// A new collection is assigned through the setter, so the view rebinds to it.
        /// </summary>
        private void FillComPorts()
        {
            ComPorts = new ObservableCollection<string>();
            try
            {
                var ports = SerialPort.GetPortNames();
                // Sorting is culture-aware and character by character, not numeric: "COM10" comes
                // before "COM3" because '1' is less than '3'.
                Array.Sort(ports, StringComparer.InvariantCulture);
                foreach (var port in ports)
                {
                    ComPorts.Add(port);
                }
            }
            catch (Exception ex)
            {
                // Failure is logged, not rethrown, so the constructor still finishes.
                Log.Error(ex);
            }
            finally
            {
                // Runs after success or failure: when no port was listed, four fixed names are
                // added so the selector is never empty.
                if (ComPorts.Count == 0)
                {
                    ComPorts.Add("COM 1");
                    ComPorts.Add("COM 2");
                    ComPorts.Add("COM 3");
                    ComPorts.Add("COM 4");
                }
            }
        }
    }
}
