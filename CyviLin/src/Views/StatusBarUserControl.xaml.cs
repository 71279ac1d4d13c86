using System.Windows.Controls;

namespace CyviLin.Views
{
    /// <summary>
    /// The client's status bar (service, server, connectivity, licence, sync); its view model is StatusBarUserControlViewModel
    /// </summary>
    public partial class StatusBarUserControl : UserControl
    {
        public StatusBarUserControl()
        {
            InitializeComponent();
        }
    }
}
