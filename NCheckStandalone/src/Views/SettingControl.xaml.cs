using CommonServiceLocator;
using NCheckStandalone.ViewModels;
using System.Windows.Controls;

namespace NCheckStandalone.Views
{
    /// <summary>
    /// Interaction logic for SettingControl.xaml
    /// </summary>
    public partial class SettingControl : UserControl
    {
        public SettingControl()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as SettingControlViewModel)?.LoadedCommand?.Execute(null);
            Unloaded += (s, e) => (DataContext as SettingControlViewModel)?.UnLoadedCommand?.Execute(null);
        }

        private void PasswordBox_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            // The box's Tag holds the view model's command for this box; it is given the box.
            ((sender as PasswordBox)?.Tag as System.Windows.Input.ICommand)?.Execute(sender);
        }
    }
}
