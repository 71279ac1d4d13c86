using System.Windows.Controls;

namespace ControlPanelUI.Views
{
    /// <summary>
    /// Interaction logic for ControlPanelConnectionFailedUserControl.xaml
    /// </summary>
    public partial class ControlPanelConnectionFailedUserControl : UserControl
    {
        public ControlPanelConnectionFailedUserControl()
        {
            InitializeComponent();
        }
    }
}
