using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using BiometricSupport;
using Common.UI.EventAggregators;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheckDatabase;
using NCheckDatabase.Utils;
using Prism.Events;
using Prism.Ioc;
using Prism.Unity;
using Xunit;

namespace Program.Tests
{
    // The offline attendance service as the client resolves it (INCheckStanaloneService from NCheckDatabaseModule),
    // with the matcher from BiometricSupport on the SDK stand-in, on a real SQLCipher database file under Mono.
    [Collection("ContainerLocator")]
    public class OfflineServiceTests : IDisposable
    {
        private readonly string app = "OfflineServiceTests" + Guid.NewGuid().ToString("N");
        private readonly INCheckSettings settings;
        private readonly IEventAggregator events = new EventAggregator();
        private readonly INCheckService service;
        private readonly INCheckAdminService admin;

        private class Licensing : ILicensingService
        {
            public bool IsLicenseEnabled { get; set; }
            public bool IsObtainFailed => true;
            public int MaxActivation => 0;
            public bool IsFree() => false;
            public bool IsTrial() => false;
            public bool ObtainClientLicense(string appName = "NCheck", bool isTrial = false) => false;
            public Task<string> CheckNDeactivate() => Task.FromResult<string>(null);
            public void Deactivate(string appName, out string errorMessage) => errorMessage = "refused";
            public void ActivateLicense(string LicenseText, LicenseActivatioMode activationFrom, out string errorMessage, bool isServerAssigned = false) => errorMessage = "refused";
        }

        public OfflineServiceTests()
        {
            var clientInfo = new ClientInfo(new AssemblyName("NCheck") { Version = new Version(5, 2, 0, 0) }, app);
            settings = new NCheckSettings(app);
            settings.Settings.RegistrationInfo = new RegistrationInfo
            {
                DatabaseId = "db1",
                DeviceInfo = new Device
                {
                    DeviceCode = "DEV-1",
                    HardwareId = "HW-1",
                    DefaultConfiguration = new PeripheralConfiguration { Mode = PeripheralConfigMode.BIOMETRIC_OR_ID, Events = PeripheralConfigEvent.ANY }
                },
                ServiceInfo = new ServiceInfo { ServiceType = ServiceType.Standalone }
            };
            ContainerLocator.SetContainerExtension(() => new UnityContainerExtension());
            var container = ContainerLocator.Current;
            container.RegisterInstance(typeof(INCheckSettings), settings);
            container.RegisterInstance(typeof(ClientInfo), clientInfo);
            container.RegisterInstance(typeof(ILicensingService), new Licensing());
            container.RegisterInstance(typeof(IEventAggregator), events);
            new BiometricSupportModule(null).RegisterTypes(container);
            new NCheckDatabaseModule(null).RegisterTypes(container);
            EncryptUtils.TryCreateDbKey(app, "offline-key");
            Assert.True(DBUtils.TryCreateStandaloneDatabase(DbHelper.GetStandaloneDbPath(clientInfo, settings.Settings)));

            service = ContainerLocator.Container.Resolve<INCheckStanaloneService>();
            admin = ContainerLocator.Container.Resolve<INCheckAdminService>();
            // The terminal logs in and the data service answers the matcher's request for all persons (none yet).
            events.GetEvent<NCheckStateChangedEvent>().Publish(NCheckState.START_ATTENDANCE);
            Respond(NCheckOperation.GetAllPersons, new List<Person>());
            Assert.Equal(NCheckResponseStatus.SUCCESS, service.RegisterDevice(new Device
            {
                DeviceCode = "DEV-1",
                HardwareId = "HW-2",
                Peripherals = new List<Peripheral>
                {
                    new Peripheral { PeripheralCode = "CAM-1", PeripheralName = "Camera", PeripheralType = PeripheralType.FACE },
                    new Peripheral { PeripheralCode = "CARD-1", PeripheralName = "Card reader", PeripheralType = PeripheralType.RFID },
                    new Peripheral { PeripheralCode = "KEY-1", PeripheralName = "Keypad", PeripheralType = PeripheralType.USER_ID }
                }
            }).StatusCode);
        }

