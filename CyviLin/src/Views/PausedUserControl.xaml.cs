using System.Windows.Controls;

namespace CyviLin.Views
{
    /// <summary>
    /// Shown in the results region while attendance is paused; its view model is PausedUserControlViewModel
    /// </summary>
    public partial class PausedUserControl : UserControl
    {
        public PausedUserControl()
        {
            InitializeComponent();
        }
    }
}
