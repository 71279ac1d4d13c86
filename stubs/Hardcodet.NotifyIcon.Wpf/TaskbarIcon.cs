// Stand-in for Hardcodet's TaskbarIcon (Hardcodet.NotifyIcon.Wpf), the WPF notification-area icon, which is
// not served here: a plain WPF element that shows the application's icon in the notification area through
// System.Windows.Forms.NotifyIcon and runs its DoubleClickCommand when the icon is double-clicked.
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Input;

[assembly: System.Windows.Markup.XmlnsDefinition("http://www.hardcodet.net/taskbar", "Hardcodet.Wpf.TaskbarNotification")]

namespace Hardcodet.Wpf.TaskbarNotification
{
    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        public static readonly DependencyProperty DoubleClickCommandProperty = DependencyProperty.Register(
            nameof(DoubleClickCommand), typeof(ICommand), typeof(TaskbarIcon), new PropertyMetadata(null));

        private readonly System.Windows.Forms.NotifyIcon _notifyIcon;

        public TaskbarIcon()
        {
            _notifyIcon = new System.Windows.Forms.NotifyIcon { Icon = SystemIcons.Application, Visible = true };
            _notifyIcon.DoubleClick += (s, e) =>
            {
                if (DoubleClickCommand?.CanExecute(null) == true) DoubleClickCommand.Execute(null);
            };
        }

        public ICommand DoubleClickCommand
        {
            get => (ICommand)GetValue(DoubleClickCommandProperty);
            set => SetValue(DoubleClickCommandProperty, value);
        }

        public void Dispose()
        {
            _notifyIcon.Dispose();
        }
    }
}
