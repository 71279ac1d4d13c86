/*
 * Pushes locally stored event logs and their event data to the remote service, then updates or
 * purges local rows. SyncEventLogs sends offline events as one batch and pairs each server
 * response with the event at the same index. For each success it uploads that event's EventIdData
 * rows. It deletes the local person when the server rejects the person, marks successful logs
 * SUCCESS and deletes old rows still at SyncStatus 0. SyncOfflineEventLog uploads checkin/checkout
 * pairs one at a time, marks both halves SUCCESS in one transaction, then forwards their
 * EventIdData under the ids the server returned. Both methods resolve services and settings from
 * the Prism container and open a short-lived LocalDbContext per unit of work, using the shared
 * clientInfo and logger fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NCheck.Core.Model;
using Prism.Events;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Service;
using NCheckDatabase;
using Microsoft.EntityFrameworkCore;
using NCheckDatabase.Utils;
using System.Xaml.Schema;
using Prism.Ioc;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;

namespace CyviLin.Domain
{
    public partial class DataSyncService { 
      
        /// <summary>
        /// Relies on positional pairing: response.ReturnValue[i] is taken to describe events[i].
        /// Events beyond the length of the returned list get no per-event handling and are not
        /// marked SUCCESS.
        /// </summary>
        private void SyncEventLogs()
        {
            var events = GetOffLineEvents();

            // Nothing is read or changed locally when the named remote service cannot be resolved.
            var service = ContainerLocator.Container.Resolve<INCheckService>("NCheckRemoteService");
            if (service == null)
            {
                return;
            }

            // update event log
            if (events != null && events.Count > 0)
            {
                // All offline events go up in a single call, and the whole follow-up runs only if
                // the batch status is SUCCESS with a non-null result list.
                var response = service.UpdateEventLogsToServer(events);

                if (response != null && response.StatusCode == NCheckResponseStatus.SUCCESS && response.ReturnValue !=null)
                {
                    var settings =
                        Prism.Ioc.ContainerLocator.Container.Resolve<INCheckSettings>().Settings;

                    // Without registration info the method stops before any marking or purging,
                    // even though the batch upload already succeeded.
                    if (settings.RegistrationInfo == null)
                        return;

                    // Bounded by the shorter of the two lists. With 5 events and 3 responses, only
                    // indices 0 to 2 are processed.
                    for (int i = 0; i < events.Count && i < response.ReturnValue.Count; i++)
                    {
                        var syncEventLog = events[i];
                        var syncEventLogResponse = response.ReturnValue[i];

                        // The try is per event, so a failure for one event is logged and the loop
                        // continues with the next.
                        try
                        {
                            if (syncEventLogResponse.ResponseStatus == NCheckResponseStatus.SUCCESS && syncEventLogResponse.SyncEventlogView != null)
                            {

                                List<EventIdData> rlstEvents = null;
                                // The rows are read and the context is disposed before any network
                                // call, so no connection stays open during the uploads.
                                using (var db = new LocalDbContext(
                                               DbHelper.GetCurrentDbPath(clientInfo, settings),
                                               clientInfo.Application))
                                {
                                    // Only rows that have a peripheral are sent, with Peripheral
                                    // and ComplianceValues loaded, in EventIdDataID order so the
                                    // numbering below is stable.
                                    rlstEvents = db.EventIdData
                                        .Where(x => x.EventLogID == syncEventLog.EventlogID && x.Peripheral != null)
                                        .Include(x => x.Peripheral)
                                        .Include(x => x.ComplianceValues)
                                        .OrderBy(x => x.EventIdDataID)
                                        .ToList();
                                }

                                if (rlstEvents != null)
                                {
                                    // EventIdReference is renumbered from 1 in the loaded order.
                                    // Rows with ids 40, 41 and 45 get references 1, 2 and 3.
                                    var counter = 1;
                                    foreach (var e in rlstEvents)
                                    {
                                        e.EventIdReference = counter++;
                                        // Replaces the loaded peripheral with a new one carrying
                                        // only code and type, so the upload sends just those two
                                        // fields. The context is already disposed, so this change
                                        // is never saved.
                                        e.Peripheral = new Peripheral
                                        {
                                            PeripheralCode = e.Peripheral.PeripheralCode,
                                            PeripheralType = e.Peripheral.PeripheralType
                                        };

                                        // Sends the data under the server's EventlogID from the
                                        // response view, not the local id. GetValueOrDefault
                                        // yields 0 when the server gave none.
                                        var res = service.UpdateEventData(syncEventLogResponse.SyncEventlogView.EventlogID.GetValueOrDefault(), e);

                                        if (res != null && res.StatusCode == NCheckResponseStatus.SUCCESS)
                                        {
                                            logger.Info($"Sync event id data success");
                                        }
                                        else
                                        {
                                            logger.Info($"Sync event id data failed for {syncEventLog.EventlogID}");
                                        }
                                    }
                                }
                            }
                            else if (syncEventLogResponse.ResponseStatus == NCheckResponseStatus.BAD_REQUEST || syncEventLogResponse.ResponseStatus == NCheckResponseStatus.USER_NOT_AVAILABLE)
                            {
                                // A BAD_REQUEST or USER_NOT_AVAILABLE answer removes the person
                                // named in the response view from the local store and from the
                                // matcher.
                                DeletePerson(syncEventLogResponse.SyncEventlogView.PersonSystemId, settings);
                            }
                        }
                        catch (Exception ex)
                        {
                            logger.Error($"Offline update event log failed : {syncEventLog.EventlogID}");
                            logger.Error(ex);

                        }
                    }

                    using (var db = new LocalDbContext(
                                DbHelper.GetCurrentDbPath(clientInfo, settings),
                                clientInfo.Application))
                    {

                        // Collects the local ids of events whose same-index response was SUCCESS,
                        // whether or not their EventIdData uploads succeeded.
                        var syncEventIdList = events.Where((t, i) => i < response.ReturnValue.Count &&
                                response.ReturnValue[i].ResponseStatus == NCheckResponseStatus.SUCCESS)
                            .Select(t => t.EventlogID).ToList();
                        var eventLogs = db.EventLogs.Where(x => syncEventIdList.Contains(x.EventLogID)).ToList();

                        // The first customer's CreatedAt is the lower bound of the purge window.
                        // First throws if the Customers table is empty, and that exception is not
                        // caught in this method.
                        var customers = db.Customers.First();

                        foreach (var evLog in eventLogs)
                        {
                            evLog.SyncStatus = SyncStatus.SUCCESS;
                        }

                        // The SUCCESS marks are saved before the raw deletes, so the rows just
                        // synced no longer match SyncStatus=0 and survive the purge.
                        db.SaveChanges();

                        // Deletes run child tables first: ComplianceValues, then EventIdData, then
                        // EventLogs. The window is exclusive on both ends, from the customer's
                        // CreatedAt to midnight seven days before today; run on the 10th, the
                        // cutoff is the 3rd at 00:00.
                        db.Database.ExecuteSqlRaw(@"DELETE FROM ComplianceValues WHERE EventIdDataID in (select  eid.EventIdDataID from EventIdData eid INNER JOIN EventLogs el ON eid.EventLogID=el.EventLogID where el.eventtimelocal > {0} and el.eventtimelocal< {1} and el.SyncStatus=0)", customers.CreatedAt, DateTime.Now.Date.AddDays(-7));

                        db.Database.ExecuteSqlRaw(@"DELETE FROM eventiddata WHERE eventlogid in (select  eventlogid from eventlogs where eventtimelocal > {0} and eventtimelocal< {1} and SyncStatus=0)", customers.CreatedAt, DateTime.Now.Date.AddDays(-7));

                        db.Database.ExecuteSqlRaw(@"DELETE FROM eventlogs WHERE eventtimelocal > {0} and eventtimelocal< {1} and SyncStatus=0", customers.CreatedAt, DateTime.Now.Date.AddDays(-7));


                        db.SaveChanges();
                    }
                }
            }
        }

        /// <summary>
        /// Removes one person by SystemId from the local database and then from the biometric
        /// matcher. The -1 sentinel keeps the matcher step from running when no person matched.
        /// </summary>
        private void DeletePerson(string personSystemId, Settings settings)
        {
            var personid = (long)-1;
            using (var db = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings),
                                                clientInfo.Application))
            {
                // Only the first match is removed. If several people share the SystemId, the
                // others remain.
                var person = db.People.FirstOrDefault(x => x.SystemId.Equals(personSystemId));
                if (person != null)
                {
                    personid = person.PersonID;
                    db.People.Remove(person);
                }

                // Save runs even when nothing was removed, in which case it has no changes to
                // write.
                db.SaveChanges();
            }

            // The matcher is updated only after the database delete is saved, using the PersonID
            // captured before removal.
            if (personid > 0)
            {
                var biometricMatchingService = ContainerLocator.Container.Resolve<IBiometricMatchingService>("BiometricMatchingService");
                if (biometricMatchingService != null)
                {
                    biometricMatchingService.RemoveTemplateInMatcher(personid);
                }
            }
        }



        /// <summary>
        /// Uploads each checkin/checkout pair and marks its local logs SUCCESS. It then forwards
        /// each side's EventIdData under the id the server returned for that side. Any exception
        /// escaping the inner handlers ends the whole run, but the finish message is still logged.
        /// </summary>
        private void SyncOfflineEventLog()
        {

            logger.Info($"Synchronizing Event Logs From Client To Server");
            try
            {
                var settings =
                       Prism.Ioc.ContainerLocator.Container.Resolve<INCheckSettings>().Settings;

                var iNCheckService = Prism.Ioc.ContainerLocator.Container.Resolve<INCheckService>("NCheckRemoteService");

                if (iNCheckService == null || settings.RegistrationInfo == null)
                    return;

                int eventLogCount = 0;
                using (var db = new LocalDbContext(
                                DbHelper.GetCurrentDbPath(clientInfo, settings),
                                clientInfo.Application))
                {
                    // Counts all local event logs, synced or not. Only a table with no rows at all
                    // skips the upload loop.
                    eventLogCount = db.EventLogs.Count();
                }

                if (eventLogCount > 0)
                {
                    var localEventLogsList = new List<EventLogPairView>();
                    // Out-of-plant pairs are queued before in-plant dirty pairs, and every pair is
                    // uploaded with its own call.
                    var outofPlantEventLogsList = GetOffLineEventPairs();
                    var inPlantEventLogsList = GetAllDirtyEventLogPairs();

                    localEventLogsList.AddRange(outofPlantEventLogsList);
                    localEventLogsList.AddRange(inPlantEventLogsList);


                    foreach (var eventLog in localEventLogsList)
                    {
                        var response1 = iNCheckService.UpdateEventLogToServer(eventLog, false);

                        if (response1?.StatusCode == NCheckResponseStatus.SUCCESS)
                        {
                            using (var db = new LocalDbContext(
                                                                DbHelper.GetCurrentDbPath(clientInfo, settings),
                                                                clientInfo.Application))
                            {
                                // The transaction makes the checkin and checkout marks commit
                                // together. On an error both are rolled back and stay unmarked.
                                using (var transaction = db.Database.BeginTransaction())
                                {
                                    try
                                    {
                                        // Either side of a pair can be null. A checkin without a
                                        // checkout marks only the checkin log.
                                        if (eventLog.CheckinId != null)
                                        {
                                            var checkinEvent = db.EventLogs.Where(x => x.EventLogID == eventLog.CheckinId).FirstOrDefault();
                                            if (checkinEvent != null)
                                                checkinEvent.SyncStatus = SyncStatus.SUCCESS;
                                        }

                                        if (eventLog.CheckoutId != null)
                                        {
                                            var checkoutEvent = db.EventLogs.Where(x => x.EventLogID == eventLog.CheckoutId).FirstOrDefault();
                                            if (checkoutEvent != null)
                                                checkoutEvent.SyncStatus = SyncStatus.SUCCESS;
                                        }

                                        db.SaveChanges();
                                        transaction.Commit();
                                    }
                                    catch (Exception exe)
                                    {
                                        logger.Error("Offline update event log failed");
                                        logger.Error(exe);
                                        transaction.Rollback();
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Logs the status code, which is null when the service returned no
                            // response.
                            logger.Error(response1?.StatusCode);
                        }
                        

                        // This block repeats the success test and also requires a return value,
                        // because the server-assigned checkin/checkout ids come from it.
                        if (response1 != null && response1.ReturnValue != null && response1.StatusCode == NCheckResponseStatus.SUCCESS)
                        {
                            var eventIds = new List<EventIdData>();
                            var eventIdsOut = new List<EventIdData>();

                            using (var db = new LocalDbContext(
                                    DbHelper.GetCurrentDbPath(clientInfo, settings), clientInfo.Application))
                            {
                                using (var transaction = db.Database.BeginTransaction())
                                {
                                    try
                                    {
                                        // Local data for a side is loaded only when both the
                                        // server id and the local id for that side are present.
                                        // Otherwise that side's list stays empty.
                                        if (response1.ReturnValue.CheckinId != null)
                                        {
                                            if (eventLog.CheckinId != null)
                                            {
                                                // Unlike SyncEventLogs, these rows keep the
                                                // peripheral as loaded and get no EventIdReference
                                                // numbering. The transaction here only guards reads.
                                                eventIds = db.EventIdData.Include("Peripheral").Where(x =>
                                                      x.EventLogID == eventLog.CheckinId && x.Peripheral != null).ToList();
                                            }
                                        }

                                        if (response1.ReturnValue.CheckoutId != null)
                                        {
                                            if (eventLog.CheckoutId != null)
                                            {
                                                eventIdsOut = db.EventIdData.Include("Peripheral").Where(
                                                    x => x.EventLogID == eventLog.CheckoutId && x.Peripheral != null).ToList();
                                            }
                                        }
                                    }
                                    catch (Exception exe)
                                    {
                                        logger.Error("Offline update event log failed");
                                        logger.Error(exe);
                                        transaction.Rollback();
                                    }
                                }
                            }

                            // CheckinId.Value cannot fail here, because eventIds is non-empty only
                            // when the server returned a CheckinId.
                            foreach (var item in eventIds)
                            {
                                var response = iNCheckService.UpdateEventData(
                                response1.ReturnValue.CheckinId.Value, item);
                                if (response != null
                                    && response.StatusCode == NCheckResponseStatus.SUCCESS)
                                {
                                    logger.Info($"Sync event id data success");
                                }
                                else
                                {
                                    logger.Info($"Sync event id data failed");
                                }
                            }

                            // Checkout data is sent under the server's CheckoutId. The list is
                            // non-empty only when that id was returned, so Value is present.
                            foreach (var item in eventIdsOut)
                            {
                                var response = iNCheckService.UpdateEventData(
                                                response1.ReturnValue.CheckoutId.Value, item);
                                if (response != null
                                    && response.StatusCode == NCheckResponseStatus.SUCCESS)
                                {
                                    logger.Info($"Sync event id data success");
                                }
                                else
                                {
                                    logger.Info($"Sync event id data failed");
                                }
                            }
                        }
                        else
                        {
                            logger.Error("Error occurred. Ret value null");
                        }
                    }
                }
                else
                {
                    logger.Info($"No event logs to sync to server");
                }
            }
            catch (Exception exc)
            {
                // Errors not handled per pair, such as failures in resolving services or reading
                // the pair lists, end up here and stop processing of any remaining pairs.
                logger.Error(exc);
            }
            logger.Info($"Synchronizing Event Logs From Client To Server finished");
        }
    }
}
