using System.Windows;
using System.Windows.Controls;
using CyviLin.ViewModels;

namespace CyviLin.Views
{
    /// <summary>
    /// The dialog that edits an unidentified or close-matched event; its view model finds its list by name when loaded
    /// </summary>
    public partial class UnIdentifiedEventsEditUserControl : UserControl
    {
        public UnIdentifiedEventsEditUserControl()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            (DataContext as UnIdentifiedEventsEditUserControlViewModel)?.LoadedCommand?.Execute(this);
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            (DataContext as UnIdentifiedEventsEditUserControlViewModel)?.UnLoadedCommand?.Execute(null);
        }
    }
}
