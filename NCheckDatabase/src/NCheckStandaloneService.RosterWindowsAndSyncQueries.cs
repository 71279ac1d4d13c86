/*
 * Builds a person's candidate roster entries around an event time, derives check-in and check-out
 * windows for a shift, and maintains event-log records. CreateRostersList expands rosters into
 * dated items for the fortnight around the event's date and sorts them into three lists. The
 * window helpers feed CalculateTimeDifferrence, which turns those windows into a distance in
 * seconds. The public methods each open their own LocalDbContext from clientInfo and settings, and
 * dispose of it before returning. Several sync queries only log an error and return a "Not
 * implemented." response.
 */
using BCrypt.Net;
using CsvHelper;
using CsvHelper.Configuration;
using Microsoft.EntityFrameworkCore;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Util;
using NCheckDatabase.Utils;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;

namespace NCheckDatabase
{
    public partial class NCheckStandaloneService : NCheckStandaloneAdminService, INCheckStanaloneService
    {
        #region private

        /// <summary>
        /// Returns three ordered candidate lists for the person at eventData.Time. Items come from
        /// the database, plus optional default-shift entries. Each list is sorted by nearness in
        /// time, with ties broken by a preference score: 2 when the job location code equals the
        /// device's, plus 1 when PersonTypes equals the device's identify types. A score of 3
        /// therefore sorts first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private (List<RosterItemQry> today, List<RosterItemQry> previousCheckIn, List<RosterItemQry> tomorrow) CreateRostersList(LocalDbContext context, RegisterEventData eventData, Person person, UserGroup group, PhysicalLocation deviceLocation)
        {

            // The recursive CTE yields 15 dates, from 7 days before the event's date through 7
            // days after it. For each date within a roster's start and end range, daynumber is the
            // days since startdate modulo 7 × repetition. Items are joined on that day number and
            // kept when assigned to one of the person's groups, to the person directly, or to
            // neither. UNION ALL can return an item once per matching branch.
            var rawItems = context.RosterItemQrys
                              .FromSqlRaw(
                                  @"SELECT B.*,A.rosterdate
                         FROM (
                            SELECT r.*, rd.rosterdate,  (julianday(rd.rosterdate) - julianday(r.startdate))% (7 * r.repetition) AS daynumber
                            FROM rosters r 
                            INNER JOIN ( WITH RECURSIVE cnt(x) AS (SELECT DATETIME({0},'-7 DAYS')  UNION ALL SELECT DATETIME(x, '+1 DAYS')  FROM cnt Limit 15) SELECT x AS rosterdate FROM cnt AS rosterdate) rd
                            WHERE rd.rosterdate >= r.startdate AND (r.enddate IS NULL OR rd.rosterdate<r.enddate)
                         ) A
                         INNER JOIN rosteritems B ON A.rosterid = B.rosterid AND A.DayNumber=B.DayNumber 
                         INNER JOIN (
                             SELECT RIPG.* FROM RosterItemPersonGroup RIPG  INNER JOIN  
                             ( SELECT DISTINCT UG.UserGroupID FROM UserGroups UG INNER JOIN UserGroupPeople UGP ON UG.UserGroupID = UGP.UserGroupID AND UGP.PersonId={1}) RIGP1 ON  RIPG.UserGroupID = RIGP1.UserGroupID 
                             UNION ALL
                             SELECT RIPG.* FROM RosterItemPersonGroup RIPG  WHERE RIPG.PersonId={1}
                             UNION ALL
                             SELECT RIPG.* FROM RosterItemPersonGroup RIPG WHERE RIPG.PersonId IS NULL and RIPG.UserGroupID IS NULL) B1 ON B.RosterItemID = B1.RosterItemID
                        LEFT JOIN PhysicalLocations PL ON B.JobLocationID = PL.Id
                        LEFT JOIN UserGroups UG ON B1.UserGroupID = UG.UserGroupID ",
                                  eventData.Time.Date,// datevalue
                                  person.PersonID, // PersonId
                                  group?.GroupCode, // GroupCode
                                  deviceLocation?.LocationCode// LocationCode
                                  )
                                                  .Include(x => x.Roster)
                                                  .Include(x => x.Task)
                                                  .Include(x => x.JobLocation)
                                                  .Include(x => x.Person);

            // Materialises the query so the default-shift entries below can be appended and sorted
            // in memory.
            var rosterList = rawItems.ToList();

            // Unless the setting is DONT_ALLOW, one default-shift entry is added per day from 7
            // days before to 7 days after DateTime.Today. That is 15 entries, and they have no
            // roster, person or location.
            if (DeviceSettingsUtils.GetValueAndCovertFor<AllowDefaultShift>(ServiceSettingKey.DEFAULT_WITH_OTHER_SHIFTS, AllowDefaultShift.ALLOW_WHEN_SHIFT) != AllowDefaultShift.DONT_ALLOW)
            {
                for (int i = -7; i <= 7; i++)
                {
                    rosterList.Add(new RosterItemQry() { Task = settings.DefaultShift, RosterDate = DateTime.Today.AddDays(i) });
                }
            }
            // The device's identify-person types feed the person-type part of the tie-break score
            // in all three sorts.
            var deviceType = settings.RegistrationInfo.DeviceInfo.IdentifyPersonTypes;
            // An item is dropped when its work start falls strictly between its roster date and
            // the event, or its work end falls strictly between the event and its roster date. The
            // rest are ordered by the rounded smaller gap, in seconds, from the event to either
            // the work start or the roster date.
            var todayRecords = rosterList.Where(r => !(r.RosterDate < r.RosterItemWorkStartTime && r.RosterItemWorkStartTime < eventData.Time || r.RosterDate > r.RosterItemWorkEndTime && r.RosterItemWorkEndTime > eventData.Time))
              .OrderBy(r => Math.Round(Math.Min(Math.Abs((eventData.Time - r.RosterItemWorkStartTime).TotalSeconds), Math.Abs((eventData.Time - r.RosterDate).TotalSeconds)))).ThenByDescending(r => (r.JobLocationCode == deviceLocation?.LocationCode ? 2 : 0) + (r.PersonTypes == deviceType ? 1 : 0))
              .ToList(); // active in next/prev 24 hours
            // Keeps items whose work starts within the 24 hours after the event. They are ordered
            // by rounded hours until start, so starts 1.6 h and 2.4 h away both round to 2 and the
            // preference score decides between them.
            var yesterdayRecords = rosterList.Where(r => r.RosterItemWorkStartTime > eventData.Time && r.RosterItemWorkStartTime < eventData.Time.AddDays(1))
                .OrderBy(r => Math.Round((r.RosterItemWorkStartTime - eventData.Time).TotalHours)).ThenByDescending(r => (r.JobLocationCode == deviceLocation?.LocationCode ? 2 : 0) + (r.PersonTypes == deviceType ? 1 : 0))
                .ToList(); // active in next 24 hours

            // Keeps items with a roster date before the event and a work end later than one day
            // before it. They are ordered by rounded hours since the end, which is negative, and
            // so sorted first, when the end is still ahead.
            var tomorrowRecords = rosterList.Where(r => r.RosterDate < eventData.Time && r.RosterItemWorkEndTime > eventData.Time.AddDays(-1))
                .OrderBy(r => Math.Round((eventData.Time - r.RosterItemWorkEndTime).TotalHours)).ThenByDescending(r => (r.JobLocationCode == deviceLocation?.LocationCode ? 2 : 0) + (r.PersonTypes == deviceType ? 1 : 0))
                .ToList(); // active in prev 24 hours


            // The list built as yesterdayRecords goes into the previousCheckIn slot, and
            // tomorrowRecords into the tomorrow slot.
            return (todayRecords, yesterdayRecords, tomorrowRecords);

        }

