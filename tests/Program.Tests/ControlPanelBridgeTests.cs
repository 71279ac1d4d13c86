using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using Common.UI.EventAggregators;
using ControlPanelUI.ViewModels;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Xunit;

namespace Program.Tests
{
    // The web control panels' script bridge (ControlPanelUI for the full edition's NCheckControlPanel, ControPanelLiteUI for the free edition's NCheckControlPanelLite), called as the
    // page's script calls callbackObj, with the attendance server stand-in on a free loopback port. NCheckControlPanel's licence check
    // stays in force (no licence is made or passed): these tests begin behind it. WPF cannot load under Mono, so only
    // the methods that name no WPF type run; the rest is followed through the code (README).
    [Collection("ContainerLocator")]
    public class ControlPanelBridgeTests : IDisposable
    {
        private const string User = "device-user";
        private const string Password = "device-secret";
        private readonly int port = TestPorts.Free();
        private readonly AttendanceServer.AttendanceServer server;
        private readonly IEventAggregator events = new EventAggregator();
        private readonly INCheckSettings settings = new NCheckSettings("ControlPanelBridgeTests" + Guid.NewGuid().ToString("N"));

        public ControlPanelBridgeTests()
        {
            server = new AttendanceServer.AttendanceServer(port, User, Password);
            server.Start();
            ContainerLocator.SetContainerExtension(() => new Prism.Unity.UnityContainerExtension());
            var registry = ContainerLocator.Current;
            settings.Settings.RegistrationInfo = new RegistrationInfo
            {
                ServerUrl = $"http://127.0.0.1:{port}/",
                DeviceUsername = User,
                DevicePassword = Password,
                DeviceInfo = new Device { DeviceCode = "front-desk" },
                ServiceSettings = new List<ServiceSetting> { new ServiceSetting { Key = "IsLocalLicense", Value = "false" } }
            };
            registry.RegisterInstance<INCheckSettings>(settings);
            registry.RegisterInstance(new ClientInfo(typeof(ControlPanelBridgeTests).Assembly.GetName(), "NCheck"));
            registry.RegisterInstance<IEventAggregator>(events);
            registry.RegisterInstance<INCheckService>(new NCheckRemoteService((certificate, errors) => errors == SslPolicyErrors.None), "NCheckRemoteService");
        }

        public void Dispose() => server.Dispose();

        // ControlPanelUI's view model constructor names WPF's Application (its browser-start failure branch), so Mono cannot compile
        // it: the view model is made without it and its handlers are joined to the bridge as that constructor joins them.
        private static ControlPanelUI.Domain.CallbackObjectForJs FullEditionBridge()
        {
            var panel = FormatterServices.GetUninitializedObject(typeof(ControlPanelUI.ViewModels.ControlPanelUserControlViewModel));
            return new ControlPanelUI.Domain.CallbackObjectForJs
            {
                GetDeviceProperties = (Func<string>)Delegate.CreateDelegate(typeof(Func<string>), panel, "OnGetDevicePropertiesRequested"),
                ExecuteAPI = (Func<string, string, string, bool, string>)Delegate.CreateDelegate(typeof(Func<string, string, string, bool, string>), panel, "OnExecuteAPI"),
            };
        }

        [Fact]
        public void FullPanelAnswersDevicePropertiesAndServerCallsFromTheServer()
        {
            var bridge = FullEditionBridge();
            server.Seed("settings", JObject.FromObject(new { settingKey = "Theme", settingValue = "dark" }));

            var answer = JArray.Parse(bridge.executeAPI("/api/device/v5/offline/settings", "GET", null, true));
            var properties = JObject.Parse(bridge.getDeviceProperties());

            Assert.Equal("dark", (string)answer[0]["settingValue"]);
            Assert.Equal("front-desk", (string)properties["deviceInfo"]["deviceCode"]);
            Assert.Equal("IsLocalLicense", (string)properties["serviceSettings"][0]["settingKey"]);
            Assert.StartsWith("Bearer ", (string)properties["deviceToken"]);
            Assert.True(((string)properties["deviceToken"]).Length > "Bearer ".Length);
        }

        // What ControlPanelUI's setOauthUserRoles handler writes for an accepted role, read back as the client reads the IPC file
        // (the handler itself names WPF's Application for a refused role, which closes the panel).
        [Fact]
        public void EmployeeAdminLoginIsWrittenToTheFileTheClientReads()
        {
            var session = JsonConvert.DeserializeObject<SessionInfo>("{\"currentRole\":\"EMP_ADMIN\",\"roles\":[\"EMP_ADMIN\",\"USER\"]}", new CustomArrayConverter<string>());
            var mmf = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), NCheck.Core.Util.URLUtils.ApplicationConfig.APPLICATION_NAME, "mmf");
            Directory.CreateDirectory(Path.GetDirectoryName(mmf));
            // Mono maps a rewritten file without extending it again (the write then crashes the process): start from none.
            File.Delete(mmf);
            try
            {
                InterProcessCommunicationUtil.WriteObjectToMMF(mmf, new IPCPayLoad { Label = "login", Data = session, RedirectToApp = false });

                var login = Assert.IsType<IPCPayLoad>(InterProcessCommunicationUtil.ReadObjectFromMMF(mmf));
                Assert.Equal("login", login.Label);
                Assert.Equal(new List<string> { "EMP_ADMIN", "USER" }, ((SessionInfo)login.Data).Roles);

                // The client reads no type that the programs do not write there.
                File.Delete(mmf);
                InterProcessCommunicationUtil.WriteObjectToMMF(mmf, new Version(1, 2));
                Assert.Null(InterProcessCommunicationUtil.ReadObjectFromMMF(mmf));
            }
            finally
            {
                File.Delete(mmf);
            }
        }

        [Fact]
        public void LitePanelFaceCaptureAsksTheMainWindowForTheEnrolmentScreen()
        {
            ContainerLocator.Current.RegisterInstance<ILicensingService>(new LiteLicensing.Service.NCheckLiteLicensingService());
            NCheckWebControlPanelData asked = null;
            events.GetEvent<NCheckWebControlPanelStateChangedEvent>().Subscribe(data => asked = data);
            var panel = new ControPanelLiteUI.ViewModels.ControlPanelUserControlViewModel(new RegionManager(ContainerLocator.Current), events);
            var bridge = (ControPanelLiteUI.Domain.CallbackObjectForJs)typeof(ControPanelLiteUI.ViewModels.ControlPanelUserControlViewModel)
                .GetField("_callbackObj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel);

            bridge.captureFace();

            Assert.Equal(NCheckWebControlPanelState.START_FACE_ENROLL, asked.State);
        }

        [Fact]
        public void LiteRequestServerScreenFindsTheServerByItsDiscoveryAnswer()
        {
            settings.Settings.DiscoveryAddress = "127.0.0.1:" + server.DiscoveryPort;
            var screen = new ControPanelLiteUI.ViewModels.RequestServerUserControlViewModel(new RegionManager(ContainerLocator.Current), events);

            screen.OnNavigatedTo(new NavigationContext(null, new Uri("RequestServerUserControl", UriKind.Relative), null));

            for (int i = 0; i < 100 && string.IsNullOrEmpty(screen.ServerUrlRelative); i++)
                Thread.Sleep(100);
            Assert.EndsWith(":" + port, screen.ServerUrlRelative);
        }
    }
}
