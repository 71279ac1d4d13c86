using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using Licensing.Service;
using Licensing.Util;
using Licensing.ViewModels;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Util.URLUtils;
using NCheck.Licensing.Service;
using Prism.Events;
using Prism.Ioc;
using Prism.Unity;
using Xunit;

namespace Program.Tests
{
    // The full edition's licence service as LicensingModule registers it. Every licence check stays in force here:
    // the SDK stand-in refuses, the native LocalMatcher library is absent, and no key, certificate or licence exists.
    [Collection("ContainerLocator")]
    public class LicensingTests
    {
        private static string NewApp()
        {
            return "LicensingTests" + Guid.NewGuid().ToString("N");
        }

        private static ILicensingService StartProgram(string app, Settings settings = null)
        {
            ContainerLocator.SetContainerExtension(() => new UnityContainerExtension());
            var registry = ContainerLocator.Current;
            var settingsService = new NCheckSettings(NewApp());
            if (settings != null)
            {
                settingsService.Settings = settings;
            }
            registry.RegisterInstance<INCheckSettings>(settingsService);
            registry.RegisterInstance(new ClientInfo(Assembly.GetExecutingAssembly().GetName(), app));
            registry.RegisterSingleton<IEventAggregator, EventAggregator>();
            // What LicensingModule.RegisterTypes registers besides its two views (WPF types, which cannot load here).
            registry.RegisterSingleton<ILicensingService, LicensingServiceExt>();
            return ContainerLocator.Container.Resolve<ILicensingService>();
        }

        private static void WriteLicenceFile(string app, string text)
        {
            Directory.CreateDirectory(LicenseUtil.GetLicenseFolder(app));
            File.WriteAllText(LicenseUtil.GetLicenseFilePath(app), text);
        }

        [Fact]
        public void ObtainingTheClientLicenceIsRefusedWithAndWithoutALicenceFile()
        {
            var app = NewApp();
            var service = StartProgram(app);
            Assert.IsType<LicensingServiceExt>(service);
            Assert.False(service.IsFree());

            Assert.False(service.ObtainClientLicense(app));
            Assert.False(service.IsLicenseEnabled);

            WriteLicenceFile(app, "not a licence");
            Assert.False(service.ObtainClientLicense(app));
            Assert.False(service.IsLicenseEnabled);
            Assert.Equal(-1, ((LicensingServiceExt)service).UserLimit);

            // The SDK path of the base service: the SDK refuses to add and obtain, so no extraction component is licensed.
            var sdkService = new LicensingService(ContainerLocator.Container.Resolve<IEventAggregator>());
            Assert.False(sdkService.ObtainClientLicense(app));
            Assert.True(sdkService.IsObtainFailed);
        }

        [Fact]
        public void SerialFileIsRefusedBySignatureCheck()
        {
            Func<string, string> base64 = text => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
            string body = "Customer=" + base64("A customer") + "\nExpiry=2099-01-01\nUserLimit=500\n";

            var signed = base64(body + "Signature=" + base64("a signature") + "\n");
            Assert.Throws<NCheckException>(() => new NCheckSerialFile(signed, false));

            var unsigned = base64(body);
            Assert.Equal("Invalid license file", Assert.Throws<NCheckException>(() => new NCheckSerialFile(unsigned, false)).Message);
        }

        [Fact]
        public void LicenseConfigKeepsModeFileAndStatusLogsInConfigXml()
        {
            var app = NewApp();
            var config = LicenseConfig.ReadConfig(app);
            Assert.Equal(LicenseActivatioMode.NONE, config.LicenseMode);
            Assert.Equal(5000, config.Port);

            config.LicenseMode = LicenseActivatioMode.LICENSE;
            config.File = Encoding.ASCII.GetBytes("licence text");
            for (int i = 0; i < 12; i++)
            {
                config.LicenseStatusLogs.Add(new LicenseStatusLog { Status = LicenseStatus.ACTIVATED, Message = "log " + i, StatusTime = DateTime.UtcNow });
            }
            config.LicenseStatusLogs.Add(new LicenseStatusLog { Status = LicenseStatus.DEACTIVATION_FAILED, Message = "refused", StatusTime = DateTime.UtcNow });
            config.SaveConfig(app);

            string xml = File.ReadAllText(Path.Combine(LicenseUtil.GetLicenseFolder(app), "config.xml"));
            Assert.Contains("<LicenseMode>LICENSE</LicenseMode>", xml);
            Assert.Contains("<Status>DEACTIVATION_FAILED</Status>", xml);

            var read = LicenseConfig.ReadConfig(app);
            Assert.Equal(LicenseActivatioMode.LICENSE, read.LicenseMode);
            Assert.Equal("licence text", Encoding.ASCII.GetString(read.File));
            Assert.Equal(10, read.LicenseStatusLogs.Count);
            Assert.Equal("log 3", read.LicenseStatusLogs.First().Message);
            Assert.Equal(LicenseStatus.DEACTIVATION_FAILED, read.LicenseStatusLogs.Last().Status);
        }

