using System.Windows.Controls;

namespace Licensing.Views
{
    /// <summary>
    /// Interaction logic for CheckLicenseStatusUserControl.xaml
    /// </summary>
    public partial class CheckLicenseStatusUserControl : UserControl
    {
        public CheckLicenseStatusUserControl()
        {
            InitializeComponent();
        }
    }
}
