using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Threading;
using NCheck.Core.Model;
using NCheck.Core.Networking;
using NCheck.Core.Service;
using Newtonsoft.Json.Linq;
using Prism.Ioc;
using Xunit;

namespace Program.Tests
{
    /// <summary>NCheckRemoteService as the programs create it, talking to the attendance server stand-in on a free loopback port.</summary>
    [Collection("ContainerLocator")]
    public class RemoteServiceTests : IDisposable
    {
        private const string User = "device-user";
        private const string Password = "device-secret";
        private readonly int port = TestPorts.Free();
        private AttendanceServer.AttendanceServer server;
        private readonly INCheckService service;

        public RemoteServiceTests()
        {
            server = StartServer(port);
            ContainerLocator.SetContainerExtension(() => new Prism.Unity.UnityContainerExtension());
            var settings = new NCheckSettings("ProgramTests");
            settings.Settings.RegistrationInfo = new RegistrationInfo { ServerUrl = $"http://127.0.0.1:{port}/", DeviceUsername = User, DevicePassword = Password };
            ContainerLocator.Current.RegisterInstance(new ClientInfo(typeof(RemoteServiceTests).Assembly.GetName(), "ProgramTests"));
            ContainerLocator.Current.RegisterInstance<INCheckSettings>(settings);
            service = new NCheckRemoteService((certificate, errors) => errors == SslPolicyErrors.None);
        }

        public void Dispose() => server.Dispose();

        private static AttendanceServer.AttendanceServer StartServer(int port)
        {
            var server = new AttendanceServer.AttendanceServer(port, User, Password);
            server.Start();
            return server;
        }

        private Person SeedPerson(string employeeCode)
        {
            server.Seed("person", JObject.FromObject(new { firstName = "Ada", lastName = employeeCode, employeeCode }));
            return service.GetUpdatedPersons(DateTime.Now.AddDays(-1), 0, 0, 0).ReturnValue.Data.Single(p => p.EmployeeCode == employeeCode);
        }

        [Fact]
        public void DeviceIsRegisteredReadBackWithItsSettingsAndUnregistered()
        {
            server.Seed("settings", JObject.FromObject(new { settingKey = "IsLocalLicense", settingValue = "false" }));

            var registered = service.RegisterDevice(new Device { DeviceCode = "front-door", Description = "Front door" });
            var read = service.GetDevice();
            var settings = service.GetSettings();
            var unregistered = service.UnregisterDevice();

            Assert.Equal(NCheckResponseStatus.SUCCESS, registered.StatusCode);
            Assert.Equal("front-door", read.ReturnValue.DeviceCode);
            Assert.Equal("false", settings.ReturnValue.Single(s => s.Key == "IsLocalLicense").Value);
            Assert.Equal(NCheckResponseStatus.SUCCESS, unregistered.StatusCode);
            Assert.Equal(NCheckResponseStatus.DEVICE_NOT_REGISTERED, service.GetDevice().StatusCode);
        }

        [Fact]
        public void CheckInThenCheckOutAndTheLastEventIsCancelled()
        {
            var person = SeedPerson("E1");
            service.RegisterDevice(new Device { DeviceCode = "gate" });

            var checkIn = service.RegisterEvent(new RegisterEventData { PersonID = person.PersonID, Time = DateTime.Now, Origin = EventOrigin.ONLINE });
            var checkOut = service.RegisterEvent(new RegisterEventData { PersonID = person.PersonID, Time = DateTime.Now, Origin = EventOrigin.ONLINE });
            var cancelled = service.CancelLastEvent();

            Assert.Equal(EventType.CHECKIN, checkIn.ReturnValue.EventLog.EventType);
            Assert.Equal(EventType.CHECKOUT, checkOut.ReturnValue.EventLog.EventType);
            Assert.Equal(checkOut.ReturnValue.EventLog.EventLogID, cancelled.ReturnValue);
            Assert.Equal(checkIn.ReturnValue.EventLog.EventLogID, (long)server.EventLogs.Single()["eventId"]);
        }

        [Fact]
        public void SelfEnrolUploadsImageAndTemplate()
        {
            byte[] image = { 0xFF, 0xD8, 1, 2, 3, 0x0D, 0x0A, 4 };
            byte[] template = { 9, 8, 7 };

            var result = service.SelfEnroll(PeripheralType.FACE, image, template);

            Assert.Equal(AuthenticationError.OK, result.ReturnValue);
            var enrolment = server.Enrolments.Single();
            Assert.Equal("FACE", (string)enrolment["modality"]);
            Assert.Equal(image, Convert.FromBase64String((string)enrolment["imagefile"]));
            Assert.Equal(template, Convert.FromBase64String((string)enrolment["template"]));
        }