        [Fact]
        public void DeactivationReportsItsErrorToTheCaller()
        {
            var app = NewApp();
            var service = StartProgram(app);
            var config = LicenseConfig.ReadConfig(app);
            config.LicenseMode = LicenseActivatioMode.LICENSE;
            config.SaveConfig(app);
            WriteLicenceFile(app, "not a licence");

            service.Deactivate(app, out string error);

            Assert.False(string.IsNullOrEmpty(error));
            var after = LicenseConfig.ReadConfig(app);
            Assert.Equal(LicenseActivatioMode.LICENSE, after.LicenseMode);
            Assert.True(File.Exists(LicenseUtil.GetLicenseFilePath(app)));
            var log = after.LicenseStatusLogs.Last();
            Assert.Equal(LicenseStatus.DEACTIVATION_FAILED, log.Status);
            Assert.Equal(error, log.Message);
        }

        // CheckLicenseStatusUserControlViewModel's licence state check, in the full edition's own application folder
        // (the view model and the service mix the client's name and APPLICATION_NAME, which are one in the program).
        // UpdateCloudLicense is the logic below the screen; the method that calls it also shows message boxes and
        // restarts the program, which need WPF.
        private static (bool changed, LicenseConfig config, string licenceFile) CheckLicenseState(Settings settings, LicenseConfig config, string licenceFileText)
        {
            string app = ApplicationConfig.APPLICATION_NAME;
            string folder = LicenseUtil.GetLicenseFolder(app);
            string configFile = Path.Combine(folder, "config.xml");
            string licenceFile = LicenseUtil.GetLicenseFilePath(app);
            Directory.CreateDirectory(folder);
            var saved = new[] { configFile, licenceFile }.Select(f => File.Exists(f) ? File.ReadAllBytes(f) : null).ToArray();
            try
            {
                File.Delete(licenceFile);
                if (licenceFileText != null)
                {
                    File.WriteAllText(licenceFile, licenceFileText);
                }
                config.SaveConfig(app);
                StartProgram(app, settings);
                ContainerLocator.Current.RegisterInstance<INCheckService>(new NCheckRemoteService(), "NCheckRemoteService");
                var viewModel = new CheckLicenseStatusUserControlViewModel(null, ContainerLocator.Container.Resolve<IEventAggregator>());
                var check = typeof(CheckLicenseStatusUserControlViewModel).GetMethod("UpdateCloudLicense", BindingFlags.NonPublic | BindingFlags.Instance);
                bool changed = ((System.Threading.Tasks.Task<bool>)check.Invoke(viewModel, null)).Result;
                return (changed, LicenseConfig.ReadConfig(app), File.Exists(licenceFile) ? File.ReadAllText(licenceFile) : null);
            }
            finally
            {
                File.Delete(configFile);
                File.Delete(licenceFile);
                if (saved[0] != null)
                {
                    File.WriteAllBytes(configFile, saved[0]);
                }
                if (saved[1] != null)
                {
                    File.WriteAllBytes(licenceFile, saved[1]);
                }
            }
        }

        private static Settings LicenceSettings(bool isLocalLicense, LicenseContent offlineLicense = null, int port = 0)
        {
            var settings = new NCheckSettings(NewApp()).Settings;
            settings.RegistrationInfo = new RegistrationInfo();
            settings.RegistrationInfo.ServerUrl = "http://127.0.0.1:" + port + "/";
            settings.RegistrationInfo.DeviceUsername = "device";
            settings.RegistrationInfo.DevicePassword = "secret";
            settings.RegistrationInfo.OfflineNewServerLicense = offlineLicense;
            settings.RegistrationInfo.ServiceSettings = new List<ServiceSetting>
            {
                new ServiceSetting { Key = ServiceSettingKey.IsLocalLicense.ToString(), Value = isLocalLicense.ToString() },
                new ServiceSetting { Key = ServiceSettingKey.LICENSE_ENABLED.ToString(), Value = "True" },
            };
            return settings;
        }

