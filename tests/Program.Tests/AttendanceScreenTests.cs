using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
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
using NCheckDatabase;
using NCheckDatabase.Utils;
using Newtonsoft.Json.Linq;
using Prism.Events;
using Prism.Ioc;
using Prism.Unity;
using Xunit;

namespace Program.Tests
{
    // The attendance screen's jobs as the client program joins them: the container holds the registrations of the
    // Licensing, BiometricSupport and NCheckDatabase modules and the remote service (talking to the attendance server stand-in on a free loopback
    // port), and the program's data service answers the screen's requests. The screen's view models
    // (PeripheralGroupUserControlViewModel, ResultsControlViewModel) hold WPF types and cannot load here, so the
    // tests send the requests they send for a capture or a cancel and check the answers they act on.
    [Collection("ContainerLocator")]
    public class AttendanceScreenTests : DataServiceTestBase
    {
        private void Start(ServiceType serviceType, params (ServiceSettingKey key, string value)[] serviceSettings)
            => Start("AttendanceScreenTests" + Guid.NewGuid().ToString("N"), serviceType, serviceSettings);

        // The screen posts the device with its peripherals when it starts (PeripheralUserControlViewModel.PostDeviceUpdate).
        private void PostDevice(Peripheral peripheral)
        {
            Assert.Equal(NCheckResponseStatus.SUCCESS, Ask<DeviceView>(NCheckOperation.UPDATE_DEVICE,
                new Device { DeviceCode = "DEV-1", HardwareId = "HW-1", Peripherals = new List<Peripheral> { peripheral } }).StatusCode);
        }

        private static readonly Peripheral Keyboard = new Peripheral { PeripheralCode = "KEY-1", PeripheralType = PeripheralType.USER_ID, PeripheralName = "Keyboard" };

        // The event PeripheralGroupUserControlViewModel.OnUserIdSubmit makes of a user id typed at the keyboard.
        private static RegisterEventData TypedUserId(string userId) => new RegisterEventData
        {
            Time = DateTime.Now,
            TimeZone = (int)TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalSeconds,
            RegisterEventIdData = new List<EventIdData>
            {
                new EventIdData
                {
                    TemplateData = Encoding.UTF8.GetBytes(userId),
                    PeripheralType = PeripheralType.USER_ID,
                    Peripheral = Keyboard
                }
            }
        };

        [Fact]
        public void UserIdsTypedAtTheKeyboardAreCheckedInOnline()
        {
            StartServer("E1", "E2");
            // A device of an on-premises server sends its check-ins to that server, as a cloud one does.
            Start(ServiceType.OnPremises);
            PostDevice(Keyboard);

            var first = Ask<EventReport>(NCheckOperation.REGSITER_EVENT, TypedUserId("E1"));
            var second = Ask<EventReport>(NCheckOperation.REGSITER_EVENT, TypedUserId("E2"));
            var unknown = Ask<EventReport>(NCheckOperation.REGSITER_EVENT, TypedUserId("E9"));

            Assert.Equal(NCheckResponseStatus.SUCCESS, first.StatusCode);
            Assert.Equal("E1", first.ReturnValue.EventLog.Person.EmployeeCode);
            Assert.Equal(EventType.CHECKIN, first.ReturnValue.EventLog.EventType);
            Assert.Equal("E2", second.ReturnValue.EventLog.Person.EmployeeCode);
            // The group shows "user not found" (Resource.UserNotFound_Str) for this answer.
            Assert.Equal(NCheckResponseStatus.USER_NOT_AVAILABLE, unknown.StatusCode);
            Assert.Equal(2, server.EventLogs.Count);
        }

        [Fact]
        public void AStandaloneDeviceChecksInAgainstTheLocalDatabase()
        {
            StartServer("E1");
            Start(ServiceType.Standalone);
            PostDevice(Keyboard);
            var person = Ask<Person>(NCheckOperation.ADD_USER, new Person { FirstName = "Ada", LastName = "Tester", EmployeeCode = "E1", CustomerID = 1 }).ReturnValue;
            Ask<PassAssignment>(NCheckOperation.UPDATE_PASSASSIGNMENT, new PassAssignment
            {
                PersonId = person.PersonID,
                ValidFrom = DateTime.Now.AddDays(-1),
                Pass = new Pass { PassCode = "keypad", PassIdData = new List<PassIdData> { new PassIdData { PassIdType = PeripheralType.USER_ID, Data = "E1" } } }
            });

            var checkIn = Ask<EventReport>(NCheckOperation.REGSITER_EVENT, TypedUserId("E1"));

            Assert.Equal(NCheckResponseStatus.SUCCESS, checkIn.StatusCode);
            Assert.Equal(person.PersonID, checkIn.ReturnValue.EventLog.PersonID);
            Assert.Empty(server.EventLogs);
            using (var db = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings.Settings), app))
                Assert.Equal(person.PersonID, db.EventLogs.Single().PersonID);

