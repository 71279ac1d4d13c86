using NCheckStandalone.ViewModels;
using System.Windows.Controls;

namespace NCheckStandalone.Views
{
    /// <summary>
    /// Interaction logic for RestoreDatabaseUserControl.xaml
    /// </summary>
    public partial class RestoreDatabaseUserControl : UserControl
    {
        public RestoreDatabaseUserControl()
        {
            InitializeComponent();
            Unloaded += (s, e) => (DataContext as RestoreDatabaseUserControlViewModel)?.UnLoadedCommand.Execute(null);
        }

        private void PasswordBox_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            // The box's Tag holds the view model's command for this box; it is given the box.
            ((sender as System.Windows.Controls.PasswordBox)?.Tag as System.Windows.Input.ICommand)?.Execute(sender);
        }
    }
}
