/*
 * Code-behind for a navigable view whose constructor only loads its XAML layout; the module
 * registers it by class name.
 */
using System.Windows.Controls;

namespace ControPanelLiteUI.Views
{
    /// <summary>
    /// Interaction logic for ControlPanelUserControl.xaml
    /// </summary>
    public partial class ControlPanelUserControl : UserControl
    {
        public ControlPanelUserControl()
        {
            InitializeComponent();
        }
    }
}
