/*
 * Turns check-in/check-out pair views into EventLog rows, reads people from a CSV file and writes
 * event pairs out to one. SaveOE matches each side of one pair against the existing rows of the
 * same type and either updates or inserts it, saving after each step. SaveOEBulk skips matching
 * and buffers new rows with locally numbered IDs, writing them with raw INSERT statements. Both
 * link a pair's two rows through NextEventID and PreviousEventID only when both times are present.
 * The CSV methods each open their own LocalDbContext from the current database path and report
 * success as a bool.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CsvHelper;
using CsvHelper.Configuration;
using CsvHelper.Configuration.Attributes;
using Microsoft.EntityFrameworkCore;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Service;
using NCheck.Core.Model;
using System;
using NCheckDatabase.Utils;
using System.Text;
using Microsoft.Win32;
using System.Windows;
using System.Net.Sockets;

namespace NCheckDatabase
{
    public partial class NCheckStandaloneAdminService : INCheckAdminService
    {
        /// <summary>
        /// Upserts one pair view: each side is looked up in the loaded EventLogs by time, shift
        /// span, work hours, person and event type, then updated in place or inserted. If a device
        /// or a person is missing it returns with no change.
        /// </summary>
        private void SaveOE(LocalDbContext dbContext, EventLogPairView eventLogpairView)
        {
            // Every event written here is attributed to the first device row, so with no device
            // nothing is saved, and nothing is logged.
            var device = dbContext.Devices.FirstOrDefault();
            if (device == null)
            {
                return;
            }

            // The default shift supplies WorkHours and the shift start time when the view leaves
            // them null.
            var shift = this._Settings.DefaultShift;

            // The person lookup runs outside the try block, so a failure here reaches the caller
            // instead of being logged below.
            var person = dbContext.People.Where(x => x.EmployeeCode == eventLogpairView.PersonEmployeeCode).FirstOrDefault();

            if (person == null)
            {
                _logger.Error("Event log is ignored since no Person found by employee code: " + eventLogpairView.PersonEmployeeCode);
                return;
            }
            // Loads the whole EventLogs table with its Person so matching happens in memory; the
            // Person include is needed because the predicate reads x.Person.EmployeeCode.
            var eventLogs = dbContext.EventLogs.Include("Person").ToList();
            try
            {

                EventLog checkInEvent = null;
                EventLog checkOutEvent = null;
                //Insert or update Check in event
                if (eventLogpairView.CheckinTime != null)
                {
                    // The match uses the view's WorkHours as given, not the shift fallback applied
                    // on insert, so a row inserted with the fallback matches only when a later
                    // view carries that same number.
                    checkInEvent = eventLogs.Where(
                        x => x.EventTime == eventLogpairView.CheckinTime && x.ShiftSpanSeconds == eventLogpairView.ShiftSpanSeconds &&
                             x.WorkHours == eventLogpairView.WorkHours && x.PersonID == person.PersonID &&
                             x.EventType == EventType.CHECKIN && x.Person.EmployeeCode == eventLogpairView.PersonEmployeeCode
                    ).FirstOrDefault();
                    // Unparseable or null coordinate strings leave TryParse's out value at 0, so
                    // the event stores 0.0 rather than failing.
                    var dCheckInLat = 0.0;
                    var dCheckInLong = 0.0;
                    double.TryParse(eventLogpairView.CheckinLatitude, out dCheckInLat);
                    double.TryParse(eventLogpairView.CheckinLongitude, out dCheckInLong);

                    if (checkInEvent == null)
                    {
                        // EventTimeLocal is the event time shifted by the timezone offset in
                        // seconds, e.g. 08:00 with CheckinTimezone 25200 gives 15:00. A null
                        // timezone makes the cast throw, which the catch block below logs.
                        // ShiftStart falls back to today's local midnight plus the shift's
                        // StartTimeSeconds, e.g. 28800 gives 08:00 today.
                        checkInEvent = dbContext.EventLogs.Add(
                            new EventLog
                            {
                                DeviceID = device.DeviceID,
                                PersonID = person.PersonID,
                                EventTimeLocal = ((DateTime)eventLogpairView.CheckinTime).AddSeconds((double)eventLogpairView.CheckinTimezone),
                                EventTimeZone = (long)eventLogpairView.CheckinTimezone,
                                TaskID = null,
                                IsDeleted = false,
                                EventType = EventType.CHECKIN,
                                CreatedAt = DateTime.UtcNow,
                                ModifiedAt = DateTime.UtcNow,

                                ShiftSpanSeconds = eventLogpairView.ShiftSpanSeconds,
                                WorkHours = eventLogpairView.WorkHours ?? shift.WorkHours,

                                IsLimitOT = eventLogpairView.IsLimitOT,
                                MaxOT = eventLogpairView.MaxOT,
                                IsOtEnabled = eventLogpairView.IsOtEnabled,

                                EventOrigin = EventOrigin.CARD,
                                EventTime = (DateTime)eventLogpairView.CheckinTime,

                                OtStart = eventLogpairView.OtStart,
                                OtSpanSeconds = eventLogpairView.OtSpanSeconds,
                                JobCode = eventLogpairView.JobCode,

                                ShiftStart = eventLogpairView.ShiftStart ?? DateTime.Now.Date.AddSeconds((double)shift.StartTimeSeconds),

                                Description = eventLogpairView.CheckinDescription,
                                Address = eventLogpairView.CheckinAddress,
                                Latitude = dCheckInLat,
                                Longitude = dCheckInLong

                            }).Entity;

                        // Saving right after the insert gives the entity its persisted EventLogID
                        // before the linking step further down reads it.
                        dbContext.SaveChanges();

                    }
                    else
                    {
                        // An existing match keeps its identity, time, device and type fields; only
                        // the descriptive, shift and overtime fields are overwritten and
                        // ModifiedAt is refreshed.
                        checkInEvent.Description = eventLogpairView.CheckinDescription;
                        checkInEvent.Address = eventLogpairView.CheckinAddress;
                        checkInEvent.Latitude = dCheckInLat;
                        checkInEvent.Longitude = dCheckInLong;
                        checkInEvent.JobCode = eventLogpairView.JobCode;
                        checkInEvent.ShiftStart = eventLogpairView.ShiftStart ?? DateTime.Now.Date.AddSeconds((double)shift.StartTimeSeconds);

                        checkInEvent.ShiftSpanSeconds = eventLogpairView.ShiftSpanSeconds;
                        checkInEvent.WorkHours = eventLogpairView.WorkHours ?? shift.WorkHours;

                        checkInEvent.IsLimitOT = eventLogpairView.IsLimitOT;
                        checkInEvent.IsOtEnabled = eventLogpairView.IsOtEnabled;
                        checkInEvent.OtStart = eventLogpairView.OtStart;
                        checkInEvent.MaxOT = eventLogpairView.MaxOT;
                        checkInEvent.OtSpanSeconds = eventLogpairView.OtSpanSeconds;
                        checkInEvent.ModifiedAt = DateTime.UtcNow;
                        dbContext.SaveChanges();
                    }
                }

                // Check-out mirrors the check-in branch, using the checkout time, timezone,
                // description, address and coordinates.
                if (eventLogpairView.CheckoutTime != null)
                {
                    checkOutEvent = eventLogs.Where(
                        x => x.EventTime == eventLogpairView.CheckoutTime && x.ShiftSpanSeconds == eventLogpairView.ShiftSpanSeconds &&
                             x.WorkHours == eventLogpairView.WorkHours && x.PersonID == person.PersonID &&
                             x.EventType == EventType.CHECKOUT && x.Person.EmployeeCode == eventLogpairView.PersonEmployeeCode)
                        .FirstOrDefault();

                    double dCheckOutLat = 0;
                    double dCheckOutLong = 0;
                    double.TryParse(eventLogpairView.CheckoutLatitude, out dCheckOutLat);
                    double.TryParse(eventLogpairView.CheckoutLongitude, out dCheckOutLong);

                    if (checkOutEvent == null)
                    {
                        checkOutEvent = dbContext.EventLogs.Add(
                            new EventLog
                            {
                                DeviceID = device.DeviceID,
                                PersonID = person.PersonID,
                                EventTimeLocal = ((DateTime)eventLogpairView.CheckoutTime).AddSeconds((double)eventLogpairView.CheckoutTimezone),
                                EventTimeZone = (long)eventLogpairView.CheckoutTimezone,
                                TaskID = null,
                                IsDeleted = false,
                                EventType = EventType.CHECKOUT,
                                CreatedAt = DateTime.UtcNow,
                                ModifiedAt = DateTime.UtcNow,

                                ShiftSpanSeconds = eventLogpairView.ShiftSpanSeconds,
                                WorkHours = eventLogpairView.WorkHours ?? shift.WorkHours,

                                IsLimitOT = eventLogpairView.IsLimitOT,
                                MaxOT = eventLogpairView.MaxOT,
                                IsOtEnabled = eventLogpairView.IsOtEnabled,

                                EventOrigin = EventOrigin.CARD,
                                EventTime = (DateTime)eventLogpairView.CheckoutTime,

                                OtStart = eventLogpairView.OtStart,
                                OtSpanSeconds = eventLogpairView.OtSpanSeconds,
                                JobCode = eventLogpairView.JobCode,

                                ShiftStart = eventLogpairView.ShiftStart ?? DateTime.Now.Date.AddSeconds((double)shift.StartTimeSeconds),

                                Description = eventLogpairView.CheckoutDescription,
                                Address = eventLogpairView.CheckoutAddress,

                                Latitude = dCheckOutLat,
                                Longitude = dCheckOutLong,

                            }
                        ).Entity;


                        dbContext.SaveChanges();

                    }
                    else
                    {
                        checkOutEvent.Description = eventLogpairView.CheckoutDescription;
                        checkOutEvent.Address = eventLogpairView.CheckoutAddress;
                        checkOutEvent.Latitude = dCheckOutLat;
                        checkOutEvent.Longitude = dCheckOutLong;
                        checkOutEvent.JobCode = eventLogpairView.JobCode;
                        checkOutEvent.ShiftStart = eventLogpairView.ShiftStart ?? DateTime.Now.Date.AddSeconds((double)shift.StartTimeSeconds);

                        checkOutEvent.ShiftSpanSeconds = eventLogpairView.ShiftSpanSeconds;
                        checkOutEvent.WorkHours = eventLogpairView.WorkHours ?? shift.WorkHours;

                        checkOutEvent.IsLimitOT = eventLogpairView.IsLimitOT;
                        checkOutEvent.IsOtEnabled = eventLogpairView.IsOtEnabled;
                        checkOutEvent.OtStart = eventLogpairView.OtStart;
                        checkOutEvent.MaxOT = eventLogpairView.MaxOT;
                        checkOutEvent.OtSpanSeconds = eventLogpairView.OtSpanSeconds;
                        checkOutEvent.ModifiedAt = DateTime.UtcNow;
                        dbContext.SaveChanges();
                    }

                }

                //only case both CheckIn and ChecOut event are in same record should perform next/pre record
                if (checkInEvent != null && checkOutEvent != null)
                {
                    // Before linking the pair, any row that pointed at these two through the
                    // opposite link has that pointer cleared, so an older neighbour does not keep
                    // referring to them.
                    if (checkInEvent.NextEventID != null)
                    {
                        var nextEvent = dbContext.EventLogs.Where(x => x.EventLogID == checkInEvent.NextEventID).FirstOrDefault();
                        nextEvent.PreviousEventID = null;
                    }

                    if (checkOutEvent.PreviousEventID != null)
                    {
                        var previousEvent = dbContext.EventLogs.Where(x => x.EventLogID == checkOutEvent.PreviousEventID)
                            .FirstOrDefault();
                        previousEvent.NextEventID = null;
                    }

                    // Links are written both ways with the keys assigned by the earlier saves,
                    // then persisted in one SaveChanges.
                    checkInEvent.NextEventID = checkOutEvent.EventLogID;
                    checkOutEvent.PreviousEventID = checkInEvent.EventLogID;
                    dbContext.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                // Any failure in the upsert or linking is logged and swallowed; saves already made
                // by earlier SaveChanges calls stay in the database.
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Inserts every pair view as new rows with no lookup for existing matches, buffering them
        /// and writing them in batches through raw SQL. People are loaded once up front and views
        /// whose employee code matches no person are logged and skipped.
        /// </summary>
        private void SaveOEBulk(LocalDbContext dbContext, List<EventLogPairView> eventLogpairViewList)
        {
            var device = dbContext.Devices.FirstOrDefault();
            if (device == null)
            {
                return;
            }

            var shift = this._Settings.DefaultShift;

            // All people are loaded once so the per-view lookup runs in memory instead of querying
            // for each view.
            var peoples = dbContext.People.ToList();

            var eventLogs = new List<EventLog>();
            // newid numbers rows for this call only, starting at 1: a view with both times gets
            // check-in 1 and check-out 2, and a following check-out-only view gets 3. checkinid
            // and checkoutid are read only when both sides were built in the same iteration.
            long newid = 0;
            long checkinid = 0;
            long checkoutid = 0;

            // Change detection is turned off for the loop because rows are written with
            // ExecuteSqlInterpolated rather than through the tracked set; it is turned back on at
            // the end.
            dbContext.ChangeTracker.AutoDetectChangesEnabled = false;

            foreach (var eventLogpairView in eventLogpairViewList)
            {
                var person = peoples.Where(x => x.EmployeeCode == eventLogpairView.PersonEmployeeCode).FirstOrDefault();

                if (person == null)
                {
                    _logger.Error("Event log is ignored since no Person found by employee code: " + eventLogpairView.PersonEmployeeCode);
                    continue;
                }

                try
                {

                    EventLog checkInEvent = null;
                    EventLog checkOutEvent = null;
                    //Insert or update Check in event
                    if (eventLogpairView.CheckinTime != null)
                    {
                        var dCheckInLat = 0.0;
                        var dCheckInLong = 0.0;
                        double.TryParse(eventLogpairView.CheckinLatitude, out dCheckInLat);
                        double.TryParse(eventLogpairView.CheckinLongitude, out dCheckInLong);

                        // Built like the insert in SaveOE (same offset and ShiftStart fallback),
                        // but only buffered, not added to the context.
                        checkInEvent = 
                            new EventLog
                            {
                                DeviceID = device.DeviceID,
                                PersonID = person.PersonID,
                                EventTimeLocal = ((DateTime)eventLogpairView.CheckinTime).AddSeconds((double)eventLogpairView.CheckinTimezone),
                                EventTimeZone = (long)eventLogpairView.CheckinTimezone,
                                TaskID = null,
                                IsDeleted = false,
                                EventType = EventType.CHECKIN,
                                CreatedAt = DateTime.UtcNow,
                                ModifiedAt = DateTime.UtcNow,

                                ShiftSpanSeconds = eventLogpairView.ShiftSpanSeconds,
                                WorkHours = eventLogpairView.WorkHours ?? shift.WorkHours,

                                IsLimitOT = eventLogpairView.IsLimitOT,
                                MaxOT = eventLogpairView.MaxOT,
                                IsOtEnabled = eventLogpairView.IsOtEnabled,

                                EventOrigin = EventOrigin.CARD,
                                EventTime = (DateTime)eventLogpairView.CheckinTime,

                                OtStart = eventLogpairView.OtStart,
                                OtSpanSeconds = eventLogpairView.OtSpanSeconds,
                                JobCode = eventLogpairView.JobCode,

                                ShiftStart = eventLogpairView.ShiftStart ?? DateTime.Now.Date.AddSeconds((double)shift.StartTimeSeconds),

                                Description = eventLogpairView.CheckinDescription,
                                Address = eventLogpairView.CheckinAddress,
                                Latitude = dCheckInLat,
                                Longitude = dCheckInLong

                            };
                        eventLogs.Add(checkInEvent);
                        // The ID is set on the object so the pairing step and the INSERT both use
                        // the same locally assigned number.
                        checkinid = ++newid;
                        checkInEvent.EventLogID = checkinid;
                    }

                    if (eventLogpairView.CheckoutTime != null)
                    {
                        double dCheckOutLat = 0;
                        double dCheckOutLong = 0;
                        double.TryParse(eventLogpairView.CheckoutLatitude, out dCheckOutLat);
                        double.TryParse(eventLogpairView.CheckoutLongitude, out dCheckOutLong);

                        // Same construction as the check-in side, using the checkout fields.
                        checkOutEvent =
                            new EventLog
                            {
                                DeviceID = device.DeviceID,
                                PersonID = person.PersonID,
                                EventTimeLocal = ((DateTime)eventLogpairView.CheckoutTime).AddSeconds((double)eventLogpairView.CheckoutTimezone),
                                EventTimeZone = (long)eventLogpairView.CheckoutTimezone,
                                TaskID = null,
                                IsDeleted = false,
                                EventType = EventType.CHECKOUT,
                                CreatedAt = DateTime.UtcNow,
                                ModifiedAt = DateTime.UtcNow,

                                ShiftSpanSeconds = eventLogpairView.ShiftSpanSeconds,
                                WorkHours = eventLogpairView.WorkHours ?? shift.WorkHours,

                                IsLimitOT = eventLogpairView.IsLimitOT,
                                MaxOT = eventLogpairView.MaxOT,
                                IsOtEnabled = eventLogpairView.IsOtEnabled,

                                EventOrigin = EventOrigin.CARD,
                                EventTime = (DateTime)eventLogpairView.CheckoutTime,

                                OtStart = eventLogpairView.OtStart,
                                OtSpanSeconds = eventLogpairView.OtSpanSeconds,
                                JobCode = eventLogpairView.JobCode,

                                ShiftStart = eventLogpairView.ShiftStart ?? DateTime.Now.Date.AddSeconds((double)shift.StartTimeSeconds),

                                Description = eventLogpairView.CheckoutDescription,
                                Address = eventLogpairView.CheckoutAddress,

                                Latitude = dCheckOutLat,
                                Longitude = dCheckOutLong,

                            };

                        eventLogs.Add(checkOutEvent);
                        checkoutid = ++newid;
                        checkOutEvent.EventLogID = checkoutid;

                    }

                    //only case both CheckIn and ChecOut event are in same record should perform next/pre record
                    if (checkInEvent != null && checkOutEvent != null)
                    {
                        // The links use the IDs just numbered for this view, so they point only
                        // within the pair.
                        checkInEvent.NextEventID = checkoutid;
                        checkOutEvent.PreviousEventID = checkinid;
                    }

                    // The buffer is flushed after the view that brings it to 5000 or more, so a
                    // batch can hold 5001 rows when that view added two.
                    if (eventLogs.Count >= 5000)
                    {
                        foreach (var item in eventLogs)
                        {
                            // Each row is its own INSERT; ExecuteSqlInterpolated sends the
                            // interpolated values as parameters. The ChangedFromEventLogID column
                            // is filled from the ChangedFrom property.
                            dbContext.Database.ExecuteSqlInterpolated($"INSERT INTO EventLogs (EventLogID,EventOrigin,DeviceID,PersonID,TaskID,EventTimeLocal,EventTime,EventTimeZone,NextEventID,PreviousEventID,EventType,IsDeleted,ChangedFromEventLogID, JobCode, ShiftStart, ShiftSpanSeconds, WorkHours, IsOtEnabled, OtStart, OtSpanSeconds, IsLimitOT, MaxOT, Description, Latitude, Longitude, Address, CreatedAt, ModifiedAt, EventlogStatus, SyncStatus) VALUES( {item.EventLogID}, {item.EventOrigin}, {item.DeviceID}, {item.PersonID}, {item.TaskID}, {item.EventTimeLocal}, {item.EventTime}, {item.EventTimeZone}, {item.NextEventID}, {item.PreviousEventID}, {item.EventType}, {item.IsDeleted}, {item.ChangedFrom}, {item.JobCode}, {item.ShiftStart}, {item.ShiftSpanSeconds}, {item.WorkHours}, {item.IsOtEnabled}, {item.OtStart}, {item.OtSpanSeconds}, {item.IsLimitOT}, {item.MaxOT}, {item.Description}, {item.Latitude}, {item.Longitude}, {item.Address}, {item.CreatedAt}, {item.ModifiedAt}, {item.EventlogStatus}, {item.SyncStatus})");
                        }
                        // Clearing after the flush keeps already written rows from being inserted
                        // again by the next batch or the final flush.
                        eventLogs.Clear();
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged per view and the loop goes on with the next one.
                    _logger.Error(ex);
                }
            }

            // Writes whatever is left after the loop, i.e. fewer than 5000 rows or everything when
            // the threshold was never reached.
            if (eventLogs.Count > 0) 
            {
                foreach (var item in eventLogs) 
                {
                    dbContext.Database.ExecuteSqlInterpolated($"INSERT INTO EventLogs (EventLogID,EventOrigin,DeviceID,PersonID,TaskID,EventTimeLocal,EventTime,EventTimeZone,NextEventID,PreviousEventID,EventType,IsDeleted,ChangedFromEventLogID, JobCode, ShiftStart, ShiftSpanSeconds, WorkHours, IsOtEnabled, OtStart, OtSpanSeconds, IsLimitOT, MaxOT, Description, Latitude, Longitude, Address, CreatedAt, ModifiedAt, EventlogStatus, SyncStatus) VALUES ( {item.EventLogID}, {item.EventOrigin}, {item.DeviceID}, {item.PersonID}, {item.TaskID}, {item.EventTimeLocal}, {item.EventTime}, {item.EventTimeZone}, {item.NextEventID}, {item.PreviousEventID}, {item.EventType}, {item.IsDeleted}, {item.ChangedFrom}, {item.JobCode}, {item.ShiftStart}, {item.ShiftSpanSeconds}, {item.WorkHours}, {item.IsOtEnabled}, {item.OtStart}, {item.OtSpanSeconds}, {item.IsLimitOT}, {item.MaxOT}, {item.Description}, {item.Latitude}, {item.Longitude}, {item.Address}, {item.CreatedAt}, {item.ModifiedAt}, {item.EventlogStatus}, {item.SyncStatus})");
                }
                eventLogs.Clear();
            }

            // Restores the context's default change detection for later callers of this same
            // context.
            dbContext.ChangeTracker.AutoDetectChangesEnabled = true;
        }

        /// <summary>
        /// Restores people from a PersonData.csv in the given folder, passing each record with the
        /// first customer to RestorePersonData. Returns false only when an exception is caught; a
        /// missing file or customer still counts as success.
        /// </summary>
        private bool ExecuteCSVCommand(string path)
        {
            var success = true;
            try
            {
                
                // The context is built from the current database path for this client, and is
                // disposed before returning.
                using (var dbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application, null))
                {
                    // With no PersonData.csv in the folder nothing is read and the method returns
                    // true.
                    if (File.Exists(Path.Combine(path, "PersonData.csv")))
                    {
                        IList<Person> people = new List<Person>();
                        // The file is read as UTF-8 and mapped to Person through PersonMap; ToList
                        // reads all records before the reader closes.
                        using (var sr = new StreamReader(Path.Combine(path, "PersonData.csv"), Encoding.UTF8))
                        using (var csvPeople = new CsvReader(sr))
                        {
                            csvPeople.Configuration.RegisterClassMap<PersonMap>();
                            people = csvPeople.GetRecords<Person>().ToList();
                        }

                        if (people != null)
                        {
                            // Every restored person is tied to the first customer row; with no
                            // customer the records are read but nothing is restored.
                            var customer = dbContext.Customers.FirstOrDefault();

                            if (customer != null)
                            {
                                foreach (var p in people)
                                {
                                    // Each record is handed over in file order; an exception from
                                    // any one stops the rest and makes the method return false.
                                    RestorePersonData(dbContext, p, customer);
                                }
                            }
                        }
                        else
                        {
                            success = false;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Read or restore errors are logged and turned into a false result.
                _logger.Error(ex);
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Writes event pairs to EventLogData.csv inside the given folder, overwriting any earlier
        /// file. Returns true when nothing throws and false on any exception, which is not logged.
        /// </summary>
        private bool ExportData(string path)
        {
            try
            {
                using (var dbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application, null))
                {
                    var dataPath = "EventLogData.csv";
                    // The parameter is the folder; from here on path is the full file name.
                    path = Path.Combine(path, dataPath);

                    // The loaded rows are used only to check that the table is not empty; with no
                    // event logs no file is written and the method still returns true.
                    List<EventLog> eventLogs = dbContext.EventLogs.ToList();
                    if (eventLogs.Count > 0) 
                    {
                        var eventLogPairView = new List<EventLogPairView>();
                        // Normal
                        List<EventLogPairView> checkInCheckoutPairs = GetCheckinCheckoutEventLogs();

                        // Irregular
                        List<EventLogPairView> irregularCheckInCheckOutPairs = GetCheckinOnlyEventLogs();

                        // Rows from GetCheckinCheckoutEventLogs come first in the file, followed
                        // by those from GetCheckinOnlyEventLogs.
                        eventLogPairView.AddRange(checkInCheckoutPairs);
                        eventLogPairView.AddRange(irregularCheckInCheckOutPairs);

                        // The second argument false makes StreamWriter truncate an existing file
                        // instead of appending.
                        using (var sr = new StreamWriter(path, false, Encoding.UTF8))
                        using (var csvEventLog = new CsvWriter(sr))
                        {
                            // Columns follow EventLogMap, separated by commas, with a header row
                            // first.
                            csvEventLog.Configuration.Delimiter = ",";
                            csvEventLog.Configuration.RegisterClassMap<EventLogMap>();
                            csvEventLog.Configuration.HasHeaderRecord = true;
                            csvEventLog.WriteRecords(eventLogPairView);
                        }
                    }
                    
                }

                return true;
            }
            catch (Exception)
            {
                // Any failure, including an unwritable path, is reported only as false.
                return false;
            }
        }

        
    }
}
