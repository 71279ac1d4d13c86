/*
 * Uploads recent pending unidentified event logs from the local database to the remote service,
 * marks each accepted one as synced, then purges old local rows; it also reports sync progress and
 * counts pending events. Each upload step opens its own short-lived LocalDbContext: one to read
 * the batch, one per event to load its id data, one per success to save the status, and one for
 * the purge. Settings and the remote service are resolved from the Prism container on every call,
 * while clientInfo, logger and eventAggregator are shared with the rest of the partial class.
 */
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Ioc;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.LoggerUtil;
using Common.UI.EventAggregators;
using NCheck.Core.Util;
using NCheckDatabase;
using NCheckDatabase.Utils;
using Microsoft.EntityFrameworkCore;

namespace CyviLin.Domain
{
    public partial class DataSyncService
    {
        private void UploadUnidentifiedEventLogs()
        {
            var settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            var nCheckRemoteService = ContainerLocator.Container.Resolve<INCheckService>("NCheckRemoteService");
            // Without a remote service or registration there is nowhere to send data, so the
            // method exits before logging anything.
            if (nCheckRemoteService == null || settings.RegistrationInfo == null)
                return;
            logger.Info("Synchronizing Un Identified Data From Client To Server");
            try
            {
                List<UnIdentifiedEventLog> unidentifiedEventLogs = null;
                using (var db = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings), clientInfo.Application))
                {
                    // Selects at most 60 pending logs from the last hour, newest first; e.g. at
                    // 10:30 only logs after 09:30 qualify, so older pending ones are not uploaded
                    // here and are left for the purge.
                    unidentifiedEventLogs = db.UnidentifiedEventLogs.Include("Person").Where(x => (int)x.SyncStatus == (int)SyncStatus.PENDING
                    && x.timeLocal > DateTime.Now.AddMinutes(-1 * 1 * 60))
                    .OrderByDescending(x => x.timeLocal).Take(60).ToList();
                }
                if (!(unidentifiedEventLogs != null && unidentifiedEventLogs.Count > 0))
                {
                    logger.Info("No Un Identified Data to sync to server");
                    // This early return also skips the purge below, so old rows are deleted only
                    // on runs that find something to upload.
                    return;
                }
                foreach (var unidentifiedEvent in unidentifiedEventLogs)
                {
                    var syncEventLogData = new SyncUnIdentifiedEventlogView();
                    syncEventLogData.ErrorEventType = unidentifiedEvent.ErrorEventType;
                    syncEventLogData.PersonSytemId = unidentifiedEvent.Person?.SystemId;
                    double lat = 0.0, lon = 0.0;
                    // Unparsable or null coordinates leave lat and lon at 0.0 instead of failing
                    // the event.
                    double.TryParse(unidentifiedEvent.latitude, out lat);
                    double.TryParse(unidentifiedEvent.longitude, out lon);
                    syncEventLogData.AttendanceEventData = new AttendanceEventData
                    {
                        Address = unidentifiedEvent.address,
                        EventTime = DateTime.SpecifyKind(unidentifiedEvent.timeLocal.ToUniversalTime(), DateTimeKind.Local),
                        ClientEventTime = unidentifiedEvent.timeLocal,
                        EventTimeZone = unidentifiedEvent.TimeZone,
                        Lat = lat,
                        Lon = lon
                    };
                    syncEventLogData.UnIdentifiedIdData = new List<SyncUnIdentifiedIdDataView>();
                    List<UnIdentifiedIdData> uiids = null;
                    // A separate context per event loads that event's id data together with its
                    // peripheral and compliance values, which the view copies; iu.Peripheral is
                    // read directly when building each entry.
                    using (var db = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings), clientInfo.Application))
                    {
                        uiids = db.UnIdentifiedIdData
                        .Include(x => x.Peripheral).Include(x => x.ComplianceValues)
                        .Where(x => x.UnIdentifiedEventLogID == unidentifiedEvent.UnIdentifiedEventLogID).ToList();
                    }
                    if (uiids != null && uiids.Count > 0)
                    {
                        foreach (var iu in uiids)
                        {
                            var syncUi = new SyncUnIdentifiedIdDataView
                            {
                                TemplateData = iu.TemplateData,
                                RawData = iu.RawData,
                                PeripheralCode = iu.Peripheral.PeripheralCode,
                                IdDataSubType = iu.IdDataSubType,
                                ComplianceValues=iu.ComplianceValues
                            };
                            syncEventLogData.UnIdentifiedIdData.Add(syncUi);
                        }
                    }
                    var response = nCheckRemoteService.UpdateUnidentifiedEventlog(syncEventLogData);
                    if (response != null && response.StatusCode == NCheckResponseStatus.SUCCESS)
                    {
                        using (var db = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings), clientInfo.Application))
                        {
                            try
                            {
                                // Attaching the detached entity before changing SyncStatus lets
                                // the context track the change, so SaveChanges writes it as an
                                // update.
                                db.UnidentifiedEventLogs.Attach(unidentifiedEvent);
                                unidentifiedEvent.SyncStatus = SyncStatus.SUCCESS;
                                db.SaveChanges();
                                logger.Info("Successfully uploaded unidentified event log");
                            }
                            catch (Exception e)
                            {
                                // A failed save is logged and the loop goes on; the row stays
                                // PENDING and can be sent again on a later run while it is still
                                // inside the one-hour window.
                                logger.Error("Failed to upload unidentified event log");
                                logger.Error(e);
                            }
                        }
                        continue;
                    }
                    // A null or non-success response leaves the log PENDING for a later attempt
                    // and moves on to the next event.
                    logger.Error("Failed to upload unidentified event log");
                }
                using (var db = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings), clientInfo.Application))
                {
                    // Deletes run child rows first (compliance values, then id data, then logs) so
                    // no row is left referencing a removed parent. The cutoff is midnight today
                    // minus 60 minutes, e.g. 23:00 yesterday, and everything before it is purged
                    // whether synced or not.
                    db.Database.ExecuteSqlRaw("DELETE FROM ComplianceValues WHERE UnIdentifiedIdDataID in(select  eid.UnidentifiedIdDataID from UnIdentifiedIdData eid INNER JOIN UnidentifiedEventLogs el ON eid.UnIdentifiedEventLogID=el.UnIdentifiedEventLogID where el.timeLocal< {0} )", DateTime.Now.Date.AddMinutes(-60));
                    db.Database.ExecuteSqlRaw("DELETE FROM UnIdentifiedIdData WHERE UnIdentifiedEventLogID in(select  UnIdentifiedEventLogID from UnidentifiedEventLogs where timeLocal < {0} )", DateTime.Now.Date.AddMinutes(-60));
                    db.Database.ExecuteSqlRaw("DELETE FROM UnidentifiedEventLogs WHERE timeLocal < {0}", DateTime.Now.Date.AddMinutes(-60));
                    db.SaveChanges();
                }
            }
            catch (Exception e)
            {
                // Any failure in reading, uploading or purging ends the run here; logs already
                // marked synced stay marked.
                logger.Error(e);
            }
            logger.Info("Synchronizing Un Identified Data From Client To Server finished");
        }

        /// <summary>
        /// Publishes the progress value to subscribers, then blocks the calling thread for 200 ms
        /// after each report.
        /// </summary>
        private void UpdateUIProgress(double progression)
        {
            eventAggregator.GetEvent<SyncDataProgressChangeEvent>().Publish(progression);
            System.Threading.Thread.Sleep(200);
        }

        private int GetSyncCount()
        {
            var settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            // Reads the automatic sync interval in seconds with 5 as the default; zero or negative
            // values also fall back to 5.
            var syncInterval = DeviceSettingsUtils.GetValueAndCovertFor<int>(ServiceSettingKey.AUTOMATIC_SYNC_INTERVAL, 5);
            if (syncInterval <= 0)
                syncInterval = 5;
            // Counts pending events stamped up to the interval ahead of now; e.g. with 5 it
            // includes events up to 5 seconds in the future.
            var eventTill = DateTime.Now.AddSeconds(syncInterval);
            using (var db = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings), clientInfo.Application))
            {
               // Returns the sum of pending identified and pending unidentified event logs; unlike
               // the upload, no one-hour lower bound or 60-row cap applies.
               return db.EventLogs.Where(x => (int)x.SyncStatus == (int)NCheck.Core.Model.SyncStatus.PENDING && x.EventTimeLocal < eventTill)
                    .Select(events => events).Count()
                    + db.UnidentifiedEventLogs.Where(x => (int)x.SyncStatus == (int)NCheck.Core.Model.SyncStatus.PENDING && x.timeLocal < eventTill)
                    .Select(uievents => uievents).Count();
            }
        }
    }
}
