/*
 * Process entry that sets up cultures, optionally waits after a relaunch, logs unhandled
 * exceptions and then hands control to a single-instance manager built on the Visual Basic
 * application framework. The manager's first startup creates and runs the WPF App on the calling
 * thread. A later launch of the same program is passed to the running instance, which brings its
 * window forward and turns the new command-line arguments into a navigation request.
 * Type-initialization and COM failures during startup shut down and relaunch the executable with a
 * "restart" argument.
 */
using System.Windows;
using Microsoft.VisualBasic.ApplicationServices;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using NCheck.Core.LoggerUtil;
using NCheckControlPanel.ViewModels;
using NCheck.Core.LocaleHelper;

namespace NCheckControlPanel
{
    public class EntryPoint
    {
        private static readonly ILogger _logger;
        static EntryPoint()
        {
            _logger = LoggerManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        }

        [STAThread]
        public static void Main(string[] args)
        {
            _logger.Info("Main EntryPoint");
            LocaleHelper.InitializeCultures();
            // The "restart" argument is the one ReStart passes, so a relaunched copy waits 6 s
            // here, giving the exiting process time to finish shutting down before this one
            // starts.
            if (args.Length > 0 && args[0].Equals("restart"))
            {
                Thread.Sleep(6000);
            }
            AppDomain.CurrentDomain.UnhandledException += new System.UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            SingleInstanceManager manager = new SingleInstanceManager();
            manager.Run(args);
        }
        private static void CurrentDomain_UnhandledException(object sender, System.UnhandledExceptionEventArgs e)
        {
            Exception ex = (Exception)e.ExceptionObject;
            _logger.Error("Exception in main");
            _logger.Error(ex);
        }



        public class SingleInstanceManager : WindowsFormsApplicationBase
        {
            private static readonly ILogger _logger;
            private App _app;
            static SingleInstanceManager()
            {
                _logger = LoggerManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

            }

            public SingleInstanceManager()
            {
                // With this flag set, a second process's Run hands its arguments to the first
                // process's OnStartupNextInstance instead of calling OnStartup again.
                IsSingleInstance = true;
            }

            protected override bool OnStartup(Microsoft.VisualBasic.ApplicationServices.StartupEventArgs e)
            {
                try
                {
                    _logger.Info("On Startup");
                    _app = new App();
                    _app.InitializeComponent();
                    _app.Run();
                    // _app.Run() blocks until the WPF application exits; returning false then
                    // tells the base class not to go on with its own run.
                    return false;
                }
                catch (TypeInitializationException ex)
                {
                    _logger.Error("Type init Exception in OnStartup - restarting");
                    _logger.Error(ex);
                    ReStart();
                    return false;
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    _logger.Error("Com Exception in OnStartup - restarting");
                    _logger.Error(ex);
                    ReStart();
                    return false;
                }
                catch (Exception ex)
                {
                    // Any other startup failure shuts down without a relaunch.
                    _logger.Error("Exception in OnStartup");
                    _logger.Error(ex);
                    System.Windows.Application.Current?.Shutdown();
                    return false;
                }
            }

            private void ReStart()
            {
                _logger.Info("Re starting");
                // A new Thread is foreground by default, so the process stays alive until this
                // thread has waited 5 s and started the new copy, while the Shutdown below
                // proceeds meanwhile; with the 6 s pause in Main, the new copy starts work about
                // 11 s later.
                var t = new Thread(() =>
                {

                    string CurLoc = Assembly.GetExecutingAssembly().Location; //this is the CURRENT location of the app
                    ProcessStartInfo Info = new ProcessStartInfo();
                    Info.FileName = CurLoc;
                    Info.Arguments = "restart";
                    Info.WindowStyle = ProcessWindowStyle.Hidden;
                    Info.CreateNoWindow = true;
                    Thread.Sleep(5000);
                    Process.Start(Info);
                });
                t.Start();
                Application.Current?.Shutdown();
            }

            protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
            {
                try
                {
                    _logger.Info("OnStartup Next Instance");
                    base.OnStartupNextInstance(eventArgs);
                    _app.Activate();

                    // The first argument is forwarded as given, and the third becomes the view
                    // name only when at least three arguments exist; the second is never read. For
                    // example, {"a","b","c"} publishes ("a","c"), while {"a"} publishes ("a",
                    // null).
                    if (Application.Current.MainWindow.DataContext is MainWindowViewModel mainWindowViewModel
                        && eventArgs.CommandLine != null && eventArgs.CommandLine.Count > 0)
                    {
                        string navigateView = null;
                        if (eventArgs.CommandLine[0] != null && eventArgs.CommandLine.Count > 2)
                        {
                            navigateView = eventArgs.CommandLine[2];
                        }
                        mainWindowViewModel.PublishNavigationRequest(eventArgs.CommandLine[0], navigateView);
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error("Exception in OnNextStartup. Application activate failed");
                    _logger.Error(ex);
                }
            }
        }
    }
}
