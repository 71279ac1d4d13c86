/*
 * Code-behind that runs the view model's LoadedCommand when the control loads and its
 * UnLoadedCommand when it unloads.
 */
using NCheckStandalone.ViewModels;
namespace NCheckStandalone.Views
{
    /// <summary>
    /// Interaction logic for EventLogsUserControl.xaml
    /// </summary>
    public partial class EventLogsUserControl
    {
        public EventLogsUserControl()
        {
            InitializeComponent();
            // LoadedCommand is called with no argument, while UnLoadedCommand gets null.
            Loaded += (s, e) => (DataContext as EventLogsUserControlViewModel)?.LoadedCommand.Execute();
            Unloaded += (s, e) => (DataContext as EventLogsUserControlViewModel)?.UnLoadedCommand.Execute(null);
        }
    }
}
