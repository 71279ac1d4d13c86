/*
 * Lets the user view and change the scanner IP address kept in EF45MLConfig. The constructor fills
 * the IP box from the stored config. Discover starts a UMXClient search whose results come back
 * through a callback, are moved onto the UI thread, and are added to both the scannerList field
 * and the ScannerList control. Picking an entry shows that device's discovery fields and copies
 * its IP into the box, and the Test button writes the box value back to the config file and closes
 * the window.
 */
using AlraTo.Client;
using AlraTo.Client.Entities;
using AlraTo.Client.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

namespace EF45ML
{
    /// <summary>
    /// Interaction logic for ConfigWindow.xaml
    /// </summary>
    public partial class ConfigWindow : Window
    {
        /// <summary>
        /// Discovery records in arrival order; null until the first Discover click, which is why
        /// the selection handler checks it before matching by IP.
        /// </summary>
        List<DiscoveryMessage> scannerList;
        public ConfigWindow()
        {
            InitializeComponent();
            EF45MLConfig config = EF45MLConfig.ReadConfig();
            IPTextBox.Text = config.EF45ML_IP;
        }

        private void TestButton_Click(object sender, RoutedEventArgs e)
        {
            // The config is read again so the saved object starts from the file's contents, with
            // only EF45ML_IP replaced by the text box value.
            EF45MLConfig config = EF45MLConfig.ReadConfig();
            config.EF45ML_IP = IPTextBox.Text;
            config.SaveConfig();
            this.Close();
        }

        private void DiscoverButton_Click(object sender, RoutedEventArgs e)
        {
            // Both lists are reset together so records from an earlier search cannot be matched
            // against the new entries.
            scannerList = new List<DiscoveryMessage>();
            ScannerList.Items.Clear();

            UMXClient client = new UMXClient();
            // The handler is attached before the search starts; each result then arrives through
            // Client_onDiscoveryResult, possibly on another thread.
            client.onDiscoveryResult += Client_onDiscoveryResult;
            client.StartSearchDevice("");
        }

        private void Client_onDiscoveryResult(string ip, DiscoveryMessage searchData)
        {
            // When called off the UI thread, the same call is queued to the dispatcher with the
            // same arguments and this invocation returns, so the list updates below only ever run
            // on the UI thread.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(
                          new Action(() =>
                          {
                              Client_onDiscoveryResult(ip, searchData);
                          }));
                return;
            }
            scannerList.Add(searchData);
            ScannerList.Items.Add(ip);
            // The first device found is selected automatically, which raises SelectionChanged and
            // fills the detail text and IP box; later results leave the current choice alone.
            if (ScannerList.SelectedItem == null)
            {
                ScannerList.SelectedItem = ip;
            }
        }

        private void ScannerList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (scannerList != null)
            {
                // SelectedItem holds the IP string added in the discovery callback, so the record
                // is found by comparing IPs; if two records share an IP, the first one wins.
                var selectedScanner = scannerList.FirstOrDefault(x => x.IP.Equals(ScannerList.SelectedItem));
                if (selectedScanner != null)
                {
                    ScannerDetail.Text = "\r\n AppVersion:" + selectedScanner.AppVersion +
                        "\r\n BootVersion:" + selectedScanner.BootVersion +
                        "\r\n Command:" + selectedScanner.Command +
                        "\r\n DHCP:" + selectedScanner.DHCP +
                        "\r\n FaceDetectAlgo:" + selectedScanner.FaceDetectAlgo +
                        "\r\n FileName:" + selectedScanner.FileName +
                        "\r\n FirmwareVersion:" + selectedScanner.FirmwareVersion +
                        "\r\n FPGA_fps:" + selectedScanner.FPGA_fps +
                        "\r\n Gateway:" + selectedScanner.Gateway +
                        "\r\n HardwareVersion:" + selectedScanner.HardwareVersion +
                        "\r\n IP:" + selectedScanner.IP +
                        "\r\n IrisMatchAlgo:" + selectedScanner.IrisMatchAlgo +
                        "\r\n KernelVersion:" + selectedScanner.KernelVersion +
                        "\r\n Mac:" + selectedScanner.Mac +
                        "\r\n Model:" + selectedScanner.Model +
                        "\r\n Name:" + selectedScanner.Name +
                        "\r\n RecoveryVersion:" + selectedScanner.RecoveryVersion +
                        "\r\n RootVersion:" + selectedScanner.RootVersion +
                        "\r\n SerialNumber:" + selectedScanner.SerialNumber +
                        "\r\n Site:" + selectedScanner.Site +
                        "\r\n Subnet:" + selectedScanner.Subnet +
                        "\r\n Template:" + selectedScanner.Template +
                        "\r\n Verify;:" + selectedScanner.Verify;
                    // Copying the IP here means a following Test click saves the chosen device's
                    // address.
                    IPTextBox.Text = selectedScanner.IP;
                }
            }
        }
    }
}