        /// <summary>
        /// Without a check-in restriction, the check-in window opens halfway through the gap
        /// between the shift's end and start clock times. With integer division, a 09:00–17:00
        /// shift gives 01:00 on the day before the roster date. A 22:00–06:00 shift gives 14:00 on
        /// the roster date.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DateTime GetMidnightShiftCheckinStart(DateTime rosterDate, Shift rosterItemTask)
        {
            // Negative for a shift whose end clock time is earlier than its start, meaning it
            // crosses midnight.
            var rosterDuration = rosterItemTask.EndTimeSeconds - rosterItemTask.StartTimeSeconds;
            // Rounds a positive duration up to whole days; 8 h gives 1. A negative duration gives
            // 0, because integer division truncates toward zero and its remainder is not positive.
            var days4Roster = rosterDuration / (24 * 3600) + (rosterDuration % (24 * 3600) > 0 ? 1 : 0);
            // For 09:00–17:00 this is 17:00 on the previous day. For 22:00–06:00 it is 06:00 on
            // the roster date.
            var rosterStart = rosterDate.Date.AddSeconds(rosterItemTask.EndTimeSeconds).AddDays(-days4Roster); // start date of rosterTask
            var rosterEnd = rosterDate.Date.AddSeconds(rosterItemTask.StartTimeSeconds);
            // Half of the gap up to the shift's start: 16 h / 2 = 8 h in both examples.
            var currentSecond = rosterEnd.Subtract(rosterStart).TotalSeconds / 2;
            return rosterStart.AddSeconds(currentSecond);
        }

