using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Neurotec.NCheck.PeripheralSDK;


namespace Futronic
{
    /// <summary>
    /// Interaction logic for ConfigWindow.xaml
    /// </summary>
    public partial class ConfigWindow : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ConfigWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Responds on click of the Test button. Assuming that this callback will be called by the main thread.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TestButton_Click(object sender, RoutedEventArgs e)
        {
            new CaptureDeviceServiceTest(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath).ShowDialog();
        }
    }
}
