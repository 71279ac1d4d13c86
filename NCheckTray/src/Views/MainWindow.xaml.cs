/*
 * Copies each password box's text into the settings held by the window's MainWindowViewModel,
 * because a PasswordBox's Password cannot be data-bound. Four password boxes each have a pair of
 * handlers. One runs on LostFocus and one on the Return key, and both write the same settings
 * property. The value is therefore stored whether the user moves away from the box or confirms it.
 */
using NCheckTray.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NCheckTray.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Requires DataContext to be a MainWindowViewModel whose SettingsManager has a
        /// SelectedDatabase; otherwise the cast yields null and the assignment throws.
        /// </summary>
        private void BBPasswordTxtBox_LostFocus(object sender, RoutedEventArgs e)
        {
            (this.DataContext as MainWindowViewModel).SettingsManager.SelectedDatabase.DbPassword = DBPasswordTxtBox.Password;
        }

        private void BackupPasswordTxtBox_LostFocus(object sender, RoutedEventArgs e)
        {
            (this.DataContext as MainWindowViewModel).SettingsManager.RestoreSettings.BackupFilePassword = BackupPasswordTxtBox.Password;
        }

        private void KSPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            (this.DataContext as MainWindowViewModel).SettingsManager.ServerSettings.KeystorePassword = KSPasswordTxtBox.Password;
        }

        private void DBPasswordTxtBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Return commits the value; other keys are left unhandled so typing still reaches
            // the box.
            if (e.Key == Key.Return)
            {
                (this.DataContext as MainWindowViewModel).SettingsManager.SelectedDatabase.DbPassword = DBPasswordTxtBox.Password;
                // Marking the event handled stops it bubbling to parent elements once the value is
                // stored.
                e.Handled = true;
            }
        }

        private void BackupPasswordTxtBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                (this.DataContext as MainWindowViewModel).SettingsManager.RestoreSettings.BackupFilePassword = BackupPasswordTxtBox.Password;
                e.Handled = true;
            }
        }

        private void KSPassword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                (this.DataContext as MainWindowViewModel).SettingsManager.ServerSettings.KeystorePassword = KSPasswordTxtBox.Password;
                e.Handled = true;
            }
        }

        private void QBPassword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                (this.DataContext as MainWindowViewModel).SettingsManager.ServerSettings.QuickBookSecret = QBPasswordTxtBox.Password;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Same write as the Return branch above, covering the case where focus leaves without
        /// Return being pressed.
        /// </summary>
        private void QBPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            (this.DataContext as MainWindowViewModel).SettingsManager.ServerSettings.QuickBookSecret = QBPasswordTxtBox.Password;
        }
    }
}
