/*
 * Code-behind that runs the view model's UnLoadedCommand when the control unloads. It has no
 * Loaded hook.
 */
using NCheckStandalone.ViewModels;
using System.Windows.Controls;

namespace NCheckStandalone.Views
{
    /// <summary>
    /// Interaction logic for AdministratorUserControl.xaml
    /// </summary>
    public partial class AdministratorUserControl
    {
        public AdministratorUserControl()
        {
            InitializeComponent();
            // Nothing runs if DataContext is null or another type, because the as-cast yields
            // null.
            Unloaded += (s, e) => (DataContext as AdministratorUserControlViewModel)?.UnLoadedCommand.Execute(null);
        }
    }
}
