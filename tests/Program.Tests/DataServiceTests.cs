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
using Microsoft.EntityFrameworkCore;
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
    [Collection("ContainerLocator")]
    public class DataServiceTests : DataServiceTestBase
    {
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

        private Pass LocalPass()
        {
            using (var db = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings.Settings), app))
                return db.Passes.Include(x => x.PassAssignments).SingleOrDefault();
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
        public void TheAttendanceScreensStartAndStopRequestsAreAnsweredAndAStandaloneDeviceStartsNoSync()
        {
            Start("DataServiceTests" + Guid.NewGuid().ToString("N"), ServiceType.Standalone);
            var states = new List<AttendanceState>();
            var syncStates = new List<NCheckDataSyncServiceState>();
            events.GetEvent<AttendanceStateChangedEvent>().Subscribe(s => { lock (states) states.Add(s); }, ThreadOption.BackgroundThread);
            events.GetEvent<NCheckDataSyncServiceStateChangedEvent>().Subscribe(s => { lock (syncStates) syncStates.Add(s); }, ThreadOption.BackgroundThread);

            events.GetEvent<AttendanceStateChangedEvent>().Publish(AttendanceState.REQUEST_START);
            Assert.NotNull(WaitFor(() => { lock (states) return states.Contains(AttendanceState.START) ? states : null; }));
            lock (syncStates) Assert.Empty(syncStates);
            events.GetEvent<AttendanceStateChangedEvent>().Publish(AttendanceState.REQUEST_STOP);
            Assert.NotNull(WaitFor(() => { lock (states) return states.Contains(AttendanceState.STOP) ? states : null; }));
        }

        [Fact]
        public void RetryOnTheConnectionFailedScreenResumesAttendanceOnceTheServerAnswers()
        {
            StartServer();
            Start("DataServiceTests" + Guid.NewGuid().ToString("N"), ServiceType.Cloud);
            var states = new List<NCheckState>();
            events.GetEvent<NCheckStateChangedEvent>().Subscribe(s => { lock (states) states.Add(s); }, ThreadOption.BackgroundThread);
            var screen = new CyviLin.ViewModels.ConnectionWaitingUserControlViewModel(null, events);
            screen.OnNavigatedTo(null);
            // The server knows the device once it has posted itself (the attendance screen's start).
            Ask<DeviceView>(NCheckOperation.UPDATE_DEVICE, new Device { DeviceCode = "DEV-1", HardwareId = "HW-1" });

            screen.RetryCommand.Execute(null);

            Assert.NotNull(WaitFor(() => { lock (states) return states.Contains(NCheckState.START_ATTENDANCE) ? states : null; }));
            screen.OnNavigatedFrom(null);
        }

        [Fact]
        public void ASyncRoundBringsTheServersPeopleAndTakesTheOfflineCheckInsToIt()
        {
            StartServer();
            // Tokens that expire within a second: the client logs in again to the server once it is restarted.
            server.TokenLifetimeSeconds = 1;
            server.Seed("person", JObject.FromObject(new { firstName = "Ada", lastName = "Tester", employeeCode = "E1" }));
            server.Seed("person", JObject.FromObject(new { firstName = "Bea", lastName = "Tester", employeeCode = "E2" }));
            server.Seed("passes", JObject.FromObject(new { systemId = "P1", passCode = "A-1", passAssignments = new[] { new { systemId = "PA1", personView = new { employeeCode = "E1" } } } }));
            // The server's event logs changed after its roster items: the event log download keeps the later time.
            server.Seed("roster_item", JObject.FromObject(new { systemId = "R1", deletedDate = "2026-01-01 00:00:00" }));
            Thread.Sleep(1100);
            var eventLogsChanged = DateTime.Now.AddTicks(-DateTime.Now.Ticks % TimeSpan.TicksPerSecond);
            server.Seed("eventlogviews", JObject.FromObject(new { eventTime = "2026-01-01 09:00:00", personSystemId = "nobody" }));
            Start("DataServiceTests" + Guid.NewGuid().ToString("N"), ServiceType.Cloud,
                (ServiceSettingKey.OFFLINE_ENABLED, "true"), (ServiceSettingKey.OfflineEnableSyncClientDeviceState, "true"));
            var rounds = new List<bool>();
            events.GetEvent<SyncDataResultChangeEvent>().Subscribe(r => { lock (rounds) rounds.Add(r); }, ThreadOption.BackgroundThread);
            // The attendance screen asks to start; the data service starts its sync service, which syncs.
            events.GetEvent<AttendanceStateChangedEvent>().Publish(AttendanceState.REQUEST_START);
            var ada = WaitFor(() => LocalPeople().FirstOrDefault(p => p.EmployeeCode == "E1"));
            Assert.NotNull(ada);
            var bea = WaitFor(() => LocalPeople().FirstOrDefault(p => p.EmployeeCode == "E2"));
            Assert.NotNull(WaitFor(() => { lock (rounds) return rounds.Count == 1 ? rounds : null; }));
            Assert.True(settings.Settings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabaseEventLogs >= eventLogsChanged);
            Assert.Single(LocalPass().PassAssignments);

            // The server goes away; a card check-in is recorded in the local database.
            server.Dispose();
            Assert.Equal(NCheckResponseStatus.SUCCESS, Ask<DeviceView>(NCheckOperation.UPDATE_DEVICE, new Device
            {
                DeviceCode = "DEV-1",
                HardwareId = "HW-1",
                Peripherals = new List<Peripheral> { new Peripheral { PeripheralCode = "CARD-1", PeripheralName = "Card reader", PeripheralType = PeripheralType.RFID } }
            }).StatusCode);
            // Ada checked in ten seconds ago, Bea just now: a sync takes events older than its threshold (5 s) alone.
            Func<Person, DateTime, NCheckResponse<EventReport>> checkIn = (person, time) => Ask<EventReport>(NCheckOperation.REGSITER_EVENT, new RegisterEventData
            {
                PersonID = person.PersonID,
                Time = time,
                TimeZone = (int)TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalSeconds,
                RegisterEventIdData = new List<EventIdData>
                {
                    new EventIdData
                    {
                        Peripheral = new Peripheral { PeripheralCode = "CARD-1", PeripheralType = PeripheralType.RFID },
                        PeripheralType = PeripheralType.RFID,
                        TemplateData = Encoding.UTF8.GetBytes(person.EmployeeCode),
                        RawData = new byte[] { 1 }
                    }
                }
            });
            Assert.Equal(NCheckResponseStatus.SUCCESS, checkIn(ada, DateTime.Now.AddSeconds(-10)).StatusCode);
            Assert.Equal(SyncStatus.PENDING, LocalEvents().Single().SyncStatus);
            Assert.Equal(NCheckResponseStatus.SUCCESS, checkIn(bea, DateTime.Now).StatusCode);

            // The server is back; the try-again screen asks for a sync.
            StartServer();
            server.TokenLifetimeSeconds = 1;
            // The pass comes back renamed and without its assignment list: it is renamed and keeps its assignment.
            server.Seed("passes", JObject.Parse("{\"systemId\":\"P1\",\"passCode\":\"A-2\",\"passAssignments\":null}"));
            events.GetEvent<ManualDataSyncEvent>().Publish(SyncOption.SERVER_TO_CLIENT);
            Assert.NotNull(WaitFor(() => server.Items("eventlogviews").FirstOrDefault()));
            Assert.NotNull(WaitFor(() => LocalEvents().FirstOrDefault(e => e.SyncStatus == SyncStatus.SUCCESS)));
            // Both rounds (the service's first and the one asked for) end before the next test's container is set.
            Assert.NotNull(WaitFor(() => { lock (rounds) return rounds.Count == 2 ? rounds : null; }));
            Assert.Equal(SyncStatus.PENDING, LocalEvents().Single(e => e.PersonID == bea.PersonID).SyncStatus);
            Assert.Equal("A-2", LocalPass().PassCode);
            Assert.Single(LocalPass().PassAssignments);
        }
    }
}
