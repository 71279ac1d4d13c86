/*
 * Modal password prompt: Escape or Cancel closes it with DialogResult false, Enter or OK closes it
 * with true, and the caller then reads Password.
 */
using System.Windows;
using System.Windows.Input;

namespace NCheckSerialGen.Views
{
    /// <summary>
    /// Interaction logic for PasswordDialog.xaml
    /// </summary>
    public partial class PasswordDialog : Window
    {
        public PasswordDialog()
        {
            InitializeComponent();

            // Focusing the box here lets the user start typing as soon as the dialog opens.
            PasswordTxt.Focus();
        }

        public string Password
        {
            get
            {
                return PasswordTxt.Password;
            }
        }

        private void PasswordTxt_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                DialogResult = false;
                Close();
            }
            else if (e.Key == Key.Return && !string.IsNullOrWhiteSpace(this.Password))
            {
                // Enter accepts only when the box holds non-whitespace text, whereas the OK button
                // accepts even an empty password.
                DialogResult = true;
                Close();
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
