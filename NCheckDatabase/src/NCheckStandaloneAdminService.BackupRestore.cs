/*
 * Backs up and restores the standalone service's local database. Each backup method opens its own
 * LocalDbContext on the current database path and writes one file into a folder: people as CSV,
 * and event-log pairs and authentication records as JSON. RestoreDatabaseData is the public entry
 * point. It deletes every person together with their authentication, event and unidentified-event
 * rows, plus all service settings, and then reloads people, authentication data, event logs and
 * settings from JSON files in a folder, in that order. Authentication records are reattached to
 * restored people by employee code, so people must be restored first. Most steps catch their own
 * exceptions and report failure as a false result.
 */
using CsvHelper;
using CsvHelper.Configuration;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Neurotec.Biometrics;
using Newtonsoft.Json;
using NCheck.Core.Service;
using NCheck.Core.Model;
using NCheckDatabase.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using NCheck.Core.LoggerUtil;
using System.Runtime.CompilerServices;

namespace NCheckDatabase
{
    public partial class NCheckStandaloneAdminService : INCheckAdminService
    {
        /// <summary>
        /// Writes every Person row to PersonData.csv inside folderPath, overwriting any existing
        /// file. It uses the PersonMap column mapping with a header row and a comma delimiter.
        /// Returns true once the file is written and false on any exception, which is not logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool BackupPersonData(string folderPath)
        {
            try
            {
                using (var ctx = new LocalDbContext(DbHelper.GetCurrentDbPath(this._clientInfo, this._Settings), this._clientInfo.Application))
                {
                    var objectName = "PersonData.csv";
                    // From here on, folderPath holds the full file path rather than the folder.
                    folderPath = System.IO.Path.Combine(folderPath, objectName);
                    // All people are loaded into memory before the writer opens, so the CSV is a
                    // snapshot of the table at this point.
                    var peopleList = ctx.People.ToList();
                    // false means overwrite rather than append; Encoding.UTF8 makes the writer
                    // emit UTF-8 with a byte order mark.
                    using (var writer = new StreamWriter(folderPath, false, Encoding.UTF8))
                    {
                        using (var csvWriter = new CsvWriter(writer))
                        {
                            csvWriter.Configuration.Delimiter = ",";
                            csvWriter.Configuration.RegisterClassMap<PersonMap>();
                            csvWriter.Configuration.HasHeaderRecord = true;
                            csvWriter.WriteRecords(peopleList);
                        }
                    }
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the event logs as pair rows to eventlogpairviews.json in backupPath, the file
        /// RestoreEventLogs reads. When the table is empty, no file is written and the result is
        /// still true. Exceptions are logged and give false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool BackupEventLogs(string backupPath)
        {
            bool status = true;
            try
            {
                using (var ctx = new LocalDbContext(DbHelper.GetCurrentDbPath(this._clientInfo, this._Settings), this._clientInfo.Application))
                {
                    // Every event log is loaded only to count them; the count decides whether the
                    // export runs at all.
                    int eventLogsCount = ctx.EventLogs.ToArray().Count();
                    if (eventLogsCount > 0)
                    {
                        List<EventLogPairView> returnResult = new List<EventLogPairView>();

                        // Rows driven by EventType 0 events come first in the output, followed by
                        // rows driven by EventType 1 events that have no previous event.
                        var checkinCheckoutLogs = this.GetCheckinCheckoutEventLogs();
                        var checkinLogs = this.GetCheckinOnlyEventLogs();

                        returnResult.AddRange(checkinCheckoutLogs);
                        returnResult.AddRange(checkinLogs);

                        // The file is a flat JSON array of EventLogPairView objects, which
                        // RestoreEventLogs deserializes back into the same type.
                        var jsonResult = JsonConvert.SerializeObject(returnResult);
                        System.IO.File.WriteAllText(Path.Combine(backupPath, "eventlogpairviews.json"), jsonResult);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                status = false;
            }
            return status;
        }

        /// <summary>
        /// Builds one EventLogPairView for each EventLogs row with EventType 1 and a null
        /// PreviousEventID whose PersonId matches a person. Because PreviousEventID is null, the
        /// join for an earlier event finds nothing. So checkinId and all check-in columns come back
        /// null, and the event's own time, place and shift fields fill the checkout columns. The
        /// task's systemId is attached when TaskID matches a task and is null otherwise.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<EventLogPairView> GetCheckinOnlyEventLogs()
        {
            LocalDbContext localDb = new LocalDbContext(DbHelper.GetCurrentDbPath(this._clientInfo, this._Settings), this._clientInfo.Application);
            // Read from the innermost level out: filter events and attach the person codes, attach
            // the task systemId, resolve the paired event id, then join back to EventLogs twice to
            // pull each side's columns. Shift and overtime columns come from the EventType 1
            // event.
            var query = @"SELECT BASE.*,
					CIN.EventTime AS checkinTime,
					CIN.EventTimeZone AS checkinTimezone,
					CIN.Latitude AS checkinLatitude,
					CIN.Longitude AS checkinLongitude,
					CIN.Address AS checkinAddress,
					CIN.Description AS checkinDescription, 
                    CIN.FaceMaskConfidence AS checkinFaceMaskConfidence
					
					FROM 
					(SELECT BASE.*,
						COUT.EventTime AS checkoutTime,
						COUT.EventTimeZone AS checkoutTimezone,
						COUT.Latitude AS checkoutLatitude,
						COUT.Longitude AS checkoutLongitude,
						COUT.Address AS checkoutAddress,
						COUT.Description AS checkoutDescription,
                        COUT.FaceMaskConfidence AS checkoutFaceMaskConfidence,
						COUT.JobCode,
						COUT.ShiftStart,
						COUT.ShiftSpanSeconds,
						COUT.WorkHours,
						COUT.IsOtEnabled,
						COUT.OtStart,
						COUT.OtSpanSeconds,
						COUT.IsLimitOT,
						COUT.MaxOT 
						
					FROM 
						(SELECT EVENT.EventLogID AS checkoutId,
							CIN.EventLogID AS checkinId,
							EVENT.taskSystemId,
							EVENT.personSystemId,
							EVENT.personEmployeeCode 
						FROM 
							(SELECT EventLogID,
							PreviousEventID,
							personSystemId,
							personEmployeeCode,
						T.systemId AS taskSystemId 
						
						FROM 
						(SELECT COUT.EventLogID,
						COUT.PreviousEventID,
						COUT.taskId,
						P.systemId AS personSystemId,
						P.employeeCode AS personEmployeeCode
						
					FROM EventLogs COUT 
						INNER JOIN person P ON COUT.PersonId = P.PersonId 
						WHERE COUT.EventType = 1 
						AND COUT.PreviousEventID IS NULL) AS EVENT 
						LEFT JOIN tasks AS T ON EVENT.TaskID = T.TaskID) AS EVENT 
						LEFT JOIN EventLogs CIN ON EVENT.PreviousEventID = CIN.EventLogID)AS BASE 
						LEFT JOIN EventLogs COUT ON BASE.checkoutId = COUT.EventLogID)AS BASE 
						LEFT JOIN EventLogs CIN ON BASE.checkinId = CIN.EventLogID";
            // FromSqlRaw maps result columns by name, so every alias in the query must match a
            // column name that EventLogPairView is mapped to.
            var returnValue = localDb.EventLogPairViews.FromSqlRaw(query).ToList();
            return returnValue;
        }

        /// <summary>
        /// Builds one EventLogPairView for each EventType 0 event whose PersonID matches a person,
        /// pairing it with the event its NextEventID points to. When there is no next event, or it
        /// is not found, checkoutId and the checkout columns are null, so unfinished check-ins
        /// still appear. Shift, job and overtime columns come from the EventType 0 event, whereas
        /// GetCheckinOnlyEventLogs takes them from the EventType 1 event.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<EventLogPairView> GetCheckinCheckoutEventLogs()
        {
            LocalDbContext localDb = new LocalDbContext(DbHelper.GetCurrentDbPath(this._clientInfo, this._Settings), this._clientInfo.Application);
            // Same nesting as the other query, but the pairing is driven by the earlier event's
            // NextEventID instead of the later event's PreviousEventID.
            var query = @"SELECT BASE.*, COUT.EventTime AS checkoutTime,
                   COUT.EventTimeZone AS checkoutTimezone,
                   COUT.Latitude AS checkoutLatitude,
                   COUT.Longitude AS checkoutLongitude,
                   COUT.Address AS checkoutAddress,
                   COUT.Description AS checkoutDescription, 
                   COUT.FaceMaskConfidence AS checkoutFaceMaskConfidence
            FROM
              (SELECT BASE.*,
                      CIN.EventTime AS checkinTime,
                      CIN.EventTimeZone AS checkinTimezone,
                      CIN.Latitude AS checkinLatitude,
                      CIN.Longitude AS checkinLongitude,
                      CIN.Address AS checkinAddress,
                      CIN.Description AS checkinDescription,
                      CIN.FaceMaskConfidence AS checkinFaceMaskConfidence,
                      CIN.JobCode,
                      CIN.ShiftStart,
                      CIN.ShiftSpanSeconds,
                      CIN.WorkHours,
                      CIN.IsOtEnabled,
                      CIN.OtStart,
                      CIN.OtSpanSeconds,
                      CIN.IsLimitOT,
                      CIN.MaxOT 
               FROM
                 (SELECT EVENT.EventLogID AS checkinId,
                         COUT.EventLogID AS checkoutId,
                         EVENT.taskSystemId,
                         EVENT.personSystemId,
                         EVENT.personEmployeeCode
                  FROM
                    (SELECT EventLogID,
                            nextEventId,
                            personSystemId,
                            personEmployeeCode,
                            T.systemId AS taskSystemId 
                     FROM
                       (SELECT CIN.EventLogID,
                               CIN.nextEventId,
                               CIN.taskId,
                               P.systemId AS personSystemId,
                               P.employeeCode AS personEmployeeCode
                        FROM EventLogs CIN 
                        INNER JOIN person P ON CIN.PersonID = P.PersonID
                        WHERE CIN.EventType = 0) AS EVENT
                     LEFT JOIN tasks AS T ON EVENT.TaskID = T.TaskID) AS EVENT
                  LEFT JOIN EventLogs COUT ON EVENT.NextEventID = COUT.EventLogID)AS BASE
               LEFT JOIN EventLogs CIN ON BASE.checkinId = CIN.EventLogID)AS BASE 
            LEFT JOIN EventLogs COUT ON BASE.checkoutId = COUT.EventLogID";
            var returnValue = localDb.EventLogPairViews.FromSqlRaw(query).ToList();
            return returnValue;
        }

        /// <summary>
        /// Serializes every authentication record to authetication.json, loading each record's
        /// Person so the map can carry it. RestoreAuthenticationData reads that exact file name, so
        /// the two spellings must stay the same. With no records, no file is written and the result
        /// is still true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool BackupAuthenticationData(string folderPath)
        {
            try
            {
                using (var ctx = new LocalDbContext(DbHelper.GetCurrentDbPath(this._clientInfo, this._Settings), this._clientInfo.Application))
                {
                    var records = ctx.AuthenticationData.Include(x => x.Person).ToArray();
                    if (records.Length > 0)
                    {
                        IList<AuthenticationDataMap> mapData = new List<AuthenticationDataMap>();
                        foreach (var record in records)
                        {
                            mapData.Add(new AuthenticationDataMap(record));
                        }
                        // The same ByteArrayConverter is passed when RestoreAuthenticationData
                        // reads this file, so byte array fields are written and read the same way.
                        var jsonResult = JsonConvert.SerializeObject(mapData.ToArray(), new ByteArrayConverter());
                        System.IO.File.WriteAllText(Path.Combine(folderPath, "authetication.json"), jsonResult);
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Replaces the database content with the backup found in path. It first wipes people,
        /// their dependent rows and all service settings, then restores people, authentication
        /// data, event logs and settings. A failed restore step is logged and marks the result as
        /// an error, but the later steps still run. An exception during the wipe returns an error
        /// before anything is restored. ReturnValue is false in every response, so callers must
        /// read StatusCode.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<bool> RestoreDatabaseData(string path)
        {
            try
            {
                var restored = true;
                try
                {
                    using (var ctx = new LocalDbContext(DbHelper.GetCurrentDbPath(this._clientInfo, this._Settings), this._clientInfo.Application))
                    {
                        var results = ctx.People.ToList();

                        if (results != null)
                        {
                            foreach (var result in results)
                            {
                                // Rows that reference the person through PersonID are deleted with
                                // raw SQL before the person itself is removed; ExecuteSqlRaw sends
                                // the {0} placeholder as a parameter.
                                ctx.Database.ExecuteSqlRaw("DELETE FROM AuthenticationData WHERE PersonID = {0}", result.PersonID);
                                ctx.Database.ExecuteSqlRaw("DELETE FROM EventLogs WHERE PersonID = {0}", result.PersonID);
                                ctx.Database.ExecuteSqlRaw("DELETE FROM UnidentifiedEventLogs WHERE PersonID = {0}", result.PersonID);
                                ctx.People.Remove(result);
                                // Each person's removal is saved on its own, so a failure midway
                                // leaves the people already processed deleted.
                                ctx.SaveChanges();
                            }
                        }

                        // All service settings are removed so that RestoreSettings adds the
                        // backed-up rows without old ones remaining.
                        var serviceSettings = ctx.ServiceSettings.ToList();
                        ctx.RemoveRange(serviceSettings);
                        ctx.SaveChanges();
                    }

                    // People are restored first because RestoreAuthenticationData matches each
                    // record to a person by employee code.
                    if (!RestorePeople(path))
                    {
                        _logger.Error("Error occurred while restoring person data.");
                        restored = false;
                    }

                    if (!RestoreAuthenticationData(path))
                    {
                        _logger.Error("Error occurred while restoring authentication data.");
                        restored = false;
                    }

                    if (!RestoreEventLogs(path))
                    {
                        _logger.Error("Error occurred while restoring event logs data.");
                        restored = false;
                    }

                    if (!RestoreSettings(path))
                    {
                        _logger.Error("Error occurred while restoring settings.");
                        restored = false;
                    }
                }
                catch (Exception)
                {
                    return new NCheckResponse<bool>
                    {
                        StatusCode = NCheckResponseStatus.ERROR,
                        ReturnValue = false,
                        StatusDescription = "Error occured while restoring."
                    };
                }
                // restored stays true only if all four restore steps returned true.
                return new NCheckResponse<bool>
                {
                    StatusCode = restored ? NCheckResponseStatus.SUCCESS : NCheckResponseStatus.ERROR,
                    ReturnValue = false,
                    StatusDescription = restored ? "Database restored successfully." : "Error occured while restoring."
                };
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return new NCheckResponse<bool>
                {
                    StatusCode = NCheckResponseStatus.ERROR,
                    ReturnValue = false,
                    StatusDescription = "Error occured while restoring."
                };
            }
        }

        /// <summary>
        /// Adds every ServiceSetting from settings.json in folderPath with a single SaveChanges, so
        /// one bad row fails the whole set. A missing file is logged as info and counts as success;
        /// a file that deserializes to null adds nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool RestoreSettings(string folderPath)
        {
            bool status = true;
            try
            {
                using (var ctx = new LocalDbContext(DbHelper.GetCurrentDbPath(this._clientInfo, this._Settings), this._clientInfo.Application))
                {
                    if (File.Exists(Path.Combine(folderPath, "settings.json")))
                    {
                        var records = JsonConvert.DeserializeObject<List<ServiceSetting>>(File.ReadAllText(Path.Combine(folderPath, "settings.json")));
                        if (records != null)
                        {
                            ctx.ServiceSettings.AddRange(records);
                            ctx.SaveChanges();
                        }
                        
                    }
                    else
                    {
                        _logger.Info("No settings found when restoring database");
                    }
                }
            }
            catch (Exception)
            {
                _logger.Error("ex");
                status = false;
            }
            return status;
        }

        /// <summary>
        /// Reads authetication.json from folderPath and restores each record through
        /// RestoreAuthenticationRecord on one shared context. A record that fails is handled and
        /// logged inside that call. So only errors in opening, reading or deserializing the file
        /// make this method return false. A missing file is logged as info and counts as success.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool RestoreAuthenticationData(string folderPath)
        {
            bool status = true;
            try
            {
                using (var ctx = new LocalDbContext(DbHelper.GetCurrentDbPath(this._clientInfo, this._Settings), this._clientInfo.Application))
                {
                    if (File.Exists(Path.Combine(folderPath, "authetication.json")))
                    {
                        var authenticationData = JsonConvert.DeserializeObject<List<AuthenticationDataMap>>(File.ReadAllText(Path.Combine(folderPath, "authetication.json")), new ByteArrayConverter());
                        if (authenticationData != null)
                        {
                            foreach (var authData in authenticationData)
                            {
                                RestoreAuthenticationRecord(ctx, authData);
                            }
                        }
                    }
                    else
                    {
                        _logger.Info("No authentication details found when restoring database");
                    }
                }
            }
            catch (Exception)
            {
                _logger.Error("ex");
                status = false;
            }
            return status;
        }

        /// <summary>
        /// Adds one authentication record linked to the first person with the same employee code,
        /// not to any stored ID. If no person matches, the record is logged and skipped. Saving
        /// after each record keeps one bad record from blocking the rest.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RestoreAuthenticationRecord(LocalDbContext ctx, AuthenticationDataMap authData)
        {
            try
            {
                // A record whose Person is null throws here and is handled by the catch like any
                // other failure.
                var person = ctx.People.Where(x => x.EmployeeCode == authData.Person.EmployeeCode).ToList().FirstOrDefault();
                if (person == null)
                {
                    _logger.Error("Authentication data is ignored since no Person found by employee code: " + authData.Person.EmployeeCode);
                }
                else
                {
                    ctx.AuthenticationData.Add(new AuthenticationData()
                    {
                        Image = authData.Image,
                        IsDeleted = authData.IsDeleted,
                        Modality = authData.Modality,
                        PersonID = person.PersonID,
                        StrData = authData.StrData,
                        SystemId = authData.SystemId,
                        Template = authData.Template
                    });
                }
                ctx.SaveChanges();
            }
            catch (Exception ex)
            {
                // The context is shared across all records, so any entity left Added or Modified
                // after a failed save would be tried again by the next record's SaveChanges.
                // Detaching them confines the failure to this record.
                foreach (var entry in ctx.ChangeTracker.Entries().Where(x => x.State != EntityState.Unchanged).ToList())
                    entry.State = EntityState.Detached;
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Inserts authentication records with raw SQL, looking up each person by employee code to
        /// get the PersonID, and sets Status to 3 on every row. ExecuteSqlRaw sends the {n}
        /// placeholders as parameters. Any exception, including a record with no matching person,
        /// is logged and ends the loop, so later records are not inserted.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InsertAuthDataRecords(LocalDbContext ctx, List<AuthenticationDataMap> list)
        {
            try
            {
                foreach (var record in list)
                {
                    var person = ctx.People.Where(x => x.EmployeeCode == record.Person.EmployeeCode).ToList().FirstOrDefault();
                    ctx.Database.ExecuteSqlRaw(@"INSERT INTO AuthenticationData (SystemId,PersonID,StrData,Modality,Image,Template,IsDeleted,Status)
                                                    VALUES ({0},{1},{2},{3},{4},{5},{6},{7})",
                        record.SystemId, person.PersonID,record.StrData,record.Modality, record.Image, record.Template, record.IsDeleted, 3);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Reads eventlogpairviews.json from backupPath, the file BackupEventLogs writes, and
        /// passes the pair rows to SaveOEBulk with a fresh context. A missing file is logged as
        /// info and counts as success. Any exception gives false without being logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool RestoreEventLogs(string backupPath)
        {
            bool status = true;
            try
            {
                var shift = this._Settings.DefaultShift;

                if (shift.OTStart != null)
                {
                    DateTime otStart = DateTime.Now;
                    otStart.AddSeconds(shift.OTStart.Value);
                }
                using (var ctx = new LocalDbContext(DbHelper.GetCurrentDbPath(this._clientInfo, this._Settings), this._clientInfo.Application))
                {
                    if (File.Exists(Path.Combine(backupPath, "eventlogpairviews.json")))
                    {
                        var result = JsonConvert.DeserializeObject<List<EventLogPairView>>(File.ReadAllText(Path.Combine(backupPath, "eventlogpairviews.json")));
                        SaveOEBulk(ctx, result);
                    }
                    else
                    {
                        _logger.Info("No event logs found when restoring database");
                    }
                }
            }
            catch (Exception)
            {
                status = false;
            }
            return status;
        }

        /// <summary>
        /// Reads person.json from folderPath and restores each entry through RestorePersonData,
        /// assigning every person to the first Customer row. If there is no customer, nothing is
        /// restored and the method still returns true. A missing file is logged as info and also
        /// counts as success. Failures for individual people are handled inside RestorePersonData
        /// and do not change the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool RestorePeople(string folderPath)
        {
            bool status = true;
            try
            {
                using (var ctx = new LocalDbContext(DbHelper.GetCurrentDbPath(this._clientInfo, this._Settings), this._clientInfo.Application))
                {
                    if (File.Exists(Path.Combine(folderPath, "person.json")))
                    {
                        var personData = JsonConvert.DeserializeObject<List<Person>>(File.ReadAllText(Path.Combine(folderPath, "person.json")), new ByteArrayConverter());
                        if (personData != null)
                        {
                            // FirstOrDefault without an ordering takes whichever customer row the
                            // database returns first.
                            var customer = ctx.Customers.FirstOrDefault();
                            if (customer != null)
                            {
                                foreach (var person in personData)
                                {
                                    RestorePersonData(ctx, person, customer);
                                }
                            }
                        }
                    }
                    else
                    {
                        _logger.Info("No person details found when restoring database");
                    }
                }
            }
            catch (Exception)
            {
                _logger.Error("ex");
                status = false;
            }
            return status;
        }

        /// <summary>
        /// Inserts or updates one person keyed by employee code, copying the backup fields and
        /// setting CustomerID to the given customer. RestoreDatabaseData deletes all people first,
        /// so the update branch is reached when person.json repeats an employee code. For example,
        /// with two entries for code E1, the first is added and saved, and the second finds that
        /// row and overwrites its fields.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RestorePersonData(LocalDbContext ctx, Person person, Customer customer)
        {
            try
            {
                var p = ctx.People.Where(x => x.EmployeeCode == person.EmployeeCode).ToList().FirstOrDefault();
                if (p == null)
                {
                    // The backup's PersonID is not copied; other restored data finds this person
                    // by employee code.
                    ctx.People.Add(new Person()
                    {
                        FirstName = person.FirstName,
                        LastName = person.LastName,
                        CustomerID = customer.CustomerID,
                        EmployeeCode = person.EmployeeCode,
                        thumbnail = person.thumbnail,
                        EMail = person.EMail,
                        Telephone = person.Telephone,
                        Address1 = person.Address1,
                        Address2 = person.Address2,
                        City = person.City,
                        Country = person.Country,
                        State = person.State,
                        ZipCode = person.ZipCode,
                        SystemId = person.SystemId,
                        CreatedAt = person.CreatedAt,
                        ModifiedAt = person.ModifiedAt,
                        RFIDCode = person.RFIDCode,
                        Barcode = person.Barcode,
                        SyncStatus = person.SyncStatus
                    });
                }
                else
                {
                    // On update, CreatedAt is kept from the existing row while ModifiedAt is taken
                    // from the backup.
                    p.FirstName = person.FirstName;
                    p.LastName = person.LastName;
                    p.CustomerID = customer.CustomerID;
                    p.EmployeeCode = person.EmployeeCode;
                    p.thumbnail = person.thumbnail;
                    p.EMail = person.EMail;
                    p.Telephone = person.Telephone;
                    p.Address1 = person.Address1;
                    p.Address2 = person.Address2;
                    p.City = person.City;
                    p.Country = person.Country;
                    p.State = person.State;
                    p.ZipCode = person.ZipCode;
                    p.SystemId = person.SystemId;
                    p.RFIDCode = person.RFIDCode;
                    p.Barcode = person.Barcode;
                    p.ModifiedAt = person.ModifiedAt;
                    p.SyncStatus = person.SyncStatus;
                }
                ctx.SaveChanges();
            }
            catch (Exception)
            {
                // Pending changes are detached so a failed person is not saved again by the next
                // call on the shared context; the log identifies the person only by employee code.
                foreach (var entry in ctx.ChangeTracker.Entries().Where(x => x.State != EntityState.Unchanged).ToList())
                    entry.State = EntityState.Detached;
                _logger.Error("Error occurred while restoring person - Employee code " + person.EmployeeCode);
            }
        }
    }
}
