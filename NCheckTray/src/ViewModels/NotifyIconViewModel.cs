using Hardcodet.Wpf.TaskbarNotification;
using NCheckTray.Views;
using Prism.Commands;
using Prism.Mvvm;
using System.Windows;
using System.Windows.Input;

namespace NCheckTray.ViewModels
{
    public class NotifyIconViewModel : BindableBase
    {
        public NotifyIconViewModel()
        {
            this.ShowWindowCommand = new DelegateCommand(this.ShowWindowImpl);
        }

        public TaskbarIcon TaskBarIcon { get => _taskBarIcon; set => SetProperty(ref _taskBarIcon, value); }

        private TaskbarIcon _taskBarIcon;

        public ICommand ShowWindowCommand { get; private set; }

        private void ShowWindowImpl()
        {
            var window = Application.Current.MainWindow as MainWindow;
            if (window == null || !window.IsLoaded)
            {
                window = new MainWindow();
                window.DataContext = new MainWindowViewModel();
                Application.Current.MainWindow = window;
            }

            window.Show();
            window.Activate();
        }
    }
}
