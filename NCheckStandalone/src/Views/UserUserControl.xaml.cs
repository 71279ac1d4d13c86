/*
 * Code-behind for a user view. It runs the view model's UnLoadedCommand when the control unloads
 * and ignores other DataContext types.
 */
using System.Windows.Controls;
using NCheckStandalone.ViewModels;

namespace NCheckStandalone.Views
{
    /// <summary>
    /// Interaction logic for UserUserControl.xaml
    /// </summary>
    public partial class UserUserControl : UserControl
    {
        public UserUserControl()
        {
            InitializeComponent();
            Unloaded += (s, e) => (DataContext as UserUserControlViewModel)?.UnLoadedCommand.Execute(null);
        }       
    }
}
