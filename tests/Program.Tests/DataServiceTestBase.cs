using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Reflection;
using System.Text;
using System.Threading;
using BiometricSupport;
using Common.UI.EventAggregators;
using CyviLin.Domain;
using NCheck.Licensing.Service;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Util.URLUtils;
using NCheckDatabase;
using NCheckDatabase.Utils;
using Newtonsoft.Json.Linq;
using Prism.Events;
using Prism.Ioc;
using Prism.Unity;
using Xunit;

namespace Program.Tests
{
    // CyviLin's data service as the client program creates it: the container holds the registrations of the
    // Licensing (licensing), BiometricSupport (biometrics) and NCheckDatabase (local database) modules and the remote service, which talks
    // to the attendance server stand-in on a free loopback port; the screens' requests go through the events.
    // The data service's and the attendance screen's tests start from it.
    public abstract class DataServiceTestBase : IDisposable
    {
        protected const string User = "device-user";
        protected const string Password = "device-secret";
        protected readonly int port = TestPorts.Free();
        protected readonly IEventAggregator events = new EventAggregator();
        protected readonly List<NCheckDataServicePayload> responses = new List<NCheckDataServicePayload>();
        protected string app;
        protected ClientInfo clientInfo;
        protected INCheckSettings settings;
        protected AttendanceServer.AttendanceServer server;

        public void Dispose()
        {
            server?.Dispose();
            events.GetEvent<NCheckDataSyncServiceStateChangedEvent>().Publish(NCheckDataSyncServiceState.STOP);
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), app);
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        // The client program's container and registration, then the data service it creates.
        protected void Start(string application, ServiceType serviceType, params (ServiceSettingKey key, string value)[] serviceSettings)
        {
            app = application;
            clientInfo = new ClientInfo(new AssemblyName("NCheck") { Version = new Version(5, 2, 0, 0) }, app);
            settings = new NCheckSettings(app);
            settings.Settings.RegistrationInfo = new RegistrationInfo
            {
                ServerUrl = $"http://127.0.0.1:{port}/",
                DeviceUsername = User,
                DevicePassword = Password,
                DatabaseId = "db1",
                DeviceInfo = new Device
                {
                    DeviceCode = "DEV-1",
                    HardwareId = "HW-1",
                    DefaultConfiguration = new PeripheralConfiguration { Mode = PeripheralConfigMode.BIOMETRIC_OR_ID, Events = PeripheralConfigEvent.ANY }
                },
                ServiceInfo = new ServiceInfo { ServiceType = serviceType },
                ServiceSettings = serviceSettings.Select(s => new ServiceSetting { Key = s.key.ToString(), Value = s.value }).ToList()
            };
            ContainerLocator.SetContainerExtension(() => new UnityContainerExtension());
            var container = ContainerLocator.Current;
            container.RegisterInstance(typeof(INCheckSettings), settings);
            container.RegisterInstance(typeof(ClientInfo), clientInfo);
            container.RegisterInstance(typeof(IEventAggregator), events);
            // What LicensingModule.RegisterTypes registers besides its two views (WPF types, which cannot load here).
            container.RegisterSingleton<ILicensingService, LicensingServiceExt>();
            new BiometricSupportModule(null).RegisterTypes(container);
            new NCheckDatabaseModule(null).RegisterTypes(container);
            container.RegisterInstance<INCheckService>(new NCheckRemoteService((certificate, errors) => errors == SslPolicyErrors.None), "NCheckRemoteService");
            EncryptUtils.TryCreateDbKey(app, "data-key");
            Assert.True(DBUtils.TryCreateStandaloneDatabase(DbHelper.GetCurrentDbPath(clientInfo, settings.Settings)));
            events.GetEvent<NCheckDataServiceResponseEvent>().Subscribe(p => { lock (responses) responses.Add(p); }, ThreadOption.BackgroundThread);
            new NCheckDataService(events);
        }

        protected void StartServer(params string[] employeeCodes)
        {
            server = new AttendanceServer.AttendanceServer(port, User, Password);
            server.Start();
            foreach (var code in employeeCodes)
                server.Seed("person", JObject.FromObject(new { firstName = "First" + code, lastName = "Last", employeeCode = code }));
        }

        protected static T WaitFor<T>(Func<T> value) where T : class
        {
            for (int i = 0; i < 300 && value() == null; i++)
                Thread.Sleep(100);
            return value();
        }

        // Publishes a screen's request and waits for the data service's answer to that payload.
        protected NCheckResponse<T> Ask<T>(NCheckOperation operation, object request = null, Dictionary<string, object> parameters = null)
        {
            var payload = new NCheckDataServicePayload { Operation = operation, Request = request, ParameterMap = parameters };
            events.GetEvent<NCheckDataServiceRequestEvent>().Publish(payload);
            var answer = WaitFor(() => { lock (responses) return responses.FirstOrDefault(r => ReferenceEquals(r, payload)); });
            Assert.True(answer != null, operation + " was not answered");
            return (NCheckResponse<T>)answer.Response;
        }
    }
}
