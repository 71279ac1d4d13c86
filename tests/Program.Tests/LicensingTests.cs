using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using Licensing;
using Licensing.Events;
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
    }
}