        public void Dispose()
        {
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), app);
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        private void Respond<T>(NCheckOperation operation, T value)
        {
            events.GetEvent<NCheckDataServiceResponseEvent>().Publish(new NCheckDataServicePayload
            {
                Operation = operation,
                Response = new NCheckResponse<T> { StatusCode = NCheckResponseStatus.SUCCESS, ReturnValue = value }
            });
        }

        private static byte[] Picture(bool squares)
        {
            using (var bitmap = new Bitmap(64, 64))
            using (var stream = new MemoryStream())
            {
                for (int y = 0; y < 64; y++)
                    for (int x = 0; x < 64; x++)
                    {
                        int grey = squares ? ((x / 16 + y / 16) % 2) * 190 : x * 3;
                        bitmap.SetPixel(x, y, Color.FromArgb(grey, grey, grey));
                    }
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        private static byte[] FaceTemplate(bool squares = true)
        {
            var data = new List<AuthenticationData> { new AuthenticationData { Image = Picture(squares), Modality = BiometricType.FACE } };
            ContainerLocator.Container.Resolve<IBiometricService>().Extract(data);
            return data[0].Template;
        }

        private Person AddPerson(string code)
        {
            var response = admin.UpdatePerson(new Person { FirstName = "First" + code, LastName = "Last", EmployeeCode = code, CustomerID = 1, thumbnail = new byte[] { 7, 7 } });
            Assert.Equal(NCheckResponseStatus.SUCCESS, response.StatusCode);
            return response.ReturnValue;
        }

        // Enrols a face through the admin service and passes the answer on as the client's data service does.
        private byte[] EnrolFace(Person person, bool squares)
        {
            var data = new List<AuthenticationData> { new AuthenticationData { Image = Picture(squares), Modality = BiometricType.FACE } };
            ContainerLocator.Container.Resolve<IBiometricService>().Extract(data);
            var response = admin.UpdateBiometrics(person.PersonID, data);
            Respond(NCheckOperation.UPDATE_BIOMETRICS, response.ReturnValue);
            return data[0].Template;
        }

        private static RegisterEventData Event(string peripheralCode, PeripheralType type, byte[] data, DateTime time) => new RegisterEventData
        {
            Time = time,
            TimeZone = (int)TimeZone.CurrentTimeZone.GetUtcOffset(time).TotalSeconds,
            RegisterEventIdData = new List<EventIdData>
            {
                new EventIdData
                {
                    Peripheral = new Peripheral { PeripheralCode = peripheralCode, PeripheralType = type },
                    PeripheralType = type,
                    TemplateData = data,
                    RawData = new byte[] { 1 }
                }
            }
        };

        [Fact]
        public void TheDeviceIsRegisteredAndReadBack()
        {
            var device = service.GetDevice();
            Assert.Equal(NCheckResponseStatus.SUCCESS, device.StatusCode);
            Assert.Equal("HW-2", device.ReturnValue.HardwareId);
            Assert.Equal(new[] { "CAM-1", "CARD-1", "KEY-1" }, device.ReturnValue.Peripherals.Select(x => x.PeripheralCode).OrderBy(x => x));
        }

        [Fact]
        public void PeopleCheckInAndOutByCardUserIdAndFace()
        {
            var carded = AddPerson("E1");
            var keyed = AddPerson("E2");
            var assigned = admin.UpdatePassAssignment(new PassAssignment
            {
                PersonId = keyed.PersonID,
                ValidFrom = DateTime.Now.AddDays(-1),
                Pass = new Pass { PassCode = "keypad", PassIdData = new List<PassIdData> { new PassIdData { PassIdType = PeripheralType.USER_ID, Data = "U-1" } } }
            });
            Assert.Equal(NCheckResponseStatus.SUCCESS, assigned.StatusCode);
            // The pass is updated with an id added to it.
            var pass = assigned.ReturnValue.Pass;
            pass.PassIdData.Add(new PassIdData { PassIdType = PeripheralType.USER_ID, Data = "U-2" });
            Assert.Equal(new[] { "U-1", "U-2" }, admin.UpdatePass(pass).ReturnValue.PassIdData.Select(x => x.Data).OrderBy(x => x));
            var faced = AddPerson("E3");
            var face = EnrolFace(faced, squares: true);
            var now = DateTime.Today.AddHours(10);

            var byCard = service.RegisterEvent(Event("CARD-1", PeripheralType.RFID, Encoding.UTF8.GetBytes("E1"), now));
            Assert.Equal(NCheckResponseStatus.SUCCESS, byCard.StatusCode);
            Assert.Equal(carded.PersonID, byCard.ReturnValue.EventLog.PersonID);
            Assert.Equal(EventType.CHECKIN, byCard.ReturnValue.EventLog.EventType);

            var byUserId = service.RegisterEvent(Event("KEY-1", PeripheralType.USER_ID, Encoding.UTF8.GetBytes("U-2"), now.AddSeconds(10)));
            Assert.Equal(keyed.PersonID, byUserId.ReturnValue.EventLog.PersonID);

            var byFace = service.RegisterEvent(Event("CAM-1", PeripheralType.FACE, face, now.AddSeconds(20)));
            Assert.Equal(faced.PersonID, byFace.ReturnValue.EventLog.PersonID);

            var again = service.RegisterEvent(Event("CARD-1", PeripheralType.RFID, Encoding.UTF8.GetBytes("E1"), now.AddMinutes(1)));
            Assert.Equal(NCheckResponseStatus.SUCCESS, again.StatusCode);
            Assert.Equal(EventType.CHECKOUT, again.ReturnValue.EventLog.EventType);
            Assert.Equal(byCard.ReturnValue.EventLog.EventLogID, again.ReturnValue.EventLog.PreviousEventID);

            var cancelled = service.CancelLastEvent();
            Assert.Equal(again.ReturnValue.EventLog.EventLogID, cancelled.ReturnValue);

            // A device that only checks out finds the check-in it closes.
            settings.Settings.RegistrationInfo.DeviceInfo.DefaultConfiguration.Events = PeripheralConfigEvent.CHECKOUT;
            var checkOut = service.RegisterEvent(Event("CAM-1", PeripheralType.FACE, face, now.AddMinutes(2)));
            Assert.Equal(NCheckResponseStatus.SUCCESS, checkOut.StatusCode);
            Assert.Equal(EventType.CHECKOUT, checkOut.ReturnValue.EventLog.EventType);
            Assert.Equal(byFace.ReturnValue.EventLog.EventLogID, checkOut.ReturnValue.EventLog.PreviousEventID);
        }

        private EventLog ByCard(string code, DateTime time) => service.RegisterEvent(Event("CARD-1", PeripheralType.RFID, Encoding.UTF8.GetBytes(code), time)).ReturnValue.EventLog;

        // A default 08:00-17:00 shift: events of one day are filed under that day's shift, whatever the time of day.
        [Fact]
        public void ADaysCheckOutClosesThatDaysCheckInAndBothAreListedForTheDay()
        {
            AddPerson("E1");
            var day = DateTime.Today;

            var checkIn = ByCard("E1", day.AddHours(7).AddMinutes(55));
            var checkOut = ByCard("E1", day.AddHours(17).AddMinutes(5));

            Assert.Equal(EventType.CHECKIN, checkIn.EventType);
            Assert.Equal(EventType.CHECKOUT, checkOut.EventType);
            Assert.Equal(day.AddHours(8), checkOut.ShiftStart);
            Assert.Equal(checkIn.EventLogID, checkOut.PreviousEventID);
            Assert.Equal(new[] { checkIn.EventLogID, checkOut.EventLogID }, admin.GetEventLogs(null, day).ReturnValue.Select(x => x.EventLogID));
        }

        [Fact]
        public void ACheckInAfterTheShiftHasStartedIsFiledUnderItAndNotRepeatedWithinSeconds()
        {
            AddPerson("E1");
            var time = DateTime.Today.AddHours(13).AddMinutes(15);

            var checkIn = ByCard("E1", time);

            Assert.Equal(EventType.CHECKIN, checkIn.EventType);
            Assert.Equal(DateTime.Today.AddHours(8), checkIn.ShiftStart);
            Assert.Equal(NCheckResponseStatus.ATTENDANCE_NOT_ALLOWED, service.RegisterEvent(Event("CARD-1", PeripheralType.RFID, Encoding.UTF8.GetBytes("E1"), time.AddSeconds(2))).StatusCode);
        }
        [Fact]
        public void AnUnidentifiedFaceIsIdentifiedByCardAndRecordedByTheGuard()
        {
            var person = AddPerson("E1");
            var unknown = service.RegisterEvent(Event("CAM-1", PeripheralType.FACE, FaceTemplate(), DateTime.Now));
            Assert.Equal(NCheckResponseStatus.NO_MATCH_FOUND, unknown.StatusCode);
            var errorEventId = unknown.ReturnValue.ErrorEventId.Value;
            Assert.Single(admin.GetUnidentifiedEvent(errorEventId).ReturnValue.UnIdentifiedIdData);
            var idData = new UnIdentifiedIdData { Peripheral = new Peripheral { PeripheralCode = "CAM-1", PeripheralType = PeripheralType.FACE }, TemplateData = FaceTemplate(squares: false) };
            Assert.Equal(NCheckResponseStatus.SUCCESS, service.RecordUnidentifiedEventlog(0, DateTime.Now, 0, 0, "gate", new List<UnIdentifiedIdData> { idData }, ErrorEventType.UNIDENTIFIED).StatusCode);

            var identified = service.IdentifyByIdIdData(new EventIdData { PeripheralType = PeripheralType.RFID, TemplateData = Encoding.UTF8.GetBytes("E1") });
            Assert.Equal(NCheckResponseStatus.SUCCESS, identified.StatusCode);
            Assert.Equal(person.PersonID, identified.ReturnValue.Single().PersonID);

            var manual = service.RegisterEvent(new RegisterEventData
            {
                RegisterEventIdData = new List<EventIdData>(),
                ErrorEventId = errorEventId,
                EmployeeCode = "E1",
                PersonID = person.PersonID,
                EventType = EventType.CHECKIN,
                Origin = EventOrigin.GUARD
            });
            Assert.Equal(NCheckResponseStatus.SUCCESS, manual.StatusCode);
            Assert.Equal(person.PersonID, manual.ReturnValue.EventLog.PersonID);
            Assert.Equal(EventOrigin.GUARD, manual.ReturnValue.EventLog.EventOrigin);
            Assert.True(admin.GetUnidentifiedEvent(errorEventId).ReturnValue.IsDeleted);

            var missing = service.RegisterEvent(new RegisterEventData { RegisterEventIdData = new List<EventIdData>(), ErrorEventId = errorEventId + 1000, EventType = EventType.CHECKIN, Origin = EventOrigin.GUARD });
            Assert.Equal(NCheckResponseStatus.ERROR, missing.StatusCode);
        }

        [Fact]
        public void AnEventsDataIsUpdatedAndAPersonsThumbnailRead()
        {
            var person = AddPerson("E1");
            var checkIn = service.RegisterEvent(Event("CARD-1", PeripheralType.RFID, Encoding.UTF8.GetBytes("E1"), DateTime.Now)).ReturnValue.EventLog;

            var face = new EventIdData { EventIdReference = 1, Peripheral = new Peripheral { PeripheralCode = "CAM-1" }, PeripheralType = PeripheralType.FACE, RawData = new byte[] { 5, 6 } };
            Assert.Equal(NCheckResponseStatus.SUCCESS, service.UpdateEventData(checkIn.EventLogID, face).StatusCode);
            Assert.Equal(new byte[] { 5, 6 }, admin.GetEventLog(checkIn.EventLogID).ReturnValue.EventLogData.Single().RawData);

            Assert.Equal(NCheckResponseStatus.USER_NOT_AVAILABLE, service.GetUserThumbnail("S-1").StatusCode);
            person.SystemId = "S-1";
            using (var context = new LocalDbContext(DbHelper.GetCurrentDbPath(ContainerLocator.Container.Resolve<ClientInfo>(), settings.Settings), app))
            {
                context.Update(person);
                context.SaveChanges();
            }
            Assert.Equal(new byte[] { 7, 7 }, service.GetUserThumbnail("S-1").ReturnValue);
        }
    }
}
