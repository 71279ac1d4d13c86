/*
 * Code-behind for a reusable external peripheral view; the constructor only loads the XAML-defined
 * layout.
 */
using System.Windows.Controls;

namespace Common.UI.Views
{
    /// <summary>
    /// Interaction logic for ReusableExternalPeripheralUserControl.xaml
    /// </summary>
    public partial class ReusableExternalPeripheralUserControl : UserControl
    {
        public ReusableExternalPeripheralUserControl()
        {
            InitializeComponent();
        }
    }
}
