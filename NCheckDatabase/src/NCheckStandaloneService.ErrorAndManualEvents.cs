/*
 * Turns stored scan records into corrected attendance events for the standalone service.
 * SaveErrorEventInValidOffNetwork reclassifies an existing unidentified or valid event as an error
 * event through HandleUnregisterEventLog. ManualEvent records a guard-entered event through
 * CreateRostersList and RecordEvent. Both load the source record with its id data and peripheral,
 * then copy its event time and id data onto the incoming RegisterEventData. Only after the new
 * event succeeds do they soft-delete the source, mark it synced and call SaveChanges.
 * HasRequireEvents checks an event type against the device's configured event mask, and
 * GetPeopleFromToImageEventIdData finds the people whose pass data matches a template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.EntityFrameworkCore;
using NCheck.Core;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;

namespace NCheckDatabase
{
    public partial class NCheckStandaloneService : NCheckStandaloneAdminService, INCheckStanaloneService
    {
        /// <summary>
        /// Returns true only when the event type's flag is set in the device's default
        /// configuration; a null type, or any type other than the three checked, gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasRequireEvents(EventType? eventType)
        {
            var cfgEvent = settings.RegistrationInfo.DeviceInfo
                .DefaultConfiguration.Events;
            // An unset mask (zero) counts as all three events enabled, so a device with no event
            // configuration accepts check-in, check-out and access.
            if (cfgEvent == 0)
            {
                cfgEvent = PeripheralConfigEvent.CHECKIN |
                           PeripheralConfigEvent.CHECKOUT |
                           PeripheralConfigEvent.ACCESS;
            }

            // Each type is tested against its own flag, e.g. a mask of CHECKIN|ACCESS accepts
            // CHECKIN and ACCESS but rejects CHECKOUT.
            if ((eventType == EventType.CHECKIN && (cfgEvent & PeripheralConfigEvent.CHECKIN) == PeripheralConfigEvent.CHECKIN)
                || (eventType == EventType.CHECKOUT &&
                    (cfgEvent & PeripheralConfigEvent.CHECKOUT) == PeripheralConfigEvent.CHECKOUT)
                || (eventType == EventType.ACCESS &&
                    (cfgEvent & PeripheralConfigEvent.ACCESS) == PeripheralConfigEvent.ACCESS))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Finds non-deleted people who hold a live pass whose id data has the template's
        /// peripheral type and equals the template's filtered text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<Person> GetPeopleFromToImageEventIdData(EventIdData template, LocalDbContext _Db)
        {
            // Template bytes are decoded as UTF-8, and every character other than letters, digits,
            // whitespace, '-' and '+' is dropped before the text is compared with PassIdData.Data.
            var personIdData = new string(Encoding.UTF8.GetString(template.TemplateData).Where(c => char.IsLetterOrDigit(c) || char.IsWhiteSpace(c) || c == '-' || c == '+').ToArray());
            // FromSqlRaw binds the {0}-{3} placeholders as parameters instead of splicing them
            // into the text. An assignment counts only when it is not deleted and the current time
            // falls inside its ValidFrom/ValidTo window, where a null bound is open-ended.
            return _Db.People
                        .FromSqlRaw(@"SELECT p.* FROM person p Inner JOIN PassAssignments pa ON p.PersonId=pa.PersonId AND pa.DeletedAt IS NULL AND (pa.ValidFrom IS NULL OR pa.ValidFrom <= {0}) AND (pa.ValidTo IS NULL OR pa.ValidTo>= {1})
	                            INNER JOIN Passes pa2 ON pa.PassId=pa2.PassId AND  pa2.DeletedAt IS NULL
	                            INNER JOIN PassIdData pid ON pa2.PassId=pid.PassId AND pid.PassIdType= {2} AND pid.Data= {3} WHERE p.ISDeleted=0 ", DateTime.Now, DateTime.Now, (int)template.PeripheralType, personIdData)
                        .ToList();
        }

        /// <summary>
        /// Converts an existing unidentified or valid event into an error event. Returns a report
        /// with both fields null when the source is missing or when the conversion yields nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private EventReport SaveErrorEventInValidOffNetwork(LocalDbContext _Db, RegisterEventData eventData)
        {
            // The error id takes precedence: when both ids are positive, only the unidentified
            // event is processed.
            if (eventData.ErrorEventId != null && eventData.ErrorEventId > 0)
            {
                var unidentifiedEvent = _Db.UnidentifiedEventLogs.Include(x => x.UnIdentifiedIdData).ThenInclude(x => x.Peripheral).Include("Person").FirstOrDefault(x => x.UnIdentifiedEventLogID == eventData.ErrorEventId);
                if (unidentifiedEvent == null)
                {
                    return new EventReport { ErrorEventId = null, UnidentifiedEventLogView = null };
                }
                // The peripheral is looked up, together with its Device, from the first id data
                // entry, so the source must carry at least one entry.
                var p = _Db.Peripherals.Include("Device").FirstOrDefault(x => x.PeripheralCode == unidentifiedEvent.UnIdentifiedIdData[0].Peripheral.PeripheralCode);
                var person = eventData.PersonID > 0 ? _Db.People.FirstOrDefault(x => x.PersonID == eventData.PersonID) : null;
                // The stored time is shifted by the zone offset in seconds, e.g. ServerTime 08:00
                // with TimeZone 3600 gives 09:00.
                eventData.Time = unidentifiedEvent.ServerTime.AddSeconds(unidentifiedEvent.TimeZone);
                eventData.TimeZone = unidentifiedEvent.TimeZone;

                // Every stored id data item is appended to the request, and all of them are tagged
                // with the single peripheral found above.
                foreach (var iddata in unidentifiedEvent.UnIdentifiedIdData)
                {
                    eventData.RegisterEventIdData.Add(new EventIdData
                    {
                        RawData = iddata.RawData,
                        TemplateData = iddata.TemplateData,
                        PeripheralType = p.PeripheralType,
                        Peripheral = p
                    });
                }

                // ErrorEventType must be set here; calling .Value on a null throws
                // InvalidOperationException.
                var (er, eventId) = HandleUnregisterEventLog(_Db, eventData, eventData.ErrorEventType.Value, p, person);

                // Only a non-null view counts as success. Otherwise the source stays untouched and
                // control falls through to the empty report.
                if (er != null)
                {
                    unidentifiedEvent.IsDeleted = true;
                    unidentifiedEvent.SyncStatus = SyncStatus.SUCCESS;
                    _Db.SaveChanges();
                    return new EventReport { ErrorEventId = eventId, UnidentifiedEventLogView = er };
                }
            }
            else if (eventData.ValidEventId != null && eventData.ValidEventId > 0)
            {
                var validEvent = _Db.EventLogs.Include(x => x.EventLogData).ThenInclude(x => x.Peripheral).Include("Person").FirstOrDefault(x => x.EventLogID == eventData.ValidEventId);
                if (validEvent == null)
                {
                    return new EventReport { ErrorEventId = null, UnidentifiedEventLogView = null };
                }
                var person = eventData.PersonID > 0 ? _Db.People.FirstOrDefault(x => x.PersonID == eventData.PersonID) : null;
                var peripheral = _Db.Peripherals.Include("Device").FirstOrDefault(x => x.PeripheralCode == validEvent.EventLogData[0].Peripheral.PeripheralCode);

                (UnidentifiedEventLogView er, long? eventId) erv;
                if (eventData.ValidEventId != null && eventData.ValidEventId > 0)
                {
                    eventData.Time = validEvent.EventTime.AddSeconds(validEvent.EventTimeZone);
                    eventData.TimeZone = (int)validEvent.EventTimeZone;
                    foreach (var iddata in validEvent.EventLogData)
                    {
                        eventData.RegisterEventIdData.Add(new EventIdData
                        {
                            RawData = iddata.RawData,
                            TemplateData = iddata.TemplateData,
                            PeripheralType = peripheral.PeripheralType,
                            Peripheral = peripheral
                        });
                    }
                }

                erv = HandleUnregisterEventLog(_Db, eventData, eventData.ErrorEventType.Value, peripheral, person);

                // A null or non-positive id counts as failure and leaves the valid event in place.
                if (erv.eventId > 0)
                {
                    // Detaches the event from its chain: the event pointing to it through
                    // PreviousEventID and the one pointing to it through NextEventID both lose
                    // that link, so no live event references the soft-deleted one. Only the first
                    // match of each is cleared.
                    var v = _Db.EventLogs.Where(x => x.PreviousEventID == validEvent.EventLogID).FirstOrDefault();
                    if (v != null)
                    {
                        v.PreviousEventID = null;
                    }
                    var n = _Db.EventLogs.Where(x => x.NextEventID == validEvent.EventLogID).FirstOrDefault();
                    if (n != null)
                    {
                        n.NextEventID = null;
                    }
                    validEvent.NextEventID = null;
                    validEvent.PreviousEventID = null;
                    // The soft delete, the SUCCESS sync status and the unlinking above are all
                    // persisted by the single SaveChanges below.
                    validEvent.IsDeleted = true;

                    validEvent.SyncStatus = SyncStatus.SUCCESS;
                    _Db.SaveChanges();
                    return new EventReport { ErrorEventId = erv.eventId, UnidentifiedEventLogView = erv.er };
                }
            }
            return new EventReport { ErrorEventId = null, UnidentifiedEventLogView = null };
        }

        /// <summary>
        /// Records a guard-entered event for the person with the request's employee code,
        /// optionally replacing an existing unidentified or valid event, whose time and id data are
        /// reused.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private EventReport ManualEvent(LocalDbContext _Db, RegisterEventData eventData)
        {
            UnIdentifiedEventLog unidentifiedEvent = null;
            EventLog eventLog = null;
            Peripheral p = null;
            Person person = null;

            // The person is matched by employee code and may be null when no one has that code;
            // the null is passed on to the roster lookup and to RecordEvent.
            person = _Db.People.FirstOrDefault(x => x.EmployeeCode == eventData.EmployeeCode);

            // When neither id is positive, p stays null and no time or id data is copied, so the
            // event keeps the caller's own time.
            if (eventData.ErrorEventId != null && eventData.ErrorEventId > 0)
            {
                unidentifiedEvent = _Db.UnidentifiedEventLogs.Include(x => x.UnIdentifiedIdData).ThenInclude(x => x.Peripheral).Include("Person").FirstOrDefault(x => x.UnIdentifiedEventLogID == eventData.ErrorEventId);
                if (unidentifiedEvent == null)
                {
                    // A missing unidentified event returns the requested id, while a missing valid
                    // event below returns -1, so the two cases give different reports.
                    return new EventReport { ErrorEventId = eventData.ErrorEventId };
                }
                p = _Db.Peripherals.Include("Device").FirstOrDefault(x => x.PeripheralCode == unidentifiedEvent.UnIdentifiedIdData[0].Peripheral.PeripheralCode);
                eventData.Time = unidentifiedEvent.ServerTime.AddSeconds(unidentifiedEvent.TimeZone);
                eventData.TimeZone = unidentifiedEvent.TimeZone;

                foreach (var iddata in unidentifiedEvent.UnIdentifiedIdData)
                {
                    eventData.RegisterEventIdData.Add(new EventIdData
                    {
                        RawData = iddata.RawData,
                        TemplateData = iddata.TemplateData,
                        PeripheralType = p.PeripheralType,
                        Peripheral = p
                    });
                }
            }
            else if (eventData.ValidEventId != null && eventData.ValidEventId > 0)
            {
                eventLog = _Db.EventLogs.Include(x => x.EventLogData).ThenInclude(x => x.Peripheral).Include("Person").FirstOrDefault(x => x.EventLogID == eventData.ValidEventId);
                if (eventLog == null)
                {
                    return new EventReport { ErrorEventId = -1 };
                }
                p = _Db.Peripherals.Include("Device").FirstOrDefault(x => x.PeripheralCode == eventLog.EventLogData[0].Peripheral.PeripheralCode);
                eventData.Time = eventLog.EventTime.AddSeconds(eventLog.EventTimeZone);
                eventData.TimeZone = (int)eventLog.EventTimeZone;

                foreach (var iddata in eventLog.EventLogData)
                {
                    eventData.RegisterEventIdData.Add(new EventIdData
                    {
                        RawData = iddata.RawData,
                        TemplateData = iddata.TemplateData,
                        PeripheralType = p.PeripheralType,
                        Peripheral = p
                    });
                }
            }

            // Roster candidates are built using the device's user group and location, either of
            // which is null when registration info is absent.
            var data = CreateRostersList(_Db,
                eventData,
                person,
                settings.RegistrationInfo?.DeviceInfo?.UserGroup, settings.RegistrationInfo?.DeviceInfo?.Location);
            RosterItemQry item = null;

            // CHECKIN takes the first of today's items, CHECKOUT the first previousCheckIn item
            // and ACCESS the first of tomorrow's. Any other or null type leaves item null.
            switch (eventData.EventType)
            {
                case EventType.CHECKIN:
                    item = data.today.FirstOrDefault();
                    break;
                case EventType.CHECKOUT:
                    item = data.previousCheckIn.FirstOrDefault();
                    break;
                case EventType.ACCESS:
                    item = data.tomorrow.FirstOrDefault();
                    break;
            }

            // With no roster item nothing is recorded; the report carries the unidentified event
            // id, or null when the source was a valid event.
            if (item == null)
            {
                log.Error("Not allowed to use default shift");
                return new EventReport { ErrorEventId = unidentifiedEvent?.UnIdentifiedEventLogID };
            }

            log.Info("Recording manual event");

            // EventType is non-null here, because a null type leaves item null and returns above.
            // Task, roster date and roster creator come from the chosen item, and the origin is
            // GUARD.
            var report = RecordEvent(_Db, eventData, eventData.EventType.Value, p, person, item.Task, item.RosterDate, item.Roster?.RosterCreator, EventOrigin.GUARD, null);

            // The source is retired only after RecordEvent produced an event log; on failure this
            // method calls no SaveChanges and returns the report as is.
            if (report.EventLog != null)
            {
                if (unidentifiedEvent != null)
                {
                    unidentifiedEvent.IsDeleted = true;
                    unidentifiedEvent.SyncStatus = SyncStatus.SUCCESS;
                }
                else if (eventLog != null)
                {
                    // Same unlinking as in SaveErrorEventInValidOffNetwork: events that reference
                    // this one lose that link before it is soft-deleted.
                    var v = _Db.EventLogs.Where(x => x.PreviousEventID == eventLog.EventLogID).FirstOrDefault();
                    if (v != null)
                    {
                        v.PreviousEventID = null;
                    }
                    var n = _Db.EventLogs.Where(x => x.NextEventID == eventLog.EventLogID).FirstOrDefault();
                    if (n != null)
                    {
                        n.NextEventID = null;
                    }
                    eventLog.NextEventID = null;
                    eventLog.PreviousEventID = null;
                    eventLog.IsDeleted = true;

                    eventLog.SyncStatus = SyncStatus.SUCCESS;
                }

                _Db.SaveChanges();
            }
            else
            {
                log.Error("Error in recording Check In event by guard");
            }

            return report;
        }
    }
}
