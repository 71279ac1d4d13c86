/*
 * Code-behind that only builds the control from its XAML and adds no event handling.
 */
using NCheckStandalone.ViewModels;
using System.Windows.Controls;

namespace NCheckStandalone.Views
{
    /// <summary>
    /// Interaction logic for MessageUserControl.xaml
    /// </summary>
    public partial class MessageUserControl
    {
        public MessageUserControl()
        {
            InitializeComponent();
        }
    }
}
