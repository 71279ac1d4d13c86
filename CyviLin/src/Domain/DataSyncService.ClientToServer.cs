/*
 * Pushes records that this device created or changed offline up to the remote service, and builds
 * the lists of event logs still waiting to be sent. Every method first resolves the settings from
 * the Prism container and does nothing, or returns an empty list, when `RegistrationInfo` is null.
 * The three event queries run raw SQL against the local database and leave out events newer than a
 * threshold in seconds read from device settings, defaulting to 5. The person and
 * authentication-data methods read pending rows in one short-lived context, call the server for
 * each row, and then record each result in a fresh context.
 */
using Microsoft.EntityFrameworkCore;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Util;
using NCheckDatabase;
using NCheckDatabase.Utils;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace CyviLin.Domain
{
    public partial class DataSyncService
    {
        /// <summary>
        /// Returns pending event logs older than the threshold, each flattened with its person, its
        /// optional task and one paired event. For `eventType` 0 the pair is the row that
        /// `nextEventId` points to; otherwise it is the row whose `nextEventId` points back at this
        /// event.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<SyncEventlogView> GetOffLineEvents()
        {
            Settings localSettings = IContainerProviderExtensions.Resolve<INCheckSettings>(ContainerLocator.Container).Settings;

            // Without registration there is nothing to sync, so callers get an empty list rather
            // than a query against the local database.
            if (localSettings.RegistrationInfo == null)
            {
                return new List<SyncEventlogView>();
            }

            LocalDbContext context = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, localSettings), clientInfo.Application);


            // The threshold is read as seconds, with 5 passed as the fallback value.
            int syncEventAge = DeviceSettingsUtils.GetValueAndCovertFor<int>(ServiceSettingKey.SYNC_EVENT_TIME_THRESHOLD, 5);

            // Zero or negative values are replaced by 5, so the cutoff always lies in the past and
            // the newest events are held back.
            if (syncEventAge <= 0)
            {
                syncEventAge = 5;
            }

            // `FromSqlRaw` binds `{0}` and `{1}` as parameters. With a threshold of 5 and a clock
            // of 10:00:07, only events whose `eventTimeLocal` is before 10:00:02 are returned. The
            // INNER JOIN on person drops events with no person row. The constant `delete` and null
            // `appointmentSystemId` columns only fill the view's shape.
            return context.SyncEventlogViews.FromSqlRaw(@"SELECT 
            E.EventlogId AS eventlogId, 
            E.EventTime AS eventTime, 
            E.EventTimeZone AS eventTimezone, 
            E.Latitude AS eventLatitude, 
            E.Longitude AS eventLongitude, 
            E.Address AS eventAddress,  
            E.EventlogStatus AS eventlogStatus, 
            E.Description AS Description,  
            E.FaceMaskConfidence AS faceMaskConfidence, 
            E.EventType AS eventType, 
            P.SystemId AS personSystemId,
            E.JobCode AS jobCode,
            T.SystemId AS taskSystemId, 
            P.EmployeeCode AS employeeCode, 
            T.Name AS taskName, 
            E.ShiftStart AS shiftStart, 
            E.ShiftSpanSeconds AS shiftSpanSeconds, 
            E.WorkHours AS workHours, 
            E.IsOtEnabled AS isOtEnabled, 
            E.OtStart AS otStart, 
            E.OtSpanSeconds AS otSpanSeconds, 
            E.IsLimitOT AS isLimitOT, 
            E.Maxot AS maxOT,  
            0 AS 'delete', 
            NULL AS appointmentSystemId, 
            CASE WHEN E.eventType = 0 THEN E_COUT.eventlogId ELSE E_CIN.eventlogId END AS pairedEventId, 
            CASE WHEN E.eventType = 0 THEN E_COUT.eventTime ELSE E_CIN.eventTime END AS pairedEventTime, 
            CASE WHEN E.eventType = 0 THEN E_COUT.eventTimeZone ELSE E_CIN.eventTimeZone END AS pairedEventTimezone, 
            CASE WHEN E.eventType = 0 THEN E_COUT.eventType ELSE E_CIN.eventType END AS pairedEventType 
            FROM eventlogs E 
            LEFT JOIN eventlogs E_COUT ON E.nextEventId = E_COUT.eventlogId 
            LEFT JOIN eventlogs E_CIN ON E.eventlogId = E_CIN.nextEventId 
            INNER JOIN person P ON E.personId = P.personId LEFT JOIN tasks T ON E.taskId = T.taskId 
            WHERE E.syncStatus = {0} AND E.eventTimeLocal < {1} ", (int)NCheck.Core.Model.SyncStatus.PENDING, DateTime.Now.AddSeconds(0 - syncEventAge)).ToList();
        }

        /// <summary>
        /// Returns pending, not-deleted events of type 1 or 2 that have no `PreviousEventID` and
        /// are older than the threshold. Each row is widened with check-out and check-in columns
        /// through nested self-joins on `EventLogs`. Here the shift, overtime and sync-status
        /// columns are taken from the check-out row.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<EventLogPairView> GetOffLineEventPairs()
        {
            Settings localSettings = IContainerProviderExtensions.Resolve<INCheckSettings>(ContainerLocator.Container).Settings;

            if (localSettings.RegistrationInfo == null)
            {
                return new List<EventLogPairView>();
            }

            LocalDbContext context = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, localSettings), clientInfo.Application);

            // The threshold handling matches `GetOffLineEvents`: default 5 seconds, and
            // non-positive values are forced back to 5.
            int syncEventAge = DeviceSettingsUtils.GetValueAndCovertFor<int>(ServiceSettingKey.SYNC_EVENT_TIME_THRESHOLD, 5);

            if (syncEventAge <= 0)
            {
                syncEventAge = 5;
            }
            // The string is both interpolated and passed to `FromSqlRaw`. The `PENDING` value is
            // written into the SQL text when the string is built, while `{{0}}` becomes a literal
            // `{0}` that `FromSqlRaw` binds to the cutoff time as a parameter. Single braces here
            // would be consumed by interpolation instead.
            return context.EventLogPairViews.FromSqlRaw($@"SELECT BASE.*,
					CIN.EventTime AS checkinTime,
					CIN.EventTimeZone AS checkinTimezone,
					CIN.Latitude AS checkinLatitude,
					CIN.Longitude AS checkinLongitude,
					CIN.Address AS checkinAddress,
					CIN.Description AS checkinDescription,
                    CIN.FaceMaskConfidence AS CheckinFaceMaskConfidence 
					
					FROM 
					(SELECT BASE.*,
						COUT.EventTime AS checkoutTime,
						COUT.EventTimeZone AS checkoutTimezone,
						COUT.Latitude AS checkoutLatitude,
						COUT.Longitude AS checkoutLongitude,
						COUT.Address AS checkoutAddress,
						COUT.Description AS checkoutDescription,
                        COUT.FaceMaskConfidence AS CheckoutFaceMaskConfidence,
						COUT.ShiftStart,
						COUT.ShiftSpanSeconds,
						COUT.WorkHours,
						COUT.IsOtEnabled,
						COUT.OtStart,
						COUT.OtSpanSeconds,
						COUT.IsLimitOT,
						COUT.MaxOT,
                        COUT.SyncStatus 
						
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
						WHERE COUT.EventType IN ( 1, 2) AND COUT.SyncStatus = {(int)(NCheck.Core.Model.SyncStatus.PENDING)} AND COUT.IsDeleted = '0' AND COUT.EventTimeLocal < {{0}}
						AND COUT.PreviousEventID IS NULL) AS EVENT 
						LEFT JOIN tasks AS T ON EVENT.TaskID = T.TaskID) AS EVENT 
						LEFT JOIN EventLogs CIN ON EVENT.PreviousEventID = CIN.EventLogID)AS BASE 
						LEFT JOIN EventLogs COUT ON BASE.checkoutId = COUT.EventLogID)AS BASE 
						LEFT JOIN EventLogs CIN ON BASE.checkinId = CIN.EventLogID", DateTime.Now.AddSeconds(0 - syncEventAge)).ToList();
        }

        /// <summary>
        /// Any event with check-in time Less Than (Now - threshold seconds) will be sync to server.
        /// The threshold reserves the time for cloud to 
        /// calculate the workshift hour etc  
        /// </summary>
        /// <returns>EventLogPairView list that will sync to server</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<EventLogPairView> GetAllDirtyEventLogPairs()
        {
            // The same registration guard as the other queries; an unregistered device returns an
            // empty list.
            Settings localSettings = IContainerProviderExtensions.Resolve<INCheckSettings>(ContainerLocator.Container).Settings;
            if (localSettings.RegistrationInfo == null)
            {
                return new List<EventLogPairView>();
            }
            LocalDbContext context = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, localSettings), clientInfo.Application);

            // The threshold defaults to 5 seconds, and values of zero or below are replaced by 5.
            int syncEventAge = DeviceSettingsUtils.GetValueAndCovertFor<int>(ServiceSettingKey.SYNC_EVENT_TIME_THRESHOLD, 5);
            if (syncEventAge <= 0)
            {
                syncEventAge = 5;
            }
            // Negated so that `AddSeconds` below moves the cutoff back in time.
            syncEventAge = 0 - syncEventAge;
            // The UTC clock reading is only relabelled as `Local`, not converted. So the cutoff
            // carries UTC clock values, unlike the other two queries, which use `DateTime.Now`
            // against `EventTimeLocal`.
            DateTime checkinDtViewModel = DateTime.SpecifyKind(DateTime.UtcNow, DateTimeKind.Local);
            // With a threshold of 5 and `UtcNow` at 08:00:10, the cutoff is 08:00:05. The query
            // starts from every non-deleted CHECKIN event and joins its next event as the
            // check-out; shift fields come from the check-in. It keeps rows where either side is
            // pending, the check-out is absent or not deleted, and both times fall before the
            // cutoff. Both `{{0}}` and `{{1}}` are bound to this same value. The `Where` is
            // composed onto the raw query and drops rows whose check-in and check-out ids are
            // equal.
            DateTime checkinThreshold = checkinDtViewModel.AddSeconds(syncEventAge);


            // BELOW QUERY RETRIEVES EVENTS
            //EXAMPLE 1. UNSYNCED DAY CHECK IN EVENT
            //EXAMPLE 2. UNSYNCED DAY CHECK OUT EVENT WITH SYNCED CHECK IN EVENT
            //EXAMPLE 3. SYNCED CHECK IN EVENT WITH UNSYNCED CHECK OUT EVENT

            return context.EventLogPairViews.FromSqlRaw($@"SELECT BASE.*, COUT.EventTime AS checkoutTime,
                   COUT.EventTimeZone AS checkoutTimezone,
                   COUT.Latitude AS checkoutLatitude,
                   COUT.Longitude AS checkoutLongitude,
                   COUT.Address AS checkoutAddress,
                   COUT.Description AS checkoutDescription,
                   COUT.FaceMaskConfidence AS CheckoutFaceMaskConfidence,
                   COUT.SyncStatus

            FROM
              (SELECT BASE.*,
                      CIN.EventTime AS checkinTime,
                      CIN.EventTimeZone AS checkinTimezone,
                      CIN.Latitude AS checkinLatitude,
                      CIN.Longitude AS checkinLongitude,
                      CIN.Address AS checkinAddress,
                      CIN.Description AS checkinDescription,
                      CIN.FaceMaskConfidence AS CheckinFaceMaskConfidence,
                      CIN.ShiftStart,
                      CIN.ShiftSpanSeconds,
                      CIN.WorkHours,
                      CIN.IsOtEnabled,
                      CIN.OtStart,
                      CIN.OtSpanSeconds,
                      CIN.IsLimitOT,
                      CIN.MaxOT,
                      CIN.SyncStatus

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
                        WHERE CIN.EventType = {((int)EventType.CHECKIN)} AND CIN.IsDeleted = '0') AS EVENT
                     LEFT JOIN tasks AS T ON EVENT.TaskID = T.TaskID) AS EVENT
                  LEFT JOIN EventLogs COUT ON EVENT.NextEventID = COUT.EventLogID)AS BASE
               LEFT JOIN EventLogs CIN ON BASE.checkinId = CIN.EventLogID)AS BASE 
            LEFT JOIN EventLogs COUT ON BASE.checkoutId = COUT.EventLogID WHERE (BASE.SyncStatus = {(int)(NCheck.Core.Model.SyncStatus.PENDING)} OR COUT.SyncStatus = {(int)(NCheck.Core.Model.SyncStatus.PENDING)})  AND (COUT.IsDeleted = '0' OR COUT.IsDeleted IS NULL) AND BASE.checkinTime < {{0}} AND (COUT.EventTime IS NULL OR COUT.EventTime < {{1}})", checkinThreshold, checkinThreshold).Where(x => x.CheckinId != x.CheckoutId).ToList();
        }





        /// <summary>
        /// Sends each locally pending person to the server, then stores the outcome locally: it
        /// adopts the server id, purges a locally deleted person, or deletes the local person when
        /// the server rejects it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SyncPersonsFromClientToServer()
        {
            Settings localSettings = IContainerProviderExtensions.Resolve<INCheckSettings>(ContainerLocator.Container).Settings;
            // The remote implementation is resolved by the registration name
            // `NCheckRemoteService`; a null result or a missing registration ends the method
            // silently.
            INCheckService remoteService = IContainerProviderExtensions.Resolve<INCheckService>(ContainerLocator.Container, "NCheckRemoteService");

            if (remoteService == null || localSettings.RegistrationInfo == null)
            {
                return;
            }
            logger.Info($"Synchronizing Persons From Client To Server");

            try
            {
                List<Person> persons = new List<Person>();
                using (LocalDbContext context = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, localSettings), clientInfo.Application))
                {
                    // The pending list is loaded and the context disposed before any remote call,
                    // so no context stays open across network requests.
                    persons = context.People.Where(x => x.SyncStatus == NCheck.Core.Model.SyncStatus.PENDING).ToList<Person>();
                }

                foreach (Person person in persons)
                {
                    // Each person is sent individually, and the server's returned copy
                    // (`ReturnValue`) drives the local update.
                    NCheckResponse<Person> ret = remoteService.UpdatePersonToServer(person);

                    if (ret.StatusCode == NCheckResponseStatus.SUCCESS)
                    {
                        // A new context and transaction per person keeps one person's tracked
                        // changes or failure from reaching the others.
                        using (LocalDbContext context = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, localSettings), clientInfo.Application))
                        {
                            using (var transaction = context.Database.BeginTransaction())
                            {
                                try
                                {
                                    // The local row is matched on the `EmployeeCode` returned by
                                    // the server, not on the entity that was sent. If no row
                                    // matches, `SaveChanges` writes nothing and the commit is
                                    // empty.
                                    var dbPerson = context.People.Where(x => x.EmployeeCode == ret.ReturnValue.EmployeeCode).FirstOrDefault();
                                    if (dbPerson != null)
                                    {
                                        // A person flagged deleted locally is removed after the
                                        // server accepts it, together with their authentication
                                        // data, event logs and unidentified event logs, all inside
                                        // the same transaction.
                                        if (dbPerson.IsDeleted == true)
                                        {
                                            var authenticationData = context.AuthenticationData.Where(x => x.PersonID == dbPerson.PersonID).ToList();
                                            if (authenticationData != null)
                                            {
                                                context.AuthenticationData.RemoveRange(authenticationData);
                                            }
                                            var eventLogs = context.EventLogs.Where(x => x.PersonID == dbPerson.PersonID).ToList();
                                            if (eventLogs != null)
                                            {
                                                context.EventLogs.RemoveRange(eventLogs);
                                            }
                                            var unIdentifiedEventLog = context.UnidentifiedEventLogs.Where(x => x.PersonID == dbPerson.PersonID).ToList();
                                            if (unIdentifiedEventLog != null)
                                            {
                                                context.UnidentifiedEventLogs.RemoveRange(unIdentifiedEventLog);
                                            }
                                            context.People.Remove(dbPerson);
                                        }
                                        else
                                        {
                                            // Storing the server-assigned `SystemId` and marking
                                            // the row `SUCCESS` keeps it out of the next pending
                                            // query.
                                            dbPerson.SystemId = ret.ReturnValue.SystemId;
                                            dbPerson.SyncStatus = NCheck.Core.Model.SyncStatus.SUCCESS;
                                        }
                                    }
                                    context.SaveChanges();

                                    transaction.Commit();
                                }
                                catch (Exception ex)
                                {
                                    logger.Error($"Offline update person from clent to server failed");
                                    logger.Error(ex);
                                    // Rolling back leaves the person `PENDING`, so it is picked up
                                    // again on the next run; the loop moves on to the next person.
                                    transaction.Rollback();
                                }
                            }
                        }
                    }
                    else if (ret.StatusCode == NCheckResponseStatus.INVALID_PARAMETERS || ret.StatusCode == NCheckResponseStatus.ALREADY_REGISTERED)
                    {
                        // For these two statuses the person's `SystemId` is handed to
                        // `DeletePerson` with the current settings.
                        DeletePerson(person.SystemId, localSettings);
                    }
                    else
                    {
                        // Any other status changes nothing locally, so the person stays pending
                        // and is retried next time.
                        logger.Error("failed to sync");
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception outside the per-person transaction, such as one thrown by the
                // remote call, ends the loop and skips the remaining persons.
                logger.Error(ex);
            }
            logger.Info($"Synchronizing Persons From Client To Server finished");

        }

        /// <summary>
        /// Uploads authentication data that has no `SystemId` yet, and pushes deletions for records
        /// flagged deleted. Records are removed locally once the server confirms the deletion or
        /// never had them. `Person` is included because each request needs the owner's `SystemId`.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SyncAuthenticationDataFromClientToServer()
        {
            Settings localSettings = IContainerProviderExtensions.Resolve<INCheckSettings>(ContainerLocator.Container).Settings;
            INCheckService remoteService = IContainerProviderExtensions.Resolve<INCheckService>(ContainerLocator.Container, "NCheckRemoteService");

            if (remoteService == null || localSettings.RegistrationInfo == null)
            {
                return;
            }
            logger.Info($"Synchronizing to the Server: AUTHENTICATION_DATA");

            try
            {
                List<AuthenticationData> authenticationData = null;
                using (LocalDbContext context = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, localSettings), clientInfo.Application))
                {
                    // The two filters select the two cases handled below: rows flagged deleted,
                    // and rows never uploaded (null `SystemId`).
                    authenticationData = context.AuthenticationData.Where(x => x.IsDeleted == true || x.SystemId == null).Include(x => x.Person).ToList();
                }
                if (authenticationData != null && authenticationData.Count() > 0)
                {
                    foreach (AuthenticationData authdata in authenticationData)
                    {
                        logger.Info($" Synchronizing updated authentication data. person id : {authdata.PersonID}, id : {authdata.AuthenticationDataID} and system id : {authdata.SystemId}");
                        if (authdata.IsDeleted == true)
                        {
                            // Here `isDeleted` means "local removal must wait": it is true only
                            // while a server deletion is outstanding or has failed.
                            bool isDeleted = false;
                            // A record without `SystemId` never reached the server, so it skips
                            // the remote call and falls through to local removal.
                            if (!string.IsNullOrEmpty(authdata.SystemId))
                            {
                                isDeleted = true;
                                // `Template` and `Image` are cleared on the in-memory object
                                // before the request, so the deletion is sent without them.
                                authdata.Template = null;
                                authdata.Image = null;
                                NCheckResponse<AuthenticationData> ret = remoteService.UpdateAuthDataToServer(authdata, authdata.Person.SystemId);
                                // `NO_DATA` counts as done, since the server holds nothing to
                                // delete; the record is then removed locally like on `SUCCESS`.
                                if (ret.StatusCode == NCheckResponseStatus.SUCCESS || ret.StatusCode == NCheckResponseStatus.NO_DATA)
                                {
                                    isDeleted = false;
                                }
                            }
                            else
                            {
                                isDeleted = false;
                            }
                            if (!isDeleted)
                            {
                                // `Remove` on this entity, loaded by an earlier and already
                                // disposed context, attaches it to the new context and marks it
                                // deleted, so `SaveChanges` issues the delete.
                                using (LocalDbContext context = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, localSettings), clientInfo.Application))
                                {
                                    context.AuthenticationData.Remove(authdata);
                                    context.SaveChanges();
                                }
                                logger.Error($"Authentication data is deleted from server. id : {authdata.AuthenticationDataID} System id : {authdata.SystemId}");
                            }
                            else
                            {
                                // The record keeps its deleted flag and `SystemId`, so the
                                // deletion is retried on the next run.
                                logger.Error($"Failed to delete authentication data from server. id : {authdata.AuthenticationDataID} System id : {authdata.SystemId}");
                            }
                        }
                        else
                        {
                            // An upload of a record that has no `SystemId` yet.
                            NCheckResponse<AuthenticationData> ret = remoteService.UpdateAuthDataToServer(authdata, authdata.Person.SystemId);
                            if (ret.StatusCode == NCheckResponseStatus.SUCCESS)
                            {

                                using (LocalDbContext context = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, localSettings), clientInfo.Application))
                                {
                                    // `Attach` first marks the entity unchanged. Assigning
                                    // `SystemId` afterwards lets change detection in `SaveChanges`
                                    // write just that property.
                                    context.AuthenticationData.Attach(authdata);
                                    authdata.SystemId = ret.ReturnValue.SystemId;
                                    context.SaveChanges();
                                }
                            }
                            else
                            {
                                // `SystemId` stays null, so the record matches the query again on
                                // the next run.
                                logger.Error($"Failed to sync authentication data. id : {authdata.AuthenticationDataID}  system id : {authdata.SystemId}");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a failed remote call, stops processing of the remaining
                // records in this run.
                logger.Error(ex);
            }
            logger.Info($"Synchronizing Authentication data From Client To Server finished");
        }
    }
}
