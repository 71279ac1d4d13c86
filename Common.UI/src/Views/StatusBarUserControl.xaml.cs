/*
 * WPF code-behind for a status bar control whose content is defined entirely in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Common.UI.Views
{
    /// <summary>
    /// Interaction logic for StatusBarUserControl.xaml
    /// </summary>
    public partial class StatusBarUserControl : UserControl
    {
        public StatusBarUserControl()
        {
            // Builds the XAML-defined child elements, which don't exist before this call.
            InitializeComponent();
        }
    }
}
