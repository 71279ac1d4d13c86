/*
 * Registers one attendance or access event from a device. It first handles guard-entered and
 * error-correction events. For everything else it resolves the peripheral and then the person,
 * either from client-supplied ids or matching details, or by ID and biometric matching according
 * to the device mode. It then rejects blocked people, people on restricted leave, repeats within
 * the duplicate timeout and check-ins outside restricted locations. Finally it picks check-in or
 * check-out from the person's roster items and their latest logs, and writes the event through
 * RecordEvent. All steps share one LocalDbContext. Most rejections also write an error entry
 * through HandleUnregisterEventLog and return its view and id in the EventReport.
 */
using Microsoft.EntityFrameworkCore;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Util;
using NCheck.Core.Util.URLUtils;
using NCheckDatabase.Utils;
using Neurotec.Biometrics;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace NCheckDatabase
{
    public partial class NCheckStandaloneService : NCheckStandaloneAdminService, INCheckStanaloneService, INCheckService
    {
        /// <summary>
        /// Returns a response whose StatusCode tells which branch decided the outcome. The null
        /// check runs before any database context is created, so a null request touches no storage.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<EventReport> RegisterEvent(RegisterEventData eventData)
        {
            log.Info("Start register event");
            if (eventData == null)
            {
                return new NCheckResponse<EventReport>
                {
                    StatusCode = NCheckResponseStatus.INVALID_PARAMETERS,
                    StatusDescription = "Empty identification data"
                };
            }
            Person person = null;
            // One context is built per call from the current client and settings. Every helper
            // below gets this same instance, so lookups and writes in one call all go to the same
            // database file.
            LocalDbContext dbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings), clientInfo.Application, null);
            // Guard-entered valid events and events that carry an ErrorEventId skip peripheral and
            // person resolution entirely. A non-guard request with an ErrorEventId above zero also
            // lands here, while a guard request whose ValidEventId is zero or less continues to
            // the normal path.
            if ((eventData.Origin == EventOrigin.GUARD && eventData.ValidEventId > 0) || eventData.ErrorEventId > 0)
            {
                log.Info("Recording guard event");
                // An EventType in the request means the guard is supplying a valid event, which
                // ManualEvent records. Without one, the existing error event is updated through
                // SaveErrorEventInValidOffNetwork.
                if (eventData.EventType != null)
                {
                    log.Info("Recording valid event by guard");
                    var reportLog = ManualEvent(dbContext, eventData);
                    // ManualEvent signals failure by filling ErrorEventId in the report it
                    // returns, so a null ErrorEventId is read as success. In both cases that
                    // report is passed back to the caller.
                    if (reportLog.ErrorEventId == null)
                    {
                        log.Info("Recording valid event Success");
                        return new NCheckResponse<EventReport>
                        {
                            ReturnValue = reportLog,
                            StatusCode = NCheckResponseStatus.SUCCESS,
                            StatusDescription = "manual event added successfully"
                        };
                    }
                    else
                    {
                        log.Error("Failed recording valid event by guard");
                        return new NCheckResponse<EventReport>
                        {
                            ReturnValue = reportLog,
                            StatusCode = NCheckResponseStatus.ERROR,
                            StatusDescription = "failed to add manual event"
                        };
                    }
                }
                else
                {
                    log.Info("Recording unidentified event Success");
                    // This branch always reports SUCCESS and returns whatever
                    // SaveErrorEventInValidOffNetwork produces. Its result is not inspected here.
                    return new NCheckResponse<EventReport>
                    {
                        ReturnValue = SaveErrorEventInValidOffNetwork(dbContext, eventData),
                        StatusCode = NCheckResponseStatus.SUCCESS,
                        StatusDescription = "modified unidenified event"
                    };
                }
            }
            // Every later step indexes RegisterEventIdData[0], for the peripheral code and the
            // event image. This guard is what makes that index valid, because an empty list is
            // rejected here with an ERROR entry and no peripheral or person.
            if (eventData.RegisterEventIdData == null || eventData.RegisterEventIdData.Count == 0)
            {
                log.Error("Invalid identification data");
                (UnidentifiedEventLogView unidentifiedEventLogView, long? evetntLogId) = HandleUnregisterEventLog(
                       dbContext, eventData, ErrorEventType.ERROR, null, null);
                return new NCheckResponse<EventReport>
                {
                    StatusCode = NCheckResponseStatus.INVALID_PARAMETERS,
                    StatusDescription = "Invalid identification data",
                    ReturnValue = new EventReport()
                    {
                        UnidentifiedEventLogView = unidentifiedEventLogView,
                        ErrorEventId = evetntLogId
                    }
                };
            }
            // The peripheral is found by the code on the first identification item only, and its
            // Device and Device.Location are loaded with it. Any other items in the list are
            // assumed to come from the same device for this lookup.
            var peripheral = dbContext.Peripherals
                .Include(x => x.Device)
                .Include(x => x.Device.Location)
                .FirstOrDefault(x => x.PeripheralCode.Equals(eventData.RegisterEventIdData[0].Peripheral.PeripheralCode));

            if (peripheral == null)
            {
                log.Error("peripheral not found");
                (UnidentifiedEventLogView unidentifiedEventLogView, long? evetntLogId) = HandleUnregisterEventLog(
                       dbContext, eventData, ErrorEventType.ERROR, null, null);
                return new NCheckResponse<EventReport>
                {
                    StatusCode = NCheckResponseStatus.DEVICE_NOT_AVAILABLE,
                    StatusDescription = "Device not found",
                    ReturnValue = new EventReport()
                    {
                        UnidentifiedEventLogView = unidentifiedEventLogView,
                        ErrorEventId = evetntLogId
                    }
                };
            }
            // A known but disabled peripheral gets the same DEVICE_NOT_AVAILABLE status as an
            // unknown one and differs only in its description. The error entry still receives no
            // peripheral or person.
            if (peripheral.Status == PeripheralStatus.DISABLED)
            {
                log.Error("peripheral disabled");
                (UnidentifiedEventLogView unidentifiedEventLogView, long? evetntLogId) = HandleUnregisterEventLog(
                      dbContext, eventData, ErrorEventType.ERROR, null, null);
                return new NCheckResponse<EventReport>
                {
                    StatusCode = NCheckResponseStatus.DEVICE_NOT_AVAILABLE,
                    StatusDescription = "Peripheral is disabled",
                    ReturnValue = new EventReport()
                    {
                        UnidentifiedEventLogView = unidentifiedEventLogView,
                        ErrorEventId = evetntLogId
                    }
                };
            }

            // A positive PersonID from the client takes priority. Exactly one matching detail is
            // treated as a resolved match. With two or more details the person stays null here and
            // is handled by the multi-match branch below. A lookup id that has no row also leaves
            // person null.
            if (eventData.PersonID > 0)
            {
                log.Info("Person is identified by the client");
                person = dbContext.People.FirstOrDefault(x => x.PersonID == eventData.PersonID);
            }
            else if (eventData.MatchingDetails != null && eventData.MatchingDetails.Count == 1)
            {
                person = dbContext.People.FirstOrDefault(x => x.PersonID == eventData.MatchingDetails[0].PersonID);
            }

            // When the client already classifies the event as an error, it is stored with that
            // type together with whatever peripheral and person were resolved, and the call
            // reports SUCCESS. The blocking, leave and roster checks below do not run. The ??
            // fallback to ERROR is never used, since this branch is only taken when ErrorEventType
            // is non-null.
            if (eventData.ErrorEventType != null)
            {
                log.Error("Register error event");
                (UnidentifiedEventLogView unidentifiedEventLogView, long? evetntLogId) = HandleUnregisterEventLog(
                   dbContext, eventData, eventData.ErrorEventType ?? ErrorEventType.ERROR, peripheral, person);
                return new NCheckResponse<EventReport>
                {
                    StatusCode = NCheckResponseStatus.SUCCESS,
                    StatusDescription = "Register error event is successful",
                    ReturnValue = new EventReport()
                    {
                        UnidentifiedEventLogView = unidentifiedEventLogView,
                        ErrorEventId = evetntLogId
                    }
                };
            }
            // Several client-side matches with no PersonID cannot be settled here. The event is
            // stored as MULTIPLE_MATCHING, and the first captured sample is returned as EventImage
            // so the caller can show it.
            if (person == null && eventData.MatchingDetails != null && eventData.MatchingDetails.Count > 1)
            {
                log.Info("Recording multimatching unidentified and unidentified event");
                var maxScore = eventData.MatchingDetails.Count > 0 ? eventData.MatchingDetails.Max(r => r.Score) : 0;
                var pId = maxScore > 0 ? eventData.MatchingDetails.Where(r => r.Score == maxScore).First().PersonID : -1;
                if (pId > 0)
                {
                    var tempCode = dbContext.People.Where(x => x.PersonID == pId).First();
                }

                (UnidentifiedEventLogView unidentifiedEventLogView, long? evetntLogId) = HandleUnregisterEventLog(
                   dbContext, eventData, eventData.MatchingDetails.Count == 0 ? ErrorEventType.UNIDENTIFIED : ErrorEventType.MULTIPLE_MATCHING,
                  peripheral, person);
                return new NCheckResponse<EventReport>
                {
                    StatusCode = NCheckResponseStatus.NO_MATCH_FOUND,
                    StatusDescription = "User not found",
                    ReturnValue = new EventReport()
                    {
                        UnidentifiedEventLogView = unidentifiedEventLogView,
                        ErrorEventId = evetntLogId,
                        EventImage = eventData.RegisterEventIdData[0].RawData
                    }
                };
            }
            else if (person == null && eventData.RegisterEventIdData != null && bioMatchingService != null)
            {
                var currentMode = settings.RegistrationInfo.DeviceInfo.DefaultConfiguration.Mode;
                // ID-type peripherals (user id, RFID, barcode, secret) and biometric peripherals
                // (face, finger, iris) are split so that the first item of each kind can be used
                // independently. Either one may be null when the request has no item of that kind.
                var idIdTypes = new List<PeripheralType>() { PeripheralType.USER_ID, PeripheralType.RFID, PeripheralType.BARCODE, PeripheralType.SECRET };
                var smartCardData = eventData.RegisterEventIdData.FirstOrDefault(r => idIdTypes.Contains(r.Peripheral.PeripheralType));
                var biometricIdTypes = new List<PeripheralType>() { PeripheralType.FACE, PeripheralType.FINGER, PeripheralType.IRIS };
                var templateIdData = eventData.RegisterEventIdData.FirstOrDefault(r => biometricIdTypes.Contains(r.Peripheral.PeripheralType));
                if (currentMode == PeripheralConfigMode.NONE || currentMode == PeripheralConfigMode.BIOMETRIC_OR_ID)
                {
                    // The ID item must resolve to exactly one person. Zero or several matches end
                    // the call immediately with NO_MATCH_FOUND or MULTIPLE_MATCHING. This return
                    // carries no ReturnValue and writes no error entry, unlike the other
                    // rejections.
                    if (smartCardData != null)
                    {
                        var matchPersons = GetPeopleFromToImageEventIdData(smartCardData, dbContext);
                        if (matchPersons != null && matchPersons.Count == 1)
                        {
                            person = matchPersons[0];
                        }
                        else
                            return new NCheckResponse<EventReport>
                            {
                                StatusCode = (matchPersons == null || matchPersons.Count == 0) ? NCheckResponseStatus.NO_MATCH_FOUND : NCheckResponseStatus.MULTIPLE_MATCHING,
                                StatusDescription = (matchPersons == null || matchPersons.Count == 0) ? "Match not found" : "Multiple matching data found"
                            };
                    }
                }
                if (currentMode == PeripheralConfigMode.IDENTIFICATION || currentMode == PeripheralConfigMode.BIOMETRIC_OR_ID)
                {
                    // The person == null test lets a successful ID match in BIOMETRIC_OR_ID mode
                    // skip biometric identification. If Identify returns null or an empty list,
                    // person stays null and the event falls through to the UNIDENTIFIED branch
                    // further down.
                    if (templateIdData != null && person == null)
                    {
                        var pIds = bioMatchingService.Identify(templateIdData.TemplateData);
                        if (pIds != null && pIds.Count == 1)
                        {
                            // A single id returned by the matcher that has no People row still
                            // leaves person null. The request is then recorded as unidentified
                            // further down.
                            person = dbContext.People.Where(x => x.PersonID == pIds.First()).FirstOrDefault();
                        }
                        // More than one biometric candidate is stored with type UNIDENTIFIED and
                        // no person, while the response status is MULTIPLE_MATCHING. The event
                        // image is included in the report.
                        if (pIds != null && pIds.Count > 1)
                        {
                            var val = HandleUnregisterEventLog(dbContext, eventData, ErrorEventType.UNIDENTIFIED, peripheral, null);
                            return new NCheckResponse<EventReport>
                            {
                                StatusCode = NCheckResponseStatus.MULTIPLE_MATCHING,
                                StatusDescription = "multiple matching results",
                                ReturnValue = new EventReport()
                                {
                                    UnidentifiedEventLogView = val.Item1,
                                    ErrorEventId = val.Item2,
                                    EventImage = eventData.RegisterEventIdData[0].RawData
                                }
                            };
                        }
                    }
                }
                // Verification needs both an ID item and a biometric item. The ID picks one
                // candidate, and the captured template is then checked against that candidate's
                // stored templates of the same modality. If either item is missing, or the ID
                // matches zero or several people, person stays null.
                if (currentMode == PeripheralConfigMode.VERIFICATION && templateIdData != null && smartCardData != null)
                {
                    log.Info("verification mode");
                    var tmpPerson = GetPeopleFromToImageEventIdData(smartCardData, dbContext);
                    if (tmpPerson != null && tmpPerson.Count == 1)
                    {
                        var biometricType = EnumUtils.GetBiometricTypeFromPeripheral(templateIdData.Peripheral.PeripheralType);
                        var authenticateDatas = dbContext.AuthenticationData.Where(
                            x => x.PersonID == tmpPerson[0].PersonID
                            && x.Modality == biometricType);
                        // Starts as null and is passed by ref, so each copy helper can build or
                        // extend the template. It stays null when no stored row has a non-null
                        // Template, or when the modality is none of the three handled cases.
                        NTemplate verificationTemplate = null;
                        foreach (var authenticate in authenticateDatas)
                        {
                            if (authenticate.Template != null)
                            {
                                switch (authenticate.Modality)
                                {
                                    case BiometricType.FACE:
                                        BiometricSupport.util.MatchingHelper.CopyFaceRecord(ref verificationTemplate, authenticate.Template);
                                        break;
                                    case BiometricType.FINGER:
                                        BiometricSupport.util.MatchingHelper.CopyFingerRecord(ref verificationTemplate, authenticate.Template);
                                        break;
                                    case BiometricType.IRIS:
                                        BiometricSupport.util.MatchingHelper.CopyIrisRecord(ref verificationTemplate, authenticate.Template);
                                        break;
                                }
                            }
                        }
                        // Verify is only called when at least one stored template was merged in.
                        // Otherwise the candidate is not accepted and the event is later recorded
                        // as unidentified.
                        if (authenticateDatas != null && verificationTemplate != null)
                        {
                            // The merged template is serialized into a buffer, which the using
                            // block disposes after its bytes have been copied out for Verify.
                            using (var templateBuffer = verificationTemplate.Save())
                            {
                                if (bioMatchingService.Verify(templateIdData.TemplateData, templateBuffer.ToArray()))
                                {
                                    person = tmpPerson[0];
                                }
                            }
                        }
                    }

                }

            }
            // This is reached when every identification route above has failed. The event is
            // stored as UNIDENTIFIED without a person but with the peripheral, and the first
            // sample is returned as the image.
            if (person == null)
            {
                log.Info("Recording Unidentified event");
                (UnidentifiedEventLogView unidentifiedEventLogView, long? evetntLogId) = HandleUnregisterEventLog(
                     dbContext, eventData, ErrorEventType.UNIDENTIFIED, peripheral, null);
                return new NCheckResponse<EventReport>
                {
                    StatusCode = NCheckResponseStatus.NO_MATCH_FOUND,
                    StatusDescription = "User not found",
                    ReturnValue = new EventReport()
                    {
                        UnidentifiedEventLogView = unidentifiedEventLogView,
                        ErrorEventId = evetntLogId,
                        EventImage = eventData.RegisterEventIdData[0].RawData
                    }
                };
            }
            // A blocked person is stored with the BLACKLIST error type and the resolved person
            // attached. No roster or location checks are made.
            if (person.Blocked == true)
            {
                log.Info("Recording person Block event");
                (UnidentifiedEventLogView unidentifiedEventLogView, long? evetntLogId) = HandleUnregisterEventLog(
                dbContext, eventData, ErrorEventType.BLACKLIST, peripheral, person);
                return new NCheckResponse<EventReport>
                {
                    StatusCode = NCheckResponseStatus.PERSON_BLOCKED,
                    StatusDescription = "User is blocked",
                    ReturnValue = new EventReport()
                    {
                        UnidentifiedEventLogView = unidentifiedEventLogView,
                        ErrorEventId = evetntLogId,
                        EventImage = eventData.RegisterEventIdData[0].RawData
                    }
                };
            }

            // The leave check compares calendar dates only, and both ends are inclusive. A
            // restricted leave from day 3 to day 5 rejects events at any time on days 3, 4 and 5.
            // The comparison uses the server's current date, not eventData.Time.
            if (dbContext.LeaveAndMissions.Where(
                     x => x.LeavePolicy == LeavePolicy.RESTRICTED && x.PersonID == person.PersonID)
                    .Any(x => DateTime.Now.Date >= x.StartDate.Date && DateTime.Now.Date <= x.EndDate.Date))
            {
                (UnidentifiedEventLogView unidentifiedEventLogView, long? evetntLogId) = HandleUnregisterEventLog(
                     dbContext, eventData, ErrorEventType.RESTRICTED_LEAVE, peripheral, person);
                return new NCheckResponse<EventReport>
                {
                    StatusCode = NCheckResponseStatus.IS_ON_RESTRICTED_LEAVE,
                    StatusDescription = "User is on restricted leave",
                    ReturnValue = new EventReport()
                    {
                        UnidentifiedEventLogView = unidentifiedEventLogView,
                        ErrorEventId = evetntLogId,
                        EventImage = eventData.RegisterEventIdData[0].RawData
                    }
                };
            }
            // Builds three roster lists for the person: today, previousCheckIn and tomorrow. They
            // are scoped by the device's user group and location when these are set. All
            // event-type decisions below choose from these lists.
            var rosterItems = CreateRostersList(
                    dbContext,
                    eventData,
                    person,
                    settings.RegistrationInfo?.DeviceInfo?.UserGroup,
                    settings?.RegistrationInfo?.DeviceInfo?.Location);


            // For each TaskID (NULL forms its own group) that has a non-deleted log of this person
            // in the window, this selects the single newest log for that person and task. The
            // upper bound is eventData.Time with the fraction of a second removed, so 10:15:30.750
            // becomes 10:15:30.000. The lower bound is that value minus seven days. The UTC round
            // trip leaves both bounds in local time.
            var previousLogs = dbContext.EventLogs.FromSqlRaw(@"SELECT E.* from EventLogs E  WHERE E.EventlogID IN
                (SELECT (SELECT EL1.EventLogID FROM EventLogs AS EL1
                     WHERE ((EL.TaskID IS NULL AND EL1.TaskID IS NULL) OR EL.TaskID = EL1.TaskID) AND EL1.PersonID = EL.PersonID
                     ORDER BY EL1.EventTime DESC  LIMIT 1) AS EventLogID
                 FROM EventLogs AS EL
                 WHERE EL.PersonID = {0} AND EL.IsDeleted = 0
                     AND EL.EventTime <= {1}  AND EL.EventTime >= {2}
                 GROUP BY EL.TaskID)", person.PersonID, eventData.Time.AddTicks(-eventData.Time.Ticks % TimeSpan.TicksPerSecond).ToUniversalTime().ToLocalTime(),
                 eventData.Time.AddTicks(-eventData.Time.Ticks % TimeSpan.TicksPerSecond).ToUniversalTime().ToLocalTime().AddDays(-7)
                   ).ToList();
            // Each roster item across all three lists gets the recent log for the same Item, or
            // for the same non-null Task, attached as its EventLog. Items with no such log get
            // null. These attached logs are what the duplicate check and the check-out lookup
            // read.
            rosterItems.today.Concat(rosterItems.previousCheckIn).Concat(rosterItems.tomorrow).ToList()
                .ForEach(r => r.EventLog = previousLogs.FirstOrDefault(x => x.Item == r.Item || (x.Task != null && x.Task == r.Task)));

            // Only the tomorrow list supplies the log used for the duplicate-event timeout.
            var eventLog = rosterItems.tomorrow.Select(r => r.EventLog).FirstOrDefault(x => x != null);
            if (eventLog != null)
            {
                // The last log time is shifted by eventData.TimeZone seconds and then by the
                // DUPLICATE_EVENT_TIMEOUT setting, read with 3 given as its fallback. With a last
                // event at 08:00:00, zero offset and a 3-second timeout, a new event at 08:00:02
                // is rejected, while one at 08:00:03 passes because the comparison is strict.
                // Clients whose application is the STANDARD one skip this check.
                if (eventLog.EventTime.AddSeconds(eventData.TimeZone)
                    .AddSeconds(DeviceSettingsUtils.GetValueAndCovertFor<int>(ServiceSettingKey.DUPLICATE_EVENT_TIMEOUT, 3)) > eventData.Time
                    && String.Compare(clientInfo.Application, NCheck.Core.Util.URLUtils.ApplicationConfig.GetApplicationNameFor(ClientType.STANDARD)) != 0)
                {
                    log.Error("Not allowed to make attendance before timeout");
                    (UnidentifiedEventLogView unidentifiedEventLogView, long? evetntLogId) = HandleUnregisterEventLog(
                     dbContext, eventData, ErrorEventType.ERROR, peripheral, person);
                    return new NCheckResponse<EventReport>
                    {
                        StatusCode = NCheckResponseStatus.ATTENDANCE_NOT_ALLOWED,
                        StatusDescription = "Not allowed to make attendance before timeout",
                        ReturnValue = new EventReport()
                        {
                            UnidentifiedEventLogView = unidentifiedEventLogView,
                            ErrorEventId = evetntLogId,
                            EventLog = eventLog
                        }
                    };
                }

            }
            // Location restrictions apply only to requests from the Lite or Mobile application
            // names.
            if (String.Compare(clientInfo.Application, NCheck.Core.Util.URLUtils.ApplicationConfig.APP_LITE_NAME) == 0
                || String.Compare(clientInfo.Application, NCheck.Core.Util.URLUtils.ApplicationConfig.GetApplicationNameFor(ClientType.Mobile)) == 0)
            {
                // Restrictions for the person come from rows addressed to them directly, rows with
                // neither a person nor a group (which apply to everyone), and rows joined through
                // the person's user-group memberships.
                var personRestricedLocation = dbContext.RestrictedLocation.Where(x => x.PersonID == person.PersonID || (x.PersonID == null && x.UserGroupID == null)).ToList();
                var groupRestictedLocation = dbContext.RestrictedLocation.Join(dbContext.UserGroupPeople.Where(ugp => ugp.PersonID == person.PersonID)
                                      , rl => rl.UserGroupID
                                      , ugp => (long?)ugp.UserGroupID
                                      , (rl, ugp) => rl);
                List<RestrictedLocation> allRestrictedLocation = new List<RestrictedLocation>();
                allRestrictedLocation.AddRange(personRestricedLocation);
                allRestrictedLocation.AddRange(groupRestictedLocation);
                if (allRestrictedLocation.Count > 0)
                {
                    bool anyBypass = false;
                    bool insideAnyLocationRestriction = false;
                    // Being inside any one circle is enough: distance < Radius sets the flag and
                    // stops the loop. A point exactly on the radius counts as outside. anyBypass
                    // records whether any location examined so far allows a bypass.
                    foreach (var restricted in allRestrictedLocation)
                    {
                        if (restricted.AllowBypass)
                        {
                            anyBypass = true;
                        }
                        var distance = LocationUtils.CalculateDistance(restricted.Latitude, eventData.Lat, restricted.Longitude, eventData.Lon);
                        if (distance < restricted.Radius)
                        {
                            insideAnyLocationRestriction = true;
                            break;
                        }
                    }
                    if (!insideAnyLocationRestriction)
                    {
                        // Outside every area, the call is rejected when no examined location
                        // allows a bypass, or when one does but the request gives no Bypass
                        // reason. A non-empty Bypass together with an allowing location lets the
                        // event continue.
                        if (!anyBypass || String.IsNullOrEmpty(eventData.Bypass))
                        {
                            (UnidentifiedEventLogView unidentifiedEventLogView, long? evetntLogId) =
                                !anyBypass ? HandleUnregisterEventLog(
                                  dbContext, eventData, ErrorEventType.ERROR, null, null)
                                  : (null, null);
                            return new NCheckResponse<EventReport>
                            {
                                StatusCode = !anyBypass ? NCheckResponseStatus.LOCATION_RESTRICTED_NO_BYPASS : NCheckResponseStatus.LOCATION_RESTRICTED,
                                StatusDescription = anyBypass ? "Location Restricted" : "Location Restricted and can not by pass with a reason",
                                ReturnValue = unidentifiedEventLogView != null || evetntLogId != null ?
                                new EventReport()
                                {
                                    UnidentifiedEventLogView = unidentifiedEventLogView,
                                    ErrorEventId = evetntLogId
                                } : null
                            };
                        }
                    }
                }
            }
            // Same per-task newest-log query over the same seven-day window, except that both the
            // window rows and the chosen newest row are limited to EventType values below 2. The
            // check-in step below uses this list to decide whether a shift already has an open
            // entry.
            var previousInLogs = dbContext.EventLogs.FromSqlRaw(@"SELECT E.* from EventLogs E  WHERE E.EventlogID IN
                (SELECT (SELECT EL1.EventLogID FROM EventLogs AS EL1
                     WHERE ((EL.TaskID IS NULL AND EL1.TaskID IS NULL) OR EL.TaskID = EL1.TaskID) AND EL1.EventType<2 AND EL1.PersonID = EL.PersonID
                     ORDER BY EL1.EventTime DESC  LIMIT 1) AS EventLogID
                 FROM EventLogs AS EL
                 WHERE EL.PersonID = {0} AND EL.IsDeleted = 0
                     AND EL.EventTime <= {1}  AND EL.EventTime >= {2} AND EL.EventType<2
                 GROUP BY EL.TaskID)", person.PersonID, eventData.Time.AddTicks(-eventData.Time.Ticks % TimeSpan.TicksPerSecond).ToUniversalTime().ToLocalTime(),
                 eventData.Time.AddTicks(-eventData.Time.Ticks % TimeSpan.TicksPerSecond).ToUniversalTime().ToLocalTime().AddDays(-7)
               ).ToList();
            EventLog previousInLog = null;

            // ACCESS is the default when the request has no EventType and the device configuration
            // is none of CHECKIN, CHECKOUT or ANY. A request EventType always overrides the
            // configuration.
            EventType? eventType = EventType.ACCESS;
            var config = settings.RegistrationInfo.DeviceInfo.DefaultConfiguration.Events;
            EventOrigin eventOrigin = EventOrigin.OFFLINE;
            if (eventData.EventType != null)
            {
                eventType = eventData.EventType;
            }
            else
            {
                switch (config)
                {
                    case PeripheralConfigEvent.CHECKIN:
                        eventType = EventType.CHECKIN;
                        break;
                    case PeripheralConfigEvent.CHECKOUT:
                        eventType = EventType.CHECKOUT;
                        break;
                    case PeripheralConfigEvent.ANY:
                        eventType = EventType.NOTKNOWN;
                        break;
                }
            }
            // NOTKNOWN, which comes from an ANY configuration or is sent by the client, means the
            // direction must be inferred. The ONLINE origin marks this auto-detect mode, and it
            // later enables the already-checked-in and already-checked-out checks.
            if (eventType == EventType.NOTKNOWN)
            {
                eventOrigin = EventOrigin.ONLINE;
            }
            RosterItemQry eventRosteritem = null;
            // A check-out goes against the first previousCheckIn roster item that has a recent
            // log, and that log becomes previousInLog. In auto-detect mode, finding such an item
            // settles the event as CHECKOUT.
            if (eventType == EventType.NOTKNOWN || eventType == EventType.CHECKOUT)
            {
                previousInLog = rosterItems.previousCheckIn.Select(r => r.EventLog).FirstOrDefault(x => x != null);
                if (previousInLog != null)
                {
                    eventRosteritem = rosterItems.previousCheckIn.FirstOrDefault(x => x.EventLog == previousInLog);
                }
                if (eventRosteritem != null && eventOrigin == EventOrigin.ONLINE)
                {
                    eventType = EventType.CHECKOUT;
                }
            }
            // For a check-in, or when still undecided, today's first roster item is the target. A
            // matching open entry from previousInLogs is looked up by Item or Task. No open entry
            // turns an undecided event into CHECKIN. If an open entry is found, the event stays
            // NOTKNOWN and falls to the tomorrow step.
            if (eventType == EventType.NOTKNOWN || eventType == EventType.CHECKIN)
            {
                eventRosteritem = rosterItems.today.FirstOrDefault();
                if (eventRosteritem != null)
                {
                    previousInLog = previousInLogs.FirstOrDefault
                        (x => (x.Item != null && x.Item == eventRosteritem.Item) || (x.Task != null && x.Task == eventRosteritem.Task));
                }
                if (eventRosteritem != null && previousInLog == null)
                {
                    eventType = EventType.CHECKIN;
                }
            }
            // As a last resort an undecided event becomes CHECKOUT against tomorrow's first roster
            // item. If tomorrow has none, the event stays NOTKNOWN and is rejected below.
            if (eventType == EventType.NOTKNOWN)
            {
                eventRosteritem = rosterItems.tomorrow.FirstOrDefault();
                if (eventRosteritem != null)
                {
                    eventType = EventType.CHECKOUT;
                }
            }
            // In auto-detect mode, a direction the device is not configured to require is replaced
            // by CHECKOUT. The next check then tests that CHECKOUT against HasRequireEvents again.
            if (eventOrigin == EventOrigin.ONLINE)
            {
                if (eventType == EventType.CHECKIN || eventType == EventType.CHECKOUT)
                {
                    if (!HasRequireEvents(eventType))
                    {
                        eventType = EventType.CHECKOUT;
                    }
                }
            }
            // Rejections follow a fixed order: disallowed or undecided type first, then no roster
            // item, then the auto-detect state conflicts. All three use the TASK_NOT_AVAILABLE
            // error type but return different statuses.
            if (eventType == EventType.NOTKNOWN || !HasRequireEvents(eventType))
            {
                (UnidentifiedEventLogView unidentifiedEventLogView, long? evetntLogId) = HandleUnregisterEventLog(
                         dbContext, eventData, ErrorEventType.TASK_NOT_AVAILABLE, peripheral, person);
                return new NCheckResponse<EventReport>
                {
                    StatusCode = NCheckResponseStatus.OPERATION_NOT_ALLOWED,
                    StatusDescription = "Event type is not allowed from device",
                    ReturnValue = new EventReport()
                    {
                        UnidentifiedEventLogView = unidentifiedEventLogView,
                        ErrorEventId = evetntLogId
                    }
                };
            }
            else if (eventRosteritem == null)
            {
                (UnidentifiedEventLogView unidentifiedEventLogView, long? evetntLogId) = HandleUnregisterEventLog(
                        dbContext, eventData, ErrorEventType.TASK_NOT_AVAILABLE, peripheral, person);
                return new NCheckResponse<EventReport>
                {
                    StatusCode = NCheckResponseStatus.TASK_NOT_AVAILABLE,
                    StatusDescription = "No shift available",
                    ReturnValue = new EventReport()
                    {
                        UnidentifiedEventLogView = unidentifiedEventLogView,
                        ErrorEventId = evetntLogId
                    }
                };
            }
            else if (eventOrigin == EventOrigin.ONLINE)
            {
                // In auto-detect mode, a CHECKOUT chosen without an open entry, for example
                // through the tomorrow fallback, is rejected as already checked out. A CHECKIN
                // whose shift already has an open entry is rejected as already checked in.
                if ((eventType == EventType.CHECKOUT) && (previousInLog == null))
                {
                    (UnidentifiedEventLogView unidentifiedEventLogView, long? evetntLogId) = HandleUnregisterEventLog(
                         dbContext, eventData, ErrorEventType.TASK_NOT_AVAILABLE, peripheral, person);
                    return new NCheckResponse<EventReport>
                    {
                        StatusCode = NCheckResponseStatus.ALREADY_CHECKOUT,
                        StatusDescription = "User is already checked out",
                        ReturnValue = new EventReport()
                        {
                            UnidentifiedEventLogView = unidentifiedEventLogView,
                            ErrorEventId = evetntLogId
                        }
                    };
                }
                if (eventType == EventType.CHECKIN && previousInLog != null)
                {
                    (UnidentifiedEventLogView unidentifiedEventLogView, long? evetntLogId) = HandleUnregisterEventLog(
                         dbContext, eventData, ErrorEventType.TASK_NOT_AVAILABLE, peripheral, person);
                    return new NCheckResponse<EventReport>
                    {
                        StatusCode = NCheckResponseStatus.ALREADY_CHECKIN,
                        StatusDescription = "User is already checked in",
                        ReturnValue = new EventReport()
                        {
                            UnidentifiedEventLogView = unidentifiedEventLogView,
                            ErrorEventId = evetntLogId
                        }
                    };
                }
            }

            // eventRosteritem is non-null here because of the earlier branch, so its Task and
            // RosterDate are read directly. previousInLog is passed only for a CHECKOUT, and a
            // check-in receives null.
            return new NCheckResponse<EventReport>()
            {

                ReturnValue = RecordEvent(dbContext, eventData, (EventType)eventType, peripheral, person, eventRosteritem.Task, eventRosteritem.RosterDate, eventRosteritem.Roster?.RosterCreator, eventOrigin, eventType == EventType.CHECKOUT ? previousInLog : null),
                StatusCode = NCheckResponseStatus.SUCCESS,
                StatusDescription = "Record event is performed"
            };
        }
    }
}
