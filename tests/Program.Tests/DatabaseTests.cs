using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheckDatabase;
using NCheckDatabase.Utils;
using Prism.Ioc;
using Prism.Unity;
using Xunit;

namespace Program.Tests
{
    // The local database on real SQLCipher files under Mono, reached through DBUtils as the start-up screen does.
    // Classes that set ContainerLocator share one collection, so they do not run at the same time.
    [Collection("ContainerLocator")]
    public class DatabaseTests : IDisposable
    {
        private readonly string app = "DatabaseTests" + Guid.NewGuid().ToString("N");
        private readonly ClientInfo clientInfo;
        private readonly INCheckSettings settings;

        public DatabaseTests()
        {
            clientInfo = new ClientInfo(new AssemblyName("NCheck") { Version = new Version(5, 2, 0, 0) }, app);
            settings = new NCheckSettings(app);
            var s = settings.Settings;
            s.RegistrationInfo = new RegistrationInfo
            {
                DatabaseId = "db42",
                ServerVersion = "5.2.0.0",
                DeviceUsername = "device-user",
                DevicePassword = "device-pass",
                DeviceInfo = new Device { DeviceCode = "DEV-1", HardwareId = "HW-1", UserGroup = new UserGroup { GroupCode = "G1" } },
                ServiceInfo = new ServiceInfo { ServiceType = ServiceType.Standalone }
            };
            ContainerLocator.SetContainerExtension(() => new UnityContainerExtension());
            ContainerLocator.Current.RegisterInstance(typeof(INCheckSettings), settings);
            ContainerLocator.Current.RegisterInstance(typeof(ClientInfo), clientInfo);
            EncryptUtils.TryCreateDbKey(app, "start-key");
        }

        public void Dispose()
        {
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), app);
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        [Fact]
        public void StandaloneAndOfflineDatabasesAreCreatedMigratedAndSeeded()
        {
            var standalonePath = DbHelper.GetStandaloneDbPath(clientInfo, settings.Settings);
            Assert.Equal(standalonePath, DbHelper.GetCurrentDbPath(clientInfo, settings.Settings));
            Assert.True(DBUtils.TryCreateStandaloneDatabase(standalonePath));
            Assert.True(DBUtils.TryCreateStandaloneDatabase(standalonePath));
            using (var ctx = new LocalDbContext(standalonePath, app))
            {
                Assert.Empty(ctx.Database.GetPendingMigrations());
                Assert.Equal("20251022134304_Add_ComplienceValue", ctx.Database.GetAppliedMigrations().Last());
                var admin = ctx.OAuth2Users.Single();
                Assert.Equal("admin", admin.UserName);
                Assert.True(PasswordHelper.ValidatePassword("", admin.Password));
                Assert.Equal("HW-1", ctx.Devices.Single().HardwareId);
                Assert.Equal("db42", ctx.ServiceSettings.Single(x => x.Key == ServiceSettingKey.DATABASEID.ToString()).Value);
                Assert.Empty(ctx.Passes.ToList());
                // A database file holding another id is used as it is, and not seeded again at each start.
                ctx.Database.ExecuteSqlRaw("UPDATE ServiceSettings SET Value = 'db41' WHERE Key = 'DATABASEID'");
            }
            Assert.True(DBUtils.TryCreateStandaloneDatabase(standalonePath));
            Assert.True(DBUtils.TryCreateStandaloneDatabase(standalonePath));
            using (var ctx = new LocalDbContext(standalonePath, app))
                Assert.Single(ctx.OAuth2Users.ToList());

            settings.Settings.RegistrationInfo.ServiceInfo.ServiceType = ServiceType.OnPremises;
            var offlinePath = DbHelper.GetOfflineDbPath(clientInfo, settings.Settings);
            Assert.Equal(offlinePath, DbHelper.GetCurrentDbPath(clientInfo, settings.Settings));
            Assert.True(DBUtils.TryCreateOnpremisesOfflineDatabase(offlinePath));
            using (var ctx = new LocalDbContext(offlinePath, app))
            {
                var user = ctx.OAuth2Users.Single();
                Assert.Equal("device-user", user.UserName);
                Assert.True(PasswordHelper.ValidatePassword("device-pass", user.Password));
                Assert.Equal("DEV-1", ctx.Devices.Single().DeviceCode);
            }
        }