        [Fact]
        public void OfflineLicenceInSettingsIsRefusedAndTrialStays()
        {
            var offline = new LicenseContent { File = Encoding.ASCII.GetBytes("server licence") };
            var config = new LicenseConfig { LicenseMode = LicenseActivatioMode.TRIAL };

            var (changed, result, licenceFile) = CheckLicenseState(LicenceSettings(true, offline), config, null);

            // The licence the settings hold is refused (no native licence library answers): the trial stays.
            Assert.False(changed);
            Assert.Equal(LicenseActivatioMode.TRIAL, result.LicenseMode);
            Assert.Null(result.File);
            Assert.Null(licenceFile);
        }

        [Fact]
        public void ExpiredLicenceIsDeactivatedAndTheRefusalIsLogged()
        {
            var file = Encoding.ASCII.GetBytes("server licence");
            var expired = new LicenseContent { File = file, ExpiredAt = DateTime.Now.AddDays(-1) };
            var config = new LicenseConfig { LicenseMode = LicenseActivatioMode.LICENSE, File = file };

            var (changed, result, licenceFile) = CheckLicenseState(LicenceSettings(true, expired), config, "not a licence");
            Assert.False(changed);

            // The SDK refuses the online deactivation: the licence and its mode stay, and the refusal is logged.
            Assert.Equal(LicenseActivatioMode.LICENSE, result.LicenseMode);
            Assert.Equal("not a licence", licenceFile);
            var log = result.LicenseStatusLogs.Last();
            Assert.Equal(LicenseStatus.DEACTIVATION_FAILED, log.Status);
            Assert.False(string.IsNullOrEmpty(log.Message));
        }

        [Fact]
        public void ServerAnswerThroughUpdateLicenseTakesTheStatusLogs()
        {
            int port = TestPorts.Free();
            using (var server = new AttendanceServer.AttendanceServer(port, "device", "secret"))
            {
                server.Start();
                var config = new LicenseConfig { LicenseMode = LicenseActivatioMode.TRIAL };
                config.LicenseStatusLogs.Add(new LicenseStatusLog { Status = LicenseStatus.DEACTIVATION_FAILED, Message = "refused", StatusTime = DateTime.UtcNow });
                var settings = LicenceSettings(false, null, port);

                var (changed, result, _) = CheckLicenseState(settings, config, null);
                Assert.False(changed);

                var uploaded = Assert.Single(server.LicenseStatusLogs);
                Assert.Equal("DEACTIVATION_FAILED", (string)uploaded["status"]);
                Assert.Equal("refused", (string)uploaded["message"]);
                Assert.Empty(result.LicenseStatusLogs);
                Assert.Equal(LicenseActivatioMode.TRIAL, result.LicenseMode);
            }
        }

        [Fact]
        public void DiagnosticsReportIsBuilt()
        {
            StartProgram(NewApp());
            var proxy = WebRequest.DefaultWebProxy;
            // The report looks up the public address at a fixed outside site: here the look-up goes to a closed local port.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + TestPorts.Free());
            try
            {
                var viewModel = new DiagnosticsUserControlViewModel(null);
                viewModel.RefreshCommand.Execute(null);
                for (int i = 0; i < 600 && (viewModel.IsBusy || string.IsNullOrEmpty(viewModel.DiagnosticText)); i++)
                {
                    System.Threading.Thread.Sleep(50);
                }

                string report = viewModel.DiagnosticText;
                Assert.StartsWith("#License: Commercial", report);
                Assert.Contains("#Installation directory : " + AppDomain.CurrentDomain.BaseDirectory, report);
                Assert.Contains("#IP address : Failed to detect public ip address", report);
                // The .NET versions come from RegistryKey.OpenRemoteBaseKey, which Mono does not implement: the report ends there.
                Assert.Contains("#.Net frameworks : ", report);
                Assert.True(viewModel.SaveCommand.CanExecute(null));
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxy;
            }
        }
    }
}
