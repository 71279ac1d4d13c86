using System.Windows.Controls;

namespace ControPanelLiteUI.Views
{
    /// <summary>
    /// Interaction logic for IrisEnrollUserControl.xaml
    /// </summary>
    public partial class IrisEnrollUserControl : UserControl
    {
        public IrisEnrollUserControl()
        {
            InitializeComponent();
        }
    }
}
