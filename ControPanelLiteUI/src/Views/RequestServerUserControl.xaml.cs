/*
 * Code-behind for a navigable view whose constructor only loads its XAML layout; the module
 * registers it by class name.
 */
using System.Windows.Controls;

namespace ControPanelLiteUI.Views
{
    /// <summary>
    /// Interaction logic for RequestServerUserControl.xaml
    /// </summary>
    public partial class RequestServerUserControl : UserControl
    {
        public RequestServerUserControl()
        {
            InitializeComponent();
        }
    }
}
