/*
 * Starts the tray application and keeps it to a single running instance. Main sets up cultures and
 * the product name, registers a logger for unhandled exceptions, and hands control to
 * SingleInstanceManager. On the first launch, OnStartup builds the WPF App and blocks in app.Run
 * until it exits. A later launch raises OnStartupNextInstance in the running process, which
 * activates the existing app. A type-initialization or COM failure during startup shuts the app
 * down and relaunches the executable with the "restart" argument.
 */
using Microsoft.VisualBasic.ApplicationServices;
using NCheck.Core.LocaleHelper;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Util;
using NCheck.Core.Util.URLUtils;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;

namespace NCheckTray
{
    public class EntryPoint
    {
        private static readonly ILogger Log
             = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        [STAThread]
        public static void Main(string[] args)
        {
            LocaleHelper.InitializeCultures();
            // "restart" is the argument Restart passes to the relaunched process. The extra 6 s
            // wait comes on top of the 5 s the restart thread already waited.
            if (args.Length != 0 && args[0].Equals("restart"))
            {
                System.Threading.Thread.Sleep(6000);
            }

            DisplayProductStringUtils.SetProductName(ApplicationConfig.APPLICATION_NAME);

            AppDomain.CurrentDomain.UnhandledException +=
                new System.UnhandledExceptionEventHandler(MyHandler);

            var manager = new SingleInstanceManager();
            manager.Run(args);
        }

        private static void MyHandler(object sender, System.UnhandledExceptionEventArgs args)
        {
            Exception e = (Exception)args.ExceptionObject;
            Log.Error("Exception in main");
            Log.Error(e);
        }

        /// <summary>
        /// Setting IsSingleInstance makes the framework route later launches to
        /// OnStartupNextInstance instead of running OnStartup again.
        /// </summary>
        public class SingleInstanceManager : WindowsFormsApplicationBase
        {
            private static readonly ILogger Logger
                          = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

            private App app;

            public SingleInstanceManager()
            {
                IsSingleInstance = true;
            }

            /// <summary>
            /// Every branch returns false, which tells the framework not to run its own message
            /// loop. The WPF App.Run call has already run and returned by then.
            /// </summary>
            protected override bool OnStartup(Microsoft.VisualBasic.ApplicationServices.StartupEventArgs e)
            {
                try
                {
                    app = new App();
                    app.InitializeComponent();
                    app.Run();
                    return false;
                }
                catch (TypeInitializationException ex)
                {
                    Logger.Error("Type init Exception in OnStartup - restarting");
                    Logger.Error(ex);
                    Restart();
                    return false;
                }
                catch (COMException ex)
                {
                    Logger.Error("Com Exception in OnStartup - restarting");
                    Logger.Error(ex);
                    Restart();

                    return false;
                }
                catch (System.Exception ex)
                {
                    Logger.Error("Exception in OnStartup");
                    Logger.Error(ex);
                    // Application.Current can be null if the failure came before the App was
                    // constructed, hence the null-conditional.
                    Application.Current?.Shutdown();
                    return false;
                }
            }

            /// <summary>
            /// The relaunch runs on a foreground thread. The process therefore stays alive through
            /// the 5 s sleep and Process.Start, even after Shutdown ends the WPF app.
            /// </summary>
            private void Restart()
            {
                Thread restartThread = new Thread(delegate ()
                {
                    string loc = System.Reflection.Assembly.GetExecutingAssembly().Location;

                    ProcessStartInfo info = new ProcessStartInfo();
                    info.FileName = loc;
                    info.Arguments = "restart";
                    info.WindowStyle = ProcessWindowStyle.Hidden;
                    info.CreateNoWindow = true;

                    Thread.Sleep(5000);

                    Process.Start(info);
                    return;
                });

                restartThread.Start();
                Application.Current?.Shutdown();
            }

            protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
            {
                try
                {
                    base.OnStartupNextInstance(eventArgs);
                    // app was assigned by OnStartup in the first instance before it began running.
                    app.Activate();
                }
                catch (System.Exception ex)
                {
                    Logger.Error("Exception in OnNextStartup. Application activate failed");
                    Logger.Error(ex);
                }
            }
        }
    }
}
