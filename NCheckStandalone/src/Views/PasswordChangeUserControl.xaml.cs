using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using NCheckStandalone.ViewModels;

namespace NCheckStandalone.Views
{
    /// <summary>
    /// Interaction logic for PasswordChangeUserControl.xaml
    /// </summary>
    public partial class PasswordChangeUserControl
    {
        public PasswordChangeUserControl()
        {
            InitializeComponent();
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // The box's Tag holds the view model's command for this box; it is given the box.
            ((sender as PasswordBox)?.Tag as ICommand)?.Execute(sender);
        }
    }
}