        /// <summary>
        /// With RestrictCheckin, the configured offset is added to rosterDate itself, not its
        /// midnight, and a null offset gives rosterDate unchanged. Otherwise the midpoint rule
        /// applies.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DateTime GetCheckinStart(DateTime rosterDate, Shift rosterItemTask)
        {
            return rosterItemTask.RestrictCheckin ? rosterDate.AddSeconds(rosterItemTask.CheckinStart ?? 0) : GetMidnightShiftCheckinStart(rosterDate, rosterItemTask);
        }

        /// <summary>
        /// The check-in window closes halfway through the gap after the shift. For 09:00–17:00 that
        /// is 01:00 on the day after the roster date. For 22:00–06:00 it is 14:00 on the roster
        /// date, the same instant the window opens.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DateTime GetMidnightShiftCheckinEnd(DateTime rosterDate, Shift rosterItemTask)
        {
            var rosterDuration = rosterItemTask.EndTimeSeconds - rosterItemTask.StartTimeSeconds;
            var days4Roster = rosterDuration / (3600 * 24) + (rosterDuration % (3600 * 24) > 0 ? 1 : 0);
            // The shift's next start: for a 09:00 start with days4Roster 1, this is 09:00 on the
            // following day.
            var rosterStart = rosterDate.Date.AddDays(days4Roster).AddSeconds(rosterItemTask.StartTimeSeconds);
            var rosterEnd = rosterDate.Date.AddSeconds(rosterItemTask.EndTimeSeconds);
            // Half the gap from the shift's end clock time to its next start. For 17:00 to 09:00
            // next day, that is 8 h, giving 01:00.
            var currentSecond = rosterStart.Subtract(rosterEnd).TotalSeconds / 2;
            return rosterEnd.AddSeconds(currentSecond);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private DateTime GetCheckinEnd(DateTime rosterDate, Shift rosterItemTask)
        {
            return rosterItemTask.RestrictCheckin ? rosterDate.AddSeconds(rosterItemTask.CheckinEnd ?? 0) : GetMidnightShiftCheckinEnd(rosterDate, rosterItemTask);
        }

        /// <summary>
        /// Checkout opens at the same midpoint instant as unrestricted check-in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DateTime GetMidnightShiftCheckoutStart(DateTime rosterDate, Shift rosterItemTask)
        {
            return GetMidnightShiftCheckinStart(rosterDate, rosterItemTask);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private DateTime GetCheckoutStart(DateTime rosterDate, Shift rosterItemTask)
        {
            // RestrictCheckout works like RestrictCheckin: the offset is added to rosterDate, and
            // a null offset counts as 0.
            return rosterItemTask.RestrictCheckout ? rosterDate.AddSeconds(rosterItemTask.СheckoutStart ?? 0) : GetMidnightShiftCheckoutStart(rosterDate, rosterItemTask);
        }

        /// <summary>
        /// Without a checkout restriction, the checkout window closes at the shift's next start.
        /// For 09:00–17:00 that is 09:00 on the following day; for 22:00–06:00 it is 22:00 on the
        /// roster date.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DateTime GetMidnightShiftCheckoutEnd(DateTime rosterDate, Shift rosterItemTask)
        {
            var rosterDuration = rosterItemTask.EndTimeSeconds - rosterItemTask.StartTimeSeconds;
            var days4Roster = rosterDuration / (3600 * 24) + (rosterDuration % (3600 * 24) > 0 ? 1 : 0);
            var rosterEndDate = rosterDate.Date.AddDays(days4Roster);
            return rosterEndDate.AddSeconds(rosterItemTask.StartTimeSeconds);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private DateTime GetCheckoutEnd(DateTime rosterDate, Shift rosterItemTask)
        {
            return rosterItemTask.RestrictCheckout ? rosterDate.AddSeconds(rosterItemTask.СheckoutEnd ?? 0) : GetMidnightShiftCheckoutEnd(rosterDate, rosterItemTask);
        }

        /// <summary>
        /// Returns how many seconds the event lies outside the relevant window, or 0 inside it.
        /// CHECKOUT uses the checkout window, and every other event type uses the check-in window.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double CalculateTimeDifferrence(DateTime eventTime, DateTime rosterDate, Shift rosterItemTask, EventType eventType)
        {
            DateTime start, end;
            if (eventType == EventType.CHECKOUT)
            {
                start = GetCheckoutStart(rosterDate, rosterItemTask);
                end = GetCheckoutEnd(rosterDate, rosterItemTask);
            }
            else
            {
                start = GetCheckinStart(rosterDate, rosterItemTask);
                end = GetCheckinEnd(rosterDate, rosterItemTask);
            }
            // For a window of 08:00–10:00, an event at 07:30 gives 1800, one at 10:15 gives 900,
            // and one at 09:00 gives 0. Both edges count as inside.
            return Math.Round(eventTime < start ? (start - eventTime).TotalSeconds : (eventTime > end ? (eventTime - end).TotalSeconds : 0));
        }

        /// <summary>
        /// Maps a peripheral type to its biometric modality. FACE, and any type not listed, gives
        /// FACE.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private BiometricType GetModalityType(PeripheralType ptype)
        {
            var modality = BiometricType.FACE;
            switch (ptype)
            {
                case (PeripheralType.FACE):
                    modality = BiometricType.FACE;
                    break;
                case (PeripheralType.FINGER):
                    modality = BiometricType.FINGER;
                    break;
                case (PeripheralType.IRIS):
                    modality = BiometricType.IRIS;
                    break;
                default: break;
            }

            return modality;
        }

        #endregion

        /// <summary>
        /// Removes or flags the event with the latest EventTime, then repairs the links of the
        /// neighbouring events. On success it returns that event's ID. When no event exists or any
        /// exception occurs, it returns ERROR with -1, and the exception is not rethrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<long> CancelLastEvent()
        {
            NCheckResponse<long> response;

            try
            {
                using (LocalDbContext context = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings), clientInfo.Application))
                {
                    // The newest event is chosen by EventTime, while the neighbours below are
                    // found by EventTimeLocal.
                    var lastEvent = context.EventLogs.OrderByDescending(x => x.EventTime).FirstOrDefault();

                    if (lastEvent == null)
                    {
                        response = new NCheckResponse<long>()
                        {
                            StatusCode = NCheckResponseStatus.ERROR,
                            ReturnValue = -1,
                            StatusDescription = "Error canceling event"
                        };
                        return response;
                    }

                    // Clears the back-reference of the first record whose PreviousEventID points
                    // at the cancelled event. Any further such records are left unchanged.
                    var previouEventLog = context.EventLogs.Where(x => x.PreviousEventID == lastEvent.EventLogID).FirstOrDefault();
                    if (previouEventLog != null)
                    {
                        previouEventLog.PreviousEventID = null;
                    }
                    // Likewise clears the first forward reference pointing at the cancelled event.
                    var nextEventLog = context.EventLogs.Where(x => x.NextEventID == lastEvent.EventLogID).FirstOrDefault();
                    if (nextEventLog != null)
                    {
                        nextEventLog.NextEventID = null;
                    }

                    // The nearest earlier and later events by local time are candidates for
                    // linking directly to each other. Each side is picked by EventTime ordering
                    // within its local-time range.
                    var previouEventLogForLink = context.EventLogs.Where(x => x.EventTimeLocal < lastEvent.EventTimeLocal).OrderByDescending(x => x.EventTime).FirstOrDefault();
                    var nextEventLogForLink = context.EventLogs.Where(x => x.EventTimeLocal > lastEvent.EventTimeLocal).OrderBy(x => x.EventTime).FirstOrDefault();

                    // They are linked only as a CHECKIN followed by a CHECKOUT; other pairs stay
                    // unlinked.
                    if (previouEventLogForLink != null && nextEventLogForLink != null &&
                        previouEventLogForLink.EventType == EventType.CHECKIN && nextEventLogForLink.EventType == EventType.CHECKOUT)
                    {
                        previouEventLogForLink.NextEventID = nextEventLogForLink.EventLogID;
                        nextEventLogForLink.PreviousEventID = previouEventLogForLink.EventLogID;
                    }

                    // The row is physically removed on a Standalone service or while it is still
                    // PENDING sync. Otherwise it stays in the table with IsDeleted set.
                    if (settings.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.Standalone || lastEvent.SyncStatus == SyncStatus.PENDING)
                    {
                        context.EventLogs.Remove(lastEvent);
                    }
                    else
                    {
                        lastEvent.IsDeleted = true;
                    }
                    // The link changes and the removal or flag are written together in one
                    // SaveChanges call.
                    context.SaveChanges();

                    response = new NCheckResponse<long>()
                    {
                        StatusCode = NCheckResponseStatus.SUCCESS,
                        ReturnValue = lastEvent.EventLogID,
                        StatusDescription = "Event log is deleted."
                    };
                    return response;
                }
            }
            catch (Exception)
            {
                response = new NCheckResponse<long>()
                {
                    StatusCode = NCheckResponseStatus.ERROR,
                    ReturnValue = -1,
                    StatusDescription = "Error canceling event"
                };
                return response;
            }
        }

        /// <summary>
        /// Returns NOT_ALLOWED_IN_STANDALONE with no content, whatever the state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<LicenseContent> RequestLicense()
        {
            NCheckResponse<LicenseContent> response = new NCheckResponse<LicenseContent>()
            {
                ReturnValue = null,
                StatusCode = NCheckResponseStatus.NOT_ALLOWED_IN_STANDALONE,
                StatusDescription = "License generation is not allowed"
            };

            return response;
        }

        /// <summary>
        /// Stores biometric data for an identified event. EventIdReference is a 1-based position
        /// among the event's rows ordered by EventIdDataID. There is no try/catch, so exceptions
        /// reach the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<object> UpdateEventData(long eventId, EventIdData data)
        {
            using (LocalDbContext context = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings), clientInfo.Application))
            {
                // A reference of 0 or less saves nothing, yet SUCCESS is still returned.
                if (data.EventIdReference > 0)
                {
                    // With 3 rows and a reference of 2, the second row (index 1) is overwritten.
                    // With 1 row and a reference of 2, a new row is added instead.
                    var dbdata = context.EventIdData.Where(x => x.EventLogID == eventId).OrderBy(x => x.EventIdDataID).ToList();
                    if (dbdata != null && dbdata.Count >= data.EventIdReference)
                    {
                        var eventIdData = dbdata[data.EventIdReference - 1];
                        eventIdData.RawData = data.RawData;
                        eventIdData.TemplateData = data.TemplateData;
                        eventIdData.ComplianceValues = data.ComplianceValues;
                    }
                    else
                    {
                        // A new row needs a peripheral whose code matches. If none matches,
                        // nothing is added and the method still reports SUCCESS.
                        var peripheral = context.Peripherals.Where(x => x.PeripheralCode == data.Peripheral.PeripheralCode).FirstOrDefault();
                        if (peripheral != null)
                        {
                            context.EventIdData.Add(new EventIdData()
                            {
                                EventLogID = eventId,
                                PeripheralType = data.PeripheralType,
                                PeripheralID = peripheral.PeripheralID,
                                RawData = data.RawData,
                                TemplateData = data.TemplateData,
                                ComplianceValues = data.ComplianceValues
                            });

                        }
                    }
                    context.SaveChanges();
                }
                NCheckResponse<object> response = new NCheckResponse<object>()
                {
                    ReturnValue = null,
                    StatusCode = NCheckResponseStatus.SUCCESS,
                    StatusDescription = "Save event image is ok."
                };
                return response;
            }
        }

