/*
 * Starts the Prism licensing application. Cultures and the licence log are set up before Prism's
 * own startup. Prism then builds the container from RegisterTypes, adds the core, licensing and
 * NCheckLicensing modules in that order, and resolves MainWindow from the container as the shell.
 */
using System.Windows;
using log4net.Repository.Hierarchy;
using NCheck.Core;
using NCheck.Core.LocaleHelper;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Util;
using NCheck.Core.Service;
using NCheckLicensing.Views;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using Prism.Unity;
using System.Windows.Threading;
using Licensing;

namespace NCheckLicensing;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : PrismApplication
{
    private ILogger _logger;
    protected override Window CreateShell()
    {
        return Container.Resolve<MainWindow>();
    }
    protected override void OnStartup(StartupEventArgs e)
    {
        // Cultures are set before base.OnStartup so that resources read while the shell and its
        // view models are created already use them.
        LocaleHelper.InitializeCultures();
        _logger = LoggerManager.GetLicenseLog(NCheck.Core.Util.URLUtils.ApplicationConfig.PRODUCT_NAME);
        base.OnStartup(e);
        _logger.Info("License manage is started.");
        DispatcherUnhandledException += App_DispatcherUnhandledException;
    }

    protected override void RegisterTypes(IContainerRegistry containerRegistry)
    {
        // Both instances are built here rather than by the container, and the remote service is
        // registered under the name "NCheckRemoteService", so it has to be resolved by that name.
        containerRegistry.RegisterInstance<INCheckSettings>(new NCheckSettings(NCheck.Core.Util.URLUtils.ApplicationConfig.APPLICATION_NAME));
        containerRegistry.RegisterInstance<INCheckService>(new NCheckRemoteService(Common.UI.utils.SSLUIUtils.SSLCeriticateCallback), "NCheckRemoteService");
    }

    protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
    {
        moduleCatalog.AddModule<CoreModule>();
        moduleCatalog.AddModule<LicensingModule>();
        moduleCatalog.AddModule<NCheckLicensingModule>();
        base.ConfigureModuleCatalog(moduleCatalog);
    }

    private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
    }
}
