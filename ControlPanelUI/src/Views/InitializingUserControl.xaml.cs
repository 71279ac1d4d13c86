/*
 * Code-behind for the first view ControlPanelUIModule shows, whose constructor only loads its XAML
 * layout.
 */
using System.Windows.Controls;

namespace ControlPanelUI.Views
{
    /// <summary>
    /// Interaction logic for InitializingUserControl.xaml
    /// </summary>
    public partial class InitializingUserControl : UserControl
    {
        public InitializingUserControl()
        {
            InitializeComponent();
        }
    }
}
