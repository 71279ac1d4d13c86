// Stand-in for Hardcodet's TaskbarIcon (Hardcodet.NotifyIcon.Wpf), the WPF notification-area icon, which is
// not served here: a plain WPF element that carries its DataContext; it shows no icon and holds nothing to release.
using System;
using System.Windows;

[assembly: System.Windows.Markup.XmlnsDefinition("http://www.hardcodet.net/taskbar", "Hardcodet.Wpf.TaskbarNotification")]

namespace Hardcodet.Wpf.TaskbarNotification
{
    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        public void Dispose()
        {
        }
    }
}
