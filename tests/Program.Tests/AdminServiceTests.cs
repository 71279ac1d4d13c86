using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Ionic.Zip;
using Microsoft.Data.Sqlite;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheckDatabase;
using NCheckDatabase.Utils;
using Prism.Ioc;
using Prism.Unity;
using Xunit;

namespace Program.Tests
{
    // The standalone admin service as the admin screens resolve it (INCheckAdminService from NCheckDatabaseModule),
    // on real SQLCipher database files under Mono.
    [Collection("ContainerLocator")]
    public class AdminServiceTests : IDisposable
    {
        private readonly string app = "AdminServiceTests" + Guid.NewGuid().ToString("N");
        private readonly ClientInfo clientInfo;
        private readonly INCheckSettings settings;
        private readonly INCheckAdminService service;
        private static readonly DateTime Day = new DateTime(2026, 3, 2);

        public AdminServiceTests()
        {
            clientInfo = new ClientInfo(new AssemblyName("NCheck") { Version = new Version(5, 2, 0, 0) }, app);
            settings = new NCheckSettings(app);
            settings.Settings.RegistrationInfo = new RegistrationInfo
            {
                DeviceInfo = new Device { DeviceCode = "DEV-1", HardwareId = "HW-1" },
                ServiceInfo = new ServiceInfo { ServiceType = ServiceType.Standalone }
            };
            ContainerLocator.SetContainerExtension(() => new UnityContainerExtension());
            ContainerLocator.Current.RegisterInstance(typeof(INCheckSettings), settings);
            ContainerLocator.Current.RegisterInstance(typeof(ClientInfo), clientInfo);
            ContainerLocator.Current.RegisterInstance(typeof(ILicensingService), new RefusingLicensing());
            ContainerLocator.Current.RegisterInstance(typeof(IBiometricService), new UnusedBiometrics());
            new NCheckDatabaseModule(null).RegisterTypes(ContainerLocator.Current);
            EncryptUtils.TryCreateDbKey(app, "admin-key");
            NewDatabase("db1");
            service = ContainerLocator.Container.Resolve<INCheckAdminService>();
        }

        public void Dispose()
        {
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), app);
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        private void NewDatabase(string databaseId)
        {
            settings.Settings.RegistrationInfo.DatabaseId = databaseId;
            Assert.True(DBUtils.TryCreateStandaloneDatabase(DbHelper.GetStandaloneDbPath(clientInfo, settings.Settings)));
        }

