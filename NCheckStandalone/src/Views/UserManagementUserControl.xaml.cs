/*
 * Code-behind for the user management view. On load it passes itself to LoadedCommand, and on
 * unload it runs UnLoadedCommand without a parameter.
 */
using NCheckStandalone.ViewModels;
using System.Windows.Controls;

namespace NCheckStandalone.Views {
    public partial class UserManagementUserControl : UserControl {
        public UserManagementUserControl() {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as UserManagementUserControlViewModel)?.LoadedCommand.Execute(this);
            Unloaded += (s, e) => (DataContext as UserManagementUserControlViewModel)?.UnLoadedCommand.Execute(null);
        }
    }
}
