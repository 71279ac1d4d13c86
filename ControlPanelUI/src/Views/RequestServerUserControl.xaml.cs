/*
 * Code-behind for the request server view, registered for navigation, whose constructor only loads
 * its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace ControlPanelUI.Views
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
