/*
 * Moves data from an SQLite database file in an older layout into the current local database,
 * using JSON files as the hand-off. Three export methods each open their own connection to the
 * given file and read one kind of data: users, identification records, or check-in events paired
 * with their check-outs. Each appends its rows to a caller-supplied list and writes person.json,
 * authetication.json or eventlogpairviews.json into a folder. The auth-data and timestamp exports
 * match rows against a Person list keyed by userid, which is how ExportPersonTable fills PersonID,
 * and they drop rows with no match. Import reads the three files back in one transaction after
 * deleting every existing person, and rolls everything back if any step fails.
 */
using BCrypt.Net;
using CsvHelper;
using CsvHelper.Configuration;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheckDatabase.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace NCheckDatabase
{
    public partial class NCheckStandaloneAdminService : INCheckAdminService
    {
        public NCheckResponse<DeviceReportSummary> GetWorkedHourSummary(int timezone = 0)
        {
            _logger.Error("Not implemented: GetWorkedHourSummary");
            return new NCheckResponse<DeviceReportSummary>()
            {
                ReturnValue = null,
                StatusCode = NCheckResponseStatus.ERROR,
                StatusDescription = "Not implemented."
            };
        }

        /// <summary>
        /// Reads each check-in event and its paired check-out from the SQLite file at dbPath. Each
        /// row becomes an EventLogPairView appended to globalList, and the list is written to
        /// eventlogpairviews.json in destinationFolder. Returns SUCCESS, returns ERROR if any
        /// single row failed to convert, or returns a code derived from a SqliteException.
        /// </summary>
        private ClientResponseCode InternalExportTimeStamps(string dbPath, string destinationFolder, ref List<EventLogPairView> globalList, List<Person> personList)
        {
            SqliteConnection destinationConnection = null;
            ClientResponseCode result = ClientResponseCode.SUCCESS;
            try
            {
                string destConnectionString = "Data Source=" + dbPath + ";";
                destinationConnection = new SqliteConnection(destConnectionString);

                // If the file can't be opened, a SqliteException is thrown here, and the catch
                // below maps its code.
                destinationConnection.Open();

                using (var command = destinationConnection.CreateCommand())
                {
                            // The innermost query picks non-deleted eventlog rows with eventid 1
                            // belonging to users with customerid 1. It left-joins task, then
                            // left-joins the row whose eventlogid equals nextindex as the
                            // check-out. The two outer levels join eventlog again by those ids to
                            // add the check-in and check-out columns. When no check-out matches,
                            // every checkout column is NULL, and otspanseconds is NULL when either
                            // overtime column is NULL.
                            command.CommandText = @"SELECT
                                               BASE.*,
                                               COUT.timestamp AS checkouttime,
                                               COUT.lat AS checkoutlatitude,
                                               COUT.lon AS checkoutlongitude,
                                               COUT.address AS checkoutaddress,
                                               COUT.description AS checkoutdescription 
                                            FROM
                                               (
                                                  SELECT
                                                     BASE.*,
                                                     CIN.timestamp AS checkintime,
                                                     CIN.lat AS checkinlatitude,
                                                     CIN.lon AS checkinlongitude,
                                                     CIN.address AS checkinaddress,
                                                     CIN.description AS checkindescription,
                                                     CIN.taskstart,
                                                     CIN.taskspanseconds,
                                                     CIN.worktimeseconds,
                                                     CIN.otsartseconds,
                                                     (
                                                        CIN.otendseconds - CIN.otsartseconds 
                                                     )
                                                     as otspanseconds 
                                                  FROM
                                                     (
                                                        SELECT
                                                           EVENT.eventlogid AS checkinid,
                                                           COUT.eventlogid AS checkoutid,
                                                           EVENT.taskid,
                                                           EVENT.userid 
                                                        FROM
                                                           (
                                                              SELECT
                                                                 eventlogid,
                                                                 nextindex,
                                                                 userid,
                                                                 T.taskid 
                                                              FROM
                                                                 (
                                                                    SELECT
                                                                       CIN.eventlogid,
                                                                       CIN.nextindex,
                                                                       CIN.taskid,
                                                                       P.userid 
                                                                    FROM
                                                                       eventlog CIN 
                                                                       INNER JOIN
                                                                          user P 
                                                                          ON CIN.userid = P.userid 
                                                                    WHERE
                                                                       CIN.eventid = 1 
                                                                       AND P.customerid = 1 
                                                                       And CIN.isdeleted = 0 
                                                                 )
                                                                 AS EVENT 
                                                                 LEFT JOIN
                                                                    task AS T 
                                                                    ON EVENT.taskid = T.taskid 
                                                           )
                                                           AS EVENT 
                                                           LEFT JOIN
                                                              eventlog COUT 
                                                              ON EVENT.nextindex = COUT.eventlogid 
                                                     )
                                                     AS BASE 
                                                     LEFT JOIN
                                                        eventlog CIN 
                                                        ON BASE.checkinid = CIN.eventlogid 
                                               )
                                               AS BASE 
                                               LEFT JOIN
                                                  eventlog COUT 
                                                  ON BASE.checkoutid = COUT.eventlogid";

                    command.Parameters.Clear();

                    var reader = command.ExecuteReader();

                    while (reader.Read())
                    {
                        try
                        {
                            // userid is the key matched against Person.PersonID; ExportPersonTable
                            // fills PersonID from the same column.
                            long pID = reader.GetInt64(reader.GetOrdinal("userid"));

                            // This is a linear search for each row, so the cost grows with rows
                            // times people. A row with no matching person is logged and skipped,
                            // and result is left unchanged.
                            Person person = personList.Where(x => x.PersonID == pID).FirstOrDefault();
                            if (person == null)
                            {
                                _logger.Error("No for person for id: " + pID.ToString());
                                continue;
                            }

                            EventLogPairView pairView = new EventLogPairView();

                            // The check-in time goes through ToUniversalTime, then ISO 8601
                            // round-trip text, then Parse with RoundtripKind, which yields a
                            // DateTime of kind Utc. ToUniversalTime treats a value of kind
                            // Unspecified as local time. A NULL column stays null.
                            string checkinTime = reader.IsDBNull(reader.GetOrdinal("checkintime")) ? null : reader.GetDateTime(reader.GetOrdinal("checkintime")).ToUniversalTime().ToString("o", CultureInfo.InvariantCulture);
                            pairView.CheckinTime = checkinTime == null ? (DateTime?)null : DateTime.Parse(checkinTime, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);

                            string checkoutTime = reader.IsDBNull(reader.GetOrdinal("checkouttime")) ? null : reader.GetDateTime(reader.GetOrdinal("checkouttime")).ToUniversalTime().ToString("o", CultureInfo.InvariantCulture);
                            pairView.CheckoutTime = checkoutTime == null ? (DateTime?)null : DateTime.Parse(checkoutTime, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);

                            // Unlike the check-in and check-out times, the shift start is not
                            // converted to UTC; the round-trip text keeps whatever kind the reader
                            // returned.
                            string shiftStart = reader.IsDBNull(reader.GetOrdinal("taskstart")) ? null : reader.GetDateTime(reader.GetOrdinal("taskstart")).ToString("o", CultureInfo.InvariantCulture);
                            pairView.ShiftStart = shiftStart == null ? (DateTime?)null : DateTime.Parse(shiftStart, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);

                            // The value is the machine's current UTC offset in whole seconds; for
                            // example, UTC+02:00 gives 7200. It is taken once per row at export
                            // time rather than from the event's own date, and the same value is
                            // stored for both check-in and check-out.
                            long milliseconds = (long)System.TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalSeconds;

                            pairView.CheckinTimezone = milliseconds;
                            pairView.CheckoutTimezone = milliseconds;

                            // Coordinates, address and description are read as strings, and NULL
                            // columns become null properties.
                            pairView.CheckinLatitude = reader.IsDBNull(reader.GetOrdinal("checkinlatitude")) ? null : reader.GetString(reader.GetOrdinal("checkinlatitude"));

                            pairView.CheckinLongitude = reader.IsDBNull(reader.GetOrdinal("checkinlongitude")) ? null : reader.GetString(reader.GetOrdinal("checkinlongitude"));
                            pairView.CheckinAddress = reader.IsDBNull(reader.GetOrdinal("checkinaddress")) ? null : reader.GetString(reader.GetOrdinal("checkinaddress"));
                            pairView.CheckinDescription = reader.IsDBNull(reader.GetOrdinal("checkindescription")) ? null : reader.GetString(reader.GetOrdinal("checkindescription"));

                            pairView.CheckoutLatitude = reader.IsDBNull(reader.GetOrdinal("checkoutlatitude")) ? null : reader.GetString(reader.GetOrdinal("checkoutlatitude"));
                            pairView.CheckoutLongitude = reader.IsDBNull(reader.GetOrdinal("checkoutlongitude")) ? null : reader.GetString(reader.GetOrdinal("checkoutlongitude"));
                            pairView.CheckoutAddress = reader.IsDBNull(reader.GetOrdinal("checkoutaddress")) ? null : reader.GetString(reader.GetOrdinal("checkoutaddress"));
                            pairView.CheckoutDescription = reader.IsDBNull(reader.GetOrdinal("checkoutdescription")) ? null : reader.GetString(reader.GetOrdinal("checkoutdescription"));


                            // A NULL shift span becomes 0, while NULL work time and overtime span
                            // stay null. A consumer can therefore tell a missing value from zero
                            // only for the last two.
                            pairView.ShiftSpanSeconds = reader.IsDBNull(reader.GetOrdinal("taskspanseconds")) ? 0 : reader.GetInt64(reader.GetOrdinal("taskspanseconds"));
                            pairView.WorkHours = reader.IsDBNull(reader.GetOrdinal("worktimeseconds")) ? (long?)null : reader.GetInt64(reader.GetOrdinal("worktimeseconds"));
                            pairView.OtSpanSeconds = reader.IsDBNull(reader.GetOrdinal("otspanseconds")) ? (long?)null : reader.GetInt64(reader.GetOrdinal("otspanseconds"));

                            // Only the employee code is taken from the matched person.
                            pairView.PersonEmployeeCode = person.EmployeeCode;

                            globalList.Add(pairView);
                        }
                        catch (Exception e)
                        {
                            // A failure in one row marks the whole export as ERROR, but the loop
                            // goes on, so the file below is still written with every row that
                            // converted.
                            _logger.Error(e);
                            result = ClientResponseCode.ERROR;
                        }
                    }

                    // The whole ref list is serialized, including entries it held before this
                    // call. The file is written even when the list is empty, and an existing file
                    // is overwritten.
                    var json = JsonConvert.SerializeObject(globalList.ToArray());
                    System.IO.File.WriteAllText(System.IO.Path.Combine(destinationFolder, "eventlogpairviews.json"),json);
                }
            }
            catch (SqliteException sqlitEx)
            {
                _logger.Error(sqlitEx);
                // The numeric SQLite error code chooses the response, and any code not listed
                // falls to ERROR. The same mapping is repeated in each export method.
                if (sqlitEx.SqliteErrorCode == 5)
                {
                    result = ClientResponseCode.DATABASE_IN_USED;
                }
                else if (sqlitEx.SqliteErrorCode == 6)
                {
                    result = ClientResponseCode.DATABASE_LOCKED;
                }
                else if (sqlitEx.SqliteErrorCode == 11)
                {
                    result = ClientResponseCode.DATABASE_CORRUPTED;
                }
                else if (sqlitEx.SqliteErrorCode == 26)
                {
                    result = ClientResponseCode.DATABASE_NOT_FOUND;
                }
                else if (sqlitEx.SqliteErrorCode == 787)
                {
                    result = ClientResponseCode.DATABASE_WRITE_ERROR;
                }
                else
                {
                    result = ClientResponseCode.ERROR;
                }
            }
            catch (Exception e)
            {
                result = ClientResponseCode.ERROR;
                _logger.Error(e);
            }
            finally
            {
                destinationConnection.Close();
                destinationConnection.Dispose();
            }

            return result;
        }

        /// <summary>
        /// Reads identification records of types 1, 2 and 3 together with their owners and appends
        /// them to globalList as AuthenticationData. It attaches the matching Person and writes the
        /// matched records to authetication.json, spelled the same way Import reads it.
        /// </summary>
        private ClientResponseCode InternalExportAuthData(string dbPath, string destinationFolder, ref List<AuthenticationData> globalList, List<Person> personList)
        {
            SqliteConnection destinationConnection = null;
            ClientResponseCode result = ClientResponseCode.SUCCESS;
            try
            {
                string destConnectionString = "Data Source=" + dbPath + ";";
                destinationConnection = new SqliteConnection(destConnectionString);

                destinationConnection.Open();

                using (var command = destinationConnection.CreateCommand())
                {
                            // employeecode falls back to loginname when stringfield1 is NULL or
                            // empty; for example, stringfield1 '' and loginname 'abc' give 'abc'.
                            // Only ordinals 0 to 4 are read below, so firstname, lastname and
                            // employeecode go unused here.
                            command.CommandText = @"SELECT
                                               a.identificationrecordid dataid,
                                               a.identificationtype modality,
                                               a.identificationvalue as rawdata,
                                               a.image as templatedata,
                                               b.userid as personid,
                                               b.firstname,
                                               b.lastname,
                                               CASE
                                                  WHEN
                                                     b.stringfield1 IS NULL 
                                                     OR b.stringfield1 = '' 
                                                  THEN
                                                     b.loginname 
                                                  ELSE
                                                     b.stringfield1 
                                               END as employeecode 
                                            FROM
                                               identificationrecord a 
                                               INNER JOIN
                                                  user b 
                                                  on a.userid = b.userid 
                                            WHERE
                                               a.identificationtype in
                                               (
                                                  1,
                                                  2,
                                                  3
                                               )";

                    command.Parameters.Clear();

                    var reader = command.ExecuteReader();

                    while (reader.Read())
                    {
                        // Fields are read by position, so identificationvalue (ordinal 2) becomes
                        // Template and image (ordinal 3) becomes Image, whatever the aliases say.
                        // Unlike the timestamp export, there is no per-row catch, so one bad row
                        // aborts the export with ERROR before any file is written.
                        globalList.Add(new AuthenticationData()
                        {
                            AuthenticationDataID = reader.GetInt32(0),
                            Modality = ConvertBiometricType(reader.GetInt32(1)),
                            Template = reader.IsDBNull(2) ? null : (byte[])reader.GetValue(2),
                            Image = reader.IsDBNull(3) ? null : (byte[])reader.GetValue(3),
                            PersonID = reader.GetInt32(4),
                        });
                    }

                    IList<AuthenticationDataMap> mapList = new List<AuthenticationDataMap>();

                    // The loop walks the whole ref list, so entries added by earlier calls are
                    // matched and written again. Records whose person isn't in personList stay in
                    // globalList but get no map entry and are not exported.
                    foreach (AuthenticationData data in globalList)
                    {
                        Person person = personList.Where(x => x.PersonID == data.PersonID).FirstOrDefault();
                        if (person != null)
                        {
                            data.Person = person;
                            mapList.Add(new AuthenticationDataMap(data));
                        }
                    }

                    var authenticationdataArray = mapList.ToArray();

                    // No file is written when nothing matched, and Import then fails to read
                    // authetication.json and rolls back.
                    if (authenticationdataArray.Length > 0)
                    {
                        // ByteArrayConverter is used here and again in Import, so the byte arrays
                        // are written and read with the same converter.
                        var json = JsonConvert.SerializeObject(authenticationdataArray, new ByteArrayConverter());
                        System.IO.File.WriteAllText(System.IO.Path.Combine(destinationFolder, "authetication.json"), json);
                    }
                }
            }
            catch (SqliteException sqlitEx)
            {
                _logger.Error(sqlitEx);
                if (sqlitEx.SqliteErrorCode == 5)
                {
                    result = ClientResponseCode.DATABASE_IN_USED;
                }
                else if (sqlitEx.SqliteErrorCode == 6)
                {
                    result = ClientResponseCode.DATABASE_LOCKED;
                }
                else if (sqlitEx.SqliteErrorCode == 11)
                {
                    result = ClientResponseCode.DATABASE_CORRUPTED;
                }
                else if (sqlitEx.SqliteErrorCode == 26)
                {
                    result = ClientResponseCode.DATABASE_NOT_FOUND;
                }
                else if (sqlitEx.SqliteErrorCode == 787)
                {
                    result = ClientResponseCode.DATABASE_WRITE_ERROR;
                }
                else
                {
                    result = ClientResponseCode.ERROR;
                }
            }
            catch (Exception e)
            {
                result = ClientResponseCode.ERROR;
                _logger.Error(e);
            }
            finally
            {
                destinationConnection.Close();
                destinationConnection.Dispose();
            }

            return result;
        }

        /// <summary>
        /// Maps the identificationtype code to BiometricType: 1 is finger, 2 is face and 3 is iris.
        /// Any other value, such as 0 or 4, falls back to FACE.
        /// </summary>
        private BiometricType ConvertBiometricType(int type)
        {
            BiometricType response = BiometricType.FACE;
            switch (type)
            {
                case 1:
                    response = BiometricType.FINGER;
                    break;
                case 2:
                    response = BiometricType.FACE;
                    break;
                case 3:
                    response = BiometricType.IRIS;
                    break;
            }
            return response;
        }
        /// <summary>
        /// Replaces all people in the current local database with the contents of person.json,
        /// authetication.json and eventlogpairviews.json from sourcePath, all inside one
        /// transaction. Returns SUCCESS only after the commit; any failure returns ERROR with the
        /// transaction rolled back.
        /// </summary>
        private ClientResponseCode Import(string sourcePath)
        {
            try
            {
                using (var context = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application, null))
                {
                    using (var transaction = context.Database.BeginTransaction())
                    {
                        // For each person, the auth data, event logs and unidentified event logs
                        // are removed with parameterized raw SQL before the person itself is
                        // removed. SaveChanges runs once per person. All of this stays inside the
                        // transaction, so a rollback restores the deleted rows.
                        var personList = context.People.ToList();
                        if(personList != null)
                        {
                            foreach(Person person in personList)
                            {
                                context.Database.ExecuteSqlRaw("DELETE FROM AuthenticationData WHERE PersonID = {0}", person.PersonID);
                                context.Database.ExecuteSqlRaw("DELETE FROM EventLogs WHERE PersonID = {0}", person.PersonID);
                                context.Database.ExecuteSqlRaw("DELETE FROM UnidentifiedEventLogs WHERE PersonID = {0}", person.PersonID);
                                context.People.Remove(person);
                                context.SaveChanges();
                            } 
                        }

                        context.SaveChanges();

                        try
                        {
                            // ReadAllText throws if the file is missing, which rolls back
                            // everything, the deletions included. If no Customer row exists, the
                            // people are not inserted, yet the deletions still commit unless a
                            // later step fails.
                            var tmpPersonList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Person>>(System.IO.File.ReadAllText(System.IO.Path.Combine(sourcePath, "person.json")),new ByteArrayConverter());
                            var localCustomer = context.Customers.FirstOrDefault();
                            if(tmpPersonList !=null && localCustomer != null)
                            {
                                ProcessSyncPerson(context, tmpPersonList);
                            }
                        }
                        catch (Exception)
                        {
                            // This catch and the two like it roll back and return without logging,
                            // so the cause of a failed step is not recorded.
                            transaction.Rollback();
                            return ClientResponseCode.ERROR;
                        }

                        try
                        {
                            // Auth data is imported after people, since each map entry carries its
                            // person. The same local-customer check applies here.
                            var tmpAuthenticationdataList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<AuthenticationDataMap>>(System.IO.File.ReadAllText(System.IO.Path.Combine(sourcePath, "authetication.json")), new ByteArrayConverter());
                            var localCustomer = context.Customers.FirstOrDefault();
                            if (tmpAuthenticationdataList != null && localCustomer != null)
                            {
                                InsertAuthDataRecords(context, tmpAuthenticationdataList);
                            }
                        }
                        catch (Exception)
                        {
                            transaction.Rollback();
                            return ClientResponseCode.ERROR;
                        }

                        try
                        {
                            // Event pairs are deserialized without ByteArrayConverter and saved
                            // without the customer check, and a null list skips the step.
                            var tmpAuthenticationdataList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<EventLogPairView>>(System.IO.File.ReadAllText(System.IO.Path.Combine(sourcePath, "eventlogpairviews.json")));
                            if (tmpAuthenticationdataList != null)
                            {
                                SaveOEBulk(context, tmpAuthenticationdataList);
                            }
                        }
                        catch (Exception)
                        {
                            transaction.Rollback();
                            return ClientResponseCode.ERROR;
                        }
                        // The commit runs only after all three import steps have succeeded.
                        transaction.Commit();
                        return ClientResponseCode.SUCCESS;
                    }
                }

            }
            catch (Exception e)
            {
                // Errors from creating the context, starting the transaction, the deletions or the
                // commit land here. The transaction is then disposed uncommitted, and EF Core
                // rolls it back.
                _logger.Error(e);
                return ClientResponseCode.ERROR;
            }
        }

        /// <summary>
        /// Reads users from the SQLite file at dbPath into Person objects appended to globalList,
        /// and writes the list to person.json when it is not empty. The PersonID set here is the
        /// key the other two exports match against.
        /// </summary>
        private ClientResponseCode ExportPersonTable(string dbPath, string destinationFolder, ref List<Person> globalList)
        {

            SqliteConnection destinationConnection = null;
            ClientResponseCode result = ClientResponseCode.SUCCESS;
            try
            {
                string destConnectionString = "Data Source=" + dbPath + ";";
                destinationConnection = new SqliteConnection(destConnectionString);

                destinationConnection.Open();

                using (var command = destinationConnection.CreateCommand())
                {
                            // Excludes userid 1 and rows whose employeecode matches '%_DELETED%'.
                            // In LIKE, _ matches any single character and ASCII matching is
                            // case-insensitive, so 'A1_DELETED' and 'xdeleted' are dropped but
                            // 'DELETED' alone is kept. Rows are ordered by userid.
                            command.CommandText = @"SELECT
                                                u.userid as personid,
                                                firstname,
                                                lastname,
                                                email,
                                                CASE
                                                  WHEN
                                                       u.stringfield1 IS NULL 
                                                       OR u.stringfield1 = '' 
                                                   THEN
                                                       u.loginname 
                                                   ELSE
                                                       u.stringfield1 
                                                END
                                                   as employeecode, photo 
                                                FROM
                                                   user u 
                                                WHERE
                                                   u.userid != 1 AND employeecode NOT LIKE '%_DELETED%' order by u.userid";
                    command.Parameters.Clear();

                    var reader = command.ExecuteReader();

                    while (reader.Read())
                    {
                        // FirstName, LastName and EmployeeCode are read without a NULL check, so a
                        // NULL in any of them throws. The loop then ends through the outer catch
                        // with ERROR and no file written. CreatedAt and ModifiedAt get the export
                        // time, not values from the source.
                        globalList.Add(new Person()
                        {
                            PersonID = reader.GetInt32(0),
                            FirstName = reader.GetString(1),
                            LastName = reader.GetString(2),
                            EMail = reader.IsDBNull(3) ? null : reader.GetString(3),
                            EmployeeCode = reader.GetString(4),
                            thumbnail = reader.IsDBNull(5) ? null : (byte[])reader.GetValue(5),
                            CreatedAt = DateTime.UtcNow,
                            ModifiedAt = DateTime.UtcNow,
                        });
                    }

                    // The whole ref list is written, including entries from earlier calls. When
                    // there are no rows, no file is created, and Import then fails reading
                    // person.json and rolls back.
                    var personArray = globalList.ToArray();

                    if (personArray.Length > 0)
                    {
                        var json = JsonConvert.SerializeObject(personArray, new ByteArrayConverter());
                        System.IO.File.WriteAllText(System.IO.Path.Combine(destinationFolder, "person.json"), json);
                       
                    }
                }
            }
            catch (SqliteException sqlitEx)
            {
                _logger.Error(sqlitEx);
                if (sqlitEx.SqliteErrorCode == 5)
                {
                    result = ClientResponseCode.DATABASE_IN_USED;
                }
                else if (sqlitEx.SqliteErrorCode == 6)
                {
                    result = ClientResponseCode.DATABASE_LOCKED;
                }
                else if (sqlitEx.SqliteErrorCode == 11)
                {
                    result = ClientResponseCode.DATABASE_CORRUPTED;
                }
                else if (sqlitEx.SqliteErrorCode == 26)
                {
                    result = ClientResponseCode.DATABASE_NOT_FOUND;
                }
                else if (sqlitEx.SqliteErrorCode == 787)
                {
                    result = ClientResponseCode.DATABASE_WRITE_ERROR;
                }
                else
                {
                    result = ClientResponseCode.ERROR;
                }
            }
            catch (Exception e) 
            {
                result = ClientResponseCode.ERROR;
                _logger.Error(e);
            }
            finally
            {
                destinationConnection.Close();
                destinationConnection.Dispose();
            }
            
            return result;
        }
    }
}
