using System.Windows;
using System.Windows.Controls;

namespace Common.UI.Views
{
    /// <summary>
    /// Interaction logic for CaptureSettingsUserControl.xaml
    /// </summary>
    public partial class CaptureSettingsUserControl : UserControl
    {
        public CaptureSettingsUserControl()
        {
            InitializeComponent();
        }
    }
}