        /// <summary>
        /// Stores data for an unidentified event. Unlike UpdateEventData, EventIdReference here is
        /// a 0-based index: reference 0 updates the first row, and a reference equal to the row
        /// count adds a new one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<object> UpdateUnIdentifiedEventData(long eventId, UnIdentifiedIdData data)
        {
            using (LocalDbContext context = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings), clientInfo.Application))
            {
                var unIdentifiedEventLog = context.UnidentifiedEventLogs.FirstOrDefault(x => x.UnIdentifiedEventLogID == eventId);
                var peripheral = context.Peripherals.FirstOrDefault(x => x.PeripheralCode == data.Peripheral.PeripheralCode);

                // Nothing is written unless both the event log and the peripheral exist, and the
                // response is SUCCESS either way.
                if (unIdentifiedEventLog != null && peripheral != null)
                {
                    var dbdata = context.UnIdentifiedIdData.Where(x => x.UnIdentifiedEventLogID == eventId).OrderBy(x => x.UnidentifiedIdDataID).ToList();
                    // An update changes RawData, TemplateData and ComplianceValues but leaves
                    // IdDataSubType as stored. Only new rows take the subtype from data.
                    if (dbdata != null && dbdata.Count > data.EventIdReference)
                    {
                        var unIdentifiedIdData = dbdata[data.EventIdReference];
                        unIdentifiedIdData.RawData = data.RawData;
                        unIdentifiedIdData.TemplateData = data.TemplateData;
                        unIdentifiedIdData.ComplianceValues = data.ComplianceValues;
                    }
                    else
                    {
                        context.Add(new UnIdentifiedIdData()
                        {
                            UnIdentifiedEventLogID = eventId,
                            PeripheralID = peripheral.PeripheralID,
                            RawData = data.RawData,
                            TemplateData = data.TemplateData,
                            IdDataSubType = data.IdDataSubType,
                            ComplianceValues = data.ComplianceValues
                        });
                    }
                    context.SaveChanges();
                }
            }

            // Built after the context is disposed, so it does not reflect whether anything was
            // saved.
            NCheckResponse<object> response = new NCheckResponse<object>()
            {
                ReturnValue = null,
                StatusCode = NCheckResponseStatus.SUCCESS,
                StatusDescription = "Save unidentified data is ok."
            };
            return response;
        }

        /// <summary>
        /// Logs an error and returns ERROR with a null page, whatever the arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<PageData<Person>> GetUpdatedPersons(DateTime updatedAfter, int pageSize, int currentPage, long personID)
        {
            log.Error("Not implemented: GetUpdatedPersons");

            NCheckResponse<PageData<Person>> response = new NCheckResponse<PageData<Person>>()
            {
                ReturnValue = null,
                StatusCode = NCheckResponseStatus.ERROR,
                StatusDescription = "Not implemented."
            };
            return response;
        }

        /// <summary>
        /// Logs an error and returns ERROR with a null list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<List<UserGroup>> GetUpdatedGroups(DateTime updatedAfter)
        {
            log.Error("Not implemented: GetUpdatedGroups");

            NCheckResponse<List<UserGroup>> response = new NCheckResponse<List<UserGroup>>()
            {
                ReturnValue = null,
                StatusCode = NCheckResponseStatus.ERROR,
                StatusDescription = "Not implemented."
            };
            return response;
        }

        /// <summary>
        /// Logs an error and returns ERROR with a null list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<List<SyncMembershipView>> GetUpdatedMemberships(DateTime updatedAfter)
        {
            log.Error("Not implemented: GetUpdatedMemberships");

            NCheckResponse<List<SyncMembershipView>> response = new NCheckResponse<List<SyncMembershipView>>()
            {
                ReturnValue = null,
                StatusCode = NCheckResponseStatus.ERROR,
                StatusDescription = "Not implemented."
            };
            return response;
        }

        /// <summary>
        /// Logs an error and returns ERROR with no thumbnail.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<string> GetPersonThumbnail(string systemId)
        {
            log.Error("Not implemented: GetPersonThumbnail");

            NCheckResponse<string> response = new NCheckResponse<string>()
            {
                ReturnValue = null,
                StatusCode = NCheckResponseStatus.ERROR,
                StatusDescription = "Not implemented."
            };
            return response;
        }

        /// <summary>
        /// Logs an error and returns ERROR with no update data.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<PersonUpdateData> GetPersonUpdates(string systemId, bool includeImage, bool includeTemplate)
        {
            log.Error("Not implemented: GetPersonUpdates");

            NCheckResponse<PersonUpdateData> response = new NCheckResponse<PersonUpdateData>()
            {
                ReturnValue = null,
                StatusCode = NCheckResponseStatus.ERROR,
                StatusDescription = "Not implemented."
            };
            return response;
        }

        /// <summary>
        /// Returns the stored authentication image as Base64 text. If there is no matching record
        /// or the record has no image, it returns ERROR with null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<string> GetAuthImage(string systemId, long? AuthId)
        {
            using (LocalDbContext context = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings), clientInfo.Application))
            {
                // A record matches on SystemId or on AuthenticationDataID. A null AuthId becomes
                // -1, so then only SystemId can match. When several rows match, the first returned
                // is used.
                var dbdata = context.AuthenticationData.FirstOrDefault(x => x.SystemId == systemId || x.AuthenticationDataID == (AuthId ?? -1));
                string image = null;
                if (dbdata != null)
                {
                    if (dbdata.Image != null)
                    {
                        // An empty byte array encodes to an empty string, which is not null, so it
                        // is still reported as SUCCESS.
                        image = Convert.ToBase64String(dbdata.Image);
                    }
                }
                NCheckResponse<string> response = new NCheckResponse<string>()
                {
                    StatusCode = image != null ? NCheckResponseStatus.SUCCESS : NCheckResponseStatus.ERROR,
                    ReturnValue = image,
                    StatusDescription = image != null ? "get image is successfull" : "get image is failed"
                };
                return response;
            }
        }
    }
}
