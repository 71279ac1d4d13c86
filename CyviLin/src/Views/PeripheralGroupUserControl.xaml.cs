using System.Windows;
using System.Windows.Controls;
using CyviLin.ViewModels;

namespace CyviLin.Views
{
    /// <summary>
    /// One peripheral group on the attendance screen: its capture controls, status and last result;
    /// its view model is PeripheralGroupUserControlViewModel
    /// </summary>
    public partial class PeripheralGroupUserControl : UserControl
    {
        public PeripheralGroupUserControl()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            (DataContext as PeripheralGroupUserControlViewModel)?.LoadedCommand?.Execute(null);
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            (DataContext as PeripheralGroupUserControlViewModel)?.UnLoadedCommand?.Execute(null);
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            (DataContext as PeripheralGroupUserControlViewModel)?.SizeChangedCommand?.Execute(ControlsGrid);
        }
    }
}
