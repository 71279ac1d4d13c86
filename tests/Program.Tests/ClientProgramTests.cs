using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using BiometricSupport;
using Common.UI.EventAggregators;
using Common.UI.utils;
using CyviLin.Domain;
using CyviLin.ViewModels;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using NCheck.Licensing.Service;
using NCheck.ViewModels;
using NCheckDatabase;
using NCheckDatabase.Utils;
using NCheckStandalone.ViewModels;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Prism.Unity;
using Xunit;
using ApplicationConfig = NCheck.Core.Util.URLUtils.ApplicationConfig;

namespace Program.Tests
{
    // The attendance client (NCheck.exe) as its App joins it: the App's RegisterTypes and the modules' registrations
    // are repeated here (the App is a WPF Application, which cannot load under Mono), views aside; each view is
    // stood in for by a screen that carries the view model its XAML wires, under the name the program navigates to.
    [Collection("ContainerLocator")]
    public class ClientProgramTests : IDisposable
    {
        private readonly string settingsApp = "ClientProgramTests" + Guid.NewGuid().ToString("N");
        private readonly IEventAggregator events = new EventAggregator();
        private readonly RegionManager regions;
        private readonly INCheckSettings settings;
        private readonly ClientInfo clientInfo;

        /// <summary>Stands in for a view: resolves the view model its XAML wires and hands navigation on to it.</summary>
        private class Screen<TViewModel> : INavigationAware
        {
            public readonly TViewModel ViewModel = ContainerLocator.Container.Resolve<TViewModel>();

            private INavigationAware Aware => ViewModel as INavigationAware;

            public void OnNavigatedTo(NavigationContext navigationContext) => Aware?.OnNavigatedTo(navigationContext);

            public bool IsNavigationTarget(NavigationContext navigationContext) => Aware?.IsNavigationTarget(navigationContext) ?? true;

            public void OnNavigatedFrom(NavigationContext navigationContext) => Aware?.OnNavigatedFrom(navigationContext);
        }

        // Screens only named: those whose view models hold WPF types, and all of them in the map test.
        private class PeripheralUserControl { }
        private class CheckLicenseStatusUserControl { }
        private class LoginStandaloneUserControl { }
        private class StandaloneControlPanel { }
        private class MultifaceManupilationUserControl { }
        private class WaitingForControlPanelWindow { }
        private class InitializingUserControl { }
        private class LoginUserControl { }
        private class ConnectionWaitingUserControl { }
        private class TryDataSynchronizeUserControl { }

        public ClientProgramTests()
        {
            ContainerLocator.SetContainerExtension(() => new UnityContainerExtension());
            var registry = ContainerLocator.Current;
            // PrismApplication's own registrations
            registry.RegisterInstance(typeof(IEventAggregator), events);
            regions = new RegionManager(registry);
            registry.RegisterInstance(typeof(IRegionManager), regions);
            // App.RegisterTypes (the settings in a folder of the test's own; the capture services are not reached here)
            clientInfo = new ClientInfo(typeof(MainWindowViewModel).Assembly.GetName(), ApplicationConfig.APPLICATION_NAME);
            settings = new NCheckSettings(settingsApp);
            registry.RegisterInstance(clientInfo);
            registry.RegisterInstance<INCheckSettings>(settings);
            registry.RegisterInstance<INCheckService>(new NCheckRemoteService(SSLUIUtils.SSLCeriticateCallback), "NCheckRemoteService");
            registry.RegisterSingleton<NCheckDataService>();
            // the modules: LicensingModule (the full edition's licence service; its checks stay in force), BiometricSupport, NCheckDatabase, CyviLin
            registry.RegisterSingleton<ILicensingService, LicensingServiceExt>();
            new BiometricSupportModule(null).RegisterTypes(registry);
            new NCheckDatabaseModule(null).RegisterTypes(registry);
            registry.Register<INCheckStanaloneService, NCheckStandaloneService>();
        }

        public void Dispose()
        {
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), settingsApp);
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
            dir = Path.GetDirectoryName(clientInfo.DBPath);
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        private static void Shows<TViewModel>(string name) => ContainerLocator.Current.Register(typeof(object), typeof(Screen<TViewModel>), name);

