/*
 * Prompts for a password. Pressing Return or clicking the button sets DialogResult to true and
 * closes the window, and the caller then reads the entered text through Password.
 */
using System.Windows;
using System.Windows.Input;

namespace NCheckTray.Views
{
    /// <summary>
    /// Interaction logic for PasswordDialog.xaml
    /// </summary>
    public partial class PasswordDialog : Window
    {
        public PasswordDialog()
        {
            InitializeComponent();
        }

        public string Password
        {
            get => PasswordTxt.Password;
        }

        private void PasswordTxt_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Setting DialogResult on a window opened with ShowDialog makes ShowDialog return
                // true.
                DialogResult = true;
                e.Handled = true;
                this.Close();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            e.Handled = true;
            this.Close();
        }
    }
}
