using System.Windows.Controls;

namespace Licensing.Views
{
    /// <summary>
    /// Interaction logic for SelectLicenseUserControl.xaml
    /// </summary>
    public partial class SelectLicenseUserControl : UserControl
    {
        public SelectLicenseUserControl()
        {
            InitializeComponent();
        }
    }
}
