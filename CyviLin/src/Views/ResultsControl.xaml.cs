using System.Windows;
using System.Windows.Controls;
using CyviLin.ViewModels;

namespace CyviLin.Views
{
    /// <summary>
    /// The list of recorded events in the results region; its view model is ResultsControlViewModel
    /// </summary>
    public partial class ResultsControl : UserControl
    {
        public ResultsControl()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            (DataContext as ResultsControlViewModel)?.LoadedCommand?.Execute(null);
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            (DataContext as ResultsControlViewModel)?.UnLoadedCommand?.Execute(null);
        }

        private void OnSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            (DataContext as ResultsControlViewModel)?.ValueChangedCommand?.Execute(e.NewValue);
        }
    }
}
