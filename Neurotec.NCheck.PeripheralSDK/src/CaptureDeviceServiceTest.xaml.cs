/*
 * WPF test window that drives one ExternalCaptureDevice through buttons and shows what the device
 * reports by acting as its listener. Connect builds the wrapper from the module path in the text
 * box, registers this window as listener and connects. The other buttons forward to the wrapper
 * only while one exists, and any exception is shown in a message box. Listener callbacks may
 * arrive on other threads, so each one applies its UI updates through Dispatcher.Invoke. Device
 * info fills the data type and resolution combo boxes, and the Capture button sends their
 * selections.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Neurotec.NCheck.PeripheralSDK
{
    /// <summary>
    /// Interaction logic for CaptureDeviceServiceTest.xaml
    /// </summary>
    public partial class CaptureDeviceServiceTest : Window, ICaptureDeviceListener
    {
        private ExternalCaptureDevice mExternalDevice;

        public CaptureDeviceServiceTest()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fixes the module path to the given file: the path field and its label are disabled, and
        /// the browse and configure buttons are hidden.
        /// </summary>
        public CaptureDeviceServiceTest(string moduleFile)
        {
            InitializeComponent();
            IdTextBox.Text = moduleFile;
            IdTextBox.IsEnabled = false;
            IdLabel.IsEnabled = false;
            BrowseModuleButton.Visibility = Visibility.Hidden;
            ConfigureButton.Visibility = Visibility.Hidden;
        }

        private void ConfigureButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Creates a separate service instance from the module file, not the connected one,
                // and calls Configure with no device reference. The base class throws
                // NotSupportedException unless the module overrides it.
                ExternalCaptureDevice.GetDeviceInstance(IdTextBox.Text).Configure();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error:" + ex.Message);
            }
        }

        private void ConnectButton_Click(object sender, RoutedEventArgs e)
        {
            // A second Connect click does nothing while a wrapper already exists.
            if (mExternalDevice == null)
            {
                try
                {
                    mExternalDevice = new ExternalCaptureDevice(IdTextBox.Text);
                    // The listener is set before Connect because the wrapper hands it to the
                    // service only inside Connect.
                    mExternalDevice.SetCaptureDeviceListener(this);
                    mExternalDevice.Connect();
                }
                catch (Exception ex)
                {
                    // Clearing the field on failure lets a later click retry with a new wrapper.
                    mExternalDevice = null;
                    MessageBox.Show("Error:" + ex.Message);
                }
            }
        }

        private void DisconnectButton_Click(object sender, RoutedEventArgs e)
        {
            if (mExternalDevice != null)
            {
                try
                {
                    mExternalDevice.Disconnect();
                    // The field and the displays are reset only when Disconnect returns without
                    // throwing; after an exception the wrapper is kept.
                    mExternalDevice = null;
                    DeviceStatusLabel.Content = "Status: ";
                    DeviceNameLabel.Content = "Device Name: ";
                    DeviceTypeComboBox.ItemsSource = null;
                    ResolutionComboBox.ItemsSource = null;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error:" + ex.Message);
                }
            }
        }

        private void CaptureButton_Click(object sender, RoutedEventArgs e)
        {
            if (mExternalDevice != null)
            {
                // With nothing selected, DEFAULT and a 0,0 point are sent; the interface reserves
                // 0 for a device with no set resolution.
                CaptureDataType dataType = CaptureDataType.DEFAULT;
                Point resolution = new Point(0, 0);
                if (DeviceTypeComboBox.SelectedItem != null)
                {
                    // The casts hold because the combo boxes' item sources are the CaptureDataType
                    // and Point lists set in onDeviceInfoReceived.
                    dataType = (CaptureDataType)DeviceTypeComboBox.SelectedItem;
                }
                if (ResolutionComboBox.SelectedItem != null)
                {
                    resolution = (Point)ResolutionComboBox.SelectedItem;
                }
                try
                {
                    mExternalDevice.Capture(dataType, resolution);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error:" + ex.Message);
                }
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (mExternalDevice != null)
            {
                try
                {
                    // Always cancels with FINGERPRINT, whatever type the capture used.
                    mExternalDevice.CancelCapture(CaptureDataType.FINGERPRINT);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error:" + ex.Message);
                }
            }
        }

        private void StatusButton_Click(object sender, RoutedEventArgs e)
        {
            if (mExternalDevice != null)
            {
                try
                {
                    mExternalDevice.GetStatus();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error:" + ex.Message);
                }
            }
        }

        private void InfoButton_Click(object sender, RoutedEventArgs e)
        {
            if (mExternalDevice != null)
            {
                try
                {
                    mExternalDevice.GetInfo();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error:" + ex.Message);
                }
            }
        }

        private void MessageButton_Click(object sender, RoutedEventArgs e)
        {
            if (mExternalDevice != null)
            {
                try
                {
                    mExternalDevice.ShowMessage(DisplayMessageType.INFO, "NCheck Bio Attendance");
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error:" + ex.Message);
                }
            }
        }

        private void ResultButton_Click(object sender, RoutedEventArgs e)
        {
            if (mExternalDevice != null)
            {
                try
                {
                    // Sends a fixed sample: inOrOut 1 (clocked in) with in and out times 08:30:00
                    // and 16:30:00.
                    mExternalDevice.ShowResults("NCheck Bio Attendance", 1, "08:30:00", "16:30:00");
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error:" + ex.Message);
                }
            }
        }

        public void onDeviceStatusReceived(CaptureDeviceStatus status)
        {
            Dispatcher.Invoke((Action)delegate ()
            {
                DeviceStatusLabel.Content = "Status: " + status.ToString();
            });
        }

        public void onCaptureDataReceived(CaptureDataType dataType, byte[] imageData, string strData, byte[] templateData)
        {
            // Only image data is displayed: string and template data are ignored, and a call
            // without an image changes nothing.
            if (imageData != null)
            {
                // The using block can dispose the stream straight afterwards because
                // Dispatcher.Invoke waits for the delegate, and OnLoad caching reads the whole
                // image during EndInit.
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream(imageData))
                {
                    Dispatcher.Invoke((Action)delegate ()
                    {
                        BitmapImage bitmap = new BitmapImage();
                        // Rewinds the stream before the bitmap reads from it.
                        ms.Position = 0;
                        bitmap.BeginInit();
                        bitmap.StreamSource = ms;
                        bitmap.CacheOption = BitmapCacheOption.OnLoad;
                        bitmap.EndInit();
                        CapturedImage.Source = bitmap;
                    });
                }
            }
        }

        public void onDeviceInfoReceived(string name, List<CaptureDataType> dataTypes, List<Point> resolutions)
        {
            Dispatcher.Invoke((Action)delegate ()
            {
                // The name replaces the whole label text, without the "Device Name: " prefix that
                // Disconnect restores.
                DeviceNameLabel.Content = name;
                DeviceTypeComboBox.ItemsSource = dataTypes;
                ResolutionComboBox.ItemsSource = resolutions;
            });
        }
        private void BrowseModuleButton_Click(object sender, RoutedEventArgs e)
        {
            // Only fills in the path text; nothing is loaded until Configure or Connect is
            // clicked.
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.DefaultExt = ".dll";
            openFileDialog.Filter = "Capture device module (.dll)|*.dll";

            // Display OpenFileDialog by calling ShowDialog method
            bool? result = openFileDialog.ShowDialog();

            // Get the selected file name and display in a TextBox
            if (result == true)
            {
                string moduleFilename = openFileDialog.FileName;
                IdTextBox.Text = moduleFilename;
            }
        }
    }
}
