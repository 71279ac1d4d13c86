using System.Windows.Controls;

namespace Common.UI.Views
{
    /// <summary>
    /// Interaction logic for ConfirmationMessageUsrControl.xaml: a message with OK (closes the dialog with True)
    /// and Cancel (closes it with no result).
    /// </summary>
    public partial class ConfirmationMessageUsrControl : UserControl
    {
        public ConfirmationMessageUsrControl()
        {
            InitializeComponent();
        }
    }
}
