/*
 * Implements the server-sync and lookup members of the standalone service's interfaces against the
 * local database. Most members log an error and return a response with StatusCode UNKNOWN_ERROR
 * and a null or default ReturnValue; GetAccessToken returns null. Only RecordUnidentifiedEventlog
 * and GetGroupUsers do real work. Each of those opens its own LocalDbContext from
 * DbHelper.GetCurrentDbPath(clientInfo, settings) and disposes it before returning, so they share
 * no context between calls. They rely on the log, clientInfo, settings and bioMatchingService
 * fields declared elsewhere in this partial class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using Microsoft.EntityFrameworkCore;
using NCheck.Core;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheckDatabase.Utils;

namespace NCheckDatabase
{
    public partial class NCheckStandaloneService : NCheckStandaloneAdminService, INCheckStanaloneService, INCheckService
    {
        /// <summary>
        /// NoInlining keeps the JIT from inlining this member, so it always runs in its own stack
        /// frame; every member in this file carries the same attribute.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckResponse<List<Shift>> GetUpdatedTasks(DateTime updatedAfter)
        {
            // The error is logged on every call, so any caller that polls this member writes one
            // log entry per call.
            log.Error("Not implemented: GetUpdatedTasks");

            // Callers tell this result apart from a real empty list by StatusCode UNKNOWN_ERROR,
            // since ReturnValue is null rather than an empty collection.
            return new NCheckResponse<List<Shift>>
            {
                ReturnValue = null,
                StatusCode = NCheckResponseStatus.UNKNOWN_ERROR,
                StatusDescription = "Not implemented."
            };
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckResponse<List<RosterItem>> GetUpdatedRosterItems(DateTime updatedAfter)
        {
            log.Error("Not implemented: GetUpdatedRosterItems");

            return new NCheckResponse<List<RosterItem>>
            {
                ReturnValue = null,
                StatusCode = NCheckResponseStatus.UNKNOWN_ERROR,
                StatusDescription = "Not implemented."
            };
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckResponse<List<Roster>> GetUpdatedRosters(DateTime updatedAfter)
        {
            log.Error("Not implemented: GetUpdatedRosters");

            return new NCheckResponse<List<Roster>>
            {
                ReturnValue = null,
                StatusCode = NCheckResponseStatus.UNKNOWN_ERROR,
                StatusDescription = "Not implemented."
            };
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckResponse<Person> UpdatePersonToServer(Person person)
        {
            log.Error("Not implemented: UpdatePersonToServer");

            return new NCheckResponse<Person>
            {
                ReturnValue = null,
                StatusCode = NCheckResponseStatus.UNKNOWN_ERROR,
                StatusDescription = "Not implemented."
            };
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckResponse<AuthenticationData> UpdateAuthDataToServer(AuthenticationData authData, string systemId,
            bool deleted)
        {
            log.Error("Not implemented: UpdateAuthDataToServer");

            return new NCheckResponse<AuthenticationData>
            {
                ReturnValue = null,
                StatusCode = NCheckResponseStatus.UNKNOWN_ERROR,
                StatusDescription = "Not implemented."
            };
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckResponse<EventLogPairView> UpdateEventLogToServer(EventLogPairView eventLog,
            bool shouldDelete = false)
        {
            log.Error("Not implemented: UpdateEventLogToServer");

            return new NCheckResponse<EventLogPairView>
            {
                ReturnValue = null,
                StatusCode = NCheckResponseStatus.UNKNOWN_ERROR,
                StatusDescription = "Not implemented."
            };
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckResponse<object> UpdateUnidentifiedEventlog(SyncUnIdentifiedEventlogView unidentifiedData)
        {
            log.Error("Not implemented: UpdateUnidentifiedEventlog");

            return new NCheckResponse<object>
            {
                ReturnValue = null,
                StatusCode = NCheckResponseStatus.UNKNOWN_ERROR,
                StatusDescription = "Not implemented."
            };
        }

        /// <summary>
        /// The path argument is never read; the response is the same for any input.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckResponse<List<IdentifiedPersonView>> GetIdentifyUsersInGroup(string path)
        {
            log.Error("Not implemented: GetIdentifyUsersInGroup");

            return new NCheckResponse<List<IdentifiedPersonView>>
            {
                ReturnValue = null,
                StatusCode = NCheckResponseStatus.UNKNOWN_ERROR,
                StatusDescription = "Not implemented."
            };
        }

        /// <summary>
        /// Explicit interface implementation, so it can be reached only through an INCheckService
        /// reference and not through the class itself.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        NCheckResponse<EventReport> INCheckService.RecordMultifaceEvent(List<EventIdData> eventIdData,
            long personId, int timeZone, DateTime time, double lon, double lat,
            string bypass)
        {
            log.Error("Not implemented: RecordMultifaceEvent");

            return new NCheckResponse<EventReport>
            {
                ReturnValue = null,
                StatusCode = NCheckResponseStatus.UNKNOWN_ERROR,
                StatusDescription = "Not implemented."
            };
        }

        /// <summary>
        /// Stores an unidentified event and its biometric samples in the local database. It tries
        /// to attach a person by matching the first sample, and reports any exception as
        /// SYSTEM_ERROR rather than throwing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckResponse<object> RecordUnidentifiedEventlog(int timeZone, DateTime time, double lat, double lon,
            string address,
            List<UnIdentifiedIdData> unIdentifiedIdData, ErrorEventType errorEventType)
        {
            try
            {
                // Zero means no person; it stays zero unless identification below returns exactly
                // one match.
                long personId = 0;
                if (unIdentifiedIdData != null && unIdentifiedIdData.Count > 0)
                {
                    // Only the first sample's template is matched, and only when a matching
                    // service is configured; later samples are stored but never matched.
                    if (unIdentifiedIdData[0].TemplateData != null && bioMatchingService!=null)
                    {
                        var ids = bioMatchingService.Identify(unIdentifiedIdData[0].TemplateData);
                        // A null result, no match or several matches all leave personId at 0, so
                        // an ambiguous identification records no person rather than guessing. For
                        // example, two returned ids leave the event unassigned.
                        if (ids != null && ids.Count == 1)
                        {
                            personId = ids.First();
                        }
                    }
                }
                // Create new entry in the database
                using (var db = new LocalDbContext(DbHelper.GetCurrentDbPath(this.clientInfo, settings),
                           clientInfo.Application))
                {
                    // With no Customers row, the CustomerID read in the initializer below throws;
                    // an empty Devices table does the same through device.DeviceID. Both end in
                    // the catch block and return SYSTEM_ERROR.
                    var customer = db.Customers.FirstOrDefault();
                    var device = db.Devices.FirstOrDefault();
                    // The entry built next stores ServerTime by dropping sub-second ticks,
                    // converting to UTC and labelling the result Local. For example, 10:15:30.750
                    // on a UTC+2 machine becomes 08:15:30.000 marked Local. Latitude and longitude
                    // are formatted with the current culture.
                    var person = personId > 0 ? db.People.FirstOrDefault(x => x.PersonID == personId) : null;


                    // Add event data
                    var result = db.Add(new UnIdentifiedEventLog()
                    {
                        CustomerID = db.Customers.FirstOrDefault().CustomerID,
                        DeviceID = device.DeviceID,
                        UserGroupID = settings.RegistrationInfo.DeviceInfo.UserGroupID,
                        ErrorEventType = errorEventType,
                        timeLocal = time,
                        ServerTime = DateTime.SpecifyKind(time.AddTicks(-time.Ticks % TimeSpan.TicksPerSecond).ToUniversalTime(), DateTimeKind.Local),
                        TimeZone = timeZone,

                        latitude = lat.ToString(),
                        longitude = lon.ToString(),
                        address = address,

                        // Set default value indicating that the event is ready to be synchronized
                        SyncStatus = SyncStatus.PENDING,
                        IsDeleted = false,
                        Person = person,
                        PersonID = personId
                    });

                    // Add ID data
                    if (unIdentifiedIdData != null)
                    {
                        // Each sample whose Peripheral is null throws here and fails the whole
                        // call through the catch block.
                        foreach (var ad in unIdentifiedIdData)
                        {
                            // Add only fingerprint, face or iris data, ignore other auth methods since they are not saved by person
                            if (ad.Peripheral.PeripheralType == PeripheralType.FINGER ||
                                ad.Peripheral.PeripheralType == PeripheralType.FACE ||
                                ad.Peripheral.PeripheralType == PeripheralType.IRIS)
                            {
                                // Get device peripheral
                                var peripheral = db.Peripherals.Where(x =>
                                    x.PeripheralCode == ad.Peripheral.PeripheralCode).FirstOrDefault();

                                // Samples whose peripheral code has no row in the local
                                // Peripherals table are skipped silently.
                                if (peripheral != null)
                                {
                                    // Linking through result.Entity rather than an id lets EF Core
                                    // fill in the foreign key when it inserts the event first
                                    // during SaveChanges. IdDataSubType comes from the stored
                                    // peripheral, not from the incoming sample.
                                    db.UnIdentifiedIdData.Add(new UnIdentifiedIdData
                                    {
                                        PeripheralID = peripheral.PeripheralID,
                                        RawData = ad.RawData,
                                        TemplateData = ad.TemplateData,
                                        UnIdentifiedEventLog = result.Entity,
                                        IdDataSubType = peripheral.PeripheralType,
                                        ComplianceValues = ad.ComplianceValues
                                    });
                                }
                            }
                        }
                    }

                    // Save changes to database
                    db.SaveChanges();
                    
                    // Success is reported only after SaveChanges has written the event and every
                    // accepted sample in one call.
                    return new NCheckResponse<object>
                    {
                        ReturnValue = null,
                        StatusCode = NCheckResponseStatus.SUCCESS,
                        StatusDescription = "Operation succeeded"
                    };
                }

            }
            catch (Exception e)
            {
                // This catches failures from identification, lookups and saving alike, so callers
                // see only a generic description and must consult the log for details.
                log.Error(e);
                // SYSTEM_ERROR distinguishes a failed attempt from the UNKNOWN_ERROR returned by
                // the members that do no work.
                return new NCheckResponse<object>
                {
                    ReturnValue = null,
                    StatusCode = NCheckResponseStatus.SYSTEM_ERROR,
                    StatusDescription = "Operation failed."
                };
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckResponse<AuthenticationError> SelfEnroll(long unidentifiedId)
        {
            // The unidentifiedId argument is never read.
            log.Error("Not implemented: SelfEnroll");

            // ReturnValue carries NO_MATCHING rather than null, so callers that read only the
            // value see a failed match even though StatusCode is UNKNOWN_ERROR.
            return new NCheckResponse<AuthenticationError>
            {
                ReturnValue = AuthenticationError.NO_MATCHING,
                StatusCode = NCheckResponseStatus.UNKNOWN_ERROR,
                StatusDescription = "Not implemented."
            };
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckResponse<List<RestrictedLocation>> GetLocationRestrictions()
        {
            log.Error("Not implemented: GetLocationRestrictions");

            return new NCheckResponse<List<RestrictedLocation>>
            {
                ReturnValue = null,
                StatusCode = NCheckResponseStatus.UNKNOWN_ERROR,
                StatusDescription = "Not implemented."
            };
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckResponse<List<ServiceSetting>> GetSettings()
        {
            log.Error("Not implemented: GetSettings");

            return new NCheckResponse<List<ServiceSetting>>
            {
                ReturnValue = null,
                StatusCode = NCheckResponseStatus.UNKNOWN_ERROR,
                StatusDescription = "Not implemented."
            };
        }

        /// <summary>
        /// pendingEventCount is ignored and no PingView is produced.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckResponse<PingView> Ping(int pendingEventCount)
        {
            log.Error("Not implemented: Ping");

            return new NCheckResponse<PingView>
            {
                ReturnValue = null,
                StatusCode = NCheckResponseStatus.UNKNOWN_ERROR,
                StatusDescription = "Not implemented."
            };
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckResponse<SyncUpdatedEventlogsView> GetPersonEventlogUpdates(
            DateTime updatedAfter)
        {
            log.Error("Not implemented: GetPersonEventlogUpdates");

            return new NCheckResponse<SyncUpdatedEventlogsView>
            {
                ReturnValue = null,
                StatusCode = NCheckResponseStatus.UNKNOWN_ERROR,
                StatusDescription = "Not implemented."
            };
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckResponse<object> Health()
        {
            log.Error("Not implemented: Health");
            return new NCheckResponse<object>
            {
                ReturnValue = null,
                StatusCode = NCheckResponseStatus.UNKNOWN_ERROR,
                StatusDescription = "Not implemented."
            };
        }
        
        /// <summary>
        /// Returns null with no logging, unlike the other members here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetAccessToken()
        {
            // Callers that attach this to a request header get a null token.
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckResponse<object> ExecuteAPI(string path, string method, string requestBody, bool authorize)
        {
            log.Error("Not implemented: ExecuteAPI");
            return new NCheckResponse<object>()
            {
                ReturnValue = null,
                StatusCode = NCheckResponseStatus.UNKNOWN_ERROR,
                StatusDescription = "Not implemented."
            };
        }

        /// <summary>
        /// Reachable only through an INCheckService reference.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        NCheckResponse<List<SyncEventlogView>> INCheckService.GetPersonEventlogViewUpdates(
            DateTime updatedAfter)
        {
            log.Error("Not implemented: GetPersonEventlogViewUpdates");

            return new NCheckResponse<List<SyncEventlogView>>
            {
                ReturnValue = null,
                StatusCode = NCheckResponseStatus.UNKNOWN_ERROR,
                StatusDescription = "Not implemented."
            };
        }

        /// <summary>
        /// Reachable only through an INCheckService reference.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        NCheckResponse<List<Pass>> INCheckService.GetPassUpdates(DateTime updatedAfter)
        {
            log.Error("Not implemented: GetPassUpdates");

            return new NCheckResponse<List<Pass>>
            {
                ReturnValue = null,
                StatusCode = NCheckResponseStatus.UNKNOWN_ERROR,
                StatusDescription = "Not implemented."
            };
        }

        /// <summary>
        /// Reachable only through an INCheckService reference; none of the supplied event logs is
        /// stored.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        NCheckResponse<List<SyncEventlogResponseView>> INCheckService.UpdateEventLogsToServer(
            List<SyncEventlogView> eventLogs)
        {
            log.Error("Not implemented: UpdateEventLogsToServer");

            return new NCheckResponse<List<SyncEventlogResponseView>>
            {
                ReturnValue = null,
                StatusCode = NCheckResponseStatus.UNKNOWN_ERROR,
                StatusDescription = "Not implemented."
            };
        }

        /// <summary>
        /// Searches local people and optionally pages the result. Both pageNumber and pageSize must
        /// be positive for paging; otherwise every match is returned with TotalPages -1.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NCheckResponse<PageData<Person>> GetGroupUsers(int pageNumber, int pageSize, string searchTerm)
        {
            // The query is deferred, so it must be executed by ToList below before the context is
            // disposed at the end of this block.
            using (var db = new LocalDbContext(DbHelper.GetCurrentDbPath(this.clientInfo, settings),
                       clientInfo.Application))
            {
                // A person matches when the search term occurs in the employee code, first name or
                // last name.
                var page= db.People.Where(x => x.EmployeeCode.Contains(searchTerm) || x.FirstName.Contains(searchTerm) || x.LastName.Contains(searchTerm));
                // -1 tells the caller that no paging was applied.
                int totalPages = -1;
                if (pageNumber > 0 && pageSize > 0)
                {
                    // The count runs before Skip and Take, so it counts all matches and not only
                    // the requested page.
                    var total = page.Count();
                    // Pages are 1-based. For example, pageNumber 3 with pageSize 10 skips 20 rows
                    // and takes up to 10.
                    page=page.Skip((pageNumber-1)*pageSize).Take(pageSize);
                    // Integer division rounds down, and the remainder check adds a final partial
                    // page. For example, 23 matches with pageSize 10 give 23/10 = 2, and the
                    // remainder 3 raises this to 3 pages.
                    totalPages = (total / pageSize);
                    if ((total % pageSize) > 0)
                        totalPages++;
                }
                // A pageNumber beyond the last page returns an empty Data list with SUCCESS and
                // the computed TotalPages.
                return new NCheckResponse<PageData<Person>>
                {
                    ReturnValue = new PageData<Person>
                    {
                        Data = page.ToList(),
                        PageNumber = pageNumber,
                        PageSize = pageSize,
                        TotalPages = totalPages
                    },
                    StatusCode = NCheckResponseStatus.SUCCESS
                };
                
            }
        }
    }
}
