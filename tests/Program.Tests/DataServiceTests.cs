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
    // 024's data service as the client program creates it: the container holds the registrations of the
    // 007 (licensing), 014 (biometrics) and 026 (local database) modules and the remote service, which talks
    // to the attendance server stand-in on a free loopback port; the screens' requests go through the events.
    [Collection("ContainerLocator")]
    public class DataServiceTests : IDisposable
    {
        private const string User = "device-user";
        private const string Password = "device-secret";
        private readonly int port = TestPorts.Free();
        private readonly IEventAggregator events = new EventAggregator();
        private readonly List<NCheckDataServicePayload> responses = new List<NCheckDataServicePayload>();
        private string app;
        private ClientInfo clientInfo;
        private INCheckSettings settings;
        private AttendanceServer.AttendanceServer server;

        public void Dispose()
        {
            server?.Dispose();
            events.GetEvent<NCheckDataSyncServiceStateChangedEvent>().Publish(NCheckDataSyncServiceState.STOP);
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), app);
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        // The client program's container and registration, then the data service it creates.
        private void Start(string application, ServiceType serviceType, params (ServiceSettingKey key, string value)[] serviceSettings)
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

        private void StartServer()
        {
            // Tokens that expire within a second: the client logs in again to a restarted server.
            server = new AttendanceServer.AttendanceServer(port, User, Password) { TokenLifetimeSeconds = 1 };
            server.Start();
        }

        private static T WaitFor<T>(Func<T> value) where T : class
        {
            for (int i = 0; i < 300 && value() == null; i++)
                Thread.Sleep(100);
            return value();
        }

        // Publishes a screen's request and waits for the data service's answer to that payload.
        private NCheckResponse<T> Ask<T>(NCheckOperation operation, object request = null, Dictionary<string, object> parameters = null)
        {
            var payload = new NCheckDataServicePayload { Operation = operation, Request = request, ParameterMap = parameters };
            events.GetEvent<NCheckDataServiceRequestEvent>().Publish(payload);
            var answer = WaitFor(() => { lock (responses) return responses.FirstOrDefault(r => ReferenceEquals(r, payload)); });
            Assert.NotNull(answer);
            return (NCheckResponse<T>)answer.Response;
        }

        private List<Person> LocalPeople()
        {
            using (var db = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings.Settings), app))
                return db.People.ToList();
        }

        private List<EventLog> LocalEvents()
        {
            using (var db = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings.Settings), app))
                return db.EventLogs.ToList();
        }

        [Fact]
        public void TheStandaloneControlPanelLogsInWithTheAdministratorPasswordOnly()
        {
            Start(ApplicationConfig.GetApplicationNameFor(ClientType.Admin), ServiceType.Standalone);
            settings.Settings.IsEmptyPasswordAllow = false;

            var right = Ask<bool>(NCheckOperation.STANDALONE_CONTROL_PANEL_LOGIN, null, new Dictionary<string, object> { { "userName", "admin" }, { "password", "" } });
            var wrong = Ask<bool>(NCheckOperation.STANDALONE_CONTROL_PANEL_LOGIN, null, new Dictionary<string, object> { { "userName", "admin" }, { "password", "wrong" } });

            Assert.Equal(NCheckResponseStatus.SUCCESS, right.StatusCode);
            Assert.True(right.ReturnValue);
            Assert.NotEqual(NCheckResponseStatus.SUCCESS, wrong.StatusCode);
            Assert.False(wrong.ReturnValue);
        }

        [Fact]
        public void PeopleAddedByTheUserScreenAreListed()
        {
            Start(ApplicationConfig.GetApplicationNameFor(ClientType.Admin), ServiceType.Standalone);

            var ada = Ask<Person>(NCheckOperation.ADD_USER, new Person { FirstName = "Ada", LastName = "Tester", EmployeeCode = "E1", CustomerID = 1 });
            var bob = Ask<Person>(NCheckOperation.ADD_USER, new Person { FirstName = "Bob", LastName = "Tester", EmployeeCode = "E2", CustomerID = 1 });
            var all = Ask<List<Person>>(NCheckOperation.GetAllPersons);

            Assert.Equal(NCheckResponseStatus.SUCCESS, ada.StatusCode);
            Assert.Equal(NCheckResponseStatus.SUCCESS, bob.StatusCode);
            Assert.Equal(new[] { "E1", "E2" }, all.ReturnValue.Select(p => p.EmployeeCode).OrderBy(c => c));
        }

        [Fact]
        public void TheAttendanceScreensStartAndStopRequestsAreAnswered()
        {
            Start("DataServiceTests" + Guid.NewGuid().ToString("N"), ServiceType.OnPremises);
            var states = new List<AttendanceState>();
            events.GetEvent<AttendanceStateChangedEvent>().Subscribe(s => { lock (states) states.Add(s); }, ThreadOption.BackgroundThread);

            events.GetEvent<AttendanceStateChangedEvent>().Publish(AttendanceState.REQUEST_START);
            Assert.NotNull(WaitFor(() => { lock (states) return states.Contains(AttendanceState.START) ? states : null; }));
            events.GetEvent<AttendanceStateChangedEvent>().Publish(AttendanceState.REQUEST_STOP);
            Assert.NotNull(WaitFor(() => { lock (states) return states.Contains(AttendanceState.STOP) ? states : null; }));
        }

        [Fact]
        public void ASyncRoundBringsTheServersPeopleAndTakesTheOfflineCheckInsToIt()
        {
            StartServer();
            server.Seed("person", JObject.FromObject(new { firstName = "Ada", lastName = "Tester", employeeCode = "E1" }));
            Start("DataServiceTests" + Guid.NewGuid().ToString("N"), ServiceType.Cloud,
                (ServiceSettingKey.OFFLINE_ENABLED, "true"), (ServiceSettingKey.OfflineEnableSyncClientDeviceState, "true"));
            var rounds = new List<bool>();
            events.GetEvent<SyncDataResultChangeEvent>().Subscribe(r => { lock (rounds) rounds.Add(r); }, ThreadOption.BackgroundThread);
            // The attendance screen asks to start; the data service starts its sync service, which syncs.
            events.GetEvent<AttendanceStateChangedEvent>().Publish(AttendanceState.REQUEST_START);
            var ada = WaitFor(() => LocalPeople().FirstOrDefault(p => p.EmployeeCode == "E1"));
            Assert.NotNull(ada);

            // The server goes away; a card check-in is recorded in the local database.
            server.Dispose();
            Assert.Equal(NCheckResponseStatus.SUCCESS, Ask<DeviceView>(NCheckOperation.UPDATE_DEVICE, new Device
            {
                DeviceCode = "DEV-1",
                HardwareId = "HW-1",
                Peripherals = new List<Peripheral> { new Peripheral { PeripheralCode = "CARD-1", PeripheralName = "Card reader", PeripheralType = PeripheralType.RFID } }
            }).StatusCode);
            var checkIn = Ask<EventReport>(NCheckOperation.REGSITER_EVENT, new RegisterEventData
            {
                PersonID = ada.PersonID,
                Time = DateTime.Now,
                TimeZone = (int)TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalSeconds,
                RegisterEventIdData = new List<EventIdData>
                {
                    new EventIdData
                    {
                        Peripheral = new Peripheral { PeripheralCode = "CARD-1", PeripheralType = PeripheralType.RFID },
                        PeripheralType = PeripheralType.RFID,
                        TemplateData = Encoding.UTF8.GetBytes("E1"),
                        RawData = new byte[] { 1 }
                    }
                }
            });
            Assert.Equal(NCheckResponseStatus.SUCCESS, checkIn.StatusCode);
            Assert.Equal(SyncStatus.PENDING, LocalEvents().Single().SyncStatus);

            // The server is back; the try-again screen asks for a sync.
            StartServer();
            events.GetEvent<ManualDataSyncEvent>().Publish(SyncOption.SERVER_TO_CLIENT);
            Assert.NotNull(WaitFor(() => server.Items("eventlogviews").FirstOrDefault()));
            Assert.NotNull(WaitFor(() => LocalEvents().FirstOrDefault(e => e.SyncStatus == SyncStatus.SUCCESS)));
            // Both rounds (the service's first and the one asked for) end before the next test's container is set.
            Assert.NotNull(WaitFor(() => { lock (rounds) return rounds.Count == 2 ? rounds : null; }));
        }
    }
}
