/*
 * Code-behind that runs the view model's UnLoadedCommand, with a null parameter, when the control
 * unloads.
 */
using NCheckStandalone.ViewModels;
namespace NCheckStandalone.Views
{
    /// <summary>
    /// Interaction logic for DeviceManagementUserControl.xaml
    /// </summary>
    public partial class DeviceManagementUserControl
    {
        public DeviceManagementUserControl()
        {
            InitializeComponent();
            // Both ?. steps guard: nothing runs if DataContext is another type or UnLoadedCommand
            // is null.
            Unloaded += (s, e) => (DataContext as DeviceManagementUserControlViewModel)?.UnLoadedCommand?.Execute(null);
        }
    }
}
