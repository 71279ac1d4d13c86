using System.Windows.Controls;

namespace Common.UI.Views
{
    /// <summary>
    /// Interaction logic for ReusableIrisUserControl.xaml
    /// </summary>
    public partial class ReusableIrisUserControl : UserControl
    {
        public ReusableIrisUserControl()
        {
            InitializeComponent();
        }
    }
}
