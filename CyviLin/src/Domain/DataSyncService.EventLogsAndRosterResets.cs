/*
 * Keeps the local offline database in line with the central server for event logs, rosters, roster
 * items and shifts. Two cleanup routines delete successfully synced event logs and unidentified
 * event logs once they pass an age limit. The server-to-client sync fetches event log changes
 * since a given time and applies each one through UpdateSyncEventlogView inside a single
 * transaction, then publishes what changed. The three Reset methods compare each server
 * DeviceUpdate timestamp with the one stored in OfflineSyncStatus. Each calls its sync routine
 * only when they differ, and saves the settings back only when that sync succeeds.
 */
using Common.UI.EventAggregators;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheckDatabase;
using NCheckDatabase.Utils;
using Microsoft.EntityFrameworkCore;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyviLin.Domain
{
    public partial class DataSyncService
    {

        void SyncDeleteEventLogsBefore7DaysOnLocalDb()
        {
            logger.Info($"Deleting Synced Event Logs Before 7 days");
            try
            {
                // Settings are resolved fresh from the container on every call; when
                // RegistrationInfo is absent the method returns before opening the database.
                Settings settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
                if (settings.RegistrationInfo == null)
                {
                    return;
                }
                using (LocalDbContext db = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings), clientInfo.Application))
                {
                    // The whole purge runs in one transaction, so the per-row SaveChanges calls
                    // below are only made permanent by the Commit; any exception rolls back every
                    // deletion.
                    using var transaction = db.Database.BeginTransaction();
                    try
                    {
                        // The cutoff uses local clock time and is compared against EventTimeLocal,
                        // so an event logged 8 days ago qualifies while one from 6 days ago stays.
                        DateTime deleteBefore = DateTime.Now.AddDays(-7);
                        // Only rows with SyncStatus SUCCESS are removed, so events that still have
                        // to reach the server are kept regardless of age; ToList materialises the
                        // set before rows are removed.
                        foreach (var eventLog in db.EventLogs.Where(x => x.EventTimeLocal <= deleteBefore && x.SyncStatus == SyncStatus.SUCCESS).ToList())
                        {
                            // Before removing the row, the first row whose PreviousEventID or
                            // NextEventID points at it gets that link set to null, so the saved
                            // state has no link pointing at the deleted ID.
                            EventLog eventLogNull = db.EventLogs.Where(x => x.PreviousEventID == eventLog.EventLogID).FirstOrDefault();
                            if (eventLogNull is not null)
                                eventLogNull.PreviousEventID = null;
                            EventLog eventLogNull2 = db.EventLogs.Where(x => x.NextEventID == eventLog.EventLogID).FirstOrDefault();
                            if (eventLogNull2 is not null)
                                eventLogNull2.NextEventID = null;

                            db.EventLogs.Remove(eventLog);
                            db.SaveChanges();
                        }
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        // Rollback is reached from any failure in the loop and undoes all removals
                        // made so far in this run, not just the failing row.
                        transaction.Rollback();
                        logger.Error(ex);
                    }
                }

            }
            catch (Exception ex)
            {
                // The outer catch handles failures in resolving settings, building the database
                // path or opening the context; the finish message below is logged either way.
                logger.Error(ex);
            }
            logger.Info($"Finished deleting Synced Event Logs Before 7 days");
        }

        void SyncDeleteUnidentifiedEventLogsBefore24HoursOnLocalDb()
        {
            logger.Info($"Deleting Synced Unidentified Event Logs Before 24 Hours");
            try
            {
                Settings settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
                if (settings.RegistrationInfo == null)
                {
                    return;
                }
                using (LocalDbContext db = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings), clientInfo.Application))
                {
                    using var transaction = db.Database.BeginTransaction();
                    try
                    {
                        // Same pattern as the seven-day purge, but with a one-day cutoff against
                        // timeLocal and no linked rows to unlink.
                        DateTime deleteBefore = DateTime.Now.AddDays(-1);
                        foreach (var eventLog in db.UnidentifiedEventLogs.Where(x => x.timeLocal <= deleteBefore && x.SyncStatus == SyncStatus.SUCCESS).ToList())
                        {
                            db.UnidentifiedEventLogs.Remove(eventLog);
                            db.SaveChanges();
                        }
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        logger.Error(ex);
                    }
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            logger.Info($"Finished deleting Synced unidentified Event Logs Before 24 Hours");
        }


        /// <summary>
        /// Returns true only if the remote call succeeded, returned a non-null list and every item
        /// was applied without an exception; a missing remote service or registration returns false
        /// without logging the finish message.
        /// </summary>
        bool SynchronizeEventLogsFromServerToClient(DateTime lastUpdate)
        {
            logger.Info($"Synchronizing event logs from server to client");
            Settings settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            INCheckService remoteService = ContainerLocator.Container.Resolve<INCheckService>("NCheckRemoteService");
            if (remoteService is null || settings.RegistrationInfo == null)
            {
                return false;
            }
            bool success = true;
            try
            {
                // Pulls every person event change the server records after lastUpdate; this call
                // sits inside the outer try, so a network failure lands in the outer catch and
                // nothing is published.
                NCheckResponse<List<SyncEventlogView>> response = remoteService.GetPersonEventlogViewUpdates(lastUpdate);
                using (LocalDbContext db = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings), clientInfo.Application))
                {
                    // One transaction covers all items, so either every change from this response
                    // is kept or none is.
                    using var ts = db.Database.BeginTransaction();
                    Common.UI.EventAggregators.UpdateResultViewInfoCollection editResult = new Common.UI.EventAggregators.UpdateResultViewInfoCollection();
                    try
                    {
                        // A non-success status or a null ReturnValue sets the result to false, but
                        // the transaction is still committed, with nothing having been written.
                        if (response.StatusCode != NCheckResponseStatus.SUCCESS)
                        {
                            success = false;
                            logger.Error(response.StatusDescription);
                        }
                        else
                        {
                            if (response.ReturnValue != null)
                            {
                                foreach (var syncEventlogView in response.ReturnValue)
                                {
                                    UpdateSyncEventlogView(db, syncEventlogView, editResult);
                                }
                            }
                            else
                                success = false;
                        }
                        ts.Commit();
                    }
                    catch (Exception ex)
                    {
                        success = false;
                        logger.Error("Offline update event logs failed");
                        logger.Error(ex);
                        ts.Rollback();
                        // The collections are emptied so that subscribers are not told about
                        // changes that the rollback just undid.
                        editResult.AddedEvents.Clear();
                        editResult.EditedEvents.Clear();
                        editResult.DeletedEvents.Clear();
                    }
                    // Published on both success and failure paths once the context is open, so
                    // listeners always get a result, empty after a rollback.
                    eventAggregator.GetEvent<UpdateResultViewEvent>().Publish(editResult);
                }
            }
            catch (Exception ex)
            {

                success = false;
                logger.Error(ex);
            }
            logger.Info($"Synchronizing event logs from server to client finished");
            return success;
        }

        private DateTime ReNormalizeWithMilliSeconds(DateTime dateTime, bool setMs)
        {
            // A DateTime has 10,000,000 ticks per second, so this cuts off the fractional second
            // and, when setMs is true, adds one whole second: 12:00:05.7 becomes 12:00:05.0, or
            // 12:00:06.0 with setMs.
            return new DateTime(dateTime.Ticks / 10000000 * 10000000 + (setMs ? 10000000 : 0), dateTime.Kind);
        }

        /// <summary>
        /// Applies one server change to the local context: it inserts, updates or deletes the
        /// matching EventLog, records what happened in editResult, and saves straight away. The
        /// caller owns the transaction.
        /// </summary>
        void UpdateSyncEventlogView(LocalDbContext db, SyncEventlogView syncEventlogView, UpdateResultViewInfoCollection editResult)
        {
            // Newly created events are tied to the first device row; without a device, a person or
            // registration info the item is skipped and nothing is recorded in editResult.
            Device device = db.Devices.FirstOrDefault();
            if (device == null)
            {
                logger.Error("UpdateSyncEventlogView, device is null");
                return;
            }
            Person person = db.People.Where(x => x.SystemId == syncEventlogView.PersonSystemId && !x.IsDeleted).FirstOrDefault();
            if (person == null)
            {
                logger.Error("UpdateSyncEventlogView, Paerson is null");
                return;
            }
            Settings settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            if (settings.RegistrationInfo == null)
            {
                return;
            }
            Shift task = db.Tasks.Where(x => x.SystemId == syncEventlogView.TaskSystemId && !x.IsDeleted).FirstOrDefault();
            EventLog dbEvent = null;
            // A local event counts as the same event when the person SystemId and EventTime match
            // and the task also matches, with a null TaskSystemId matching only events that have
            // no task.
            List<EventLog> sameTimeEvents = db.EventLogs.Include("Person").Include("Task")
                .Where(x => x.Person.SystemId == syncEventlogView.PersonSystemId && x.EventTime == syncEventlogView.EventTime).ToList();
            if (syncEventlogView.TaskSystemId == null)
            {
                dbEvent = sameTimeEvents.Where(x => x.Task == null).FirstOrDefault();
            }
            else
            {
                dbEvent = sameTimeEvents.Where(x => x.Task != null && x.Task.SystemId == syncEventlogView.TaskSystemId).FirstOrDefault();
            }
            // The paired event is looked up by person and PairedEventTime only, with no task
            // filter, and is used solely to set NextEventID below.
            EventLog pairedEvent = db.EventLogs.Include("Person").Include("Task")
                .Where(x => x.Person.SystemId == syncEventlogView.PersonSystemId && x.EventTime == syncEventlogView.PairedEventTime).FirstOrDefault();
            UpdateResultViewInfo resultInfo = new UpdateResultViewInfo();
            if (!syncEventlogView.Delete)
            {
                if (dbEvent == null)
                {
                    dbEvent = new EventLog();
                    db.EventLogs.Add(dbEvent);
                    dbEvent.DeviceID = device.DeviceID;
                    // resultInfo is added to the collection here and its UpdatedEventLog is filled
                    // in at the end, after SaveChanges has assigned the key to a new row.
                    editResult.AddedEvents.Add(resultInfo);
                }
                else
                {
                    resultInfo.Person = dbEvent.Person;
                    // Person and the old EventTime are captured before the fields below overwrite
                    // them, so listeners can find the entry that was shown before the edit.
                    resultInfo.PreviousEventTime = dbEvent.EventTime;
                    editResult.EditedEvents.Add(resultInfo);
                }
                dbEvent.EventType = syncEventlogView.EventType;
                dbEvent.PersonID = person.PersonID;
                dbEvent.EventTime = syncEventlogView.EventTime;
                // EventTimeZone is an offset in seconds: an EventTime of 08:00 with 28800 gives an
                // EventTimeLocal of 16:00.
                dbEvent.EventTimeLocal = syncEventlogView.EventTime.AddSeconds(syncEventlogView.EventTimeZone);
                dbEvent.EventTimeZone = syncEventlogView.EventTimeZone;
                dbEvent.JobCode = syncEventlogView.JobCode;
                dbEvent.TaskID = task?.TaskID;
                dbEvent.ShiftStart = syncEventlogView.ShiftStart;
                dbEvent.Address = syncEventlogView.EventAddress;
                dbEvent.Description = syncEventlogView.Description;
                dbEvent.Latitude = syncEventlogView.EventLatitude;
                dbEvent.Longitude = syncEventlogView.EventLongitude;
                dbEvent.ShiftSpanSeconds = syncEventlogView.ShiftSpanSeconds.GetValueOrDefault();
                // A missing WorkHours from the server falls back to the default shift in settings,
                // while a missing ShiftSpanSeconds becomes 0.
                dbEvent.WorkHours = syncEventlogView.WorkHours ?? settings.DefaultShift.WorkHours;
                dbEvent.IsOtEnabled = syncEventlogView.IsOTEnabled;
                dbEvent.OtStart = syncEventlogView.OtStart;
                dbEvent.OtSpanSeconds = syncEventlogView.OTSpanSeconds;
                dbEvent.IsLimitOT = syncEventlogView.IsLimitOT;
                dbEvent.MaxOT = syncEventlogView.MaxOT;
                dbEvent.FaceMaskConfidence = syncEventlogView.FaceMaskConfidence;
                // Marked SUCCESS because the data came from the server, which also makes the row
                // eligible for the seven-day purge.
                dbEvent.SyncStatus = SyncStatus.SUCCESS;
                // The list of compliance values is folded into one value with bitwise OR, so
                // values 1 and 4 give 5; a null or empty list gives NONE.
                dbEvent.NonCompliance = syncEventlogView.NonCompliance == null || syncEventlogView.NonCompliance.Count == 0
                    ? ComplianceValueType.NONE
                    : syncEventlogView.NonCompliance.Aggregate(ComplianceValueType.NONE, (current, value) => current | value);
                if (pairedEvent != null)
                {
                    // A check-in links forward to its paired event only when that event is not
                    // itself a check-in; when no paired event exists, NextEventID keeps whatever
                    // it had.
                    if (dbEvent.EventType == EventType.CHECKIN && pairedEvent.EventType != EventType.CHECKIN)
                        dbEvent.NextEventID = pairedEvent.EventLogID;
                    else
                        dbEvent.NextEventID = null;
                }
            }
            else if (dbEvent != null)
            {
                // Links from other events to this one are cleared first, then dependent rows are
                // queued for removal: compliance values under each EventIdData row, the
                // EventIdData rows, the CloseMatch rows, and last the event itself.
                EventLog previousLinked = db.EventLogs.Where(x => x.PreviousEventID == dbEvent.EventLogID).FirstOrDefault();
                if (previousLinked != null)
                    previousLinked.PreviousEventID = null;
                EventLog nextLinked = db.EventLogs.Where(x => x.NextEventID == dbEvent.EventLogID).FirstOrDefault();
                if (nextLinked != null)
                    nextLinked.NextEventID = null;

                IQueryable<EventIdData> eventIdData = db.EventIdData.Include("ComplianceValues").Where(x => x.EventLogID == dbEvent.EventLogID);
                if (eventIdData != null && eventIdData.Count() > 0)
                {
                    foreach (var idData in eventIdData)
                    {
                        if (idData.ComplianceValues != null && idData.ComplianceValues.Count > 0)
                            db.ComplianceValues.RemoveRange(idData.ComplianceValues);
                    }
                    db.EventIdData.RemoveRange(eventIdData);
                }
                IQueryable<CloseMatch> closeMatches = db.CloseMatches.Where(x => x.EventLogID == dbEvent.EventLogID);
                if (closeMatches != null && closeMatches.Count() > 0)
                {
                    db.CloseMatches.RemoveRange(closeMatches);
                }
                db.EventLogs.Remove(dbEvent);
                resultInfo.Person = dbEvent.Person;
                resultInfo.PreviousEventTime = dbEvent.EventTime;
                editResult.DeletedEvents.Add(resultInfo);
            }
            else
            {
                // A delete for an event that is not stored locally only logs; resultInfo is not
                // added to any collection in that case.
                logger.Error("Eventlog is not found to delete.");
            }
            // Saving per item means a later item that throws still leaves earlier items pending in
            // the caller's transaction, which then rolls them back.
            db.SaveChanges();
            resultInfo.UpdatedEventLog = dbEvent;
        }

        /// <summary>
        /// API LastUpdated时间如果小于Local时间此条数据将被跳过，考虑到这种情况，API时间需要设置一下
        /// </summary>
        void ResetRosterItem(List<DeviceUpdate> deviceUpdates)
        {
            //同步
            OperationProgress = 60;
            UpdateUIProgress(OperationProgress);
            // Only the first DeviceUpdate with the ROSTER_ITEM key is used; with none, the method
            // just reports progress.
            var diTimeGroup = deviceUpdates.Where(x => x.deviceUpdateKey == DeviceUpdateKey.ROSTER_ITEM).FirstOrDefault();
            var settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            if (diTimeGroup != null && settings.RegistrationInfo != null)
            {
                settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
                // When the server timestamp equals the stored one the roster items are taken as
                // current and no sync call is made.
                if (DateTime.Compare(diTimeGroup.lastUpdate, settings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabaseRosterItem) != 0)
                {
                    // The stored timestamp is saved only when the call reports success, so a
                    // failed sync is retried on the next run from the same point.
                    if (CompareRosterItemTime(GetTimeSettings(diTimeGroup.lastUpdate, settings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabaseRosterItem)))
                    {
                        settings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabaseRosterItem = diTimeGroup.lastUpdate;
                        // Assigning Settings back through the service stores the updated
                        // OfflineSyncStatus; the local copy alone would not be written back.
                        ContainerLocator.Container.Resolve<INCheckSettings>().Settings = settings;
                    }
                }
            }
        }


        void ResetRoster(List<DeviceUpdate> deviceUpdates)
        {
            //同步
            OperationProgress = 55;
            UpdateUIProgress(OperationProgress);
            // Same flow as ResetRosterItem, with the ROSTER key, the roster timestamp and
            // SyncRostersFromCentral, at progress 55.
            var diTimeGroup = deviceUpdates.Where(x => x.deviceUpdateKey == DeviceUpdateKey.ROSTER).FirstOrDefault();
            var settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            if (diTimeGroup != null && settings.RegistrationInfo != null)
            {
                settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
                if (DateTime.Compare(diTimeGroup.lastUpdate, settings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabaseRoster) != 0)
                {
                    if (SyncRostersFromCentral(GetTimeSettings(diTimeGroup.lastUpdate, settings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabaseRoster)))
                    {
                        settings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabaseRoster = diTimeGroup.lastUpdate;
                        ContainerLocator.Container.Resolve<INCheckSettings>().Settings = settings;
                    }
                }
            }
        }
        /// <summary>
        /// Picks the time to request changes from: if the server's last update is older than the
        /// stored local time (server 10:00, local 11:00), it returns DateTime.MinValue so the whole
        /// set is fetched again; otherwise it returns the stored local time.
        /// </summary>
        DateTime GetTimeSettings(DateTime diTimeGroupLastUpdate, DateTime OfflineSyncStatusLastUpdatedTimeOfflineDatabase)
        {

            if (diTimeGroupLastUpdate < OfflineSyncStatusLastUpdatedTimeOfflineDatabase)
            {
                return DateTime.MinValue;
            }
            return OfflineSyncStatusLastUpdatedTimeOfflineDatabase;
        }
        void ResetShift(List<DeviceUpdate> deviceUpdates)
        {
            //同步
            OperationProgress = 50;
            UpdateUIProgress(OperationProgress);
            // Same flow for shifts at progress 50, using the SHIFT key, the shift timestamp and
            // SyncTasksFromCentral.
            var diTimeGroup = deviceUpdates.Where(x => x.deviceUpdateKey == DeviceUpdateKey.SHIFT).FirstOrDefault();
            var settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            if (diTimeGroup != null && settings.RegistrationInfo != null)
            {
                settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
                if (DateTime.Compare(diTimeGroup.lastUpdate, settings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabaseShift) != 0)
                {
                    // On success the server's timestamp, not the current time, becomes the new
                    // stored point, so the next comparison matches the server again.
                    if (SyncTasksFromCentral(GetTimeSettings(diTimeGroup.lastUpdate, settings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabaseShift)))
                    {
                        settings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabaseShift = diTimeGroup.lastUpdate;
                        ContainerLocator.Container.Resolve<INCheckSettings>().Settings = settings;
                    }
                }
            }
        }
    }
}
