/*
 * Code-behind that copies the encryption-key password into the view model. The form counts as
 * valid once a key is typed or the unknown database is marked for discarding.
 */
using NCheckStandalone.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace NCheckStandalone.Views
{
	/// <summary>
	/// Interaction logic for DatabaseEncyptionKeyUserControl.xaml
	/// </summary>
	public partial class DatabaseEncyptionKeyUserControl : UserControl
    {
        public DatabaseEncyptionKeyUserControl()
        {
            InitializeComponent();
        }

        private void PasswordBox_PasswordChanged(object c, RoutedEventArgs e)
        {
            if (DataContext != null && DataContext is DatabaseEncyptionKeyUserControlViewModel o)
            {
                o.Pwd = PasswordBox.Password;
                // With DiscardUnknownDB set, even an empty box is valid. Otherwise a non-blank
                // password is required; for example, three spaces give false.
                o.IsDataValid = (o.DiscardUnknownDB || !string.IsNullOrWhiteSpace(PasswordBox.Password));
            }
        }

        /// <summary>
        /// Re-runs the password handler, which ignores its null arguments, so toggling the discard
        /// box also recomputes IsDataValid.
        /// </summary>
        private void DiscardCheckBox_Checked(object c, RoutedEventArgs e) => PasswordBox_PasswordChanged(null, null);
    }
}
