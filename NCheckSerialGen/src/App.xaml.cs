/*
 * Starts the Prism WPF application: cultures are initialized first, then Prism's startup resolves
 * MainWindow from the container as the shell, and a handler is attached for exceptions raised on
 * the UI dispatcher.
 */
using NCheck.Core.LocaleHelper;
using NCheckSerialGen.Views;
using Prism.Ioc;
using Prism.Unity;
using System.Windows;
using System.Windows.Threading;

namespace NCheckSerialGen
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : PrismApplication
    {
        protected override Window CreateShell()
        {
            return Container.Resolve<MainWindow>();
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Runs ahead of base.OnStartup, which builds the shell window, so the culture settings
            // are already in place when that window is created.
            LocaleHelper.InitializeCultures();
            base.OnStartup(e);
            DispatcherUnhandledException += App_DispatcherUnhandledException;
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
        }
    }
}
