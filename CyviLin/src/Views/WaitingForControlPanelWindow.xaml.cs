using System.Windows.Controls;

namespace CyviLin.Views
{
    /// <summary>
    /// Shown while the control panel program runs; its view model is WaitingForControlPanelWindowViewModel
    /// </summary>
    public partial class WaitingForControlPanelWindow : UserControl
    {
        public WaitingForControlPanelWindow()
        {
            InitializeComponent();
        }
    }
}
