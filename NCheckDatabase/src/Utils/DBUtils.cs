/*
 * Creates, seeds and checks the local encrypted SQLite database through LocalDbContext, with
 * settings and client info taken from the Prism container. Both creation methods follow the same
 * path: ensure a database key exists, clear leftover -wal/-shm files once per process if a trial
 * migration hits a SqliteException, migrate, then seed default rows only when no DATABASEID
 * service setting is found. CanOpen and ChangePassword test a password by querying People. The
 * password helpers compare against, or write to, registry values held by EncryptUtils.
 */
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheckDatabase.Properties;
using Prism.Ioc;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using ApplicationConfig = NCheck.Core.Util.URLUtils.ApplicationConfig;
using ClientType = NCheck.Core.Util.URLUtils.ClientType;

namespace NCheckDatabase.Utils
{
    public static class DBUtils
    {
        /// <summary>
        /// One logger serves every static method here.
        /// </summary>
        private static readonly ILogger logger = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Set after the first cleanup attempt whatever its outcome, so later creation calls in the
        /// same process skip the trial migration and the file deletion.
        /// </summary>
        public static bool IsTriedDeleteTempDbFiles = false;

        /// <summary>
        /// Returns false only when a migration throws; errors while seeding or saving are not
        /// caught and reach the caller. The DATABASEID row decides whether seeding runs, so an
        /// already seeded file keeps its data and the call just returns true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool TryCreateStandaloneDatabase(string dbPath)
        {
            logger.Info("Start try creating standalone database");
            // The Prism container must already be set up before this is called, since settings and
            // ClientInfo are resolved from it.
            var containerProvider = ContainerLocator.Container;
            var appsettings = containerProvider.Resolve<INCheckSettings>().Settings;

            var clientInfo = containerProvider.Resolve<ClientInfo>();

            logger.Info($"Check for default db key");
            // The key has to exist before any LocalDbContext is built for this application,
            // because the contexts below and in CheckForDelete open the file with it.
            EncryptUtils.TryCreateDbKey(clientInfo.Application);

            logger.Info("Check delete temp db files");
            if (!IsTriedDeleteTempDbFiles)
                TryDeleteTempDbFiles(dbPath, clientInfo);

            ServiceSetting dbSetting = null;
            using (var ctx = new LocalDbContext(dbPath, clientInfo.Application))
            {
                try
                {
                    logger.Info($"Migrating database");
                    ctx.Database.Migrate();
                }
                catch (Exception ex)
                {
                    logger.Error("Migration Error:" + ex);
                    return false;
                }

                var device = ctx.Devices.FirstOrDefault();
                var row = ctx.ServiceSettings.FirstOrDefault(x => x.Key == ServiceSettingKey.DATABASE_VERSION.ToString());
                dbSetting = ctx.ServiceSettings.FirstOrDefault(x => x.Key == ServiceSettingKey.DATABASEID.ToString());

            }

            // The seed uses a new context and migrates again before adding rows, so it does not
            // reuse the one that was already disposed.
            if (dbSetting == null)
                using (var ctx = new LocalDbContext(dbPath, clientInfo.Application))
                {
                    try
                    {
                        ctx.Database.Migrate();
                    }
                    catch (Exception ex)
                    {
                        logger.Error("Migration Error:" + ex);
                        return false;
                    }

                    //Create admin user
                    var oauth2User = ctx.Add(new OAuth2User
                    {
                        UserName = "admin",
                        Password = PasswordHelper.HashPassword("")
                    });

                    //create customer
                    var customer = ctx.Add(new Customer
                    {
                        Company = "Default Company",
                        Name = "Default Account",
                        OAuth2User = oauth2User.Entity
                    });

                    //create device
                    ctx.Add(new Device()
                    {
                        DeviceCode = appsettings.RegistrationInfo.DeviceInfo.DeviceCode,
                        HardwareId = appsettings.RegistrationInfo.DeviceInfo.HardwareId,
                        Customer = customer.Entity
                    });

                    // Both rows go in the same SaveChanges as the user, customer and device, so
                    // they are committed together. This DATABASEID row is what makes later calls
                    // skip the seed.
                    ctx.Add(new ServiceSetting() { Key = ServiceSettingKey.DATABASEID.ToString(), Value = appsettings.RegistrationInfo.DatabaseId });
                    ctx.Add(new ServiceSetting() { Key = ServiceSettingKey.DATABASE_VERSION.ToString(), Value = appsettings.RegistrationInfo.ServerVersion });

                    ctx.SaveChanges();

                }

            logger.Info("Finished try creating standalone database");
            return true;
        }
        /// <summary>
        /// A trial migration decides whether leftover journal files are deleted, and the flag is
        /// then set so the check is not repeated.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void TryDeleteTempDbFiles(string dbPath, ClientInfo clientInfo)
        {
            logger.Info("Try delete temp db files");
            var deletedTempFile = CheckForDelete(dbPath, clientInfo);
            // Runs a collection between the disposed trial context and the file deletion, before
            // the files are touched.
            GC.Collect();
            if (deletedTempFile)
            {

                logger.Info("Deleting temp db files");
                // Both branches of the comparison give APPLICATION_NAME, so the name passed on
                // does not depend on the client type.
                TryDeleteTempDbFilesIfExists(string.Compare(clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.SURVEILLANCE)) == 0 ? ApplicationConfig.APPLICATION_NAME : ApplicationConfig.APPLICATION_NAME, dbPath);
            }
            IsTriedDeleteTempDbFiles = true;
        }

