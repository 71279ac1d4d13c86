/*
 * Pulls the device record and service settings from the remote service into the local database and
 * drives a client-to-server sync pass with progress updates. Each operation resolves the settings
 * and the remote service from the Prism container and opens its own short-lived LocalDbContext on
 * the database path for the current client. Database writes run inside a transaction, and failures
 * are logged rather than rethrown. The sync pass calls the other sync steps in a fixed order and
 * stops early whenever a sync request is pending or the sync has timed out.
 */
using CefSharp;
using CefSharp.Wpf;
using Common.UI;
using Common.UI.EventAggregators;
using Microsoft.EntityFrameworkCore;
using NCheck.Core;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Util;
using NCheck.Core.Util.URLUtils;
using NCheckDatabase;
using NCheckDatabase.Utils;
using Newtonsoft.Json;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace CyviLin.Domain
{
    public partial class DataSyncService
    {
        /// <summary>
        /// Refreshes the local device row only when the DEVICE entry's timestamp differs from the
        /// one stored in OfflineSyncStatus. It then pushes peripherals and the default
        /// configuration, updates the cached device info in settings and publishes a GET_DEVICE
        /// response event.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ObsoleteMethod800(List<DeviceUpdate> rosterAndDevice )
        {
            // Only the first entry keyed DEVICE is used; a null list or no such entry means the
            // method does nothing.
            var deviceUpdate = rosterAndDevice?.Where(x => x.deviceUpdateKey == DeviceUpdateKey.DEVICE).FirstOrDefault();

            if (deviceUpdate != null)
            {
                var settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
                var _remoteService = ContainerLocator.Container.Resolve<INCheckService>("NCheckRemoteService");

                if (_remoteService == null || settings.RegistrationInfo == null)
                {
                    return;
                }

                // Any difference in either direction triggers a refresh, not just a newer server
                // time. Equal times skip the remote call entirely.
                if (DateTime.Compare(deviceUpdate.lastUpdate, settings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabaseDevice) != 0)
                {
                    var syncDevice = _remoteService.GetDevice();

                    if (syncDevice != null && syncDevice.StatusCode == NCheckResponseStatus.SUCCESS && syncDevice.ReturnValue != null)
                    {
                        using (var _dbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings), clientInfo.Application))
                        {
                            using (var transaction = _dbContext.Database.BeginTransaction())
                            {
                                try
                                {
                                    if (syncDevice.StatusCode == NCheckResponseStatus.SUCCESS && syncDevice.ReturnValue != null)
                                    {
                                        var deviceEntry = syncDevice.ReturnValue;
                                        // The Devices table is treated as holding a single row:
                                        // the first row is updated in place, and one is added if
                                        // the table is empty.
                                        var databaseDevice = _dbContext.Devices.FirstOrDefault();

                                        if (databaseDevice == null)
                                        {
                                            databaseDevice = _dbContext.Devices.Add(new Device()).Entity;
                                        }

                                        databaseDevice.Status = deviceEntry.Status;
                                        databaseDevice.Blocked = deviceEntry.Blocked;
                                        databaseDevice.Description = deviceEntry.Description;
                                        databaseDevice.DeviceMode = deviceEntry.DeviceMode;
                                        databaseDevice.HardwareId = deviceEntry.HardwareId;

                                        if (deviceEntry.Location != null)
                                        {
                                            // Location, user group and person are replaced only
                                            // when the server sends them. A null from the server
                                            // leaves the existing local link unchanged.
                                            databaseDevice.Location = InsertPhysicalLocationClient(_dbContext, deviceEntry.Location);
                                        }

                                        if (deviceEntry.UserGroup != null)
                                        {
                                            databaseDevice.UserGroup = InsertUserGroupClient(_dbContext, deviceEntry.UserGroup);
                                        }

                                        if (deviceEntry.Person != null)
                                        {
                                            databaseDevice.Person = InsertPersonClient(_dbContext, deviceEntry.Person);
                                        }

                                        _dbContext.SaveChanges();
                                    }

                                    // Commit runs even when the inner status check fails, which
                                    // then just commits an empty transaction.
                                    transaction.Commit();
                                }
                                catch (Exception e)
                                {
                                    logger.Error("Offline update rosters failed");
                                    logger.Error(e);
                                
                                    // After a rollback the method still goes on to the peripheral
                                    // update, the settings write and the event publish below.
                                    transaction.Rollback();
                                }
                            }
                        }

                        // The sync timestamp is copied only when the peripheral and configuration
                        // update reports success. If that fails, the timestamps still differ, so
                        // the next call fetches the device again.
                        if (UpdatePeripheralsAndConfigurations(syncDevice.ReturnValue?.Peripherals, syncDevice.ReturnValue?.DefaultConfiguration))
                        {
                            settings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabaseDevice = deviceUpdate.lastUpdate;
                            ContainerLocator.Container.Resolve<INCheckSettings>().Settings = settings;
                        }

                        // Runs whether or not the database transaction or the peripheral update
                        // succeeded, so the cached device info always follows the server reply.
                        settings.RegistrationInfo.DeviceInfo = syncDevice.ReturnValue;
                        ContainerLocator.Container.Resolve<INCheckSettings>().Settings = settings;

                        var devicePayload = new NCheckDataServicePayload()
                        {
                            Operation =NCheckOperation.GET_DEVICE,
                            Response = syncDevice
                        };

                        // Subscribers get the raw service response, wrapped with the GET_DEVICE
                        // operation.
                        eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(devicePayload);
                    }
                    else
                    {
                        // Reached when the call returns null, a non-success status or no value.
                        // The status is logged only when a response object exists.
                        logger.Error("Get device failed");
                        if (syncDevice != null)
                        {
                            logger.Error(syncDevice.StatusCode.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Upserts service settings by Key into the local ServiceSettings table and returns whether
        /// the whole batch was committed. It returns false without touching the database when there
        /// is no registration.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ObsoleteMethod400(List<ServiceSetting> serviceSettings)
        {
            var settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            if (settings.RegistrationInfo == null)
            {
                return false;
            }

            bool ret = true;
            try
            {
                using (var _dbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings), clientInfo.Application))
                {
                    using (var transaction = _dbContext.Database.BeginTransaction())
                    {
                        try
                        {
                            // Existing rows are loaded once, before the loop, and matched in
                            // memory by Key.
                            var localDeviceConfiguration = _dbContext.ServiceSettings.ToList();

                            foreach (var deviceConfig in serviceSettings)
                            {
                                var existingConfiguration = localDeviceConfiguration.Where(x => x.Key == deviceConfig.Key).FirstOrDefault();

                                if (existingConfiguration != null)
                                {
                                    // The tracked entity from the list above is changed, so
                                    // SaveChanges turns this into an update of the existing row.
                                    existingConfiguration.Value = deviceConfig.Value;
                                }
                                else
                                {
                                    _dbContext.ServiceSettings.Add(new ServiceSetting()
                                    {
                                        Key = deviceConfig.Key,
                                        Value = deviceConfig.Value
                                    });
                                }

                                // Changes are saved after every item, but all saves sit in one
                                // transaction. A failure on a later item rolls back the earlier
                                // ones too.
                                _dbContext.SaveChanges();
                            }

                            transaction.Commit();
                        }
                        catch (Exception e)
                        {
                            // A null input list throws in the foreach and ends up here. An empty
                            // list commits nothing and returns true.
                            ret = false;
                            logger.Error(e);
                            logger.Error("Failed to update device configurations");
                        
                            transaction.Rollback();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Catches failures outside the inner try, such as opening the context or starting
                // the transaction.
                ret = false;
                logger.Error(e);
            }

            return ret;
        }

        /// <summary>
        /// Runs the client-to-server phase of a sync when either CLIENT_TO_SERVER or ALL_ENTITIES
        /// is set in the options. It updates the UI progress between steps and calls OnSyncFinished
        /// only if no check along the way has aborted.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ObsoleteMethod46(SyncOption syncOption)
        {
            if (syncOption.HasFlag(SyncOption.CLIENT_TO_SERVER) || syncOption.HasFlag(SyncOption.ALL_ENTITIES))
            {
                // The pending/timeout check is repeated between steps so that a new request or a
                // timeout stops the chain at the next step boundary. An early return skips
                // OnSyncFinished.
                if (IsSyncRequestPending || isSyncTimeout)
                {
                    logger.Info("returning due to pending sync or sync time out");
                    return;
                }

                // Each of the first two steps adds 16 to the current progress. For example,
                // starting at 10 it goes 10 → 26 → 42, and then it is set to 50 whatever the
                // starting value was.
                const int step = 16;
                UpdateUIProgress(OperationProgress);
                SyncEventLogs();

                if (IsSyncRequestPending || isSyncTimeout)
                {
                    logger.Info("returning due to pending sync or sync time out");
                    return;
                }

                OperationProgress = OperationProgress + step;
                UpdateUIProgress(OperationProgress);
                SyncPersonsFromClientToServer();

                if (IsSyncRequestPending || isSyncTimeout)
                {
                    logger.Info("returning due to pending sync or sync time out");
                    return;
                }

                OperationProgress = OperationProgress + step;
                UpdateUIProgress(OperationProgress);

                // The STANDARD application downloads event logs first and uploads unidentified
                // logs later. Other applications do the reverse, so both steps run in either case,
                // only in swapped order.
                if (string.Compare(clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.STANDARD)) == 0)
                {
                    this.DownloadEventLogs();
                    
                }
                else
                {
                    UploadUnidentifiedEventLogs();
                }

                // An absolute value, not an increment, so the progress bar lands on 50 here no
                // matter how far the earlier steps moved it.
                OperationProgress = 50;
                UpdateUIProgress(OperationProgress);

                if (IsSyncRequestPending|| isSyncTimeout)
                {
                    logger.Info("returning due to pending sync or sync time out");
                    return;
                }


                // Same application test as above, choosing the step that did not run in the first
                // branch.
                if (string.Compare(clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.STANDARD)) == 0)
                {
                    this.UploadUnIdentifiedEventLogForBridge();
                    
                }
                else
                {
                    DownloadEventLogs();
                }

                OnSyncFinished();
            }
        }

        /// <summary>
        /// Sends each local unidentified event log whose SyncStatus is SUCCESS to the remote
        /// service as a register-event call. Each log that the server accepts is then set to
        /// PENDING locally.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UploadUnIdentifiedEventLogForBridge()
        {
            var settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            var _remoteService = ContainerLocator.Container.Resolve<INCheckService>("NCheckRemoteService");

            // No remote service or no registration means nothing is sent and neither of the start
            // or finish messages is logged.
            if (_remoteService == null || settings.RegistrationInfo == null)
            {
                return;
            }

            logger.Info("Synchronizing Unidentified Event Logs From Client To Server");
            try
            {
                List<NCheck.Core.Model.UnIdentifiedEventLog> logs = new List<NCheck.Core.Model.UnIdentifiedEventLog>();
                using (var _dbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings), clientInfo.Application))
                {
                    // Loads the logs with their Person and each close match's Person up front,
                    // because the context is disposed before they are read below.
                    logs.AddRange(_dbContext.UnidentifiedEventLogs.Include("Person").Include(x=>x.CloseMatchData).ThenInclude(x=>x.Person).Where(x=> x.SyncStatus == NCheck.Core.Model.SyncStatus.SUCCESS).ToList());
                }

                if (logs.Count > 0)
                {

                    foreach (var unidentifiedEventLog in logs)
                    {
                        var unidentifiedEventIdData = new List<NCheck.Core.Model.UnIdentifiedIdData>();
                        // A separate context is opened for each log, and each is disposed before
                        // the remote call, so no database connection stays open across the network
                        // request.
                        using (var _dbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings), clientInfo.Application))
                        {
                            unidentifiedEventIdData = _dbContext.UnIdentifiedIdData.Include("Peripheral").Where(x => x.UnIdentifiedEventLogID == unidentifiedEventLog.UnIdentifiedEventLogID).ToList();
                        }

                        var person = unidentifiedEventLog.Person;

                        var eventIdDataList = new List<EventIdData>();
                        foreach (var dt in unidentifiedEventIdData)
                        {
                            eventIdDataList.Add(new EventIdData()
                            {
                                RawData = dt.RawData,
                                PeripheralType = dt.Peripheral.PeripheralType,
                                Peripheral = dt.Peripheral,
                                TemplateData = dt.TemplateData
                            });
                        }

                        // The event time is the log's local time plus its stored time zone, and
                        // RecordTime is taken from this machine's clock when the request is built.
                        var registerEventData = new NCheck.Core.Model.RegisterEventData()
                        {
                            Time = unidentifiedEventLog.timeLocal, // device timestamp is local
                            TimeZone = unidentifiedEventLog.TimeZone,
                            RegisterEventIdData = new List<EventIdData>(),
                            RecordTime = DateTime.Now,
                            ErrorEventType = unidentifiedEventLog.ErrorEventType //Use the same saved value as was unidentified
                        };

                        // A VerificationFailed log carries an employee code only when a person was
                        // linked. A CloseMatching log carries one matching entry per stored close
                        // match. Other error types send neither.
                        if (unidentifiedEventLog.ErrorEventType == NCheck.Core.Model.ErrorEventType.VerificationFailed && person != null)
                        {
                            registerEventData.EmployeeCode = person.EmployeeCode; //Exists only if the failure was due to employee code identification
                        }
                        else if (unidentifiedEventLog.ErrorEventType == NCheck.Core.Model.ErrorEventType.CloseMatching)
                        {
                            registerEventData.MatchingDetails = new List<NCheck.Core.Model.MatchingDetails>();

                            // For each close match, the person's employee code, the score and the
                            // threshold are copied. Threshold is read through .Value, so it must
                            // hold a value.
                            foreach (var closeMatch in unidentifiedEventLog.CloseMatchData)
                            {
                                registerEventData.MatchingDetails.Add(new NCheck.Core.Model.MatchingDetails()
                                {
                                    EmployeeCode = closeMatch.Person.EmployeeCode,
                                    Score = closeMatch.Score,
                                    Threshold = closeMatch.Threshold.Value
                                });
                            }
                        }

                        var ret = _remoteService.RegisterEvent(registerEventData);

                        // Only a success status changes local state. Any other status is logged
                        // and the log keeps SUCCESS, so it is picked up again on the next run.
                        if (ret.StatusCode == NCheckResponseStatus.SUCCESS)
                        {
                            logger.Info("Synchronizing unidentified event id data From Client To Server");
                            Task.Run(() =>
                            {
                            });

                            using (var _dbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings), clientInfo.Application))
                            {
                                using (var transaction = _dbContext.Database.BeginTransaction())
                                {
                                    try
                                    {
                                        // The row is reloaded by ID in a fresh context because the
                                        // copy above came from an already disposed context.
                                        var eventLog = _dbContext.UnidentifiedEventLogs.Where(x => x.UnIdentifiedEventLogID == unidentifiedEventLog.UnIdentifiedEventLogID).FirstOrDefault();
                                        if (eventLog != null)
                                        {
                                            // Once set to PENDING, the log no longer matches the
                                            // SUCCESS filter used to load logs above, so it is not
                                            // sent again.
                                            eventLog.SyncStatus = NCheck.Core.Model.SyncStatus.PENDING;
                                        }

                                        _dbContext.SaveChanges();
                                        transaction.Commit();
                                    }
                                    catch (Exception e)
                                    {
                                        logger.Error("Offline update unidentified event log failed");
                                        logger.Error(e);

                                        transaction.Rollback();
                                    }
                                }
                            }
                        }
                        else
                        {
                            logger.Error($"{ret.StatusCode}");
                        }
                    }

                }
                else
                {
                    logger.Info("No unidentified event logs to sync to server");
                }
            }
            catch (Exception e)
            {
                // Any exception in the loop, from the database or the remote call, ends the whole
                // pass, and logs not yet processed wait for the next run.
                logger.Error(e);
            }
            // Logged after both a normal end and a caught exception, but not after the early
            // return.
            logger.Info("Synchronizing Unidentified Event Logs From Client To Server finished");
        }
    }
}
