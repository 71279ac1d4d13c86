using NCheck.ViewModels;
using System.Windows;

namespace NCheck.Views
{
    /// <summary>
    /// The attendance client's shell; closing it tells the program's services (AppCloseNotifyEvent).
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            Closed += (sender, e) => (DataContext as MainWindowViewModel)?.WindowClosedCommand.Execute(null);
        }
    }
}