        private string TempFolder(string name)
        {
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), app, name);
            Directory.CreateDirectory(dir);
            return dir;
        }

        private Person AddPerson(string code, string firstName)
        {
            var response = service.UpdatePerson(new Person { FirstName = firstName, LastName = "Tester", EmployeeCode = code, CustomerID = 1 });
            Assert.Equal(NCheckResponseStatus.SUCCESS, response.StatusCode);
            return response.ReturnValue;
        }

        private EventLog AddEvent(Person person, DateTime time, EventType type)
        {
            var response = service.UpdateEventLog(new EventLog { Person = person, EventTimeLocal = time, EventType = type }, null);
            Assert.Equal(NCheckResponseStatus.SUCCESS, response.StatusCode);
            return response.ReturnValue;
        }

        private List<EventLog> EventsOn(DateTime day) => service.GetEventLogs(null, day).ReturnValue;

        [Fact]
        public void AdminLogsInWithTheSeededPasswordAndOutAndBothAreAudited()
        {
            settings.Settings.IsEmptyPasswordAllow = false;
            Assert.True(service.LogIn("admin", "").ReturnValue);
            Assert.Equal(NCheckResponseStatus.ERROR, service.LogIn("admin", "wrong").StatusCode);
            Assert.True(service.Logout().ReturnValue);
            var audit = service.GetAuditLogs(DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1), null).ReturnValue;
            Assert.Equal("LOGIN,LOGOUT", string.Join(",", audit.Select(x => x.AuditAction)));
            Assert.Single(service.GetAuditLogs(DateTime.Today, DateTime.Today, "LOGOUT").ReturnValue);
        }

        [Fact]
        public void ChangingTheAdminPasswordTakesEffectAtTheNextLogIn()
        {
            settings.Settings.IsEmptyPasswordAllow = false;
            Assert.Equal(NCheckResponseStatus.INCORRECT_PASSWORD, service.ChangePassword("bad", "s3cret", false).StatusCode);
            Assert.True(service.ChangePassword(null, "s3cret", true).ReturnValue);
            Assert.False(service.LogIn("admin", "").ReturnValue);
            Assert.True(service.LogIn("admin", "s3cret").ReturnValue);
        }

        [Fact]
        public void APersonIsAddedWithAFaceFoundUpdatedAndDeleted()
        {
            var person = AddPerson("E1", "Ada");
            var face = new AuthenticationData { Modality = BiometricType.FACE, Image = new byte[] { 1, 2, 3 }, Template = new byte[] { 4, 5 } };
            Assert.Single(service.UpdateBiometrics(person.PersonID, new List<AuthenticationData> { face }).ReturnValue.AuthenticationData);
            AddPerson("E2", "Bob");

            Assert.Equal("E1", service.SearchPeople(0, 10, "Ad", "name", "asc").ReturnValue.Single().EmployeeCode);
            person.FirstName = "Adele";
            Assert.Equal(NCheckResponseStatus.SUCCESS, service.UpdatePerson(person).StatusCode);
            Assert.Equal(NCheckResponseStatus.INVALID_EMPCODE, service.UpdatePerson(new Person { FirstName = "X", LastName = "Y", EmployeeCode = "E2" }).StatusCode);
            var found = service.GetPerson(person.PersonID).ReturnValue;
            Assert.Equal("Adele", found.FirstName);
            Assert.Equal(new byte[] { 4, 5 }, found.AuthenticationData.Single().Template);

            Assert.True(service.DeletePerson(person.PersonID).ReturnValue.IsDeleted);
            Assert.Equal(NCheckResponseStatus.USER_NOT_AVAILABLE, service.DeletePerson(424242).StatusCode);
            Assert.True(service.FindPersonByEmployeeCode("E1").ReturnValue.IsDeleted);
            var audit = service.GetAuditLogs(DateTime.Today, DateTime.Today, null).ReturnValue.Select(x => x.AuditAction);
            Assert.Equal("ADD_PERSON,ADD_PERSON,MODIFY_PERSON,DELETE_PERSON", string.Join(",", audit));
        }

        [Fact]
        public void EventLogsAreAddedEditedDeletedListedAndADaysShiftsReEvaluated()
        {
            var person = AddPerson("E1", "Ada");
            var checkIn = AddEvent(person, Day.AddHours(9), EventType.CHECKIN);
            var checkOut = AddEvent(person, Day.AddHours(17), EventType.CHECKOUT);
            var events = EventsOn(Day);
            Assert.Equal(checkOut.EventLogID, events[0].NextEventID);
            Assert.Equal(checkIn.EventLogID, events[1].PreviousEventID);

            checkOut.Person = person;
            checkOut.EventTimeLocal = Day.AddHours(18);
            Assert.Equal(Day.AddHours(18), service.UpdateEventLog(checkOut, null).ReturnValue.EventTimeLocal);
            var late = AddEvent(person, Day.AddHours(19), EventType.CHECKIN);
            Assert.Equal(3, service.GetEventLogs(person, Day).ReturnValue.Count);

            Assert.Equal(NCheckResponseStatus.SUCCESS, service.DeleteEventLog(checkIn.EventLogID).StatusCode);
            Assert.Equal(new[] { checkOut.EventLogID, late.EventLogID }, EventsOn(Day).Select(x => x.EventLogID));
            Assert.True(service.ReEvaluateEventLogs(Day).ReturnValue);
            events = EventsOn(Day);
            Assert.Equal("CHECKIN,CHECKOUT", string.Join(",", events.Select(x => x.EventType)));
            Assert.Equal(late.EventLogID, events[0].NextEventID);
        }

        [Fact]
        public void MultiMatchEventsAreReportedWithTheirBestCloseMatch()
        {
            var ada = AddPerson("E1", "Ada");
            var bob = AddPerson("E2", "Bob");
            using (var db = new LocalDbContext(DbHelper.GetStandaloneDbPath(clientInfo, settings.Settings), app))
            {
                var device = db.Devices.First();
                // The later event's close matches are good; the earlier one's all score below the threshold (48).
                foreach (var (minutes, score) in new[] { (1, 30), (2, 60) })
                    db.UnidentifiedEventLogs.Add(new UnIdentifiedEventLog
                    {
                        DeviceID = device.DeviceID,
                        CustomerID = db.Customers.First().CustomerID,
                        ErrorEventType = ErrorEventType.MULTIPLE_MATCHING,
                        timeLocal = Day.AddMinutes(minutes),
                        CloseMatchData = new List<CloseMatch> { new CloseMatch { PersonId = ada.PersonID, Score = score }, new CloseMatch { PersonId = bob.PersonID, Score = score - 1 } }
                    });
                db.SaveChanges();
            }

            var reports = service.GetEventReportsBefore(Day.AddDays(1), EventReportFilterType.CloseMatch).ReturnValue.Select(x => x.EventReport.UnidentifiedEventLogView).ToList();
            Assert.Equal(new[] { 60, 0 }, reports.Select(x => x.MaximumScore));
            Assert.Equal(new[] { 2, 0 }, reports.Select(x => x.CloseMatchingConut));
            Assert.Equal("Ada", reports[0].Person.FirstName);
        }

        [Fact]
        public void AttendanceAndWorkHourReportsCoverSeveralDays()
        {
            var ada = AddPerson("E1", "Ada");
            var bob = AddPerson("E2", "Bob");
            for (int day = 0; day < 3; day++)
            {
                AddEvent(ada, Day.AddDays(day).AddHours(9), EventType.CHECKIN);
                AddEvent(ada, Day.AddDays(day).AddHours(17), EventType.CHECKOUT);
            }
            AddEvent(bob, Day.AddHours(8), EventType.CHECKIN);
            AddEvent(bob, Day.AddHours(12), EventType.CHECKOUT);

            var workHours = service.GetWorkHourReportData(null, Day, Day.AddDays(2)).ReturnValue;
            Assert.Equal(4, workHours.Count);
            Assert.All(workHours.Where(x => x.EmpCode == "E1"), x => Assert.Equal(TimeSpan.FromHours(8), x.ProductiveWorkHours));
            Assert.Equal(TimeSpan.FromHours(4), workHours.Single(x => x.EmpCode == "E2").ProductiveWorkHours);
            Assert.Equal(2, service.GetWorkHourReportData(ada, Day.AddDays(1), Day.AddDays(2)).ReturnValue.Count);

            var attendance = service.GetAttendanceReportData(ada, Day, Day.AddDays(2)).ReturnValue;
            Assert.Equal(6, attendance.Count);
            Assert.Equal(3, attendance.Count(x => x.Direction == "Check Out"));
            Assert.Contains(attendance, x => x.Time == Day.AddDays(1).AddHours(9));
        }

        [Fact]
        public void ABackupInAPasswordProtectedZipIsRestoredIntoAnEmptyDatabase()
        {
            var person = AddPerson("E1", "Ada");
            service.UpdateBiometrics(person.PersonID, new List<AuthenticationData> { new AuthenticationData { Modality = BiometricType.FACE, Image = new byte[] { 9 }, Template = new byte[] { 7, 7 } } });
            AddEvent(person, Day.AddHours(9), EventType.CHECKIN);
            AddEvent(person, Day.AddHours(17), EventType.CHECKOUT);

            // The backup screen has the service write into a folder and zips that folder with the password.
            var folder = TempFolder("backup");
            Assert.Equal(NCheckResponseStatus.SUCCESS, service.BackUpDataBase(folder).StatusCode);
            var zipPath = Path.Combine(TempFolder("zips"), "backup.zip");
            using (var zip = new ZipFile { Password = "zip-pw", Encryption = EncryptionAlgorithm.WinZipAes256 })
            {
                zip.AddDirectory(folder);
                zip.Save(zipPath);
            }
            var restored = TempFolder("restored");
            using (var zip = ZipFile.Read(zipPath))
            {
                Assert.ThrowsAny<Exception>(() => zip.First().Extract(Path.Combine(restored, "wrong"), ExtractExistingFileAction.OverwriteSilently));
                zip.Password = "zip-pw";
                zip.ExtractAll(restored, ExtractExistingFileAction.OverwriteSilently);
            }

            NewDatabase("db2");
            Assert.Empty(service.SearchPeople(0, 0, null, "name", "asc").ReturnValue);
            Assert.Equal(NCheckResponseStatus.SUCCESS, service.RestoreDatabaseData(restored).StatusCode);
            var back = service.FindPersonByEmployeeCode("E1").ReturnValue;
            Assert.Equal("Ada", back.FirstName);
            Assert.Equal(new byte[] { 7, 7 }, back.AuthenticationData.Single().Template);
            var events = EventsOn(Day);
            Assert.Equal(new[] { Day.AddHours(9), Day.AddHours(17) }, events.Select(x => x.EventTimeLocal));
            Assert.Equal(events[1].EventLogID, events[0].NextEventID);

            // A backup whose person file cannot be read is not reported as restored.
            File.WriteAllText(Path.Combine(restored, "person.json"), "{");
            Assert.Equal(NCheckResponseStatus.ERROR, service.RestoreDatabaseData(restored).StatusCode);
        }

        [Fact]
        public void PeopleAndEventsExportedToCsvAreImportedIntoAnEmptyDatabase()
        {
            var person = AddPerson("E1", "Ada");
            service.UpdateBiometrics(person.PersonID, new List<AuthenticationData> { new AuthenticationData { Modality = BiometricType.FACE, Template = new byte[] { 7 } } });
            AddEvent(person, Day.AddHours(9), EventType.CHECKIN);
            AddEvent(person, Day.AddHours(17), EventType.CHECKOUT);
            var folder = TempFolder("export");
            Assert.True(service.ExportData(folder, true, true, true).ReturnValue);
            Assert.True(File.Exists(Path.Combine(folder, "authetication.json")));
            Assert.StartsWith("employeeCode,firstName,lastName", File.ReadLines(Path.Combine(folder, "PersonData.csv")).First());

            NewDatabase("db3");
            Assert.Equal(NCheckResponseStatus.SUCCESS, service.ImportData(folder, true, false, true).StatusCode);
            Assert.Equal("Ada", service.FindPersonByEmployeeCode("E1").ReturnValue.FirstName);
            var events = EventsOn(Day);
            Assert.Equal("CHECKIN,CHECKOUT", string.Join(",", events.Select(x => x.EventType)));
            Assert.Equal(Day.AddHours(17), events[1].EventTimeLocal);

            // A person file that cannot be read is not reported as imported.
            File.WriteAllText(Path.Combine(folder, "PersonData.csv"), "nothing\n1");
            Assert.Equal(NCheckResponseStatus.ERROR, service.ImportData(folder, true, false, false).StatusCode);
        }

        [Fact]
        public void APreviousVersionsDatabaseIsMigrated()
        {
            var oldDb = Path.Combine(TempFolder("old"), "previous.db");
            using (var connection = new SqliteConnection("Data Source=" + oldDb))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = @"CREATE TABLE user (userid INTEGER PRIMARY KEY, customerid INTEGER, firstname TEXT, lastname TEXT, email TEXT, loginname TEXT, stringfield1 TEXT, photo BLOB);
                        CREATE TABLE identificationrecord (identificationrecordid INTEGER PRIMARY KEY, userid INTEGER, identificationtype INTEGER, identificationvalue BLOB, image BLOB);
                        CREATE TABLE task (taskid INTEGER PRIMARY KEY);
                        CREATE TABLE eventlog (eventlogid INTEGER PRIMARY KEY, userid INTEGER, taskid INTEGER, eventid INTEGER, nextindex INTEGER, isdeleted INTEGER, timestamp TEXT,
                            lat TEXT, lon TEXT, address TEXT, description TEXT, taskstart TEXT, taskspanseconds INTEGER, worktimeseconds INTEGER, otsartseconds INTEGER, otendseconds INTEGER);
                        INSERT INTO user VALUES (1, 1, 'sys', 'admin', '', 'admin', NULL, x'00');
                        INSERT INTO user VALUES (2, 1, 'Ada', 'Tester', 'ada@example.com', 'ada', 'E1', x'0102');
                        INSERT INTO identificationrecord VALUES (1, 2, 2, x'0708', x'09');
                        INSERT INTO eventlog VALUES (1, 2, NULL, 1, 2, 0, '2026-03-02 09:00:00', '1.5', '2.5', 'Gate', 'in', '2026-03-02 08:00:00', NULL, 28800, 0, 0);
                        INSERT INTO eventlog VALUES (2, 2, NULL, 2, NULL, 0, '2026-03-02 17:00:00', '1.5', '2.5', 'Gate', 'out', '2026-03-02 08:00:00', 32400, 28800, 0, 0);";
                    command.ExecuteNonQuery();
                }
            }

            Assert.Equal(ClientResponseCode.SUCCESS, service.MigrateDbFromPreviousVersion(oldDb).ReturnValue);
            var person = service.FindPersonByEmployeeCode("E1").ReturnValue;
            Assert.Equal("Ada", person.FirstName);
            Assert.Equal(BiometricType.FACE, person.AuthenticationData.Single().Modality);
            var events = EventsOn(Day);
            Assert.Equal(new[] { Day.AddHours(9), Day.AddHours(17) }, events.Select(x => x.EventTime));
            Assert.Equal(events[1].EventLogID, events[0].NextEventID);
            Assert.Equal("in", events[0].Description);
        }

        [Fact]
        public void TheDatabasePasswordChangesFromTheCurrentOneOnlyAndInEveryDatabaseOrNone()
        {
            // An install whose key the user never changed: the default key.
            File.Delete(DbHelper.GetStandaloneDbPath(clientInfo, settings.Settings));
            EncryptUtils.WriteRegistryData(EncryptUtils.DbKey, EncryptUtils.EncryptString(EncryptUtils.DB_DEFAULT_PWD));
            EncryptUtils.WriteRegistryData(EncryptUtils.UserChangedDbPasswordKey, bool.FalseString);
            NewDatabase("db2");
            var path = DbHelper.GetStandaloneDbPath(clientInfo, settings.Settings);

            Assert.Equal(NCheckResponseStatus.INCORRECT_PASSWORD, service.ChangeDbPassword("wrong", "first").StatusCode);
            Assert.True(service.ChangeDbPassword(EncryptUtils.DB_DEFAULT_PWD, "first").ReturnValue);
            Assert.True(service.ChangeDbPassword("first", "second").ReturnValue);
            Assert.True(DBUtils.CanOpen(path, "second"));
            Assert.True(DBUtils.IsPassword("second"));

            // A database file that the key does not open: no database and not the stored key change.
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(path), "other.db"), "not a database");
            Assert.False(service.ChangeDbPassword("second", "third").ReturnValue);
            Assert.True(DBUtils.CanOpen(path, "second"));
            Assert.True(DBUtils.IsPassword("second"));
        }

        internal class RefusingLicensing : ILicensingService
        {
            public bool IsLicenseEnabled { get; set; } = true;
            public bool IsObtainFailed => true;
            public int MaxActivation => 0;
            public bool IsFree() => false;
            public bool IsTrial() => false;
            public bool ObtainClientLicense(string appName = "NCheck", bool isTrial = false) => false;
            public Task<string> CheckNDeactivate() => Task.FromResult<string>(null);
            public void Deactivate(string appName, out string errorMessage) { errorMessage = null; }
            public void ActivateLicense(string LicenseText, LicenseActivatioMode activationFrom, out string errorMessage, bool isServerAssigned = false) => errorMessage = "refused";
        }

        internal class UnusedBiometrics : IBiometricService
        {
            public void Extract(List<EventIdData> bimetricData, bool bForErrol = false) => throw new NotSupportedException();
            public void Extract(List<AuthenticationData> bimetricData) => throw new NotSupportedException();
        }
    }
}
