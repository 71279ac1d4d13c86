/*
 * Code-behind for the view the module first shows in ContentRegion; its constructor only loads its
 * XAML layout.
 */
using System.Windows.Controls;

namespace ControPanelLiteUI.Views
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
