/*
 * Runs the tray application: OnStartup sets the log path, creates the logger, then fetches the
 * "NotifyIcon" resource and hands its view model a reference back to the icon. Activate asks that
 * view model to show its window, and OnExit disposes the icon. Activate and OnExit rely on
 * OnStartup having set the icon and logger.
 */
using Hardcodet.Wpf.TaskbarNotification;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Util.URLUtils;
using NCheckTray.ViewModels;
using System.Reflection;
using System.Windows;

namespace NCheckTray
{
    public partial class App : Application
    {
        ILogger Log;
        private TaskbarIcon notifyIcon;

        public void Activate()
        {
            // A DataContext that is not a NotifyIconViewModel yields null here, so the failure is
            // logged rather than thrown.
            try
            {
                (notifyIcon.DataContext as NotifyIconViewModel).ShowWindowCommand.Execute(null);
            }
            catch (System.Exception ex)
            {
                Log.Error("Exception in App Activate");
                Log.Error(ex);
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // The log path is set before the logger is created.
            LoggerManager.ConfigureLogPath(ApplicationConfig.PRODUCT_NAME, ApplicationConfig.APPLICATION_NAME + "Tray");
            Log = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            base.OnStartup(e);

            notifyIcon = (TaskbarIcon)FindResource("NotifyIcon");

            if (notifyIcon.DataContext is NotifyIconViewModel vm)
            {
                vm.TaskBarIcon = notifyIcon;
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Disposing removes the icon from the notification area.
            notifyIcon.Dispose();
            base.OnExit(e);
        }
    }
}
