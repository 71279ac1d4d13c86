/*
 * Code-behind for the main control panel view, whose constructor only loads its XAML layout.
 */
using System.Windows.Controls;


namespace ControlPanelUI.Views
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
