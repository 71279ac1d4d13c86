using BiometricSupport;
using Common.UI.Domain;
using Common.UI.EventAggregators;
using Common.UI.utils;
using CyviLin;
using CyviLin.Domain;
using Licensing;
using MelreTor;
using MelreTor.Service.Camera;
using NCheck.Core;
using NCheck.Core.LocaleHelper;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Service.Camera;
using NCheck.Core.Service.Fp;
using NCheck.Core.Service.Iris;
using NCheck.Core.Service.Keyboard;
using NCheck.Views;
using NCheckDatabase;
using NCheckStandalone;
using NdmIrisModule;
using NdmIrisModule.Service.Iris;
using PasswordCaptureSupport;
using PasswordCaptureSupport.Service.PasswordScanner;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using Prism.Unity;
using System;
using System.Windows;
using System.Windows.Threading;
using TorlaRen;
using TorlaRen.Service.Fp;
using UserIdCaptureSupport;
using UserIdCaptureSupport.Service.UserIdScanner;
using ApplicationConfig = NCheck.Core.Util.URLUtils.ApplicationConfig;

namespace NCheck
{
    /// <summary>
    /// The attendance client (NCheck.exe): registers the services its screens resolve, loads their modules and
    /// shows the shell, which navigates on the states the screens publish.
    /// </summary>
    public partial class App : PrismApplication
    {
        private ILogger _log;

        protected override Window CreateShell()
        {
            return Container.Resolve<MainWindow>();
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterInstance(new ClientInfo(typeof(App).Assembly.GetName(), ApplicationConfig.APPLICATION_NAME));
            containerRegistry.RegisterInstance<INCheckSettings>(new NCheckSettings(ApplicationConfig.APPLICATION_NAME));
            containerRegistry.RegisterInstance<INCheckService>(new NCheckRemoteService(SSLUIUtils.SSLCeriticateCallback), "NCheckRemoteService");
            containerRegistry.RegisterInstance<ICameraService>(new NdmModuleCameraService());
            containerRegistry.RegisterInstance<IFpScannerService>(new NdmModuleFpScannerService());
            containerRegistry.RegisterInstance<IIrisService>(new NdmModuleIrisScannerService());
            containerRegistry.RegisterInstance<IUserIdScannerService>(new UserIdScannerService());
            containerRegistry.RegisterInstance<IPasswordScannerService>(new PasswordScannerService());
            containerRegistry.RegisterSingleton<MQTTServer>();
            containerRegistry.RegisterSingleton<NCheckDataService>();
        }

        protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
            moduleCatalog.AddModule(typeof(CoreModule));
            moduleCatalog.AddModule(typeof(LicensingModule));
            moduleCatalog.AddModule(typeof(BiometricSupportModule));
            moduleCatalog.AddModule(typeof(NCheckDatabaseModule));
            moduleCatalog.AddModule(typeof(NCheckStandaloneModule));
            moduleCatalog.AddModule(typeof(CyviLinModule));
            moduleCatalog.AddModule(typeof(MelreTorModule));
            moduleCatalog.AddModule(typeof(TorlaRenModule));
            moduleCatalog.AddModule(typeof(NdmModuleIrisCaptureSupportModule));
            moduleCatalog.AddModule(typeof(UserIdCaptureSupportModule));
            moduleCatalog.AddModule(typeof(PasswordCaptureSupportModule));
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            LocaleHelper.InitializeCultures();
            LoggerManager.ConfigureLogPath(ApplicationConfig.PRODUCT_NAME, ApplicationConfig.APPLICATION_NAME);
            _log = LoggerManager.GetLogger(typeof(App));
            _log.Info("NCheck Starting...");
            base.OnStartup(e);
            DispatcherUnhandledException += App_DispatcherUnhandledException;
        }

        protected override void OnInitialized()
        {
            // the one data service, which answers the whole program's data requests; the broker for the attendance
            // state; the device location that the location restrictions read
            Container.Resolve<NCheckDataService>();
            Container.Resolve<MQTTServer>();
            GeoLocationWatcher.Init();
            Container.Resolve<IRegionManager>().RequestNavigate("StatusBarRegion", "StatusBarUserControl");
            Container.Resolve<IEventAggregator>().GetEvent<NCheckStateChangedEvent>().Publish(NCheckState.CHECK_REGISTRATION);
            base.OnInitialized();
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            Container.Resolve<IEventAggregator>().GetEvent<ApplicationActivateDeactivateEvent>().Publish(ApplicationState.ACTIAVTED);
        }

        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
            Container.Resolve<IEventAggregator>().GetEvent<ApplicationActivateDeactivateEvent>().Publish(ApplicationState.DEACTIVATED);
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            _log.Error("App NCheck Crash");
            _log.Error(e.Exception);
        }
    }
}
