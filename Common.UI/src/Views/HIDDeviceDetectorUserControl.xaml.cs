using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using Common.UI.Domain;
using Common.UI.ViewModels;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using Prism.Ioc;
using RawInputProcessor;

namespace Common.UI.Views
{
    /// <summary>
    /// Interaction logic for HIDDeviceDetectorUserControl.xaml: finds the keyboard-like scanner (or the serial port)
    /// that the user scans with and saves it as a peripheral.
    /// </summary>
    public partial class HIDDeviceDetectorUserControl : UserControl
    {
        private static readonly ILogger Log = LoggerManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly HIDDeviceDetectorUserControlViewModel _viewModel = new HIDDeviceDetectorUserControlViewModel();
        private RawPresentationInput _rawInput;

        public HIDDeviceDetectorUserControl()
        {
            InitializeComponent();
            DataContext = _viewModel;
            Loaded += OnLoaded;
            Unloaded += (s, e) => StopScanning();
        }

        public bool SerialMode
        {
            get => _viewModel.SerialMode;
            set => _viewModel.SerialMode = value;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            SerialPanel.Visibility = SerialMode ? Visibility.Visible : Visibility.Collapsed;
            ScanningText.Visibility = SerialMode ? Visibility.Collapsed : Visibility.Visible;
            if (SerialMode)
                return;
            try
            {
                _rawInput = new RawPresentationInput(Window.GetWindow(this), RawInputCaptureMode.Foreground);
                _rawInput.KeyPressed += OnKeyPressed;
                _viewModel.Scanning = true;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                _viewModel.ErrorMessage = ex.Message;
                _viewModel.HasError = true;
            }
        }

        private void OnKeyPressed(object sender, RawInputEventArgs e)
        {
            var id = DeviceHelper.GetBase64EncodedDeviceId(e.Device.Name);
            StopScanning();
            var existing = ContainerLocator.Container.Resolve<INCheckAdminService>().GetPeripheralByHardwareId(id)?.ReturnValue;
            _viewModel.ExistingDevice = existing != null;
            _viewModel.NewDevice = existing == null;
            _viewModel.CurrentPeripheral = existing ?? new Peripheral() { PeripheralCode = id, PeripheralName = e.Device.Description, CommInterface = CommunicationType.Usb, IsConnected = true };
            _viewModel.CurrentDeviceDescription = e.Device.Description;
            _viewModel.CaptureFinished = true;
            e.Handled = true;
        }

        private void StopScanning()
        {
            if (_rawInput == null)
                return;
            _rawInput.KeyPressed -= OnKeyPressed;
            _rawInput.Dispose();
            _rawInput = null;
            _viewModel.Scanning = false;
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var adminService = ContainerLocator.Container.Resolve<INCheckAdminService>();
                if (SerialMode)
                {
                    var port = ComPortComboBox.SelectedItem as string ?? string.Empty;
                    int.TryParse(port.Replace("COM", string.Empty).Trim(), out var portNumber);
                    var existing = adminService.GetDeviceBySerialPort(portNumber)?.ReturnValue;
                    _viewModel.CurrentPeripheral = existing ?? new Peripheral() { PeripheralCode = port, PeripheralName = port, CommInterface = CommunicationType.Serial };
                    _viewModel.CurrentPeripheral.BaudRate = (int)(BaudRateComboBox.SelectedItem ?? 9600);
                    _viewModel.CurrentPeripheral.Parity = Parity.None;
                    _viewModel.CurrentPeripheral.DataBits = 8;
                    _viewModel.CurrentPeripheral.StopBits = StopBits.One;
                }
                if (_viewModel.CurrentPeripheral == null)
                    return;
                _viewModel.CurrentPeripheral.PeripheralType = DeviceTypeComboBox.SelectedIndex == 0 ? PeripheralType.RFID : PeripheralType.BARCODE;
                _viewModel.CurrentPeripheral.Status = PeripheralStatus.ENABLED;
                var response = adminService.PutPeripheral(_viewModel.CurrentPeripheral);
                _viewModel.SaveSuccess = response != null && response.StatusCode == NCheckResponseStatus.SUCCESS;
                _viewModel.HasError = !_viewModel.SaveSuccess;
                _viewModel.ErrorMessage = _viewModel.SaveSuccess ? string.Empty : response?.StatusDescription;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                _viewModel.ErrorMessage = ex.Message;
                _viewModel.HasError = true;
            }
        }
    }
}
