using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Common.UI.Views
{
    /// <summary>
    /// Interaction logic for BiometricEnrollUserControl.xaml
    /// </summary>
    public partial class BiometricEnrollUserControl : UserControl
    {
        public BiometricEnrollUserControl()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var command = (DataContext as ViewModels.BiometricEnrollUserControlViewModel)?.UILoadedCommand;
            if (command != null && command.CanExecute(this))
                command.Execute(this);
        }
    }
}