        [Fact]
        public void AnUpgradeKeepsTheEventsAndTheirIdDataWithForeignKeysOn()
        {
            var path = Path.Combine(Path.GetDirectoryName(DbHelper.GetStandaloneDbPath(clientInfo, settings.Settings)), "upgrade.db");
            using (var ctx = new LocalDbContext(path, app))
            {
                ctx.GetService<IMigrator>().Migrate("20210819100331_Add_VerifyOnDuplicate_To_PeripheralConfiguration");
                var customer = new Customer { Name = "C" };
                ctx.Add(new Device { DeviceCode = "DEV-1", Customer = customer });
                ctx.Add(new Person { FirstName = "Ada", LastName = "Tester", EmployeeCode = "E1", Customer = customer });
                ctx.SaveChanges();
                ctx.Database.ExecuteSqlRaw(@"PRAGMA foreign_keys = ON;
                    INSERT INTO EventLogs (EventOrigin, DeviceID, PersonID, EventTimeLocal, EventTime, EventTimeZone, EventType, IsDeleted, ShiftStart, ShiftSpanSeconds,
                        WorkHours, IsOtEnabled, IsLimitOT, Latitude, Longitude, CreatedAt, ModifiedAt, EventlogStatus)
                    SELECT 0, Devices.DeviceID, person.PersonID, '2026-03-02 09:00:00', '2026-03-02 09:00:00', 0, 1, 0, '2026-03-02 08:00:00', 32400, 0, 0, 0, 0, 0, '2026-03-02', '2026-03-02', 0 FROM Devices, person;
                    INSERT INTO EventIdData (PeripheralType, EventLogID, RawData) SELECT 3, EventLogID, x'01' FROM EventLogs;");
                ctx.Database.Migrate();
                Assert.Equal("Ada", ctx.EventLogs.Include(x => x.Person).Single().Person.FirstName);
                Assert.Equal(new byte[] { 1 }, ctx.EventIdData.Single().RawData);
            }
        }

        [Fact]
        public void TheDatabaseOpensOnlyWithItsKey()
        {
            var path = DbHelper.GetStandaloneDbPath(clientInfo, settings.Settings);
            Assert.True(DBUtils.TryCreateStandaloneDatabase(path));
            Assert.True(DBUtils.CanOpen(path, "start-key"));
            Assert.False(DBUtils.CanOpen(path, "wrong-key"));
            Assert.Null(DBUtils.CanOpen(path + ".missing", "start-key"));
            var header = new byte[15];
            using (var file = File.OpenRead(path)) file.Read(header, 0, header.Length);
            Assert.NotEqual("SQLite format 3", System.Text.Encoding.ASCII.GetString(header));
        }

        [Fact]
        public void ChangingThePasswordRekeysTheDatabaseAndKeepsTheNewKey()
        {
            var path = DbHelper.GetStandaloneDbPath(clientInfo, settings.Settings);
            Assert.True(DBUtils.TryCreateStandaloneDatabase(path));
            Assert.False(DBUtils.ChangePassword(path, "new{1}'pw", "wrong-key"));
            Assert.True(DBUtils.ChangePassword(path, "new{1}'pw", "start-key"));
            Assert.False(DBUtils.CanOpen(path, "start-key"));
            Assert.True(DBUtils.CanOpen(path, "new{1}'pw"));
            Assert.True(DBUtils.IsPassword("new{1}'pw"));
            Assert.True(DBUtils.IsPasswordConfirmed());
            Assert.True(DBUtils.TryCreateStandaloneDatabase(path));
        }

        [Fact]
        public void TheKeyKeptInTheRegistrySurvivesARestart()
        {
            EncryptUtils.TryCreateDbKey(app, "kept-key");
            Assert.NotEqual("kept-key", EncryptUtils.ReadRegistryData(EncryptUtils.DbKey));

            var dir = Path.GetDirectoryName(typeof(EncryptUtils).Assembly.Location);
            var start = new ProcessStartInfo("csharp", "-r:NCheckDatabase.dll -r:NCheck.Core.dll -e \"print(NCheckDatabase.Utils.EncryptUtils.DecryptString(NCheckDatabase.Utils.EncryptUtils.ReadRegistryData(NCheckDatabase.Utils.EncryptUtils.DbKey)));\"")
            {
                WorkingDirectory = dir,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (var process = Process.Start(start))
            {
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal("kept-key", output.Trim());
            }
        }
    }
}
