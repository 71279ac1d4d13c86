using System.Windows.Controls;

namespace CyviLin.Views
{
    /// <summary>
    /// The attendance screen: one PeripheralGroupUserControl per peripheral group and the results region;
    /// its view model is PeripheralUserControlViewModel
    /// </summary>
    public partial class PeripheralUserControl : UserControl
    {
        public PeripheralUserControl()
        {
            InitializeComponent();
        }
    }
}