        /// <summary>
        /// Returns true only when migrating throws a SqliteException. A successful migration, or
        /// any other exception, returns false, so the caller deletes files only after a
        /// SQLite-level failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckForDelete(string path, ClientInfo clientInfo)
        {
            logger.Info("Start Check for delete");
            var needToDeleteTempFiles = false;
            using (var ctx = new LocalDbContext(path, clientInfo.Application))
            {
                try
                {
                    ctx.Database.Migrate();
                    logger.Info("No need to delete temp files");
                    return needToDeleteTempFiles;
                }
                catch (SqliteException ex)
                {
                    // Only the SQLite error code is logged here, not the full exception.
                    if (ex != null)
                        logger.Error("SQlite error: " + ex.ErrorCode);
                    logger.Info("Need to delete temp files");
                    return needToDeleteTempFiles = true;
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                    return needToDeleteTempFiles;
                }
                finally
                {
                    logger.Info("Finished Check for delete");
                }
            }

        }


        /// <summary>
        /// Works like TryCreateStandaloneDatabase, but the seeded login is the registered device
        /// username with its hashed password, and only DATABASEID is written, not DATABASE_VERSION.
        /// It shares the same once-per-process cleanup flag.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool TryCreateOnpremisesOfflineDatabase(string onPremisesOfflinedbPath)
        {
            logger.Info("Start try creating on premises database");
            var containerProvider = ContainerLocator.Container;
            var appsettings = containerProvider.Resolve<INCheckSettings>().Settings;

            var clientInfo = containerProvider.Resolve<ClientInfo>();

            logger.Info($"Check for default db key");
            EncryptUtils.TryCreateDbKey(clientInfo.Application);

            logger.Info("Check delete temp db files");
            if (!IsTriedDeleteTempDbFiles)
                TryDeleteTempDbFiles(onPremisesOfflinedbPath, clientInfo);

            ServiceSetting dbSetting = null;
            using (var ctx = new LocalDbContext(onPremisesOfflinedbPath, clientInfo.Application))
            {
                try
                {
                    logger.Info($"Migrating offline database");
                    ctx.Database.Migrate();
                }
                catch (Exception ex)
                {
                    logger.Error("Migration Error:" + ex);
                    return false;
                }

                dbSetting = ctx.ServiceSettings.FirstOrDefault(x => x.Key == ServiceSettingKey.DATABASEID.ToString());


            }
            // The settings below are reset only when seeding ran; an existing database leaves the
            // offline sync status unchanged.
            if (dbSetting == null)
            {
                using (var ctx = new LocalDbContext(onPremisesOfflinedbPath, clientInfo.Application))
                {
                    try
                    {
                        logger.Info($"Migrating offline database");
                        ctx.Database.Migrate();
                    }
                    catch (Exception ex)
                    {
                        logger.Error("Migration Error:" + ex);
                        return false;
                    }

                    // Added first, but all rows are committed in the one SaveChanges below, so
                    // order within the context does not matter.
                    ctx.Add(new ServiceSetting() { Key = ServiceSettingKey.DATABASEID.ToString(), Value = appsettings.RegistrationInfo.DatabaseId });
                    var oauth2User = ctx.Add(new OAuth2User()
                    {
                        UserName = appsettings.RegistrationInfo.DeviceUsername,
                        Password = PasswordHelper.HashPassword(appsettings.RegistrationInfo.DevicePassword)
                    });

                    var customer = ctx.Add(new Customer()
                    {
                        Company = "Default Comapany",
                        Name = "Default",
                        OAuth2User = oauth2User.Entity
                    }).Entity;

                    ctx.Add(new Device()
                    {
                        DeviceCode = appsettings.RegistrationInfo.DeviceInfo.DeviceCode,
                        HardwareId = appsettings.RegistrationInfo.DeviceInfo.HardwareId,
                        Customer = customer
                    });

                    ctx.SaveChanges();

                }
                // A fresh OfflineSyncStatus goes with the newly created database and is assigned
                // back through the settings service.
                appsettings.OfflineSyncStatus = new OfflineSyncStatus();
                containerProvider.Resolve<INCheckSettings>().Settings = appsettings;
            }
            logger.Info("Finished try creating on premises database");
            return true;
        }