        /// <summary>The screens the start and registration reach, with the view models of those that run here.</summary>
        private MainWindowViewModel StartShell()
        {
            Shows<InitializingUserControlViewModel>("InitializingUserControl");
            Shows<LoginUserControlViewModel>("LoginUserControl");
            Shows<PeripheralUserControl>("PeripheralUserControl");
            var shell = ContainerLocator.Container.Resolve<MainWindowViewModel>();
            // App.OnInitialized
            ContainerLocator.Container.Resolve<NCheckDataService>();
            events.GetEvent<NCheckStateChangedEvent>().Publish(NCheckState.CHECK_REGISTRATION);
            return shell;
        }

        private object Shown => regions.Regions["ContentRegion"].ActiveView;

        private static void WaitFor(Func<bool> condition)
        {
            var until = DateTime.Now.AddSeconds(30);
            while (!condition() && DateTime.Now < until)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        [Fact]
        public void StartShowsInitializingThenTheRegistrationScreen()
        {
            StartShell();

            WaitFor(() => Shown is Screen<InitializingUserControlViewModel>);
            WaitFor(() => Shown is Screen<LoginUserControlViewModel>);
        }

        [Fact]
        public void RegistrationIsStoredAndBringsTheAttendanceScreenAndAWrongPasswordIsRefused()
        {
            int port = TestPorts.Free();
            using (var server = new AttendanceServer.AttendanceServer(port, "reg-1234", "reg-1234"))
            {
                server.Start();
                StartShell();
                WaitFor(() => Shown is Screen<LoginUserControlViewModel>);
                var login = ((Screen<LoginUserControlViewModel>)Shown).ViewModel;
                login.ServiceTypeChangeCommand.Execute(ServiceType.OnPremises.ToString());
                login.ServerUrlRelative = $"http://127.0.0.1:{port}/";

                login.RegistrationCode = "reg-9999";
                login.SubmitCommand.Execute(null);
                WaitFor(() => !string.IsNullOrEmpty(login.StatusMsg));
                Assert.Equal(Resource.ErrorConnectingTheServer_Str, login.StatusMsg);
                Assert.Null(settings.Settings.RegistrationInfo);

                login.RegistrationCode = "reg-1234";
                login.SubmitCommand.Execute(null);
                WaitFor(() => Shown is Screen<PeripheralUserControl>);
                Assert.Equal($"http://127.0.0.1:{port}/", settings.Settings.RegistrationInfo.ServerUrl);
                Assert.Equal(ServiceType.OnPremises, new NCheckSettings(settingsApp).Settings.RegistrationInfo.ServiceInfo.ServiceType);
            }
        }

        private NCheckResponse<bool> Request(NCheckOperation operation, Dictionary<string, object> parameters)
        {
            var request = new NCheckDataServicePayload { Operation = operation, ParameterMap = parameters };
            NCheckDataServicePayload answer = null;
            events.GetEvent<NCheckDataServiceResponseEvent>().Subscribe(p => answer = p, ThreadOption.PublisherThread, true, p => p == request);
            events.GetEvent<NCheckDataServiceRequestEvent>().Publish(request);
            WaitFor(() => answer != null);
            return (NCheckResponse<bool>)answer.Response;
        }

        // The admin login's view model holds a PasswordBox (WPF), so its request is sent here as it sends it.
        private NCheckResponse<bool> AdminLogIn(string password)
            => Request(NCheckOperation.STANDALONE_CONTROL_PANEL_LOGIN, new Dictionary<string, object> { ["userName"] = Resource.Admin_Str, ["password"] = password });

        [Fact]
        public void StandaloneRegistrationMakesTheDatabaseAndOnlyTheAdministratorPasswordOpensItsControlPanel()
        {
            Shows<LoginStandaloneUserControl>("LoginStandaloneUserControl");
            Shows<StandaloneControlPanelViewModel>("StandaloneControlPanel");
            var shell = StartShell();
            WaitFor(() => Shown is Screen<LoginUserControlViewModel>);
            var login = ((Screen<LoginUserControlViewModel>)Shown).ViewModel;
            login.ServiceTypeChangeCommand.Execute(ServiceType.Standalone.ToString());
            login.RegistrationCode = "0000";
            login.SubmitCommand.Execute(null);
            WaitFor(() => Shown is Screen<PeripheralUserControl>);
            Assert.True(File.Exists(DbHelper.GetStandaloneDbPath(clientInfo, settings.Settings)));
            // the administrator's password, as the administrator screen sets it
            Assert.Equal(NCheckResponseStatus.SUCCESS, Request(NCheckOperation.CHANGE_ADMIN_PASSWORD,
                new Dictionary<string, object> { ["currentPassword"] = "", ["password"] = "admin-secret", ["useEmptyPassword"] = true }).StatusCode);
            settings.Settings.IsEmptyPasswordAllow = false;

            shell.ControlPanelCommand.Execute(null);
            WaitFor(() => Shown is Screen<LoginStandaloneUserControl>);
            Assert.NotEqual(NCheckResponseStatus.SUCCESS, AdminLogIn("wrong").StatusCode);
            Thread.Sleep(500);
            Assert.IsType<Screen<LoginStandaloneUserControl>>(Shown);
            Assert.Equal(NCheckResponseStatus.SUCCESS, AdminLogIn("admin-secret").StatusCode);
            WaitFor(() => Shown is Screen<StandaloneControlPanelViewModel>);
        }

        [Fact]
        public void EachStateBringsItsScreen()
        {
            Shows<InitializingUserControl>("InitializingUserControl");
            Shows<LoginUserControl>("LoginUserControl");
            Shows<CheckLicenseStatusUserControl>("CheckLicenseStatusUserControl");
            Shows<PeripheralUserControl>("PeripheralUserControl");
            Shows<MultifaceManupilationUserControl>("MultifaceManupilationUserControl");
            Shows<ConnectionWaitingUserControl>("ConnectionWaitingUserControl");
            Shows<TryDataSynchronizeUserControl>("TryDataSynchronizeUserControl");
            Shows<WaitingForControlPanelWindow>("WaitingForControlPanelWindow");
            Shows<LoginStandaloneUserControl>("LoginStandaloneUserControl");
            ContainerLocator.Container.Resolve<MainWindowViewModel>();
            var states = events.GetEvent<NCheckStateChangedEvent>();
            void Brings<TScreen>(NCheckState state)
            {
                states.Publish(state);
                WaitFor(() => Shown is Screen<TScreen>);
            }

            Brings<InitializingUserControl>(NCheckState.CHECK_REGISTRATION);
            Brings<CheckLicenseStatusUserControl>(NCheckState.CHECK_LICENSE);
            Brings<InitializingUserControl>(NCheckState.REGISTER);
            Brings<LoginUserControl>(NCheckState.CONTINUE_ATTENDANCE);
            Brings<PeripheralUserControl>(NCheckState.START_ATTENDANCE);
            Brings<MultifaceManupilationUserControl>(NCheckState.START_MULTIFACE_ATTENDANCE);
            Brings<ConnectionWaitingUserControl>(NCheckState.CONNECTION_FAILED);
            Brings<TryDataSynchronizeUserControl>(NCheckState.DATA_SYNC);
            // registered with a service, continuing resumes attendance
            events.GetEvent<ServiceModeChangedEvent>().Publish(true);
            Brings<PeripheralUserControl>(NCheckState.CONTINUE_ATTENDANCE);
            // the control panel runs as its own program, unless the client is standalone
            Brings<WaitingForControlPanelWindow>(NCheckState.START_CONTROL_PANEL);
            Brings<TryDataSynchronizeUserControl>(NCheckState.DATA_SYNC);
            settings.Settings.RegistrationInfo = new RegistrationInfo { ServiceInfo = new ServiceInfo { ServiceType = ServiceType.Standalone } };
            Brings<LoginStandaloneUserControl>(NCheckState.START_CONTROL_PANEL);
        }
    }
}
