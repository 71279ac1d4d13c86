/*
 * Maintains a local SQLite database opened through LocalDbContext at the path
 * DbHelper.GetCurrentDbPath builds from _clientInfo and _Settings. It inserts people by raw SQL,
 * exports them to a JSON file, and adds or removes a person's authentication data. It also creates
 * or edits passes and pass assignments with their id data, lists current assignments, and re-keys
 * the encrypted .db files under the database folder. Public methods check their input, open and
 * use their own context, and report the outcome as an NCheckResponse status code, description and
 * optional value. Errors are logged through _logger.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Data.Sqlite;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using Newtonsoft.Json;
using NCheckDatabase.Utils;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace NCheckDatabase
{
    public partial class NCheckStandaloneAdminService : INCheckAdminService
    {
        /// <summary>
        /// Inserts one row per person with ExecuteSqlRaw; the caller owns the context and its
        /// lifetime. The {0} to {21} placeholders are matched by position to the argument list, so
        /// column and argument orders must change together. Any exception, including one for a
        /// single person, ends the loop and is swallowed after a log entry. Nothing here undoes
        /// rows already inserted.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessSyncPerson(LocalDbContext localDbContext, List<Person> persons)
        {
            try
            {
                // Every inserted row gets the CustomerID of the first customer found, not a value
                // from the person. With no customer row this is null and reading CustomerID
                // throws, which the catch logs.
                var customer = localDbContext.Customers.FirstOrDefault();
                foreach (var person in persons)
                {
                    localDbContext.Database.ExecuteSqlRaw(@"INSERT INTO person (EMail,EmployeeCode,RFIDCode,Barcode,FirstName,LastName,SystemId,CustomerID,IsAdmin,thumbnail,IsDeleted,
                                                                             Blocked,CreatedAt,ModifiedAt,Telephone,Address1,Address2,City,Country,State,ZipCode,SyncStatus)
                                                        VALUES ({0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14},{15},{16},{17},{18},{19},{20},{21})",
                                                                 person.EMail, person.EmployeeCode, person.RFIDCode, person.Barcode, person.FirstName, person.LastName, 
                                                                 person.SystemId, customer.CustomerID, person.IsAdmin, person.thumbnail, person.IsDeleted,
                                                                 person.Blocked, person.CreatedAt, person.ModifiedAt, person.Telephone, person.Address1, person.Address2,
                                                                 person.City, person.Country, person.State, person.ZipCode, person.SyncStatus);
                }
            }catch(Exception ex)
            {
                _logger.Error("Error occurred while syncing person");
            }
        }
        /// <summary>
        /// Writes every row of People as compact JSON to person.json inside the folder logFilePath,
        /// using ByteArrayConverter when serializing. Returns true when the table is empty, without
        /// writing or touching any file. Returns false only after an exception, which is logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SyncPerson(string logFilePath)
        {
            try
            {
                var dbPath = DbHelper.GetCurrentDbPath(_clientInfo, _Settings);
                using (var dbContext = new LocalDbContext(dbPath, _clientInfo.Application))
                {
                    var people = dbContext.People.ToArray();
                    if (people.Length > 0)
                    {
                        string json = JsonConvert.SerializeObject(people, Newtonsoft.Json.Formatting.None, new ByteArrayConverter());
                        // WriteAllText replaces an existing person.json rather than appending to
                        // it.
                        File.WriteAllText(Path.Combine(logFilePath, "person.json"), json);
                    }
                    return true;
                }
            }catch(Exception er)
            {
                _logger.Error(er);
                return false;
            }
        }


        /// <summary>
        /// Adds new authentication data to an existing person and returns the person reloaded with
        /// all of its AuthenticationData. Existing entries are kept, so this appends rather than
        /// replaces. A null list or a personId of zero or less gives INVALID_PARAMETERS. An unknown
        /// id gives USER_NOT_AVAILABLE before anything is added. An empty list still saves and
        /// returns the person.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<Person> UpdateBiometrics(long personId, List<AuthenticationData> authenticationData)
        {
            if (authenticationData == null || personId <= 0)
            {
                return new NCheckResponse<Person>()
                {
                    StatusCode = NCheckResponseStatus.INVALID_PARAMETERS,
                    StatusDescription = "Invalid data"
                };
            }
            var dbPath = DbHelper.GetCurrentDbPath(_clientInfo, _Settings);
            using (var dbContext = new LocalDbContext(dbPath, _clientInfo.Application))
            {
                var person = dbContext.People.FirstOrDefault(x => x.PersonID == personId);
                if (person == null)
                {
                    return new NCheckResponse<Person>()
                    {
                        StatusCode = NCheckResponseStatus.USER_NOT_AVAILABLE,
                        StatusDescription = "person not found"
                    };
                }
                foreach (var authDataItem in authenticationData)
                {
                    // Linking each item to the tracked person lets EF Core set its foreign key
                    // when the item is inserted.
                    authDataItem.Person = person;
                    dbContext.Add(authDataItem);
                }
                dbContext.SaveChanges();
                // The reload brings in the rows just inserted. The context is disposed when the
                // using block ends, so the caller gets a detached person.
                person = dbContext.People.Include("AuthenticationData").FirstOrDefault(x => x.PersonID == personId);
                dbContext.Entry(person).State = EntityState.Unchanged;
                return new NCheckResponse<Person>
                {
                    StatusCode = NCheckResponseStatus.SUCCESS,
                    StatusDescription = "Biometric updated",
                    ReturnValue = person
                };
            }
        }
        /// <summary>
        /// Deletes one authentication data record and returns its owner reloaded with its
        /// AuthenticationData. An unknown id gives INVALID_PARAMETERS with a null value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<Person> DeleteBiometrics(long authenticationDataId)
        {
            var dbPath = DbHelper.GetCurrentDbPath(_clientInfo, _Settings);
            using (var dbContext = new LocalDbContext(dbPath, _clientInfo.Application))
            {
                var dbAuthenticationData = dbContext.AuthenticationData.FirstOrDefault(x => x.AuthenticationDataID == authenticationDataId);
                if (dbAuthenticationData != null)
                {
                    // A record without a SystemId is removed from the table. One that has a
                    // SystemId stays and is only flagged IsDeleted, so it still appears in the
                    // reloaded collection.
                    if (string.IsNullOrEmpty(dbAuthenticationData.SystemId))
                    {
                        dbContext.Remove(dbAuthenticationData);
                    }
                    else
                    {
                        dbAuthenticationData.IsDeleted = true;
                    }
                    dbContext.SaveChanges();
                    // PersonID is read from the in-memory entity, which keeps its value even after
                    // it has been removed and saved.
                    var person = dbContext.People.Include("AuthenticationData").FirstOrDefault(x => x.PersonID == dbAuthenticationData.PersonID);
                    dbContext.Entry(person).State = EntityState.Unchanged;
                    return new NCheckResponse<Person>
                    {
                        StatusCode = NCheckResponseStatus.SUCCESS,
                        StatusDescription = "Biometric deleted",
                        ReturnValue = person
                    };
                }
                return new NCheckResponse<Person>
                {
                    StatusCode = NCheckResponseStatus.INVALID_PARAMETERS,
                    StatusDescription = "Invalid Data",
                    ReturnValue = null
                };
            }
        }

        /// <summary>
        /// Creates a pass when PassId is zero or less, otherwise edits the stored one. The request
        /// fails with INVALID_PARAMETERS if the pass or its PassIdData is null, or any entry's Data
        /// is blank. An empty PassIdData list passes this check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<Pass> UpdatePass(Pass pass)
        {
            if (pass == null || pass.PassIdData == null || pass.PassIdData.Any(x => string.IsNullOrWhiteSpace(x.Data)))
            {
                return new NCheckResponse<Pass>
                {
                    StatusCode = NCheckResponseStatus.INVALID_PARAMETERS,
                    StatusDescription = "Invalid data"
                };
            }
            var dbPath = DbHelper.GetCurrentDbPath(_clientInfo, _Settings);
            using (var dbContext = new LocalDbContext(dbPath, _clientInfo.Application))
            {
                Pass dbPass = null;
                if (pass.PassId > 0)
                {
                    //update
                    dbPass = dbContext.Passes.Include("PassIdData").FirstOrDefault(x => x.PassId == pass.PassId);
                    if (dbPass == null)
                    {
                        return new NCheckResponse<Pass>()
                        {
                            StatusCode = NCheckResponseStatus.PASS_NOT_AVAILABLE,
                            StatusDescription = "Pass not found"
                        };
                    }
                    //remove all
                    dbPass.PassIdData.RemoveAll(x => !pass.PassIdData.Any(y => y.DataId == x.DataId));
                    //add or update
                    foreach (var idDataItem in pass.PassIdData)
                    {
                        //check whether another record already holds the same data
                        if (dbContext.PassIdData.Any(x => idDataItem.Data.Equals(x.Data) && idDataItem.DataId != x.DataId))
                        {
                            return new NCheckResponse<Pass>
                            {
                                StatusCode = NCheckResponseStatus.DUPLICATE_ID_DATA,
                                StatusDescription = "Duplicate id data"
                            };
                        }
                        // An item with a positive DataId that is not in this pass's stored list is
                        // ignored.
                        if (idDataItem.DataId > 0)
                        {
                            //update
                            var pidItem = dbPass.PassIdData.FirstOrDefault(x => x.DataId == idDataItem.DataId);
                            if (pidItem != null)
                            {
                                pidItem.Data = idDataItem.Data;
                            }
                        }
                        else
                        {
                            //add new
                            dbContext.Add(new PassIdData
                            {
                                Data = idDataItem.Data,
                                PassId = dbPass.PassId,
                                PassIdType = idDataItem.PassIdType
                            });
                        }
                    }
                }
                else
                {
                    // The new pass is added with its whole PassIdData graph. The duplicate Data
                    // check is not applied on this path.
                    dbPass = dbContext.Passes.Add(pass).Entity;
                }
                // On the create path dbPass is the incoming object, so these two copies change
                // nothing. On the edit path they are the only pass fields taken from the request.
                dbPass.SystemId = pass.SystemId;
                dbPass.PassCode = pass.PassCode;
                dbContext.SaveChanges();
                // After SaveChanges, EF Core relationship fixup adds rows inserted with this
                // PassId to the tracked dbPass.PassIdData.
                return new NCheckResponse<Pass>
                {
                    StatusCode = NCheckResponseStatus.SUCCESS,
                    StatusDescription = "Pass is updated",
                    ReturnValue = dbPass
                };
            }
        }

        /// <summary>
        /// Creates or edits a pass assignment together with its pass's id data, then returns a
        /// fresh untracked copy. Input needs a positive PersonId, a ValidFrom and a pass with at
        /// least one PassIdData entry; otherwise the result is INVALID_PARAMETERS. A positive
        /// PassAssignmentId that matches no row gives PASS_ASSIGNMENT_NOT_AVAILABLE.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<PassAssignment> UpdatePassAssignment(PassAssignment passAssignment)
        {
            if (passAssignment == null ||
                passAssignment.PersonId <= 0 ||
                passAssignment.ValidFrom == null ||
                (passAssignment.Pass == null ||
                    passAssignment.Pass.PassIdData == null ||
                    passAssignment.Pass.PassIdData.Count == 0))
            {
                return new NCheckResponse<PassAssignment>
                {
                    StatusCode = NCheckResponseStatus.INVALID_PARAMETERS,
                    StatusDescription = "Invalid data"
                };
            }
            var dbPath = DbHelper.GetCurrentDbPath(_clientInfo, _Settings);
            using (var dbContext = new LocalDbContext(dbPath, _clientInfo.Application))
            {
                PassAssignment dbPassAssignment = null;
                if (passAssignment.PassAssignmentId > 0)
                {
                    dbPassAssignment = dbContext.PassAssignments
                                               .Include("Pass.PassIdData")
                                               .FirstOrDefault(x => x.PassAssignmentId == passAssignment.PassAssignmentId);
                    if (dbPassAssignment == null)
                    {
                        return new NCheckResponse<PassAssignment>
                        {
                            StatusCode = NCheckResponseStatus.PASS_ASSIGNMENT_NOT_AVAILABLE,
                            StatusDescription = "Pass Assignment is not found"
                        };
                    }

                    // Stored id data whose DataId is absent from the request is removed from the
                    // pass's collection. The RemoveAll below uses the same rule, and the list only
                    // decides whether it runs.
                    var deletedIdData = dbPassAssignment.Pass.PassIdData.Where(x => !passAssignment.Pass.PassIdData.Any(y => y.DataId == x.DataId)).ToList();
                    if (deletedIdData.Count > 0)
                    {
                        //remove all
                        dbPassAssignment.Pass.PassIdData.RemoveAll(x => !passAssignment.Pass.PassIdData.Any(y => y.DataId == x.DataId));
                    }

                    // Matching entries take both type and data from the request. There is no
                    // duplicate Data check here.
                    foreach (var idDataItem in passAssignment.Pass.PassIdData.Where(x => x.DataId > 0))
                    {
                        var dbdataItem = dbPassAssignment.Pass.PassIdData.FirstOrDefault(x => x.DataId == idDataItem.DataId);
                        if (dbdataItem != null)
                        {
                            dbdataItem.PassIdType = idDataItem.PassIdType;
                            dbdataItem.Data = idDataItem.Data;
                        }
                    }
                    // Entries with DataId zero or less are appended to the tracked collection, so
                    // SaveChanges inserts them under this pass.
                    dbPassAssignment.Pass.PassIdData.AddRange(passAssignment.Pass.PassIdData.Where(x => x.DataId <= 0));

                    // Only SystemId and the validity dates are copied. PersonId and the pass's own
                    // fields from the request are not applied on this path.
                    dbPassAssignment.SystemId = passAssignment.SystemId;
                    dbPassAssignment.ValidFrom = passAssignment.ValidFrom;
                    dbPassAssignment.ValidTo = passAssignment.ValidTo;
                }
                else
                {
                    dbPassAssignment = dbContext.PassAssignments.Add(passAssignment).Entity;
                }
                dbContext.SaveChanges();

                // AsNoTracking returns a new instance read from the database. The saved key
                // identifies it on both the edit and create paths.
                dbPassAssignment = dbContext.PassAssignments.Include("Pass.PassIdData").AsNoTracking()
                                                                     .FirstOrDefault(x => x.PassAssignmentId == dbPassAssignment.PassAssignmentId);
                return new NCheckResponse<PassAssignment>
                {
                    StatusCode = NCheckResponseStatus.SUCCESS,
                    StatusDescription = "Pass assignment is updated",
                    ReturnValue = dbPassAssignment
                };
            }
        }
        /// <summary>
        /// Returns a person's assignments with pass and id data whose ValidTo is empty or later
        /// than the local time now. One ending yesterday is left out. ValidFrom is not checked, so
        /// assignments starting in the future are included. An unknown personId returns an empty
        /// list with SUCCESS.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<List<PassAssignment>> GetPassAssignments(long personId)
        {
            var dbPath = DbHelper.GetCurrentDbPath(_clientInfo, _Settings);
            using (var dbContext = new LocalDbContext(dbPath, _clientInfo.Application))
            {
                NCheckResponse<List<PassAssignment>> response = new NCheckResponse<List<PassAssignment>>();
                response.StatusCode = NCheckResponseStatus.SUCCESS;
                response.ReturnValue = dbContext.PassAssignments.Include("Pass.PassIdData").Where(x => x.PersonId == personId && (x.ValidTo == null || x.ValidTo > DateTime.Now)).ToList();
                response.StatusDescription = "Get pass assignments is successfull";
                return response;
            }
        }

        /// <summary>
        /// Re-encrypts every .db file in the current database's folder and its subfolders from
        /// currentPassword to newPassword. The new key is stored only when all of them succeed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<bool> ChangeDbPassword(string currentPassword, string newPassword)
        {
            try
            {
                var dbPath = DbHelper.GetCurrentDbPath(_clientInfo, _Settings);
                // The context is used only to require that an OAuth2Users row exists.
                LocalDbContext dbContext = new LocalDbContext(dbPath, _clientInfo.Application);
                var user = dbContext.OAuth2Users.FirstOrDefault();

                if (user == null)
                {
                    return new NCheckResponse<bool>()
                    {
                        StatusCode = NCheckResponseStatus.ERROR,
                        ReturnValue = false,
                        StatusDescription = "Error occurred while changing password"
                    };
                }
                else if (String.Compare(EncryptUtils.DecryptString(EncryptUtils.ReadRegistryData(EncryptUtils.DbKey)), currentPassword) != 0)
                {
                    return new NCheckResponse<bool>()
                    {
                        StatusCode = NCheckResponseStatus.INCORRECT_PASSWORD,
                        ReturnValue = false,
                        StatusDescription = "Invalid password"
                    };
                }
                bool isChanged = true;
                var databaseList = Directory.GetFiles(Path.GetDirectoryName(DbHelper.GetCurrentDbPath(_clientInfo, _Settings)), "*.db", SearchOption.AllDirectories).ToList();
                List<string> failedDatabases = new List<string>();
                List<string> changedDatabases = new List<string>();
                void Rekey(string database, string oldKey, string key)
                {
                    using (var connection = new SqliteConnection($"Data Source={database}"))
                    {
                        connection.Open();
                        using (var command = connection.CreateCommand())
                        {
                            command.CommandText = $"SELECT quote($password);";
                            command.Parameters.AddWithValue("$password", oldKey);
                            var result = (string)command.ExecuteScalar();
                            command.CommandText = "PRAGMA key = " + result;
                            command.Parameters.Clear();
                            command.ExecuteNonQuery();
                            // the key must open the database before it is changed
                            command.CommandText = "SELECT count(*) FROM sqlite_master;";
                            command.ExecuteScalar();
                        }
                        using (var command = connection.CreateCommand())
                        {
                            command.CommandText = $"SELECT quote($password1);";
                            command.Parameters.AddWithValue("$password1", key);
                            var result1 = (string)command.ExecuteScalar();
                            command.CommandText = "PRAGMA rekey = " + result1;
                            command.Parameters.Clear();
                            command.ExecuteNonQuery();
                        }
                    }
                }
                // A failure on one file is logged and recorded, and the loop goes on with the
                // remaining files.
                foreach (var database in databaseList)
                {
                    try
                    {
                        Rekey(database, currentPassword, newPassword);
                        changedDatabases.Add(database);
                    }
                    catch (Exception ex)
                    {
                        failedDatabases.Add(database);
                        isChanged = false;
                        _logger.Error("Changing password failed.");
                        continue;
                    }
                }
                // Either every database takes the new key and it is stored, or those changed go back to the stored key.
                if (isChanged)
                    EncryptUtils.TryCreateDbKey(_clientInfo.Application, newPassword);
                else
                    changedDatabases.ForEach(database => Rekey(database, newPassword, currentPassword));
                // The container-registered INCheckSettings gets this service's _Settings.
                IContainerProviderExtensions.Resolve<INCheckSettings>(ContainerLocator.Container).Settings = _Settings;
                StringBuilder builder = new StringBuilder();
                // Failed file names join as " a.db, b.db": each gets a leading space, and a comma
                // follows all but the last.
                for (int i = 0; i < failedDatabases.Count; i++)
                {
                    builder.Append(" " + Path.GetFileName(failedDatabases[i]));
                    if (i != failedDatabases.Count - 1)
                        builder.Append(",");
                }
                // On failure the message lists the files that could not be changed. Files already
                // changed were set back to currentPassword above.
                string message = !isChanged ? $"Password is not changed: it could not be changed for the databases." + builder?.ToString()
                    : "Change password success.";
                return new NCheckResponse<bool>
                {
                    StatusCode = isChanged ? NCheckResponseStatus.SUCCESS : NCheckResponseStatus.ERROR,
                    ReturnValue = isChanged,
                    StatusDescription = message
                };
            }
            catch (Exception ex)
            {
                // Exceptions reach here if thrown before the loop or during the rekey back. In the
                // latter case some files may still hold the new key, which is not stored.
                _logger.Error(ex);
                return new NCheckResponse<bool>
                {
                    StatusCode = NCheckResponseStatus.ERROR,
                    ReturnValue = false,
                    StatusDescription = "Error occurred while changing password"
                };
            }
        }
    }
}
