/*
 * Provides the EF Core context for a local SQLite database and opens the encrypted connection it
 * runs on. The constructor arguments only set the path, application name and optional password,
 * and nothing is opened until EF Core calls OnConfiguring. GetDbConnection then opens the file,
 * unlocks it with a key chosen from the password or the application name, and switches it to WAL
 * journaling. The context keeps that connection and disposes it together with itself.
 */
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using NCheck.Core.Model;
using URLUtils = NCheck.Core.Util.URLUtils;
using NCheckDatabase.Utils;
using System;

namespace NCheckDatabase
{
    public class LocalDbContext : DbContext
    {
        private SqliteConnection connection = null;
        /// <summary>
        /// With the parameterless constructor, both the file path and the application name take
        /// this configured value, and pwd stays null, so the key comes from the registry.
        /// </summary>
        private string dbPath = URLUtils.ApplicationConfig.APPLICATION_NAME;
        private string appName = URLUtils.ApplicationConfig.APPLICATION_NAME;
        /// <summary>
        /// A null or empty password means the key is looked up rather than used directly.
        /// </summary>
        private string pwd;

        public DbSet<OAuth2User> OAuth2Users { get; set; }
        public DbSet<Customer> Customers { get; set; }
        public DbSet<Person> People { get; set; }
        public DbSet<AuthenticationData> AuthenticationData { get; set; }
        public DbSet<UserGroup> UserGroups { get; set; }
        public DbSet<RestrictedLocation> RestrictedLocation { get; set; }
        public DbSet<UserGroupPerson> UserGroupPeople { get; set; }
        public DbSet<RosterItemPersonGroup> RosterItemPersonGroup { get; set; }
        public DbSet<Device> Devices { get; set; }
        public DbSet<ServiceSetting> ServiceSettings { get; set; }
        public DbSet<Peripheral> Peripherals { get; set; }
        public DbSet<PeripheralConfiguration> PeripheralConfigurations { get; set; }
        public DbSet<ExternalExecutable> ExternalExecutables { get; set; }
        public DbSet<CloseMatch> CloseMatches { get; set; }
        public DbSet<Shift> Tasks { get; set; }
        public DbSet<Roster> Rosters { get; set; }
        public DbSet<RosterItem> RosterItems { get; set; }
        public DbSet<RosterItemQry> RosterItemQrys { get; set; }
        public DbSet<EventLog> EventLogs { get; set; }
        public DbSet<EventIdData> EventIdData { get; set; }
        public DbSet<UnIdentifiedEventLog> UnidentifiedEventLogs { get; set; }
        public DbSet<UnIdentifiedIdData> UnIdentifiedIdData { get; set; }
        public DbSet<AuditLog> AuditLogs { get; set; }
        public DbSet<LeaveAndMission> LeaveAndMissions { get; set; }
        public DbSet<WorkHourItemQry> WorkHourItemQrys { get; set; }
        public DbSet<AttendanceItemQry> AttendanceItemQrys { get; set; }
        public DbSet<EventLogPairView> EventLogPairViews { get; set; }
        public DbSet<SyncEventlogView> SyncEventlogViews { get; set; }
        public DbSet<Pass> Passes { get; set; }
        public DbSet<PassIdData> PassIdData { get; set; }
        public DbSet<PassAssignment> PassAssignments { get; set; }
        public DbSet<PhysicalLocation> PhysicalLocations { get; set; }
        public DbSet<ComplianceValue> ComplianceValues { get; set; }

        public LocalDbContext(string dbPath, string appName, string pwd = null)
        {
            this.dbPath = dbPath;
            this.appName = appName;
            this.pwd = pwd;
        }

        /// <summary>
        /// Leaves dbPath and appName at their configured defaults, so the key is read from the
        /// registry and never passed in.
        /// </summary>
        public LocalDbContext()
        {
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // The connection is kept in a field because EF Core does not dispose a connection it
            // was handed, so Dispose must close it.
            connection = GetDbConnection();
            optionsBuilder.UseSqlite(connection, x => x.MigrationsAssembly(URLUtils.ApplicationConfig.DB_MIGRATION_ASSEMBLY));
        }

        public override void Dispose()
        {
            base.Dispose();
            // Runs after base.Dispose, and the null check covers a context that was disposed
            // before any query triggered OnConfiguring.
            connection?.Dispose();
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {           
            // ToView(null) maps these keyless query types to no table or view, so migrations
            // create nothing for them and they can only be filled by raw SQL.
            modelBuilder.Entity<RosterItemQry>().HasNoKey().ToView(null);
            modelBuilder.Entity<WorkHourItemQry>().HasNoKey().ToView(null);
            modelBuilder.Entity<AttendanceItemQry>().HasNoKey().ToView(null);
            modelBuilder.Entity<EventLogPairView>().HasNoKey().ToView(null);
            modelBuilder.Entity<SyncEventlogView>().HasNoKey().ToView(null);
        }

        private SqliteConnection GetDbConnection()
        {
            var builder = new SqliteConnectionStringBuilder
            {
                DataSource = dbPath,
            };
            var connection = new SqliteConnection(builder.ConnectionString);
            connection.Open();

            string dbName = "DatabaseKey";
            // Only an exact, case-sensitive match with the surveillance client's name selects the
            // alternate registry entry.
            if (String.Compare(appName, URLUtils.ApplicationConfig.GetApplicationNameFor(URLUtils.ClientType.SURVEILLANCE)) == 0)
            {
                dbName = "SurveillanceDatabaseKey";
            }

            // An explicit password wins over the registry; otherwise the stored value is passed
            // through EncryptUtils.DecryptString before use.
            string dbKey = string.IsNullOrEmpty(pwd) ? EncryptUtils.DecryptString(EncryptUtils.ReadRegistryData(dbName)) : pwd;

            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT quote($password);";
                command.Parameters.AddWithValue("$password", dbKey);
                var quotedPassword = (string)command.ExecuteScalar();

                command.CommandText = "PRAGMA key = " + quotedPassword;
                command.Parameters.Clear();
                command.ExecuteNonQuery();

                command.CommandText = "PRAGMA cipher_migrate";
                command.ExecuteNonQuery();
            }

            using (var command = connection.CreateCommand())
            {
                // Any error while switching to WAL is swallowed, and the open, keyed connection is
                // still returned.
                try
                {
                    command.CommandText = "PRAGMA journal_mode=Wal";
                    command.Parameters.Clear();
                    command.ExecuteNonQuery();
                }
                catch (Exception) { }
            }

            return connection;
        }
    }
}
