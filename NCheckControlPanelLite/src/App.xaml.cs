/*
 * Boots the Prism/Unity WPF application: it registers settings, a named remote service, a
 * DirectShow camera service and an MQTT server singleton, adds three modules to the catalog, and
 * resolves MainWindow as the shell. OnStartup reads the command line before Prism initialisation
 * runs. The second user argument picks the log folder name, and the first is stored as a settings
 * string unless it is the "notspecified" placeholder. The single-instance wrapper calls Activate
 * to bring the running window forward.
 */
using ControPanelLiteUI;
using ControPanelLiteUI.Domain;
using LiteLicensing;
using NCheck.Core;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Service;
using NCheck.Core.Service.Camera;
using NCheck.Core.Util;
using NCheckControlPanelLite.Service;
using NCheckControlPanelLite.Views;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Unity;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using ApplicationConfig = NCheck.Core.Util.URLUtils.ApplicationConfig;

namespace NCheckControlPanelLite
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Assigned only in OnStartup, so Activate and the dispatcher exception handler depend on
        /// startup having run first.
        /// </summary>
        private ILogger Log;

        protected override Window CreateShell()
        {
            var shell = Container.Resolve<MainWindow>();
            return shell;
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterInstance<INCheckSettings>(new NCheckControlPanelSettings());

            // Registered under the name "NCheckRemoteService", so consumers must resolve it by
            // that name rather than as the default INCheckService.
            containerRegistry.RegisterInstance<INCheckService>(new NCheckRemoteService(Common.UI.utils.SSLUIUtils.SSLCeriticateCallback), "NCheckRemoteService");

            containerRegistry.RegisterInstance<ICameraService>(new DirectShowCameraCaptureSupport.Service.Camera.DirectShowCameraService());
            // Unlike the instances above, Unity creates the MQTTServer on first resolve and then
            // reuses it.
            containerRegistry.RegisterSingleton<Common.UI.Domain.MQTTServer>();
        }

        protected override IModuleCatalog CreateModuleCatalog()
        {
            var moduleCatalog = base.CreateModuleCatalog();
            moduleCatalog.AddModule(typeof(CoreModule));
            moduleCatalog.AddModule(typeof(LiteLicensingModule));
            moduleCatalog.AddModule(typeof(ControPanelLiteUIModule));
            return moduleCatalog;
        }

        public void Activate()
        {
            try
            {
                this.MainWindow.Activate();
            }
            catch (Exception ex)
            {
                Log.Error("Exception in App Activate");
                Log.Error(ex);
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // GetCommandLineArgs puts the executable at index 0, so args[2] is the second user
            // argument: with "app.exe cfg MyApp" the log path is configured for MyApp.
            string[] args = Environment.GetCommandLineArgs();
            string appName = ApplicationConfig.APPLICATION_NAME;
            if (args != null && args.Length > 2)
                appName = args[2];

            LoggerManager.ConfigureLogPath(appName, ApplicationConfig.CONTROLPANEL_LITE_APP_NAME);

            Log = LoggerManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
            Log.Info("NCheckControlPanelLite Staring...");

            // Logging is configured before this call, so anything logged during Prism
            // initialisation already goes to the chosen path.
            base.OnStartup(e);

            if (e.Args.Count() > 0)
            {
                // e.Args omits the executable, so e.Args[0] is the same value as args[1] above.
                if (!e.Args[0].Equals("notspecified"))
                    ControlPanelLiteUtils.SETTINGSSTR = e.Args[0];
            }
            this.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Handled is left false, so the exception is only logged and WPF's default crash
            // handling still follows.
            Log.Error("App NCheckControlPanel Lite Crash");
            Log.Error(e.Exception);
        }
    }
}