            var noImage = Ask<object>(NCheckOperation.UPDATE_IDENTIFIED_EVENT_DATA, checkIn.ReturnValue,
                new Dictionary<string, object> { { "peripheral", null }, { "eventImage", null }, { "eventIdReference", 1 } });
            Assert.Equal(NCheckResponseStatus.ERROR, noImage.StatusCode);
        }

        private static byte[] Picture()
        {
            using (var bitmap = new Bitmap(64, 64))
            using (var stream = new MemoryStream())
            {
                for (int y = 0; y < 64; y++)
                    for (int x = 0; x < 64; x++)
                    {
                        int grey = ((x / 16 + y / 16) % 2) * 190;
                        bitmap.SetPixel(x, y, Color.FromArgb(grey, grey, grey));
                    }
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        [Fact]
        public void AFaceIsIdentifiedOfflineAndTheCheckInStoredLocally()
        {
            Start(ServiceType.Cloud, (ServiceSettingKey.OFFLINE_ENABLED, "true"));
            var camera = new Peripheral { PeripheralCode = "CAM-1", PeripheralName = "Camera", PeripheralType = PeripheralType.FACE };
            PostDevice(camera);
            // The terminal logs in: the matcher loads the local people (none yet) through the data service.
            events.GetEvent<NCheckStateChangedEvent>().Publish(NCheckState.START_ATTENDANCE);
            var person = Ask<Person>(NCheckOperation.ADD_USER, new Person { FirstName = "Ada", LastName = "Tester", EmployeeCode = "E3", CustomerID = 1 }).ReturnValue;
            var enrolment = new List<AuthenticationData> { new AuthenticationData { Image = Picture(), Modality = BiometricType.FACE } };
            var biometrics = ContainerLocator.Container.Resolve<IBiometricService>();
            biometrics.Extract(enrolment);
            Ask<Person>(NCheckOperation.UPDATE_BIOMETRICS, enrolment, new Dictionary<string, object> { { "personId", person.PersonID } });

            // What the camera's view model captures (the stand-in SDK makes the template) and the group sends.
            var captured = new List<EventIdData> { new EventIdData { RawData = Picture(), PeripheralType = PeripheralType.FACE } };
            biometrics.Extract(captured);
            // The matcher takes the enrolment on the UI thread, so the first tries may find no match.
            NCheckResponse<EventReport> checkIn = null;
            for (int i = 0; i < 100 && checkIn?.StatusCode != NCheckResponseStatus.SUCCESS; i++, Thread.Sleep(100))
            {
                checkIn = Ask<EventReport>(NCheckOperation.REGSITER_EVENT, new RegisterEventData
                {
                    Time = DateTime.Now,
                    TimeZone = (int)TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalSeconds,
                    RegisterEventIdData = new List<EventIdData>
                    {
                        new EventIdData { RawData = captured[0].RawData, PeripheralType = PeripheralType.FACE, Peripheral = camera, TemplateData = captured[0].TemplateData }
                    }
                });
            }

            Assert.Equal(NCheckResponseStatus.SUCCESS, checkIn.StatusCode);
            Assert.Equal(person.PersonID, checkIn.ReturnValue.EventLog.PersonID);
            using (var db = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings.Settings), app))
                Assert.Equal(person.PersonID, db.EventLogs.Single(e => e.EventLogID == checkIn.ReturnValue.EventLog.EventLogID).PersonID);
        }

        [Fact]
        public void TheLastEventIsCancelled()
        {
            StartServer("E1");
            Start(ServiceType.Cloud);
            PostDevice(Keyboard);
            var checkIn = Ask<EventReport>(NCheckOperation.REGSITER_EVENT, TypedUserId("E1"));
            var checkOut = Ask<EventReport>(NCheckOperation.REGSITER_EVENT, TypedUserId("E1"));
            Assert.Equal(EventType.CHECKOUT, checkOut.ReturnValue.EventLog.EventType);

            // The cancel button of the shown result sends this request (CancelLastEvent, ResultsControlViewModel.AlarmEvent).
            var cancelled = Ask<long>(NCheckOperation.CANCEL_LAST_EVENT);

            Assert.Equal(checkOut.ReturnValue.EventLog.EventLogID, cancelled.ReturnValue);
            Assert.Equal(checkIn.ReturnValue.EventLog.EventLogID, (long)server.EventLogs.Single()["eventId"]);
        }
    }
}
