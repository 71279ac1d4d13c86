/*
 * Prepares the local password-protected SQLite database in standalone or on-premises offline mode,
 * and manages its password. Both creation methods resolve settings and client info from the Prism
 * container and ensure a database key exists. They then run a one-time check that deletes leftover
 * WAL and SHM files when migration throws a SqliteException. Finally they migrate, and seed
 * default rows only when no DATABASEID setting is present. The password helpers pair a registry
 * flag written by ConfirmPassword with checks that open the database under a given key and re-key
 * it in place.
 */
using Connectivity;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Util.URLUtils;
using NCheckDatabase;
using NCheckDatabase.Utils;
using Prism.Ioc;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace CyviLin.Domain
{
    public static class DBUtils
    {
        private static readonly ILogger logger = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Shared by both create methods: it is set after the first temp-file check, so later calls
        /// skip that check. Because it is public, other code can read or reset it.
        /// </summary>
        public static bool IsTriedDeleteTempDbFiles = false;

        /// <summary>
        /// Returns false only when a migration throws; otherwise it returns true, whether or not
        /// seeding happened.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool TryCreateStandaloneDatabase(string dbPath)
        {
            logger.Info("Start try creating standalone database");

            var container = ContainerLocator.Container;
            var settings = container.Resolve<INCheckSettings>().Settings;
            var clientInfo = container.Resolve<ClientInfo>();

            logger.Info("Check for default db key");
            // A null password is passed here, whereas ChangeDefaultPassword passes the new one.
            EncryptUtils.TryCreateDbKey(clientInfo.Application, null);

            logger.Info("Check delete temp db files");
            if (!IsTriedDeleteTempDbFiles)
            {
                TryDeleteTempDbFiles(dbPath, clientInfo);
            }
            // Filled in the first context; a null value after that context closes means the
            // database has never been seeded.
            ServiceSetting idSetting = null;
            using (var context = new LocalDbContext(dbPath, clientInfo.Application))
            {
                try
                {
                    logger.Info("Migrating database");
                    context.Database.Migrate();
                }
                catch (Exception ex)
                {
                    logger.Error($"Migration Error:{ex}");
                    return false;
                }
                var device = context.Devices.FirstOrDefault();
                var databaseVersionSetting = context.ServiceSettings.FirstOrDefault(x => x.Key == ServiceSettingKey.DATABASE_VERSION.ToString());
                // nameof gives "DATABASEID", the same text that
                // ServiceSettingKey.DATABASEID.ToString() writes during seeding, so this lookup
                // matches a seeded row.
                idSetting = context.ServiceSettings.FirstOrDefault(x => x.Key == nameof(ServiceSettingKey.DATABASEID));
            }
            if (idSetting == null)
            {
                // Seeding uses a fresh context that migrates again before adding rows.
                using (var context = new LocalDbContext(dbPath, clientInfo.Application))
                {
                    try
                    {
                        context.Database.Migrate();
                    }
                    catch (Exception ex)
                    {
                        logger.Error($"Migration Error:{ex}");
                        return false;
                    }
                    // The customer and device reference the tracked entities returned by Add, so
                    // the single SaveChanges inserts all linked rows together.
                    var oauth = context.Add(new OAuth2User()
                    {
                        UserName = "admin",
                        Password = PasswordHelper.HashPassword("")
                    });
                    var customer = context.Add(new Customer() { Company = "Default Company", Name = "Default Account", OAuth2User = oauth.Entity });
                    var addDv = context.Add(new Device() { DeviceCode = settings.RegistrationInfo.DeviceInfo.DeviceCode, HardwareId = settings.RegistrationInfo.DeviceInfo.HardwareId, Customer = customer.Entity });
                    context.Add(new ServiceSetting() { Key = ServiceSettingKey.DATABASEID.ToString(), Value = settings.RegistrationInfo.DatabaseId });
                    context.Add(new ServiceSetting() { Key = ServiceSettingKey.DATABASE_VERSION.ToString(), Value = settings.RegistrationInfo.ServerVersion });
                    context.SaveChanges();
                }
            }
            logger.Info("Finished try creating standalone database");
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void TryDeleteTempDbFiles(string dbPath, ClientInfo clientInfo)
        {
            logger.Info("Try delete temp db files");

            // The check opens and migrates the database, and only a SqliteException from that
            // migration marks the files for removal.
            bool isNeedDelete = CheckForDelete(dbPath, clientInfo);
            GC.Collect();
            if (isNeedDelete)
            {
                logger.Info("Deleting temp db files");
                // Both branches of the comparison yield ApplicationConfig.APPLICATION_NAME, so the
                // same name is passed for any client type.
                TryDeleteTempDbFilesIfExists(string.Compare(clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.Standalone)) == 0 ? ApplicationConfig.APPLICATION_NAME : ApplicationConfig.APPLICATION_NAME, dbPath);
            }
            // Set even when nothing was deleted, so later create calls do not retry the check.
            IsTriedDeleteTempDbFiles = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckForDelete(string path, ClientInfo clientInfo)
        {
            logger.Info("Start Check for delete");

            // Stays false when migration succeeds or fails with a non-SQLite exception; only a
            // SqliteException sets it to true.
            bool result = false;
            LocalDbContext context = null;

            using (context = new LocalDbContext(path, clientInfo.Application))
            {
                try
                {
                    context.Database.Migrate();
                    logger.Info("No need to delete temp files");
                }
                catch (SqliteException s)
                {
                    if (s != null)
                        logger.Error($"SQlite error: {s.ErrorCode}");

                    logger.Info("Need to delete temp files");
                    result = true;
                }
                catch (Exception ex)
                {
                    // Other failures are logged and swallowed, so callers treat them as no need to
                    // delete.
                    logger.Error(ex);
                }
                finally
                {
                    logger.Info("Finished Check for delete");
                }
            }

            return result;
        }

        /// <summary>
        /// Follows the same flow as TryCreateStandaloneDatabase, but seeds the user with the
        /// registered device credentials. After seeding, it clears the offline sync state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool TryCreateOnpremisesOfflineDatabase(string onPremisesOfflinedbPath)
        {
            logger.Info("Start try creating on premises database");

            var container = ContainerLocator.Container;
            var settings = container.Resolve<INCheckSettings>().Settings;
            var clientInfo = container.Resolve<ClientInfo>();

            logger.Info("Check for default db key");
            EncryptUtils.TryCreateDbKey(clientInfo.Application, null);

            logger.Info("Check delete temp db files");
            if (!IsTriedDeleteTempDbFiles)
            {
                TryDeleteTempDbFiles(onPremisesOfflinedbPath, clientInfo);
            }

            ServiceSetting idSetting = null;
            using (var context = new LocalDbContext(onPremisesOfflinedbPath, clientInfo.Application))
            {
                try
                {
                    logger.Info("Migrating offline database");
                    context.Database.Migrate();
                }
                catch (Exception ex)
                {
                    logger.Error($"Migration Error:{ex}");
                    return false;
                }
                idSetting = context.ServiceSettings.FirstOrDefault(x => x.Key == nameof(ServiceSettingKey.DATABASEID));
            }

            if (idSetting == null)
            {
                using (var context = new LocalDbContext(onPremisesOfflinedbPath, clientInfo.Application))
                {
                    try
                    {
                        logger.Info("Migrating offline database");
                        context.Database.Migrate();
                    }
                    catch (Exception ex)
                    {
                        logger.Error($"Migration Error:{ex}");
                        return false;
                    }
                    // Added first here, but all rows are written together by the single
                    // SaveChanges below.
                    context.Add(new ServiceSetting() { Key = ServiceSettingKey.DATABASEID.ToString(), Value = settings.RegistrationInfo.DatabaseId });
                    var oauth = context.Add(new OAuth2User() { UserName = settings.RegistrationInfo.DeviceUsername, Password = settings.RegistrationInfo.DevicePassword });
                    var customer = context.Add(new Customer() { Company = "Default Comapany", Name = "Default", OAuth2User = oauth.Entity }).Entity;
                    context.Add(new Device() { DeviceCode = settings.RegistrationInfo.DeviceInfo.DeviceCode, HardwareId = settings.RegistrationInfo.DeviceInfo.HardwareId, Customer = customer });
                    context.SaveChanges();
                }
                // Runs only after fresh seeding. Every offline sync timestamp goes back to
                // DateTime.MinValue and the last person id to 0, so the new database carries no
                // earlier sync progress.
                settings.LastUpdatedTimeOfflineDatabasePerson = DateTime.MinValue;
                settings.LastUpdatedTimeOfflineDatabaseShift = DateTime.MinValue;
                settings.LastUpdatedTimeOfflineDatabaseRoster = DateTime.MinValue;
                settings.LastUpdatedTimeOfflineDatabaseRosterItem = DateTime.MinValue;
                settings.LastUpdatedTimeOfflineDatabaseUserGroup = DateTime.MinValue;
                settings.LastUpdatedTimeOfflineDatabaseUserGroupMembership = DateTime.MinValue;
                settings.LastUpdatedTimeOfflineDatabasePass = DateTime.MinValue;
                settings.LastUpdatedTimeOfflineDatabaseDevice = DateTime.MinValue;
                settings.LastUpdatedTimeOfflineDatabaseLocationRestrictions = DateTime.MinValue;
                settings.LastUpdatedTimeOfflineDatabaseSettings = DateTime.MinValue;
                settings.LastUpdatedTimeOfflineDatabaseEventLogs = DateTime.MinValue;
                settings.DeviceLastUpdatedTimeOfflineDatabaseToServer = DateTime.MinValue;
                settings.ReSyncLastUpdatedTimeOfflineDatabaseFromServer = DateTime.MinValue;
                settings.LastUpdatedPersonId = 0;
                // The modified object is assigned back through the settings service, not only
                // mutated in place.
                container.Resolve<INCheckSettings>().Settings = settings;
            }
            logger.Info("Finished try creating on premises database");
            return true;
        }

        /// <summary>
        /// Builds the sidecar names from the file name without its extension plus a fixed ".db"
        /// suffix. For example, "C:\data\app.db" gives "C:\data\app.db-wal" and
        /// "C:\data\app.db-shm", and "C:\data\app.sqlite" also gives "app.db-wal".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void TryDeleteTempDbFilesIfExists(string appName, string dbPath)
        {
            logger.Info("Try deleting temp db files");
            try
            {
                string dbName = Path.GetFileNameWithoutExtension(dbPath);
                dbPath = Path.GetDirectoryName(dbPath);
                var walPath = Path.Combine(dbPath, dbName + ".db-wal");
                var shmPath = Path.Combine(dbPath, dbName + ".db-shm");
                // Each delete has its own try, so a failure on the WAL file still lets the SHM
                // file be attempted.
                try
                {
                    if (File.Exists(walPath))
                    {
                        logger.Info("deleting .wal file");
                        File.Delete(walPath);
                    }
                    else
                    {
                        logger.Info("Path cannot be found to delete: " + walPath);
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                }
                try
                {
                    if (File.Exists(shmPath))
                    {
                        logger.Info("deleting .shm file");
                        File.Delete(shmPath);
                    }
                    else
                    {
                        logger.Info("Path cannot be found to delete: " + shmPath);
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                }
            }

            catch (Exception ex)
            {
                // Reached for path errors before either delete starts, such as a null dbPath that
                // makes Path.Combine throw.
                logger.Error(ex);
            }
            logger.Info("Finish deleting temp db files");
        }

        /// <summary>
        /// Returns a three-way result: null when the file is missing, true when a query succeeds
        /// under pwd, and false when it throws. The context is constructed outside the try, so an
        /// exception from the constructor propagates to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool? CanOpen(string dbPath, string pwd)
        {
            if (File.Exists(dbPath))
            {
                using (var context = new LocalDbContext(dbPath, ApplicationConfig.APPLICATION_NAME, pwd))
                {
                    try
                    {
                        // The query forces the connection to open and read, which is where a wrong
                        // key fails.
                        var person = context.People.FirstOrDefault();
                        return true;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsPasswordConfirmed()
        {
            // The comparison ignores case, so "true" also counts; a missing value compares unequal
            // and gives false.
            return "True".Equals(EncryptUtils.ReadRegistryData(EncryptUtils.UserChangedDbPasswordKey), StringComparison.InvariantCultureIgnoreCase);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsDefaultPassword()
        {
            // Decrypts the stored key and compares it, ignoring case, with the fixed default
            // literal.
            return "123456".Equals(EncryptUtils.DecryptString(EncryptUtils.ReadRegistryData(EncryptUtils.DbKey)), StringComparison.InvariantCultureIgnoreCase);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ConfirmPassword()
        {
            // Writes the value that IsPasswordConfirmed compares against.
            EncryptUtils.WriteRegistryData(EncryptUtils.UserChangedDbPasswordKey, "True");
        }

        /// <summary>
        /// Works only from the default key: the file is opened with the fixed default password, so
        /// any other current key ends in false. A null result means the file is missing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool? ChangeDefaultPassword(string dbPath, string newPwd)
        {
            if (File.Exists(dbPath))
                {

                    try
                    {
                        using (var context = new LocalDbContext(dbPath, ApplicationConfig.APPLICATION_NAME, "123456"))
                        {
                            // This read before the rekey proves that the default key opens the
                            // file.
                            var person = context.People.FirstOrDefault();

                            context.Database.ExecuteSqlRaw("PRAGMA rekey='" + (newPwd ?? string.Empty).Replace("'", "''") + "'");

                            // This second read confirms the database is still readable on the same
                            // connection after the rekey.
                            person = context.People.FirstOrDefault();

                            // The key is stored only after both reads succeed, and it receives
                            // newPwd as given, including null.
                            EncryptUtils.TryCreateDbKey(ApplicationConfig.APPLICATION_NAME, newPwd);
                            return true;
                        }
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }

            return null;
        }
    }
}
