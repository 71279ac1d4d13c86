using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Service.Camera;
using NCheckControlPanel.Service;
using NCheckControlPanel.ViewModels;
using NCheckControlPanel.Views;
using Prism.Ioc;
using Prism.Modularity;
using BiometricSupport.Service;
using System;
using System.Linq;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using NCheck.Core.Service.Fp;
using MelreTor.Service.Camera;
using TorlaRen.Service.Fp;
using NCheck.Core.LocaleHelper;
using Common.UI.utils;
using NCheck.Core;
using BiometricSupport;
using Licensing;
using NdmIrisModule.Service.Iris;
using NCheck.Core.Service.Iris;
using UserIdCaptureSupport.Service.UserIdScanner;
using NCheck.Core.Service.Keyboard;
using ControlPanelUI;
using NCheck.Core.Util;
using ControlPanelUI.Domain;
using URLUtils = NCheck.Core.Util.URLUtils;

namespace NCheckControlPanel
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public class App : Prism.Unity.PrismApplication
    {
        private ILogger _Log;
        private bool _contentLoaded;

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/NCheckControlPanel;component/app.xaml", System.UriKind.Relative);

#line 1 "..\..\App.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);

#line default
#line hidden
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [System.STAThreadAttribute()]
        public static void Main()
        {
            NCheckControlPanel.App app = new NCheckControlPanel.App();
            app.InitializeComponent();
            app.Run();
        }

        protected override Window CreateShell()
        {
            return Container.Resolve<MainWindow>();
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterInstance(new ClientInfo(typeof(App).Assembly.GetName(), URLUtils.ApplicationConfig.APPLICATION_NAME));

            containerRegistry.RegisterInstance<INCheckSettings>(new NCheckControlPanelSettings(URLUtils.ApplicationConfig.APPLICATION_NAME));
            containerRegistry.RegisterInstance<INCheckService>(new NCheckRemoteService(SSLUIUtils.SSLCeriticateCallback), "NCheckRemoteService");
            containerRegistry.Register<IBiometricService, BiometricService>();
            containerRegistry.RegisterInstance<ICameraService>(new NdmModuleCameraService());
            containerRegistry.RegisterInstance<IFpScannerService>(new NdmModuleFpScannerService());
            containerRegistry.RegisterInstance<IIrisService>(new NdmModuleIrisScannerService());
            containerRegistry.RegisterInstance<IUserIdScannerService>(new UserIdScannerService());
            containerRegistry.RegisterSingleton<Common.UI.Domain.MQTTServer>();
            containerRegistry.RegisterInstance<IPasswordScannerService>(new PasswordCaptureSupport.Service.PasswordScanner.PasswordScannerService());

        }

        protected override IModuleCatalog CreateModuleCatalog()
        {
            var moduleCatalog = base.CreateModuleCatalog();

            moduleCatalog.AddModule(typeof(CoreModule));
            moduleCatalog.AddModule(typeof(LicensingModule));
            moduleCatalog.AddModule(typeof(BiometricSupportModule));
            moduleCatalog.AddModule(typeof(ControlPanelUIModule));
            return moduleCatalog;
        }

        public void Activate()
        {
            try
            {
                MainWindow.Activate();
            }
            catch (Exception ex)
            {
                _Log.Error("Exception in App Activate");
                _Log.Error(ex);
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            LoggerManager.ConfigureLogPath(URLUtils.ApplicationConfig.PRODUCT_NAME, URLUtils.ApplicationConfig.CONTROLPANEL_APP_NAME);
            _Log = LoggerManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            _Log.Info("NCheckControlPanel Staring...");
                base.OnStartup(e);
            
            if (e.Args.Count() > 0 && !e.Args[0].Equals("notspecified"))
            {
                ControlPanelUtis.SETTINGSSTR = e.Args[0];
            }
            this.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            _Log.Error("App NCheckControlPanel Crash");
            _Log.Error(e.Exception);
        }


    }
}
