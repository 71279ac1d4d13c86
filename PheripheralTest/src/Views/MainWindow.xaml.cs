/*
 * Drives an external capture-device module from a WPF window. The user picks a module file, then
 * uses buttons to configure, connect, capture, cancel, query, and show messages or results on the
 * device. The window itself receives the device's callbacks as its listener. The module path in
 * fileName is shared by the configure and connect handlers, and every other device button does
 * nothing until Connect has stored a device in mExternalDevice. Callbacks update controls only
 * through Dispatcher.Invoke. Incoming data becomes frozen bitmaps and BiometricData rows for
 * AuthDataView, or goes to the preview image or the error label.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using Neurotec.NCheck.PeripheralSDK;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PheripheralTest.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, ICaptureDeviceListener
    {
        /// <summary>
        /// Device created by the connect handler; null means not connected, and each device button
        /// checks it before calling in. Disconnect resets it to null so a later connect can build a
        /// new one.
        /// </summary>
        private ExternalCaptureDevice mExternalDevice;
        /// <summary>
        /// Path of the module picked in the browse dialog; while it is empty or whitespace,
        /// configure and connect do nothing.
        /// </summary>
        private String fileName = "";

        public MainWindow()
        {
            InitializeComponent();
        }
        private void ConfigureButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(fileName))
                {
                    // Configuration uses the instance returned by GetDeviceInstance for the module
                    // path, not mExternalDevice, so it can run before connecting.
                    Neurotec.NCheck.PeripheralSDK.ExternalCaptureDevice.GetDeviceInstance(fileName).Configure(null);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error:" + ex.Message);
            }
            
        }
        private void ConnectButton_Click(object sender, RoutedEventArgs e)
        {
            // Only one device is kept: clicking while already connected does nothing, and so does
            // clicking before a module is chosen.
            if (this.mExternalDevice == null && !string.IsNullOrWhiteSpace(fileName))
            {
                try
                {
                    this.mExternalDevice = new ExternalCaptureDevice(fileName, null);
                    // The listener is registered before Connect so callbacks raised during or
                    // after connecting reach this window.
                    this.mExternalDevice.SetCaptureDeviceListener(this);
                    this.mExternalDevice.Connect();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error:" + ex.Message);
                }
            }
        }

        private void DisconnectButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.mExternalDevice != null)
            {
                try
                {
                    this.mExternalDevice.Disconnect();
                    // The field and labels are reset only if Disconnect returns normally; if it
                    // throws, the device stays stored and the labels keep their values.
                    this.mExternalDevice = null;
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
            if (this.mExternalDevice != null)
            {
                // These defaults are used when nothing is selected. For example, capturing right
                // after connecting with empty combo boxes sends the enum's zero value and the
                // point (0,0).
                CaptureDataType mCaptureDataType = 0;
                Point mPoint = new Point(0.0d, 0.0d);
                if (DeviceTypeComboBox.SelectedItem != null)
                {
                    // The selected items are cast straight to CaptureDataType and Point, matching
                    // the element types of the lists passed to onDeviceInfoReceived.
                    mCaptureDataType = (CaptureDataType)DeviceTypeComboBox.SelectedItem;
                }
                if (ResolutionComboBox.SelectedItem != null)
                {
                    mPoint = (Point)ResolutionComboBox.SelectedItem;
                }
                try
                {
                    this.mExternalDevice.Capture(mCaptureDataType, mPoint);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error:" + ex.Message);
                }
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.mExternalDevice != null)
            {
                try
                {
                    // Cancel always names the FACE capture type, whatever type the capture handler
                    // sent.
                    this.mExternalDevice.CancelCapture(CaptureDataType.FACE);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error:" + ex.Message);
                }
            }
        }
        private void StatusButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.mExternalDevice != null)
            {
                try
                {
                    // The return value is not read; the status label changes only through
                    // onDeviceStatusReceived.
                    this.mExternalDevice.GetStatus();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error:" + ex.Message);
                }
            }
        }
        private void InfoButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.mExternalDevice != null)
            {
                try
                {
                    // The return value is not read; the name label and the option lists change
                    // only through onDeviceInfoReceived.
                    this.mExternalDevice.GetInfo();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error:" + ex.Message);
                }
            }
        }
        private void MessageButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.mExternalDevice != null)
            {
                try
                {
                    this.mExternalDevice.ShowMessage(DisplayMessageType.INFO, "NCheck Bio Attendance");
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error:" + ex.Message);
                }
            }
        }

        private void ResultButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.mExternalDevice != null)
            {
                try
                {
                    // Arguments are a text, a number and two clock times as strings; the data
                    // callback sends the same call with 0 after each delivery.
                    this.mExternalDevice.ShowResults("NCheck Bio Attendance", 1, "08:30:00", "16:30:00");
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error:" + ex.Message);
                }
            }         
        }

        public void onDeviceStatusReceived(CaptureDeviceStatus status)
        {
            // Only the label assignment is marshalled to the dispatcher, because WPF controls may
            // be touched only from their own thread.
            string statusString = "Status: " + status.ToString();
            Dispatcher.Invoke(() =>
            {
                DeviceStatusLabel.Content = statusString;
            });
        }


        /// <summary>
        /// JSON data becomes one row per authenticationdata entry plus a final customdata row.
        /// Other types either set the preview, replace the list with one image row, or show text in
        /// the list or the error label. Any exception in this handling is swallowed, so the closing
        /// ShowResults still runs.
        /// </summary>
        public void onCaptureDataReceived(CaptureDataType dataType, byte[] imageData, String strData, byte[] templateData)
        {
            try
            {             
                if (dataType == CaptureDataType.JSON && strData != null)
                {
                    // Deserializing to JObject needs an object at the top level; malformed text or
                    // a top-level array throws, and the catch below skips the UI update.
                    var json = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(strData);
                    if (null != json)
                    {
                        List<BiometricData> list = new List<BiometricData>();
                        JArray jsonArray = (JArray)json["authenticationdata"];
                        if (null != jsonArray)
                        {
                            foreach (var authdata in jsonArray.Children())
                            {
                                // Json.NET reads a base64 string as byte[]. An entry without an
                                // image field throws, and the whole list is dropped.
                                using (MemoryStream stream = new MemoryStream(authdata["image"].ToObject<byte[]>()))
                                {
                                    BitmapImage image = new BitmapImage();
                                    stream.Position = 0;
                                    image.BeginInit();
                                    // With OnLoad the image is decoded during EndInit, so the
                                    // bitmap no longer needs the stream once the using block
                                    // disposes it.
                                    image.CacheOption = BitmapCacheOption.OnLoad;
                                    image.StreamSource = stream;
                                    image.EndInit();
                                    // Freezing lets a bitmap created on the callback's thread be
                                    // used by controls on the UI thread.
                                    image.Freeze();
                                    BiometricData bData = new BiometricData();
                                    bData.Image = image;
                                    // The label is the modality plus an optional bracketed
                                    // position. For example, modality "finger" with position "1"
                                    // gives "finger[1]"; without a position field it is just
                                    // "finger".
                                    bData.Modality = authdata["modality"].ToObject<String>()+(authdata["position"]==null?"":"[" + authdata["position"].ToObject<String>()+"]");
                                    list.Add(bData);
                                };
                            }
                        }
                        // This image-less row is appended even when the array is missing; a
                        // missing customdata field leaves just the "Data:" line.
                        list.Add(new BiometricData() { Modality = "Data: \r\n" + json["customdata"] });
                        Dispatcher.Invoke(() =>
                        {
                            AuthDataView.ItemsSource = list;
                            // Showing the JSON results also clears the last preview frame.
                            Preview.Source = null;
                        });
                    }
                }
                else
                {           
                    if (imageData != null)
                    {
                        
                        BitmapImage image = null;
                        using (MemoryStream stream = new MemoryStream(imageData))
                        {
                            image = new BitmapImage();
                            stream.Position = 0;
                            image.BeginInit();
                            image.CacheOption = BitmapCacheOption.OnLoad;
                            image.StreamSource = stream;
                            image.EndInit();
                        };
                        image.Freeze();                
                        // Preview frames change only the Preview image and leave the result list
                        // as it is. Any other type with image data replaces the list with one row
                        // named after the type.
                        if (dataType == CaptureDataType.PREVIEW)
                        {
                            Dispatcher.Invoke(() =>
                            {
                                Preview.Source = image;
                            });

                        }
                        else
                        {
                            BiometricData bData = new BiometricData();
                            bData.Image = image;
                            bData.Modality = dataType.ToString();

                            Dispatcher.Invoke(() => AuthDataView.ItemsSource = new List<BiometricData>() { bData });
                        }

                    }
                    // Text is checked separately from the image, so one callback can update both.
                    // ERROR text goes to the error label; text of any other type replaces the list
                    // with a row such as "TYPE : (text)".
                    if (!String.IsNullOrWhiteSpace(strData))
                    {
                        if (dataType == CaptureDataType.ERROR)
                        {
                            Dispatcher.Invoke(() =>
                            {
                                Error.Content = "Error: " + strData;
                            });
                        }
                        else
                        {
                            BiometricData bData = new BiometricData();
                            bData.Modality = dataType.ToString() + " : (" + strData + ")";

                            Dispatcher.Invoke(() => AuthDataView.ItemsSource = new List<BiometricData>() { bData });
                        }
                    }

                }

            }
            catch (Exception)
            {
            }
            // This runs after every data callback, even when parsing failed, and sits outside the
            // try so its own exceptions propagate to the caller.
            mExternalDevice.ShowResults("Event complete", 0, "08:30:00", "16:30:00");
        }

        /// <summary>
        /// Assigns the name, capture types and resolutions to the label and the two collections on
        /// the UI thread; these lists are where the capture handler's selectable values come from.
        /// </summary>
        public void onDeviceInfoReceived(String name, List<CaptureDataType> dataTypes, List<Point> resolutions)
        {
            Dispatcher.Invoke(() =>
            {
                DeviceNameLabel.Content = name;
                CaptureTypeCollection.Collection = dataTypes;
                ResolutionCollection.Collection = resolutions;
            });
        }

        private void BrowseModuleButton_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.DefaultExt = ".dll";
            openFileDialog.Filter = "Capture device module (.dll)|*.dll";
            var result = openFileDialog.ShowDialog();
            // ShowDialog returns a nullable bool; only true updates the path, so cancelling the
            // dialog keeps the previous module.
            if (result == true)
            {
                
                
                this.fileName = openFileDialog.FileName;
                IdLabel.Content = "Module: " + fileName;
            }
        }
        /// <summary>
        /// Row type for AuthDataView: Image is null for text-only rows, and Modality holds the
        /// row's label text.
        /// </summary>
        private class BiometricData
        {
            public BitmapImage Image { get; set; }
            public String Modality { get; set; }
        }
    }
}
