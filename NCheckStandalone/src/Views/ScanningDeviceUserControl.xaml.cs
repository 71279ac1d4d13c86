/*
 * Code-behind for the scanning device view. It only builds the content defined in XAML and
 * attaches no handlers.
 */
using NCheckStandalone.ViewModels;
using System.Windows.Controls;

namespace NCheckStandalone.Views
{
    /// <summary>
    /// Interaction logic for ScanningDeviceUserControl.xaml
    /// </summary>
    public partial class ScanningDeviceUserControl : UserControl
    {
        public ScanningDeviceUserControl()
        {
            InitializeComponent();
            
        }
    }
}
