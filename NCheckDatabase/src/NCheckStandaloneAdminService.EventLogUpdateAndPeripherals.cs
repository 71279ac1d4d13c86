/*
 * Admin operations on the local database: creating or editing attendance events with an audit
 * trail and check-in/check-out pairing, looking up and registering peripherals, changing the
 * stored user's password, and migrating an older database through a temporary export folder. Each
 * public method wraps its work in a try/catch that turns any exception into an NCheckResponse with
 * an ERROR status instead of letting it propagate. Most methods open their own LocalDbContext on
 * the path from DbHelper.GetCurrentDbPath. UpdateEventLog commits the event and its audit row
 * first, and only then calls FixEventLifeCycle on a fresh context, so pairing works on the saved
 * row.
 */
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheckDatabase.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.EntityFrameworkCore;

namespace NCheckDatabase
{
    public partial class NCheckStandaloneAdminService :INCheckAdminService
    {
        /// <summary>
        /// Creates the event when no row has the given EventLogID and otherwise edits the stored
        /// row in place. In both cases it records an audit entry with the before and after JSON,
        /// saves, and then re-pairs the event with its neighbours.
        /// </summary>
        public NCheckResponse<EventLog> UpdateEventLog(EventLog eventLog,Shift task)
        {
            try
            {
                EventLog existingEvent = null;
                // The context is disposed before FixEventLifeCycle runs, so the pairing step reads
                // the changes already committed by SaveChanges below.
                using (var context = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application))
                {
                    // The caller's Person is required only for its PersonID, which must also exist
                    // in the People table. Each missing prerequisite returns ERROR with the input
                    // event and writes nothing.
                    Person selectedPerson = eventLog.Person;
                    if (selectedPerson == null)
                    {
                        _logger.Error("Failed to update event log");
                        return new NCheckResponse<EventLog>()
                        {
                            StatusCode = NCheckResponseStatus.ERROR,
                            ReturnValue = eventLog,
                            StatusDescription = "Failed to update event log"
                        };
                    }
                    Person person = context.People.Where(x => x.PersonID == selectedPerson.PersonID).FirstOrDefault();
                    if (person == null)
                    {
                        _logger.Error("Failed to update event log");
                        return new NCheckResponse<EventLog>()
                        {
                            StatusCode = NCheckResponseStatus.ERROR,
                            ReturnValue = eventLog,
                            StatusDescription = "Failed to update event log"
                        };
                    }
                    // The first Device row stands for this installation; an empty Devices table
                    // blocks every update.
                    Device thisDevice = context.Devices.FirstOrDefault();
                    if (thisDevice == null)
                    {
                        _logger.Error("Failed to update event log");
                        return new NCheckResponse<EventLog>()
                        {
                            StatusCode = NCheckResponseStatus.ERROR,
                            ReturnValue = eventLog,
                            StatusDescription = "Failed to update event log"
                        };
                    }
                    // A null task falls back to the default shift for the timing fields. TaskID on
                    // a new event still comes from task itself and stays null in that case.
                    Shift selectedTask = task == null ? _Settings.DefaultShift : task;
                    DateTime? otStart = null;
                    if (selectedTask.OTStart != null)
                    {
                        // OTStart is seconds after local midnight of the event's day; with OTStart
                        // 61200, an event at 09:15 gets an otStart of 17:00 the same day.
                        otStart = eventLog.EventTimeLocal.Date.AddSeconds((long)selectedTask.OTStart);
                    }
                    // Lookup by the incoming EventLogID decides between insert and update; an ID
                    // with no stored row leads to a new row.
                    existingEvent = context.EventLogs.Where(x => x.EventLogID == eventLog.EventLogID).FirstOrDefault();
                    JsonSerializer jsonSerializer = new JsonSerializer();
                    string preEvent = string.Empty;
                    string postEvent = string.Empty;
                    if (existingEvent == null)
                    {
                        // The new row copies shift rules from selectedTask. With StartTimeSeconds
                        // 28800 and EndTimeSeconds 61200, ShiftSpanSeconds is 32400 and ShiftStart
                        // is 08:00 on the event's local date. EventTimeZone is the local UTC
                        // offset at that moment in seconds, e.g. 19800 for +05:30. EventTime holds
                        // the UTC clock value but is marked with Local kind.
                        existingEvent = context.EventLogs.Add(new EventLog()
                        {

                            DeviceID = thisDevice.DeviceID,
                            PersonID = person.PersonID,

                            EventTimeLocal = eventLog.EventTimeLocal,
                            EventTimeZone = (long)TimeZone.CurrentTimeZone.GetUtcOffset(eventLog.EventTimeLocal).TotalSeconds,
                            TaskID = task?.TaskID,
                            IsDeleted = false,
                            EventType = eventLog.EventType,
                            CreatedAt = DateTime.UtcNow,
                            ModifiedAt = DateTime.UtcNow,
                            ShiftSpanSeconds = selectedTask.EndTimeSeconds - selectedTask.StartTimeSeconds,
                            WorkHours = selectedTask.WorkHours,
                            IsLimitOT = selectedTask.RestrictOT,
                            MaxOT = selectedTask.MaxOT,
                            IsOtEnabled = _Settings.RegistrationInfo.OTEnabled,
                            EventOrigin = EventOrigin.ADMIN,

                            EventTime = DateTime.SpecifyKind(eventLog.EventTimeLocal.ToUniversalTime(), DateTimeKind.Local),

                            OtStart = otStart,
                            OtSpanSeconds = selectedTask.MaxOT,

                            ShiftStart = eventLog.EventTimeLocal.Date.AddSeconds((long)selectedTask.StartTimeSeconds),
                            SyncStatus = SyncStatus.SUCCESS,

                        }).Entity;
                    }
                    else
                    {
                        // The pre-edit snapshot is taken before any field changes so the audit log
                        // keeps the old values. A serialization failure is logged and leaves
                        // preEvent empty rather than stopping the update.
                        try
                        {
                            preEvent = JsonConvert.SerializeObject(existingEvent);
                        }
                        catch (Exception e)
                        {
                            _logger.Error(e);
                        }
                        // Only person, times, type, sync status and shift start are rewritten;
                        // TaskID and the overtime and shift-rule fields keep their stored values.
                        existingEvent.PersonID = eventLog.Person.PersonID;
                        existingEvent.EventTimeLocal = eventLog.EventTimeLocal;
                        existingEvent.EventTime = DateTime.SpecifyKind(eventLog.EventTimeLocal.ToUniversalTime(), DateTimeKind.Local);

                        existingEvent.EventType = eventLog.EventType;

                        existingEvent.SyncStatus = SyncStatus.SUCCESS;

                        // ShiftStart is recomputed because a new time may move the event to
                        // another day, and FixEventLifeCycle groups events by this value.
                        existingEvent.ShiftStart = eventLog.EventTimeLocal.Date.AddSeconds((long)selectedTask.StartTimeSeconds);
                        // The edited event may now belong elsewhere, so its current next and
                        // previous links are each handed to MakeNeighboursFree before pairing is
                        // redone. The looked-up neighbour can be null if its ID no longer matches
                        // a row.
                        if (existingEvent.NextEventID != null)
                        {
                            EventLog nextEvent = context.EventLogs.Where(x => x.EventLogID == existingEvent.NextEventID).FirstOrDefault();
                            MakeNeighboursFree(existingEvent, nextEvent);
                        }
                        if (existingEvent.PreviousEventID != null)
                        {
                            EventLog previousEvent = context.EventLogs.Where(x => x.EventLogID == existingEvent.PreviousEventID).FirstOrDefault();
                            MakeNeighboursFree(existingEvent, previousEvent);
                        }
                    }

                    // For a new event this snapshot is the only JSON recorded; preEvent stays an
                    // empty string.
                    try
                    {
                        postEvent = JsonConvert.SerializeObject(existingEvent);
                    }
                    catch (Exception e2)
                    {
                        _logger.Error(e2);
                    }
                    // The audit row is added to the same context, so it is committed in the same
                    // SaveChanges as the event change.
                    context.AuditLogs.Add(new AuditLog(AuditAction.MODIFY_EVENTLOG, "Update eventlog", "Admin", preEvent, postEvent));

                    context.SaveChanges();

                }
                // existingEvent is the entity as saved, so its EventLogID, PersonID, ShiftStart
                // and TaskID locate the same row in the new context.
                FixEventLifeCycle(existingEvent);
                return new NCheckResponse<EventLog>()
                {
                    StatusCode = NCheckResponseStatus.SUCCESS,
                    ReturnValue = existingEvent,
                    StatusDescription = "Event is updated."
                };
            }
            catch (Exception e)
            {
                // The exception itself is not passed to the logger here, unlike the inner catches,
                // and ReturnValue is null rather than the input event.
                _logger.Error("Error occured while updateing event");
                return new NCheckResponse<EventLog>()
                {
                    StatusCode = NCheckResponseStatus.ERROR,
                    ReturnValue = null,
                    StatusDescription = "Error occured while updateing event"
                };
            }
        }

       

