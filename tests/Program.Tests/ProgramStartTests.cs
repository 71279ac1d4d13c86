using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Licensing.Events;
using Licensing.Util;
using Licensing.ViewModels;
using Microsoft.Win32;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Util.Server;
using NCheck.Licensing.Service;
using NCheckLicensing.ViewModels;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Prism.Unity;
using Xunit;

namespace Program.Tests
{
    // Programs followed from their start, below their windows (WPF does not run here).
    [Collection("ContainerLocator")]
    public class ProgramStartTests
    {
        [Fact]
        public async Task LicensingCheckWithoutLicenceOpensTheStatusScreenWhoseCheckIsRefused()
        {
            // What PrismApplication and NCheckLicensing's App register; the modules' views are WPF, so their view models stand under the views' names.
            ContainerLocator.SetContainerExtension(() => new UnityContainerExtension());
            var registry = ContainerLocator.Current;
            var events = new EventAggregator();
            registry.RegisterInstance(typeof(IEventAggregator), events);
            registry.RegisterInstance(typeof(IRegionManager), new RegionManager(registry));
            string app = "ProgramStartTests" + Guid.NewGuid().ToString("N");
            registry.RegisterInstance<INCheckSettings>(new NCheckSettings(app));
            registry.RegisterInstance<INCheckService>(new NCheckRemoteService(Common.UI.utils.SSLUIUtils.SSLCeriticateCallback), "NCheckRemoteService");
            var states = new ConcurrentQueue<LicensingState>();
            events.GetEvent<LicenseStateEvent>().Subscribe(states.Enqueue);

            var main = ContainerLocator.Container.Resolve<MainWindowViewModel>();
            // "NCheckLicensing.exe check <app>": the view model reads the process's command line, which here is the test host's.
            typeof(MainWindowViewModel).GetField("commandArgs", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(main, new[] { "NCheckLicensing.exe", "check", app });
            registry.RegisterInstance(new ClientInfo(typeof(MainWindowViewModel).Assembly.GetName(), app));
            registry.RegisterSingleton<ILicensingService, LicensingServiceExt>();
            registry.Register(typeof(object), typeof(InitializingUserControlViewModel), "InitializingUserControl");
            registry.Register(typeof(object), typeof(CheckLicenseStatusUserControlViewModel), "CheckLicenseStatusUserControl");
            try
            {
                main.LoadedCommand.Execute(null);

                var region = ContainerLocator.Container.Resolve<IRegionManager>().Regions["ContentRegion"];
                var deadline = DateTime.Now.AddSeconds(20);
                while (!(region.ActiveView is CheckLicenseStatusUserControlViewModel) && DateTime.Now < deadline) await Task.Delay(50);
                Assert.IsType<CheckLicenseStatusUserControlViewModel>(region.ActiveView);
                Assert.Equal(new[] { LicensingState.Active }, states.ToArray());

                // The screen's own check shows message boxes and restarts the program (WPF), so it cannot run here;
                // the licence it asks for, for the trial it sets, is refused.
                var licensing = ContainerLocator.Container.Resolve<ILicensingService>();
                Assert.False(licensing.ObtainClientLicense(app, true));
                Assert.False(licensing.IsLicenseEnabled);
            }
            finally
            {
                if (Directory.Exists(LicenseUtil.GetLicenseFolder(app))) Directory.Delete(LicenseUtil.GetLicenseFolder(app), true);
            }
        }

        [Fact]
        public void TraySettingsSaveADatabaseFileAndPortAndReadThemBack()
        {
            // The service's parameters as its installer leaves them (Mono keeps HKLM for the whole machine, in /etc/mono/registry).
            var saved = Registry.GetValue(SettingsManager.RegKey, "AppParameters", null);
            Registry.SetValue(SettingsManager.RegKey, "AppParameters", "-Dncheck.port=\"8443\" -Dncheck.database=\"HSQL\" -jar NCheckService.jar");
            try
            {
                var window = new NCheckTray.ViewModels.MainWindowViewModel();
                Assert.Equal(8443, window.SettingsManager.ServerSettings.Port);
                string dbFile = Path.Combine(Path.GetTempPath(), "ProgramStartTests", "other.db");
                window.SettingsManager.SelectedDatabase.DatabaseFileName = dbFile;
                window.SettingsManager.ServerSettings.Port = 9443;

                // What its Save command stores once the checks and questions on screen are passed.
                Assert.True(window.SettingsManager.SaveSettings());

                string parameters = (string)Registry.GetValue(SettingsManager.RegKey, "AppParameters", null);
                Assert.Contains("-Dncheck.port=\"9443\"", parameters);
                Assert.Contains("-Dspring.datasource.url=\"jdbc:hsqldb:file:" + dbFile + "\"", parameters);
                Assert.EndsWith(" -jar NCheckService.jar", parameters);
                var reopened = new NCheckTray.ViewModels.MainWindowViewModel();
                Assert.Equal(9443, reopened.SettingsManager.ServerSettings.Port);
                Assert.Equal("HSQL", reopened.SettingsManager.SelectedDatabase.Name);
                Assert.Equal(dbFile, reopened.SettingsManager.SelectedDatabase.DatabaseFileName);
            }
            finally
            {
                if (saved != null) Registry.SetValue(SettingsManager.RegKey, "AppParameters", saved);
                else using (var key = Registry.LocalMachine.OpenSubKey(SettingsManager.RegKey.Substring("HKEY_LOCAL_MACHINE\\".Length), true)) key.DeleteValue("AppParameters");
            }
        }
    }
}