        [Fact]
        public void HealthAndPingWorkAsFirstCalls()
        {
            var health = service.Health();
            var ping = service.Ping(3);

            Assert.Equal(NCheckResponseStatus.SUCCESS, health.StatusCode);
            Assert.Equal(NCheckResponseStatus.SUCCESS, ping.StatusCode);
            Assert.Equal(3, server.PendingEventCount);
            Assert.False(string.IsNullOrEmpty(ping.ReturnValue.ServiceInfo.DatabaseID));
        }

        [Fact]
        public void LicenceIsUploadedAndRequestedBack()
        {
            byte[] file = { 1, 2, 3, 4 };
            var before = service.RequestLicense();

            var updated = service.UpdateLicense(new LicenseView
            {
                License = new LicenseContent { File = file },
                LicenseStatus = new List<LicenseStatusLog> { new LicenseStatusLog { Status = LicenseStatus.ACTIVATED, StatusTime = DateTime.UtcNow } }
            });
            var requested = service.RequestLicense();

            Assert.NotEqual(NCheckResponseStatus.SUCCESS, before.StatusCode);
            Assert.Equal(NCheckResponseStatus.SUCCESS, updated.StatusCode);
            Assert.Single(server.LicenseStatusLogs);
            Assert.Equal(file, requested.ReturnValue.File);
        }

        [Fact]
        public void OfflineSyncPullsWhatTheServerHolds()
        {
            DateTime before = DateTime.Now.AddSeconds(-2);
            for (int i = 0; i < 3; i++)
            {
                server.Seed("person", JObject.FromObject(new { firstName = "P", lastName = "L" + i, employeeCode = "C" + i }));
            }
            server.Seed("groups", JObject.FromObject(new { groupCode = "G1" }));
            server.Seed("group_memberships", JObject.FromObject(new { groupCode = "G1", personSystemId = "S1" }));
            server.Seed("task", JObject.FromObject(new { name = "Morning" }));
            server.Seed("roster", JObject.FromObject(new { rosterName = "Week" }));
            server.Seed("roster_item", JObject.FromObject(new { dayNumber = 2 }));
            server.Seed("passes", JObject.FromObject(new { systemId = "pass-1" }));
            server.Seed("restricted_locations", JObject.FromObject(new { name = "Lab" }));

            var firstPage = service.GetUpdatedPersons(before, 2, 1, 0);
            var secondPage = service.GetUpdatedPersons(before, 2, 2, 0);

            Assert.Equal(2, firstPage.ReturnValue.TotalPages);
            Assert.Equal(new[] { "C0", "C1", "C2" }, firstPage.ReturnValue.Data.Concat(secondPage.ReturnValue.Data).Select(p => p.EmployeeCode));
            Assert.Equal("G1", service.GetUpdatedGroups(before).ReturnValue.Single().GroupCode);
            Assert.Equal("S1", service.GetUpdatedMemberships(before).ReturnValue.Single().PersonSystemId);
            Assert.Equal("Morning", service.GetUpdatedTasks(before).ReturnValue.Single().Name);
            Assert.Equal("Week", service.GetUpdatedRosters(before).ReturnValue.Single().RosterName);
            Assert.Equal(2, service.GetUpdatedRosterItems(before).ReturnValue.Single().DayNumber);
            Assert.Equal("pass-1", service.GetPassUpdates(before).ReturnValue.Single().SystemId);
            Assert.Equal("Lab", service.GetLocationRestrictions().ReturnValue.Single().Name);
            Assert.Empty(service.GetUpdatedGroups(DateTime.Now.AddSeconds(2)).ReturnValue);
        }

