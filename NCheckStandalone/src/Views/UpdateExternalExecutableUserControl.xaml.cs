/*
 * Code-behind for the external executable update view. It only builds the content defined in XAML,
 * with no view model hooks.
 */
using System.Windows.Controls;

namespace NCheckStandalone.Views
{
    /// <summary>
    /// Interaction logic for UpdateExternalExecutableUserControl.xaml
    /// </summary>
    public partial class UpdateExternalExecutableUserControl : UserControl
    {
        public UpdateExternalExecutableUserControl()
        {
            InitializeComponent();
        }
    }
}
