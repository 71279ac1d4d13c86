/*
 * Starts the program through a Visual Basic single-instance wrapper around the WPF App, so a
 * second launch hands control to the running process instead of opening another window. Main sets
 * up cultures, hooks AppDomain-wide exception logging and runs the wrapper, whose OnStartup builds
 * and runs App and blocks until it exits. If startup throws a TypeInitializationException or
 * COMException, the process schedules a relaunch of itself and shuts down. The relaunch carries a
 * trailing "restart" argument that makes Main wait before starting.
 */
using Microsoft.VisualBasic.ApplicationServices;
using NCheck.Core.LoggerUtil;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;

namespace NCheckControlPanelLite
{
    public class EntryPoint
    {
        private static readonly ILogger Log = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public class SingleInstanceManager : WindowsFormsApplicationBase
        {
            private static readonly ILogger Logger = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            private App app;

            public SingleInstanceManager()
            {
                // Makes the framework route later launches to OnStartupNextInstance in this
                // process while the new process exits.
                IsSingleInstance = true;
            }

            protected override bool OnStartup(Microsoft.VisualBasic.ApplicationServices.StartupEventArgs e)
            {
                try
                {
                    app = new App();
                    app.InitializeComponent();
                    app.Run();
                    // app.Run blocks until the WPF app closes; returning false tells the framework
                    // not to start its own Windows Forms message loop afterwards.
                    return false;
                }
                catch (TypeInitializationException typEx)
                {
                    Logger.Error("Type init Exception in OnStartup - restarting");
                    Logger.Error(typEx);
                    Restart();
                    return false;
                }
                catch (COMException cEx)
                {
                    Logger.Error("Com Exception in OnStartup - restarting");
                    Logger.Error(cEx);
                    Restart();
                    return false;
                }
                catch (Exception ex)
                {
                    Logger.Error("Exception in OnStartup");
                    Logger.Error(ex);
                    // Current is null if no Application object was ever created, hence the
                    // null-conditional.
                    Application.Current?.Shutdown();
                    return false;
                }
            }

            private void Restart()
            {
                // A new Thread is a foreground thread by default, so it keeps the process alive
                // through the wait and the launch even after Shutdown below.
                Thread thread = new Thread(() =>
                {
                    string executablePath = Assembly.GetExecutingAssembly().GetName().CodeBase;
                    string[] args = Environment.GetCommandLineArgs();

                    // Rebuilds the arguments so the new process sees the same settings string and
                    // app name. "notspecified" and the default application name fill in any that
                    // are missing, and "restart" goes last for Main to detect.
                    var startInfo = new ProcessStartInfo
                    {
                        FileName = executablePath,
                        Arguments = string.Format("\"{0}\" \"{1}\" restart", args.Length > 1 ? args[1] : "notspecified", args.Length > 2 ? args[2] : NCheck.Core.Util.URLUtils.ApplicationConfig.APPLICATION_NAME),
                        WindowStyle = ProcessWindowStyle.Hidden,
                        CreateNoWindow = true,
                    };

                    // Wait for the application to completely shut down
                    Thread.Sleep(5000);

                    Process.Start(startInfo);
                });
                thread.Start();

                Application.Current?.Shutdown();
            }

            protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
            {
                try
                {
                    base.OnStartupNextInstance(eventArgs);
                    // app is the instance created in OnStartup of this first process, so this
                    // brings its window forward.
                    app.Activate();
                }
                catch (Exception ex)
                {
                    Logger.Error("Exception in OnNextStartup. Application activate failed");
                    Logger.Error(ex);
                }
            }
        }

        [STAThread]
        public static void Main(string[] args)
        {
            NCheck.Core.LocaleHelper.LocaleHelper.InitializeCultures();

            // Adds to the 5 s the relaunching thread already waited, so about 11 s pass between
            // the failure and the new instance starting.
            if (args.Length > 0 && args[args.Length - 1].Equals("restart"))
            {
                // Let the previously running process finish shutting down
                Thread.Sleep(6000);
            }

            AppDomain currentDomain = AppDomain.CurrentDomain;
            currentDomain.UnhandledException += new System.UnhandledExceptionEventHandler(MyHandler);

            // launch the app wrappe instead of the actual app
            var derived = new SingleInstanceManager();

            derived.Run(args);
        }

        private static void MyHandler(object sender, System.UnhandledExceptionEventArgs args)
        {
            Exception e = (Exception)args.ExceptionObject;
            Log.Error("Exception in main");
            Log.Error(e);
        }
    }
}
