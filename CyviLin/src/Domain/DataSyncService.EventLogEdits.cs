/*
 * Sends locally deleted event logs that are still pending to the remote service one at a time,
 * each as a check-in or check-out pair view, and marks each accepted log SUCCESS in a fresh
 * context and transaction. SyncLocalDeviceChanges runs afterwards. UpdateEventLog works in a
 * context the caller supplies: it rewrites an edited log's time and type, then relinks the log
 * with the same person's neighbouring check-in and check-out rows through PreviousEventID and
 * NextEventID.
 */
using Microsoft.EntityFrameworkCore;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheckDatabase;
using NCheckDatabase.Utils;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyviLin.Domain
{
    public partial class DataSyncService
    {
        /// <summary>
        /// If there is no remote service or no registration info, the method returns at once and
        /// SyncLocalDeviceChanges is skipped too. Otherwise SyncLocalDeviceChanges runs even when
        /// some logs fail.
        /// </summary>
        void SynchronizeEventLogs()
        {
            var container = ContainerLocator.Container;
            var settings = container.Resolve<INCheckSettings>().Settings;
            var service = container.Resolve<INCheckService>("NCheckRemoteService");
            if (service == null || settings.RegistrationInfo == null) return;
            logger.Info("Synchronizing Event Logs From Client To Server");
            try
            {
                var offlineLogs = new List<EventLog>();
                // The list is filled and this context is disposed before any service call, so
                // later status updates re-query rows by ID in a new context.
                using (var ctx = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings), clientInfo.Application))
                {
                    // Person is included because its SystemId identifies the log's owner to the
                    // server.
                    offlineLogs.AddRange(ctx.EventLogs.Include("Person").Where(x => x.SyncStatus == SyncStatus.PENDING && x.IsDeleted == true).OrderBy(x => x.EventTime));
                }
                if (offlineLogs.Count > 0)
                {
                    foreach (var log in offlineLogs)
                    {
                        var epv = new EventLogPairView { PersonSystemId = log.Person.SystemId };
                        // Any type other than CHECKIN is sent as the checkout half. Exactly one ID
                        // is set, so only that row gets marked below.
                        if (log.EventType == EventType.CHECKIN)
                        {
                            epv.CheckinTime = log.EventTime;
                            epv.CheckinId = log.EventLogID;
                        }
                        else
                        {
                            epv.CheckoutTime = log.EventTime;
                            epv.CheckoutId = log.EventLogID;
                        }
                        // On a null or non-SUCCESS response the row stays PENDING and is sent
                        // again on the next run.
                        var response = service.UpdateEventLogToServer(epv, true);
                        if (response != null && response.StatusCode == NCheckResponseStatus.SUCCESS)
                        {
                            using (var ctx = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings), clientInfo.Application))
                            {
                                using (var transaction = ctx.Database.BeginTransaction())
                                {
                                    try
                                    {
                                        // For example, a checkout log with ID 42 leaves CheckinId
                                        // empty, so only row 42 is updated.
                                        if (epv.CheckinId.HasValue)
                                        {
                                            var logger = ctx.EventLogs.Where(x => x.EventLogID == epv.CheckinId).FirstOrDefault();
                                            if (logger != null)
                                            {
                                                logger.SyncStatus = SyncStatus.SUCCESS;
                                            }
                                        }

                                        if (epv.CheckoutId.HasValue)
                                        {
                                            var logger = ctx.EventLogs.Where(x => x.EventLogID == epv.CheckoutId).FirstOrDefault();
                                            if (logger != null)
                                            {
                                                logger.SyncStatus = SyncStatus.SUCCESS;
                                            }
                                        }
                                        ctx.SaveChanges();
                                        transaction.Commit();
                                    }
                                    catch (Exception ex)
                                    {
                                        logger.Error("Offline update event log failed");
                                        logger.Error(ex);
                                        transaction.Rollback();
                                        // Rolls back only this row's status change and moves on to
                                        // the next log.
                                        continue;
                                    }
                                }


                            }
                        }
                        else
                            logger.Error(response?.StatusCode);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception here ends the loop, and logs not yet reached stay PENDING.
                logger.Error(ex);
            }
            logger.Info("Synchronizing deleted Event Logs From Client To Server finished");
            //Synchronize System Params Location to server
            SyncLocalDeviceChanges();
        }

        #region 编辑
        /// <summary>
        /// Returns false if the log is null, has no person, or any step throws. The first save is
        /// not undone if relinking fails afterwards.
        /// </summary>
        private bool UpdateEventLog(LocalDbContext ctx, EventLog eventLog, EventReport eventRep)
        {
            try
            {
                if (eventLog == null)
                    return false;
                var person = eventLog.Person;
                if (person == null)
                {
                    logger.Error("Failed to update event log");
                    return false;
                }
                //再改原始数据
                var previousEvent = ctx.EventLogs.Where(x => x.PreviousEventID == eventLog.EventLogID).FirstOrDefault();
                // Clears every reference other rows hold to this log, and then the log's own
                // links, so no stale pairing survives a change of time or type.
                if (previousEvent != null)
                {
                    previousEvent.PreviousEventID = null;
                }
                var nextEvent = ctx.EventLogs.Where(x => x.NextEventID == eventLog.EventLogID).FirstOrDefault();
                if (nextEvent != null)
                {
                    nextEvent.NextEventID = null;
                }
                eventLog.NextEventID = null;
                eventLog.PreviousEventID = null;
                eventLog.EventTime = eventRep.EventLog.EventTime;
                // For example, an EventTimeZone of 3600 turns 08:00 into a local time of 09:00.
                // The neighbour lookups below compare this local time.
                eventLog.EventTimeLocal = eventRep.EventLog.EventTime.AddSeconds(eventRep.EventLog.EventTimeZone);
                eventLog.EventType = eventRep.EventLog.EventType;
                // The strict comparisons in the lookups leave out this log and any other log at
                // exactly the same local time. Deleted logs are never chosen.
                ctx.SaveChanges(); ;

                //关联前一个
                var previousLog = ctx.EventLogs.Where(x => x.PersonID == person.PersonID && !x.IsDeleted && x.EventTimeLocal < eventLog.EventTimeLocal).OrderByDescending(x => x.EventTime).FirstOrDefault();
                //关联下一个
                var NextLog = ctx.EventLogs.Where(x => x.PersonID == person.PersonID && !x.IsDeleted && x.EventTimeLocal > eventLog.EventTimeLocal).OrderBy(x => x.EventTime).FirstOrDefault();
                //之前的记录是checkin
                if (previousLog != null && previousLog.EventType == EventType.CHECKIN)
                {
                    //1 如果编辑后的记录是checkin
                    if (eventLog.EventType == EventType.CHECKIN)
                    {
                        //断开原记录与下一条记录的关联
                        previousLog.NextEventID = null;
                    }
                    //2 如果编辑后的记录是checkout
                    else if (eventLog.EventType == EventType.CHECKOUT)
                    {
                        //将编辑后的记录与之前的事件关联
                        previousLog.NextEventID = eventLog.EventLogID;
                        // A preceding check-in and this checkout are linked in both directions. A
                        // preceding checkout is left unchanged.
                        eventLog.PreviousEventID = previousLog.EventLogID;
                    }
                }
                //---------------------下一个
                //之后的记录是checkout
                if (NextLog != null && NextLog.EventType == EventType.CHECKOUT)
                {
                    //1 如果编辑后的记录是checkout
                    if (eventLog.EventType == EventType.CHECKOUT)
                    {
                        //断开原记录与下一条记录的关联
                        NextLog.PreviousEventID = null;
                    }
                    //2 如果编辑后的记录是checkin
                    else if (eventLog.EventType == EventType.CHECKIN)
                    {
                        //将编辑后的记录与之后的事件关联
                        eventLog.NextEventID = NextLog.EventLogID;
                        // This check-in and the following checkout are linked in both directions.
                        NextLog.PreviousEventID = eventLog.EventLogID;
                    }
                }
                ctx.SaveChanges();
                return true;
            }
            catch (Exception)
            {
                // Only a fixed message is logged. The exception is discarded.
                logger.Error("Error occured while updateing event");
                return false;
            }
        }
        #endregion
    }
}
