using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Common.UI.Views
{
    /// <summary>
    /// Interaction logic for BarcodeRFIDCaptureUserControl.xaml
    /// </summary>
    public partial class BarcodeRFIDCaptureUserControl : UserControl
    {
        public BarcodeRFIDCaptureUserControl()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var command = (DataContext as ViewModels.BarcodeRFIDCaptureUserControlViewModel)?.UILoadedCommand;
            if (command != null && command.CanExecute(this))
                command.Execute(this);
        }
    }
}
