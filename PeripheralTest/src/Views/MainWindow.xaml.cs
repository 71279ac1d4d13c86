/*
 * Lets the user pick a capture-device module (.dll), connect to it, send it commands, and show
 * what it reports back. The browse button sets fileName, which Configure and Connect need; Connect
 * creates mExternalDevice and registers this window as its listener. While that field is null,
 * every command button returns without doing anything. Results come back through the three
 * listener callbacks, which pass their work to the UI thread with Dispatcher.Invoke. Those
 * callbacks update labels, the selectable collections, the preview image and the AuthDataView
 * rows, and each row's save button writes that row's image to a JPEG file.
 */
using Neurotec.NCheck.PeripheralSDK;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace PeripheralTest.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, ICaptureDeviceListener
    {
        #region Data

        /// <summary>
        /// One row of AuthDataView: Modality is the caption, and Image stays null for text-only
        /// rows such as the custom-data row or rows built from strData.
        /// </summary>
        private class BiometricData
        {
            public BitmapImage Image { get; set; }
            public string Modality { get; set; }

        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Null means not connected; it is set only by ConnectButton_Click and cleared only after a
        /// successful Disconnect.
        /// </summary>
        private ExternalCaptureDevice mExternalDevice;
        /// <summary>
        /// Empty until a module is browsed; Configure and Connect both skip whitespace-only values.
        /// </summary>
        private string fileName = "";
        #endregion

        #region Public Constructors

        public MainWindow()
        {
            InitializeComponent();
        }

        #endregion

        #region Browse for device module

        /// <summary>
        /// Does not use mExternalDevice, so a module can be configured before or without
        /// connecting.
        /// </summary>
        private void ConfigureButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(fileName))
                {
                    CaptureDeviceService extCaptureDevice = ExternalCaptureDevice.GetDeviceInstance(fileName);
                    extCaptureDevice.Configure(null);
                } 
            }
            catch (Exception exception)
            {
                MessageBox.Show("Error:" + exception.Message);
            }
        }

        #endregion

        #region Connect / Disconnect

        private void ConnectButton_Click(object sender, RoutedEventArgs e)
        {
            if (mExternalDevice == null)
            {
                if (!string.IsNullOrWhiteSpace(fileName))
                {
                    try
                    {
                        mExternalDevice = new ExternalCaptureDevice(fileName, null);
                        // The listener is registered before Connect, so any callback the device
                        // raises from then on reaches the handlers in this window.
                        mExternalDevice.SetCaptureDeviceListener(this);
                        mExternalDevice.Connect();
                    }
                    catch (Exception exception)
                    {
                        MessageBox.Show("Error:" + exception.Message);
                    }
                }
            }
            else
            {
                return;
            }
            
        }

        private void DisconnectButton_Click(object sender, RoutedEventArgs e)
        {
            if (mExternalDevice != null)
            {
                try
                {
                    mExternalDevice.Disconnect();
                    // The field is cleared only after Disconnect returns, so if Disconnect throws,
                    // the connection state and labels stay as they were and the button can be
                    // pressed again.
                    mExternalDevice = null;
                    DeviceStatusLabel.Content = "Status: ";
                    DeviceNameLabel.Content = "Device Name: ";
                    DeviceTypeComboBox.ItemsSource = null;
                    ResolutionComboBox.ItemsSource = null;
                }
                catch (Exception exception)
                {
                    MessageBox.Show("Error:" + exception.Message);
                }
            }
            else
            {
                return;
            }
        }

        #endregion

        #region Command Buttons

        private void CaptureButton_Click(object sender, RoutedEventArgs e)
        {
            if (mExternalDevice != null)
            {
                // If no entry is selected, the enum value 0 and a 0×0 point are passed to Capture
                // unchanged.
                CaptureDataType type = 0;
                Point point = new Point(0, 0);


                if (DeviceTypeComboBox.SelectedItem != null)
                {
                    // The selected items must be a CaptureDataType and a Point; any other type
                    // throws here, outside the try block below.
                    type = (CaptureDataType)DeviceTypeComboBox.SelectedItem;
                }

                if (ResolutionComboBox.SelectedItem != null)
                {
                    point = (System.Windows.Point)ResolutionComboBox.SelectedItem;
                }
                try
                {
                    mExternalDevice.Capture(type, point);
                }
                catch (Exception exception)
                {
                    MessageBox.Show("Error:" + exception.Message);
                }
            }
            else
            {
                return;
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (mExternalDevice != null)
            {
                try
                {
                // Always cancels with DEFAULT, whatever type the last capture used.
                mExternalDevice.CancelCapture(CaptureDataType.DEFAULT);
                }
                catch (Exception exception)
                {
                    MessageBox.Show("Error:" + exception.Message);
                }
            }
            else
            {
                return;
            }
        }

        private void StatusButton_Click(object sender, RoutedEventArgs e)
        {
            if (mExternalDevice != null)
            {
                try
                {
                    // The return value is discarded; the status label changes only in
                    // onDeviceStatusReceived.
                    mExternalDevice.GetStatus();
                }
                catch (Exception exception)
                {
                    MessageBox.Show("Error:" + exception.Message);
                }
            }
            else
            {
                return;
            }
        }

        private void InfoButton_Click(object sender, RoutedEventArgs e)
        {
            if (mExternalDevice != null)
            {
                try
                {
                    // The return value is discarded; the name label and collections change only in
                    // onDeviceInfoReceived.
                    mExternalDevice.GetInfo();
                }
                catch (Exception exception)
                {
                    MessageBox.Show("Error:" + exception.Message);
                }
            }
            else
            {
                return;
            }
        }

        private void MessageButton_Click(object sender, RoutedEventArgs e)
        {
            if (mExternalDevice != null)
            {

                try
                {
                    // Sends a fixed sample message so the device display can be checked.
                    mExternalDevice.ShowMessage(DisplayMessageType.INFO, "NCheck Bio Attendance");
                }
                catch (Exception exception)
                {
                    MessageBox.Show("Error:" + exception.Message);
                }
            }
            else
            {
                return;
            }
        }

        private void ResultButton_Click(object sender, RoutedEventArgs e)
        {
            if (mExternalDevice != null)
            {
                try
                {
                    // Fixed sample arguments that exercise the results display.
                    mExternalDevice.ShowResults("NCheck Bio Attendance", 1, "08:30:00", "16:30:00");
                }
                catch (Exception exception)
                {
                    MessageBox.Show("Error:" + exception.Message);
                }
            }
            else
            {
                return;
            }
        }

        #endregion

        #region Device status

        public void onDeviceStatusReceived(CaptureDeviceStatus status)
        {
            // WPF controls may only be touched on their owning thread, so the label update is
            // marshalled there.
            Dispatcher.Invoke(new Action(delegate { DeviceStatusLabel.Content = "Status: " + status.ToString(); }));
        }

        #endregion

        #region Capture results callback

        /// <summary>
        /// A JSON message with text becomes a list of image rows plus a custom-data row; any other
        /// message type fills the preview or the list from imageData and strData. Every exception
        /// is caught and discarded, so malformed data simply leaves the UI unchanged.
        /// </summary>
        public void onCaptureDataReceived(CaptureDataType dataType, byte[] imageData, string strData, byte[] templateData)
        {
            try
            {
                if (dataType == CaptureDataType.JSON && strData != null)
                {
                    // Text that is not a JSON object makes this throw, and the empty catch then
                    // drops the whole message.
                    JObject jsonData = JsonConvert.DeserializeObject<JObject>(strData);
                    if (jsonData != null)
                    {
                        List<BiometricData> authData = new List<BiometricData>();

                        // A missing key gives null and skips the image rows; a value that is not
                        // an array throws on the cast.
                        JArray otherAuthData = (JArray)jsonData["authenticationdata"];
                        if (otherAuthData != null)
                        {
                            using (IEnumerator<JToken> enumerator = otherAuthData.Children().GetEnumerator())
                                while (enumerator.MoveNext())
                                {
                                    JToken item = enumerator.Current;
                                    // Json.NET turns a base64 string into bytes; an entry without
                                    // "image" throws and drops the whole message.
                                    using (MemoryStream ms = new MemoryStream(item["image"].ToObject<byte[]>()))
                                    {
                                        // Invoke is synchronous, so the image is decoded before
                                        // the using block disposes ms.
                                        Dispatcher.Invoke(new Action(delegate
                                        {
                                            BitmapImage image = new BitmapImage();

                                            ms.Position = 0;

                                            image.BeginInit();
                                            // OnLoad reads the whole stream at EndInit, so the
                                            // image no longer depends on the stream afterwards.
                                            image.CacheOption = BitmapCacheOption.OnLoad;
                                            image.StreamSource = ms;
                                            image.EndInit();
                                            BiometricData dataItem = new BiometricData();
                                            dataItem.Image = image;
                                            // For example, modality "finger" with position "2"
                                            // gives "finger[2]", and without a position it gives
                                            // just "finger".
                                            dataItem.Modality = item["modality"].ToObject<string>() + (item["position"] == null ? "" : "[" + item["position"].ToObject<string>() + "]");
                                            authData.Add(dataItem);
                                        }));
                                    }
                                }
                        }

                        // The custom-data row is always last; if "customdata" is absent, the ?.
                        // yields null and the caption is just "Data:" plus a line break.
                        authData.Add(new BiometricData() { Modality = "Data: \r\n" + jsonData["customdata"]?.ToString() });
                        // The list is filled inside earlier Invokes, then swapped in whole,
                        // replacing the previous rows.
                        Dispatcher.Invoke(() => AuthDataView.ItemsSource = authData);

                        Dispatcher.Invoke(new Action(delegate
                        {
                            // A JSON result clears any preview image left over from earlier
                            // frames.
                            Preview.Source = null;
                        }));
                    }
                }
                else
                {
                    // A JSON message without text also lands here; imageData and strData are then
                    // handled independently.
                    if (imageData != null)
                        Dispatcher.Invoke(new Action(delegate
                        {
                            BitmapImage image = null;
                            using (MemoryStream ms = new MemoryStream(imageData))
                            {
                                image = new BitmapImage();

                                ms.Position = 0;

                                image.BeginInit();
                                image.CacheOption = BitmapCacheOption.OnLoad;
                                image.StreamSource = ms;
                                image.EndInit();
                            }
                            // Freezing makes the image read-only so it can be shared across
                            // threads.
                            image.Freeze();

                            if (dataType == CaptureDataType.PREVIEW)
                            {
                                // The code is already on the UI thread here, so this nested Invoke
                                // runs straight away.
                                Dispatcher.Invoke(new Action(delegate
                                {
                                    Preview.Source = image;
                                }));
                            }
                            else
                            {
                                BiometricData dataItem = new BiometricData();
                                dataItem.Image = image;
                                dataItem.Modality = dataType.ToString();
                                // A non-preview image replaces the list with this single row.
                                AuthDataView.ItemsSource = new List<BiometricData>() { dataItem };
                            }
                        }));
                    if (!string.IsNullOrWhiteSpace(strData))
                    {
                        // ERROR text goes to the Error label, which no later message clears.
                        if (dataType == CaptureDataType.ERROR)
                        {
                            Dispatcher.Invoke(new Action(delegate
                            {
                                Error.Content = "Error: " + strData;
                            }));
                        }
                        else
                        {
                            BiometricData dataItem = new BiometricData();
                            dataItem.Modality = dataType.ToString() + " : (" + strData + ")";
                            // This replaces the list, so an image row set above in the same call
                            // is overwritten by this text row.
                            Dispatcher.Invoke(() => AuthDataView.ItemsSource = new List<BiometricData>() { dataItem });
                        }
                    }
                }

                // Runs after every message, preview frames included, unless an earlier exception
                // skipped it.
                mExternalDevice.ShowResults($"Event complete", 0, "08:30:00", "16:30:00");
            }
            catch (Exception)
            { }
        }

        #endregion

        #region Device info callback

        public void onDeviceInfoReceived(string name, List<CaptureDataType> dataTypes, List<Point> resolutions)
        {
            Dispatcher.Invoke(new Action(delegate {
                // The name goes onto the label as is, replacing the "Device Name: " prefix that
                // Disconnect restores.
                DeviceNameLabel.Content = name;
                CaptureTypeCollection.Collection = dataTypes;
                ResolutionCollection.Collection = resolutions;
            }));
        }

        #endregion

        /// <summary>
        /// Only changes fileName; an existing connection keeps its old module until Disconnect and
        /// Connect are pressed again.
        /// </summary>
        private void BrowseModuleButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            
            dlg.DefaultExt = ".dll"; // Required file extension 
            dlg.Filter = "Capture device module (.dll)|*.dll"; // Optional file extensions

            if (dlg.ShowDialog() == true)
            {
                fileName = dlg.FileName;
                IdLabel.Content = "Module: " + fileName;
            }
        }

        #region Save to file
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The clicked button's DataContext is the row it belongs to; text-only rows have
                // no image and are ignored.
                BiometricData data = (sender as System.Windows.Controls.Button).DataContext as BiometricData;
                if (data?.Image != null)
                {
                    SaveFileDialog dlg = new SaveFileDialog();

                    dlg.DefaultExt = ".jpeg"; // Required file extension 
                    dlg.Filter = "Image (.jpeg)|*.jpeg"; // Optional file extensions

                    if (dlg.ShowDialog() == true)
                    {
                        var encoder = new JpegBitmapEncoder();
                        // The decoded bitmap is re-encoded as JPEG, so the file's bytes differ
                        // from the bytes the device sent.
                        encoder.Frames.Add(BitmapFrame.Create(data.Image));

                        // FileMode.Create overwrites an existing file of the same name.
                        using (FileStream stream = new FileStream(dlg.FileName, FileMode.Create))
                        {
                            encoder.Save(stream);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error");
            }
        }
        #endregion

    }
}