        /// <summary>
        /// Matches the given id against PeripheralCode.
        /// </summary>
        public NCheck.Core.Model.NCheckResponse<Peripheral> GetPeripheralByHardwareId(string id)
        {
            try
            {
                var context = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application);
                // No match still yields SUCCESS with a null ReturnValue, so callers must check the
                // value as well as the status.
                var peripheral = context.Peripherals.Where(x => x.PeripheralCode == id)?.FirstOrDefault();
                return new NCheck.Core.Model.NCheckResponse<Peripheral>()
                {
                    StatusCode = NCheck.Core.Model.NCheckResponseStatus.SUCCESS,
                    ReturnValue = peripheral,
                    StatusDescription = "peripheral retrieved"
                };
            }
            catch (Exception e)
            {
                _logger.Error(e);
                return new NCheck.Core.Model.NCheckResponse<Peripheral>()
                {
                    StatusCode = NCheck.Core.Model.NCheckResponseStatus.ERROR,
                    ReturnValue = null,
                    StatusDescription = "peripheral retrieving failed"
                };
            }
        }

        /// <summary>
        /// Finds a serial-interface peripheral whose CurrentMediaFormatId equals the given port
        /// number; as with the hardware-id lookup, no match returns SUCCESS with null.
        /// </summary>
        public NCheckResponse<Peripheral> GetDeviceBySerialPort(int port)
        {
            try
            {
                var context = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application);
                var peripheral = context.Peripherals.Where(x => x.CommInterface == CommunicationType.Serial && x.CurrentMediaFormatId == port)?.FirstOrDefault();
                return new NCheck.Core.Model.NCheckResponse<Peripheral>()
                {
                    StatusCode = NCheck.Core.Model.NCheckResponseStatus.SUCCESS,
                    ReturnValue = peripheral,
                    StatusDescription = "peripheral retrieved"
                };
            }
            catch (Exception e)
            {
                _logger.Error(e);
                return new NCheck.Core.Model.NCheckResponse<Peripheral>()
                {
                    StatusCode = NCheck.Core.Model.NCheckResponseStatus.ERROR,
                    ReturnValue = null,
                    StatusDescription = "peripheral retrieving failed"
                };
            }
        }

        /// <summary>
        /// Works on the first OAuth2Users row only; the check and the new hash both apply to that
        /// row.
        /// </summary>
        public NCheckResponse<bool> ChangePassword(string currentPassword, string newpassword,bool useEmptyPassword)
        {
            try
            {
                var context = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application);

                // With no user row the result is a plain ERROR, distinct from the
                // INCORRECT_PASSWORD status for a failed check.
                var user = context.OAuth2Users.FirstOrDefault();
               
                if (user == null)
                {
                    return new NCheckResponse<bool>() { StatusCode = NCheckResponseStatus.ERROR, ReturnValue = false, StatusDescription = "Error occurred while changing password" };
                }
              

                // With useEmptyPassword set, currentPassword is ignored: the check passes when the
                // stored value is null or empty, or when an empty string validates against the
                // stored hash. Otherwise the supplied password must validate.
                bool currentPasswordValid = useEmptyPassword
                    ? string.IsNullOrEmpty(user.Password) || PasswordHelper.ValidatePassword(string.Empty, user.Password)
                    : PasswordHelper.ValidatePassword(currentPassword, user.Password);
                if (!currentPasswordValid)
                {
                    return new NCheckResponse<bool>() { StatusCode = NCheckResponseStatus.INCORRECT_PASSWORD, ReturnValue = false, StatusDescription = "Invalid password" };
                }
                // Only the hash from PasswordHelper is stored. Nothing here checks newpassword
                // before it is hashed.
                user.Password = PasswordHelper.HashPassword(newpassword);
                context.SaveChanges();
                return new NCheckResponse<bool>() { StatusCode = NCheckResponseStatus.SUCCESS, ReturnValue = true, StatusDescription = "Change password success." };
            }
            catch (Exception e)
            {
                _logger.Error(e);
                return new NCheckResponse<bool>() { StatusCode = NCheckResponseStatus.ERROR, ReturnValue = false, StatusDescription = "Error occurred while changing password" };
            }
        }

        /// <summary>
        /// Adds a peripheral only when no row shares its PeripheralCode, tying it to the first
        /// Device row.
        /// </summary>
        public NCheck.Core.Model.NCheckResponse<Peripheral> PutPeripheral(Peripheral peripheral)
        {
            try
            {
                var context = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application);
                var existing = context.Peripherals.Where(x => x.PeripheralCode == peripheral.PeripheralCode).FirstOrDefault();
                // The device check comes first: without a Device row the result is "device not
                // found", even when the code is already taken.
                var thisDevice = context.Devices.FirstOrDefault();
                if (thisDevice != null)
                {
                    if (existing != null)
                    {
                        return new NCheckResponse<Peripheral>()
                        {
                            StatusCode = NCheck.Core.Model.NCheckResponseStatus.ERROR,
                            ReturnValue = null,
                            StatusDescription = "peripheral already exist"
                        };
                    }
                    // DeviceID on the passed object is overwritten, and the tracked entity
                    // returned by Add is the one handed back after saving.
                    peripheral.DeviceID = thisDevice.DeviceID;
                    existing= context.Peripherals.Add(peripheral).Entity;
                    context.SaveChanges();
                    return new NCheckResponse<Peripheral>()
                    {
                        StatusCode = NCheck.Core.Model.NCheckResponseStatus.SUCCESS,
                        ReturnValue = existing,
                        StatusDescription = "peripheral added"
                    };
                }
                // Reached only when the Devices table is empty.
                return new NCheckResponse<Peripheral>()
                {
                    StatusCode = NCheck.Core.Model.NCheckResponseStatus.ERROR,
                    ReturnValue = null,
                    StatusDescription = "device not found"
                };
            }
            catch (Exception e)
            {
                _logger.Error(e);
                return new NCheckResponse<Peripheral>()
                {
                    StatusCode = NCheck.Core.Model.NCheckResponseStatus.ERROR,
                    ReturnValue = null,
                    StatusDescription = "peripheral add failed"
                };
            }
        }

        /// <summary>
        /// Runs three exports from the file at filePath into a temporary folder and then imports
        /// that folder. The first step that does not return SUCCESS stops the run, and its code is
        /// returned with an ERROR status.
        /// </summary>
        public NCheckResponse<ClientResponseCode> MigrateDbFromPreviousVersion(string filePath)
        {
            string tempDirectory = null;
            try
            {
                // The folder sits beside the source file and is named from the current day, month
                // and two-digit year, so runs on the same day share one folder. An existing folder
                // is reused.
                tempDirectory = Path.Combine(Path.GetDirectoryName(filePath), $"Temp_{DateTime.Now.ToString("dd_MM_yy")}");
                if (!Directory.Exists(tempDirectory))
                {
                    Directory.CreateDirectory(tempDirectory);
                }
                var persons = new List<Person>();
                // Persons are exported first because the filled list is passed to both later
                // exports.
                var personResult = ExportPersonTable(filePath, tempDirectory, ref persons);
                if (personResult != ClientResponseCode.SUCCESS)
                {
                    return new NCheckResponse<ClientResponseCode>()
                    {
                        StatusCode = NCheckResponseStatus.ERROR,
                        ReturnValue = personResult,
                        StatusDescription = "failed to migrate person"
                    };
                }
                var authDatas = new List<AuthenticationData>();
                // The auth data and timestamp lists are passed by ref and filled by the exports;
                // this method does not read them afterwards.
                var authResult = InternalExportAuthData(filePath, tempDirectory, ref authDatas, persons);
                if (authResult != ClientResponseCode.SUCCESS)
                {
                    return new NCheckResponse<ClientResponseCode>()
                    {
                        StatusCode = NCheckResponseStatus.ERROR,
                        ReturnValue = authResult,
                        StatusDescription = "failed to migrate auth data"
                    };
                }
                var eventLogs = new List<EventLogPairView>();
                var eventResult = InternalExportTimeStamps(filePath, tempDirectory, ref eventLogs, persons);
                if (eventResult != ClientResponseCode.SUCCESS)
                {
                    return new NCheckResponse<ClientResponseCode>()
                    {
                        StatusCode = NCheckResponseStatus.ERROR,
                        ReturnValue = eventResult,
                        StatusDescription = "failed to migrate event logs"
                    };
                }
               // Import reads only the temporary folder, so it depends on all three exports having
               // written their output there.
               var existingDbResult=Import(tempDirectory);
                if(existingDbResult != ClientResponseCode.SUCCESS)
                {
                    return new NCheckResponse<ClientResponseCode>()
                    {
                        StatusCode = NCheckResponseStatus.ERROR,
                        ReturnValue = existingDbResult,
                        StatusDescription = "failed to migrate"
                    };
                }

                return new NCheckResponse<ClientResponseCode>()
                {
                    StatusCode = NCheckResponseStatus.SUCCESS,
                    ReturnValue = ClientResponseCode.SUCCESS,
                    StatusDescription = "successfully migrated"
                };
            }
            catch (Exception e)
            {
                return new NCheckResponse<ClientResponseCode>()
                {
                    StatusCode = NCheckResponseStatus.ERROR,
                    ReturnValue = ClientResponseCode.ERROR,
                    StatusDescription = "failed to migrate"
                };
            }
            finally
            {
                // Cleanup runs on every return path and removes the folder with its contents,
                // including a folder that existed before this run. A failed delete is ignored so
                // that the migration result still returns.
                if (!string.IsNullOrEmpty(tempDirectory) && Directory.Exists(tempDirectory))
                {
                    try
                    {
                        Directory.Delete(tempDirectory, true);
                    }
                    catch (Exception)
                    {

                      
                    }
                  
                }
            }
        }
        /// <summary>
        /// Pairs a CHECKOUT with the check-in just before it, or a CHECKIN with the check-out just
        /// after it, among events of the same person, ShiftStart and TaskID. Only the matched
        /// neighbour's old links are released first; the given event's links are set directly.
        /// </summary>
        private void FixEventLifeCycle(EventLog eventLog)
        {

            using (var context = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application))
            {
                // The query is not materialized, so each FirstOrDefault or LastOrDefault below
                // runs against the database. The tracking context returns the same entity object
                // for a given row each time, so edits made on one result are kept.
                var _allEvents = context.EventLogs.Where(x => x.PersonID == eventLog.PersonID &&
                                                       x.ShiftStart == eventLog.ShiftStart &&
                                                       x.TaskID == eventLog.TaskID).OrderBy(x => x.EventTime);

                // An event that is no longer in its group, for example after a ShiftStart change,
                // ends the method without saving.
                var existingEvent = _allEvents.FirstOrDefault(x => x.EventLogID == eventLog.EventLogID);
                if (existingEvent != null)
                {
                    // For a checkout at 17:00 with earlier events at 08:00 CHECKIN and 12:00
                    // CHECKOUT, the latest earlier event is the 12:00 checkout, so nothing is
                    // linked.
                    if (existingEvent.EventType == EventType.CHECKOUT)
                    {
                        var priviousEvent = _allEvents.Where(x => x.EventTime < existingEvent.EventTime).LastOrDefault();
                        if (priviousEvent != null && priviousEvent.EventType == EventType.CHECKIN)
                        {
                         
                            //previous event 
                            if (priviousEvent.NextEventID != null)
                            {
                                // The matched check-in may already be paired elsewhere; both of
                                // its links are given to MakeNeighboursFree before the new pair is
                                // set.
                                var previousEventNextElement = _allEvents.FirstOrDefault(x => x.EventLogID == priviousEvent.NextEventID);
                                MakeNeighboursFree(priviousEvent, previousEventNextElement);
                            }
                            if (priviousEvent.PreviousEventID != null)
                            {
                                var previousEventPreElement = _allEvents.FirstOrDefault(x => x.EventLogID == priviousEvent.PreviousEventID);
                                MakeNeighboursFree(priviousEvent, previousEventPreElement);
                            }
                            // Links are set in both directions so either end of the pair can find
                            // the other.
                            priviousEvent.NextEventID = existingEvent.EventLogID;
                            existingEvent.PreviousEventID = priviousEvent.EventLogID;

                        }
                    }
                    // This is a separate if, not an else, but an event has one EventType, so at
                    // most one branch runs.
                    if (existingEvent.EventType == EventType.CHECKIN)
                    {
                        // For a check-in the next event in time is taken; any event type other
                        // than CHECKOUT leaves the check-in unpaired.
                        var nextEvent = _allEvents.Where(x => x.EventTime > existingEvent.EventTime)?.FirstOrDefault();
                        if (nextEvent != null && nextEvent.EventType == EventType.CHECKOUT)
                        {
                            // Same release step as in the checkout branch, applied to the matched
                            // check-out before it is relinked.
                            if (nextEvent.NextEventID != null)
                            {
                                var nextEventNextElement = _allEvents.FirstOrDefault(x => x.EventLogID == nextEvent.NextEventID);
                                MakeNeighboursFree(nextEvent, nextEventNextElement);
                            }
                            if (nextEvent.PreviousEventID != null)
                            {
                                var nextEventPreElement = _allEvents.FirstOrDefault(x => x.EventLogID == nextEvent.PreviousEventID);
                                MakeNeighboursFree(nextEvent, nextEventPreElement);
                            }
                            // Mirrors the checkout case: the check-out points back to this
                            // check-in and the check-in points forward to it.
                            nextEvent.PreviousEventID = existingEvent.EventLogID;
                            existingEvent.NextEventID = nextEvent.EventLogID;

                        }
                    }
                    // One SaveChanges commits the new links together with any changes made through
                    // MakeNeighboursFree on entities this context tracks.
                    context.SaveChanges();
                }

            }

        }
    }
}
