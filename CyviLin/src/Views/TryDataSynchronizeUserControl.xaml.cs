using System.Windows.Controls;

namespace CyviLin.Views
{
    /// <summary>
    /// Synchronizes data with the server before attendance continues; its view model is TryDataSynchronizeUserControlViewModel
    /// </summary>
    public partial class TryDataSynchronizeUserControl : UserControl
    {
        public TryDataSynchronizeUserControl()
        {
            InitializeComponent();
        }
    }
}
