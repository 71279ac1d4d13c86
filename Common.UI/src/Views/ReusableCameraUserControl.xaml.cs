using System.Windows;
using System.Windows.Controls;

namespace Common.UI.Views
{
    /// <summary>
    /// Interaction logic for ReusableCameraUserControl.xaml
    /// </summary>
    public partial class ReusableCameraUserControl : UserControl
    {
        public ReusableCameraUserControl()
        {
            InitializeComponent();
        }
    }
}
