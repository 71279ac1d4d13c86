/*
 * Reads attendance data from the local database for reports and edits the check-in/check-out links
 * between event logs. Each public method opens a LocalDbContext on the path that
 * DbHelper.GetCurrentDbPath builds from _clientInfo and _Settings, and wraps its result in an
 * NCheckResponse. Events are paired through NextEventID and PreviousEventID. The work-hour report
 * totals time only over linked pairs, ReEvaluateEventLogs rebuilds those links for one shift day,
 * and DeleteEventLog unlinks an event from its neighbours before removing it. After a deletion,
 * the latest remaining event of the same shift is passed to FixEventLifeCycle.
 */
using Microsoft.EntityFrameworkCore;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Reports;
using NCheck.Core.Service;
using NCheckDatabase.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace NCheckDatabase
{
    public partial class NCheckStandaloneAdminService : INCheckAdminService
    {
        /// <summary>
        /// Builds one row per person per shift day, holding the seconds worked across all linked
        /// check-in/check-out pairs of that day.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<List<WorkHourReportView>> GetWorkHourReportData(Person selectedPerson, DateTime startDate, DateTime endDate)
        {
            try
            {
                LocalDbContext db = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application);


                // A null person selects everyone; the -1 id is then never compared, because the
                // true flag already satisfies the OR in the WHERE clause.
                bool allUsers = selectedPerson == null;
                long personId = selectedPerson == null ? -1 : selectedPerson.PersonID;

                // The inner query joins each check-in to the event its NextEventId points at, so
                // an unpaired check-in adds nothing. It turns the JULIANDAY difference into whole
                // seconds (days × 86400, rounded), then sums per person and DATE(ShiftStart);
                // deleted people are dropped. The end date is moved one day forward so shifts
                // starting at any time on the end date fall inside the inclusive BETWEEN. The {n}
                // placeholders are sent as parameters by FromSqlRaw.
                var reportData = db.WorkHourItemQrys.FromSqlRaw(@"SELECT P.CustomerId, P.PersonId, P.Email, P.EmployeeCode, P.FirstName, P.LastName, P.OAuth2UserID, P.IsAdmin, P.thumbnail, P.IsDeleted, P.Blocked, DATETIME(W.workDay) workDay, W.totalWorkhours
                                                FROM(SELECT PersonID, DATE(ShiftStart) AS workDay, SUM(workHours) totalWorkhours
                                                    FROM(SELECT P.PersonID, C_IN.EventTime AS checkInTime, C_IN.EventTimeZone AS checkInTimezone, C_OUT.EventTime AS checkoutTime, C_OUT.EventTimeZone AS checkoutTimezone, C_IN.ShiftStart,
                                                    CAST(ROUND((JULIANDAY(C_OUT.EventTime) - JULIANDAY(C_IN.EventTime)) * 24 * 60 * 60) AS INTEGER)AS workHours
                                                    FROM EventLogs C_IN
                                                    INNER JOIN EventLogs C_OUT ON C_IN.NextEventId = C_OUT.EventLogID
                                                    INNER JOIN person P ON C_IN.PersonID = P.PersonID AND P.IsDeleted=0
                                                    WHERE
                                                    C_IN.ShiftStart BETWEEN {0} AND {1} AND({2} OR C_IN.PersonID ={3}))
                                                    GROUP BY PersonID, DATE(ShiftStart)) AS W
                                                    INNER JOIN person P ON W.PersonID = P.PersonID", startDate.Date.ToString("yyyy-MM-dd"), endDate.Date.AddDays(1).ToString("yyyy-MM-dd"), allUsers, personId).ToList();

                List<NCheck.Core.Reports.WorkHourReportView> workHourReports1 = new List<NCheck.Core.Reports.WorkHourReportView>();
                foreach (var item in reportData)
                {
                    workHourReports1.Add(new NCheck.Core.Reports.WorkHourReportView
                    {
                        Name = item.FirstName + " " + item.LastName,
                        EmpCode = item.EmployeeCode,
                        Date = item.WorkDay.Date,
                        ProductiveWorkHours = TimeSpan.FromSeconds(item.TotalWorkhours)
                    });
                }

                NCheckResponse<List<NCheck.Core.Reports.WorkHourReportView>> response = new NCheckResponse<List<NCheck.Core.Reports.WorkHourReportView>>
                {
                    StatusCode = NCheckResponseStatus.SUCCESS,
                    StatusDescription = "",
                    ReturnValue = workHourReports1
                };

                return response;
            }
            catch (Exception e)
            {
                // On any failure the caller gets ERROR with a null list, so StatusCode must be
                // checked before ReturnValue is used.
                NCheckResponse<List<NCheck.Core.Reports.WorkHourReportView>> response = new NCheckResponse<List<NCheck.Core.Reports.WorkHourReportView>>
                {
                    StatusCode = NCheckResponseStatus.ERROR,
                    StatusDescription = "",
                    ReturnValue = null
                };

                return response;
            }
        }

        /// <summary>
        /// Lists every event in the date range, both paired and unpaired, as a name, employee code,
        /// display time and direction text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<List<AttendanceReportView>> GetAttendanceReportData(Person selectedPerson, DateTime startDate, DateTime endDate)
        {
            try
            {
                LocalDbContext db = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application);
                bool allUsers = selectedPerson == null;
                long personId = selectedPerson == null ? -1 : selectedPerson.PersonID;

                // The placeholder indexes follow the argument order: {0} and {1} are the all-users
                // flag and person id, and {2} and {3} are the date bounds. Unlike the work-hour
                // query, this join does not exclude deleted people.
                var reportData = db.AttendanceItemQrys.FromSqlRaw(@"SELECT P.*,  E.ShiftStart, E.EventTime, E.EventTimeZone, E.EventType  
                                FROM EventLogs E INNER JOIN person P ON E.PersonID = P.PersonID WHERE E.ShiftStart BETWEEN {2} AND {3} AND ({0} OR E.PersonID={1})", allUsers, personId, startDate.Date.ToString("yyyy-MM-dd"), endDate.Date.AddDays(1).ToString("yyyy-MM-dd")).ToList();
                List<NCheck.Core.Reports.AttendanceReportView> attendanceReports = new List<NCheck.Core.Reports.AttendanceReportView>();
                foreach (var item in reportData)
                {
                    // Any EventType value not matched below keeps this default text.
                    String Direction = "Not Known";
                    switch (item.EventType)
                    {
                        case EventType.CHECKIN:
                            Direction = "Check In";
                            break;
                        case EventType.CHECKOUT:
                            Direction = "Check Out";
                            break;
                        case EventType.UNIDENTIFIED:
                            Direction = "Unidentified";
                            break;
                    }

                    attendanceReports.Add(new NCheck.Core.Reports.AttendanceReportView
                    {
                        Name = item.FirstName + " " + item.LastName,
                        EmpCode = item.EmployeeCode,
                        Time = item.EventTime.AddSeconds(item.EventTimeZone),
                        Direction = Direction
                    });
                }

                NCheckResponse<List<NCheck.Core.Reports.AttendanceReportView>> response = new NCheckResponse<List<NCheck.Core.Reports.AttendanceReportView>>
                {
                    StatusCode = NCheckResponseStatus.SUCCESS,
                    StatusDescription = "",
                    ReturnValue = attendanceReports
                };

                return response;
            }
            catch (Exception e)
            {
                NCheckResponse<List<NCheck.Core.Reports.AttendanceReportView>> response = new NCheckResponse<List<NCheck.Core.Reports.AttendanceReportView>>
                {
                    StatusCode = NCheckResponseStatus.ERROR,
                    StatusDescription = "",
                    ReturnValue = null
                };

                return response;
            }
        }

        /// <summary>
        /// Returns all events whose shift starts on the given calendar day, with each Person loaded
        /// and sorted by local event time. There is no try block here, so database errors reach the
        /// caller as exceptions.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<List<EventLog>> GetEventLogs(Person selectedPerson, DateTime startDate)
        {
            LocalDbContext db = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application);

            bool allUsers = selectedPerson == null;
            long personId = selectedPerson == null ? -1 : selectedPerson.PersonID;

            var eventLogs = db.EventLogs.Include("Person").Where(x => (allUsers || x.PersonID == personId) && x.ShiftStart.Date == startDate.Date).OrderBy(x => x.EventTimeLocal).ToList();

            return new NCheckResponse<List<EventLog>>
            {
                StatusCode = NCheckResponseStatus.SUCCESS,
                ReturnValue = eventLogs,
                StatusDescription = "Event logs retrieved"
            };
        }

        /// <summary>
        /// Rebuilds event types and pair links for every person's events of one shift day, then
        /// saves them in one batch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<bool> ReEvaluateEventLogs(DateTime shiftStart)
        {
            using (LocalDbContext db = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application))
            {
                try
                {
                    // People are loaded into a list first so the per-person event queries run
                    // against a materialized list.
                    foreach (var p in db.People.ToList())
                    {
                        // Events are matched on EmployeeCode rather than PersonID. The local-time
                        // window runs from the day before the shift date up to, but not including,
                        // the day after, and the event must also have its shift start on that
                        // date.
                        var eventLogs = db.EventLogs.Include("Person").Where(x =>
                                x.Person.EmployeeCode == p.EmployeeCode
                                && x.EventTimeLocal >= shiftStart.Date.AddDays(-1)
                                && x.EventTimeLocal < shiftStart.Date.AddDays(1)
                                && x.ShiftStart.Date == shiftStart.Date)
                            .OrderBy(x => x.EventTimeLocal)
                            .ToArray();

                        if (eventLogs.Length > 0)
                        {
                            // The earliest event always becomes a check-in. Each event's links are
                            // cleared before reuse so that pairings from an earlier evaluation
                            // cannot survive.
                            eventLogs[0].EventType = EventType.CHECKIN;
                            eventLogs[0].NextEventID = null;
                            eventLogs[0].PreviousEventID = null;
                            EventLog previousEventLog = eventLogs[0];
                            for (int i = 1; i < eventLogs.Length; i++)
                            {
                                var eventLog = eventLogs[i];
                                eventLog.NextEventID = null;
                                eventLog.PreviousEventID = null;

                                // Types alternate after a check-in, and only a check-in followed
                                // by a check-out is linked both ways. For events A, B, C, D, E:
                                // A↔B and C↔D become linked pairs, and E stays an unlinked
                                // check-in. UNIDENTIFIED events are overwritten as well.
                                if (previousEventLog.EventType == EventType.CHECKIN)
                                {
                                    eventLog.EventType = EventType.CHECKOUT;
                                    eventLog.PreviousEventID = previousEventLog.EventLogID;
                                    previousEventLog.NextEventID = eventLog.EventLogID;
                                }
                                else
                                {
                                    eventLog.EventType = EventType.CHECKIN;
                                }
                                previousEventLog = eventLog;
                            }
                        }
                    }
                    // Every edit above is on tracked entities, so this single call writes all
                    // people's changes. If an exception occurs before this point, nothing is
                    // saved.
                    db.SaveChanges();
                }
                catch (Exception e)
                {
                    _logger.Error(e);
                    return new NCheckResponse<bool>
                    {
                        StatusCode = NCheckResponseStatus.ERROR,
                        ReturnValue = false,
                        StatusDescription = "Re evaluate eventlogs failed"
                    };
                }
            }
            return new NCheckResponse<bool>
            {
                StatusCode = NCheckResponseStatus.SUCCESS,
                ReturnValue = true,
                StatusDescription = "Re evaluate eventlogs successfully"
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<List<Shift>> GetAllShifts()
        {
            using (LocalDbContext db = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application))
            {
                try
                {
                    // The Tasks set holds Shift entities; the whole table is returned without
                    // filtering.
                    var allShifts = db.Tasks.ToList();
                    return new NCheckResponse<List<Shift>>
                    {
                        StatusCode = NCheckResponseStatus.SUCCESS,
                        ReturnValue = allShifts,
                        StatusDescription = "Get all shifts success"
                    };
                }
                catch (Exception e)
                {
                    _logger.Error(e);
                    return new NCheckResponse<List<Shift>>
                    {
                        StatusCode = NCheckResponseStatus.ERROR,
                        ReturnValue = null,
                        StatusDescription = "Get all shifts failed"
                    };
                }
            }
        }

        /// <summary>
        /// If no event has the id, nothing changes and the response is still SUCCESS, with a null
        /// ReturnValue.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<EventLog> DeleteEventLog(long eventLogId)
        {
            EventLog newLastEvent = null;
            EventLog existingEvent = null;
            using (LocalDbContext db = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application))
            {
                existingEvent = db.EventLogs.FirstOrDefault(x => x.EventLogID == eventLogId);
                if (existingEvent != null)
                {
                    // The next neighbour is unlinked first. This clears the current event's
                    // NextEventID, so the later call for the previous neighbour can only clear the
                    // backward link.
                    if (existingEvent.NextEventID != null)
                    {
                        var nextEvent = db.EventLogs.Where(x => x.EventLogID == existingEvent.NextEventID).FirstOrDefault();
                        MakeNeighboursFree(existingEvent, nextEvent);
                    }

                    if (existingEvent.PreviousEventID != null)
                    {
                        var previousEvent = db.EventLogs.Where(x => x.EventLogID == existingEvent.PreviousEventID).FirstOrDefault();
                        MakeNeighboursFree(existingEvent, previousEvent);
                    }

                    // The removed entity keeps its property values in memory, so it can still be
                    // serialized below and returned to the caller.
                    db.EventLogs.Remove(existingEvent);

                    string auditMessage = string.Empty;
                    // A serialization failure is logged and the audit row is stored with an empty
                    // message instead of aborting the delete.
                    try
                    {
                        JsonSerializer serializer = new JsonSerializer();
                        auditMessage = JsonConvert.SerializeObject(existingEvent);
                    }
                    catch (Exception e)
                    {
                        _logger.Error(e);
                    }
                    // The audit row goes into the same context, so it is committed by the same
                    // SaveChanges as the removal.
                    db.AuditLogs.Add(new AuditLog(AuditAction.DELETE_EVENTLOG, "Deleted event log", "Admin", auditMessage, null));

                    db.SaveChanges();

                    // Runs after the save, so the deleted row is excluded. It takes the latest
                    // remaining event of the same person, shift start and task at or before the
                    // deleted time, and that event is used after this context has been disposed.
                    newLastEvent = db.EventLogs.Where(x => x.PersonID == existingEvent.PersonID && x.ShiftStart == existingEvent.ShiftStart && x.TaskID == existingEvent.TaskID && x.EventTime <= existingEvent.EventTime).OrderBy(x => x.EventTime).LastOrDefault();
                }
            }

            if (newLastEvent != null)
            {
                FixEventLifeCycle(newLastEvent);
            }

            return new NCheckResponse<EventLog>
            {
                StatusCode = NCheckResponseStatus.SUCCESS,
                ReturnValue = existingEvent,
                StatusDescription = "Event log is deleted."
            };
        }

        /// <summary>
        /// Clears a link only when both sides agree. If current.NextEventID is set and the
        /// neighbour's PreviousEventID equals the current id, both are nulled. The same rule
        /// applies to the previous/next pair. Null arguments and one-sided links are left as they
        /// are.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MakeNeighboursFree(EventLog currentEvent, EventLog neighbourEvent)
        {
            if (currentEvent != null && currentEvent.NextEventID != null)
            {
                if (neighbourEvent != null && neighbourEvent.PreviousEventID == currentEvent.EventLogID)
                {
                    neighbourEvent.PreviousEventID = null;
                    currentEvent.NextEventID = null;
                }
            }
            if (currentEvent != null && currentEvent.PreviousEventID != null)
            {
                if (neighbourEvent != null && neighbourEvent.NextEventID == currentEvent.EventLogID)
                {
                    neighbourEvent.NextEventID = null;
                    currentEvent.PreviousEventID = null;
                }
            }
        }
    }
}