        [Fact]
        public void OfflineSyncPushesAreKeptAndPulledBack()
        {
            DateTime before = DateTime.Now.AddSeconds(-2);

            var person = service.UpdatePersonToServer(new Person { FirstName = "Off", LastName = "Line", SystemId = "S9" });
            var authData = service.UpdateAuthDataToServer(new AuthenticationData { Modality = BiometricType.FACE }, "S9");
            var eventLogs = service.UpdateEventLogsToServer(new List<SyncEventlogView>
            {
                new SyncEventlogView { PersonSystemId = "S9", EventTime = DateTime.Now, EventType = EventType.CHECKIN }
            });
            var unidentified = service.UpdateUnidentifiedEventlog(new SyncUnIdentifiedEventlogView { ErrorEventType = ErrorEventType.UNIDENTIFIED, AttendanceEventData = new AttendanceEventData { Lat = 1.5 } });

            Assert.True(person.ReturnValue.PersonID > 0);
            Assert.Equal("S9", authData.ReturnValue.SystemId);
            Assert.Equal(NCheckResponseStatus.SUCCESS, eventLogs.ReturnValue.Single().ResponseStatus);
            Assert.Equal(NCheckResponseStatus.SUCCESS, unidentified.StatusCode);
            Assert.Equal("S9", service.GetPersonEventlogViewUpdates(before).ReturnValue.Single().PersonSystemId);
            Assert.Equal(1.5, (double)server.Items("unidentified").Single()["attendanceEventData"]["lat"]);
        }

        [Fact]
        public void MultifaceUnidentifiedGuardEventsAndExecuteApi()
        {
            var person = SeedPerson("E2");
            service.RegisterDevice(new Device { DeviceCode = "hall" });

            var multiface = service.RecordMultifaceEvent(new List<EventIdData>(), person.PersonID, 3600, DateTime.Now, 10.75, 59.91, "late");
            var unidentified = service.RecordUnidentifiedEventlog(3600, DateTime.Now, 59.91, 10.75, "Hall", new List<UnIdentifiedIdData>(), ErrorEventType.UNIDENTIFIED);
            var guard = service.guardRecordEventlog(null, null, person.PersonID, EventType.CHECKOUT);
            var executed = service.ExecuteAPI("/api/device/v5/offline/device", "GET", null, true);

            Assert.Equal(59.91, multiface.ReturnValue.EventLog.Latitude);
            Assert.Equal(10.75, multiface.ReturnValue.EventLog.Longitude);
            Assert.Equal(NCheckResponseStatus.SUCCESS, unidentified.StatusCode);
            Assert.Equal(59.91, (double)server.Items("unidentified").Single()["latitude"]);
            Assert.Equal(EventType.CHECKOUT, guard.ReturnValue.EventLog.EventType);
            Assert.Equal("hall", (string)((JObject)executed.ReturnValue)["deviceCode"]);
        }

        [Fact]
        public void ExpiredTokenIsRefreshed()
        {
            server.TokenLifetimeSeconds = 1;

            service.Health();
            Thread.Sleep(1200);
            var afterExpiry = service.Health();

            Assert.Equal(NCheckResponseStatus.SUCCESS, afterExpiry.StatusCode);
            Assert.Equal(new[] { "password", "refresh_token" }, server.Grants);
        }

        [Fact]
        public void RefusedRefreshFallsBackToPasswordGrant()
        {
            server.TokenLifetimeSeconds = 1;
            service.Health();

            server.Dispose(); // a restarted server has forgotten its tokens
            server = StartServer(port);
            Thread.Sleep(1200);
            var afterRestart = service.Health();

            Assert.Equal(NCheckResponseStatus.SUCCESS, afterRestart.StatusCode);
            Assert.Equal(new[] { "refresh_token:refused", "password" }, server.Grants);
        }

        [Fact]
        public void ProbeFindsTheServerAndTheServiceTalksToIt()
        {
            List<BeaconLocation> found = null;
            var updated = new ManualResetEventSlim();
            using (var probe = new Probe("NCheck5") { DiscoveryEndPoint = new IPEndPoint(IPAddress.Loopback, server.DiscoveryPort) })
            {
                probe.BeaconsUpdated += beacons => { if (beacons.Any() && found == null) { found = beacons.ToList(); updated.Set(); } };
                probe.Start();
                Assert.True(updated.Wait(TimeSpan.FromSeconds(10)));
            }
            ContainerLocator.Container.Resolve<INCheckSettings>().Settings.RegistrationInfo.ServerUrl = $"http://{found.Single().Address}/";

            Assert.Equal(new IPEndPoint(IPAddress.Loopback, port), found.Single().Address);
            Assert.Equal(NCheckResponseStatus.SUCCESS, service.Health().StatusCode);
        }

        [Fact]
        public void ServerDownGivesSocketTimeout()
        {
            server.Dispose();

            var health = service.Health();

            Assert.Equal(NCheckResponseStatus.SOCKET_TIMEOUT, health.StatusCode);
        }
    }
}