        /// <summary>
        /// appName does not affect which files are targeted. The journal names come from the
        /// database file name with ".db-wal" and ".db-shm" added. For example "C:\data\local.db"
        /// gives "C:\data\local.db-wal" and "C:\data\local.db-shm"; a file "local.sqlite" would
        /// still give "local.db-wal".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void TryDeleteTempDbFilesIfExists(string appName, string dbPath)
        {
            logger.Info("Try deleting temp db files");
            try
            {
                var dbFileNameWithoutExtension = Path.GetFileNameWithoutExtension(dbPath);
                dbPath = Path.GetDirectoryName(dbPath);
                var walPath = Path.Combine(dbPath, dbFileNameWithoutExtension + ".db-wal");
                var shmPath = Path.Combine(dbPath, dbFileNameWithoutExtension + ".db-shm");
                // Each file has its own try, so a failure deleting the -wal file still lets the
                // -shm deletion run.
                try
                {
                    if (File.Exists(walPath))
                    {
                        logger.Info("deleting .wal file");
                        File.Delete(walPath);
                    }
                    else
                        logger.Info("Path cannot be found to delete: " + walPath);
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
                        logger.Info("Path cannot be found to delete: " + shmPath);
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            logger.Info("Finish deleting temp db files");
        }


        /// <summary>
        /// Three outcomes: null when the file does not exist, true when a query on People succeeds
        /// with the given password, and false when opening or querying throws for any reason.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool? CanOpen(string dbPath, string pwd)
        {

            if (File.Exists(dbPath))
            {
                using (var ctx = new LocalDbContext(dbPath, ApplicationConfig.APPLICATION_NAME, pwd))
                {
                    try
                    {
                        // Running a real query makes the password take effect, since creating the
                        // context alone does not read the encrypted file.
                        ctx.People.FirstOrDefault();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// True only when the registry flag written by ConfirmPassword reads "True", compared
        /// case-insensitively; a missing value gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsPasswordConfirmed()
        {
            return bool.TrueString.Equals(EncryptUtils.ReadRegistryData(EncryptUtils.UserChangedDbPasswordKey), StringComparison.InvariantCultureIgnoreCase);
        }
        /// <summary>
        /// Null or empty input gives false at once. Otherwise the input is compared
        /// case-insensitively with the decrypted DbKey registry value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsPassword(string currentPwd = EncryptUtils.DB_DEFAULT_PWD)
        {
            return !string.IsNullOrEmpty(currentPwd) && currentPwd.Equals(EncryptUtils.DecryptString(EncryptUtils.ReadRegistryData(EncryptUtils.DbKey)), StringComparison.InvariantCultureIgnoreCase);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ConfirmPassword()
        {
            EncryptUtils.WriteRegistryData(EncryptUtils.UserChangedDbPasswordKey, bool.TrueString);
        }

        /// <summary>
        /// Returns false when the current password fails the test query, true once the file is
        /// re-keyed and the registry key updated, and null when the file is missing or any later
        /// step throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool? ChangePassword(string dbPath, string newPwd, string currentPwd = EncryptUtils.DB_DEFAULT_PWD)
        {
            logger.Info("Changing database password.");

            if (File.Exists(dbPath))
            {
                try
                {
                    // The context is opened with the current password; the test query just below
                    // confirms it before any change is made.
                    using (var ctx = new LocalDbContext(dbPath, ApplicationConfig.APPLICATION_NAME, currentPwd))
                    {
                        try
                        {
                            //test current password
                            ctx.People.FirstOrDefault();
                        }
                        catch (Exception)
                        {
                            logger.Error("Invalid database current password.");
                            return false;
                        }
                        // SQLCipher's rekey re-encrypts the open file with the new password.
                        // Single quotes are doubled so the value stays inside the SQL string
                        // literal, and braces are doubled as well.
                        ctx.Database.ExecuteSqlRaw($"PRAGMA rekey='{newPwd?.Replace("'", "''").Replace("{", "{{").Replace("}", "}}")}'");
                        //test new password
                        ctx.People.FirstOrDefault();
                        logger.Info("Database password changed");

                        // The registry key is updated only after a query succeeds under the new
                        // password, so it is not changed if the rekey did not take effect.
                        EncryptUtils.TryCreateDbKey(ApplicationConfig.APPLICATION_NAME, newPwd);
                        logger.Info("Registry updated");
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    logger.Error("Database file not found.");
                    return null;
                }
            }
            else
            {
                logger.Error("Database file not found.");
                return null;
            }
        }

    }
}
