/*
 * Keeps a local offline database in step with a remote service. A state-change event starts or
 * stops a BackgroundWorker that wakes every few minutes and calls OldSync while the stored state
 * is RUNNING. Manual sync events go through ManualDataSync, which works under a lock and either
 * runs ModifyDataSets or pings the remote service and passes the reply to SyncDeviceChanges. Each
 * pull stage takes the first DeviceUpdate for its key, compares its time with a watermark in
 * OfflineSyncStatus, and advances that watermark only after a successful download. A queued button
 * request or an elapsed timeout stops SyncRemoteChanges between stages.
 */
using Common.UI.EventAggregators;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Util;
using NCheck.Core.Util.URLUtils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prism.Events;
using Prism.Ioc;
using NCheckDatabase;
using NCheckDatabase.Utils;
using System.Timers;

namespace CyviLin.Domain
{
    public partial class DataSyncService
    {
        /// <summary>
        /// Ends the worker loop's wait early: StopOfflineService signals it so that a pending wait
        /// returns at once. Because the event is auto-reset, a signal given while nothing waits
        /// stays set, ends the next wait immediately and then clears.
        /// </summary>
        private readonly AutoResetEvent autoResetEvent;
        private ClientInfo clientInfo;
        private bool isPingInProgress;
        /// <summary>
        /// True while ManualDataSync holds the sync lock. OnManualDataSyncOnButton reads it to
        /// decide whether a button request must queue behind a running sync.
        /// </summary>
        private bool isSyncingData;
        /// <summary>
        /// Raised when a button request arrives during a running sync. SyncRemoteChanges reads it
        /// between stages and returns early, so the running sync gives way to the waiting one. The
        /// finally block of ManualDataSync clears it.
        /// </summary>
        private bool IsSyncRequestPending;
        /// <summary>
        /// Last progress value sent to the UI. During a sync it runs from 0 to 100, and the stages
        /// set fixed points such as 65, 85 and 95 before they start.
        /// </summary>
        private double OperationProgress;
        /// <summary>
        /// Last state received through the state-change event. The worker loop calls OldSync only
        /// while this equals RUNNING.
        /// </summary>
        private NCheckDataSyncServiceState serviceState = NCheckDataSyncServiceState.STOP;
        private IBiometricService biometricService;
        private ILicensingService licensingService;
        /// <summary>
        /// These locks are static, so all instances share them. One serializes state changes and
        /// the other serializes ManualDataSync runs.
        /// </summary>
        static readonly object syncclientStateObject = new object();
        static readonly object syncReqObject = new object();
        /// <summary>
        /// Arrival time of the latest heartbeat. It is set together with latestHeartbeat in
        /// OnHeartbeatDevice.
        /// </summary>
        private DateTime startTileForHeartbeat;
        private static readonly ILogger logger = LoggerManager.GetLogger(typeof(DataSyncService));
        private readonly IEventAggregator eventAggregator;
        private readonly INCheckAdminService localAdminService;
        private Device latestHeartbeat;
        /// <summary>
        /// Each StartOfflineService call creates a new worker here. StopOfflineService and the app
        /// close handler act on whichever worker is current.
        /// </summary>
        private BackgroundWorker worker;
        /// <summary>
        /// Keeps a repeated START from starting a second worker. It is set before StartService
        /// runs.
        /// </summary>
        private bool isDataStorageRunning = false;
        /// <summary>
        /// Re-armed at the start of every ManualDataSync. When it elapses, OnTimedEvent sets
        /// isSyncTimeout.
        /// </summary>
        private System.Timers.Timer syncTimeout;
        /// <summary>
        /// Read by SyncRemoteChanges between stages; once it is true, the remaining stages of that
        /// sync are skipped. ManualDataSync sets it back to false each time it re-arms the timer.
        /// </summary>
        private bool isSyncTimeout;
        private bool _offlineLocallyEnabled;
        private int _syncInterval;

        /// <summary>
        /// Resolves the licensing and biometric services from the Prism container and subscribes
        /// the handlers. Every subscription uses ThreadOption.BackgroundThread, so handlers run off
        /// the publisher's thread and can overlap one another. For this reason, state changes and
        /// syncs each take their own lock. The timeout timer is only created here; ManualDataSync
        /// sets its interval and starts it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataSyncService(IEventAggregator eventAggregator, INCheckService remoteService, INCheckAdminService localAdminService, ClientInfo clientInfo)
        {
            autoResetEvent = new AutoResetEvent(false);
            var container = ContainerLocator.Container;
            this.clientInfo =  clientInfo;
            licensingService = container.Resolve<ILicensingService>();
            biometricService = container.Resolve<IBiometricService>();
            // Initialize the EventAggregator
            this.eventAggregator = eventAggregator;
            this.localAdminService = localAdminService;
            isPingInProgress = false;
            IsSyncRequestPending = false;
            // Progress starts at 1.0. It only becomes 0, 100 or a stage value once a sync runs.
            OperationProgress = 1.0;

            //Subscribe to data service request event
            eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Subscribe(OnHeartbeatDevice, ThreadOption.BackgroundThread);
            //subscribe to data sync service state change event
            eventAggregator.GetEvent<NCheckDataSyncServiceStateChangedEvent>().Subscribe(OnDataSyncServiceStateChanged, ThreadOption.BackgroundThread);
            //subscribe to manual data sync event
            eventAggregator.GetEvent<ManualDataSyncEvent>().Subscribe(OnManualDataSync, ThreadOption.BackgroundThread);
            //subscribe to manual data sync on button event
            eventAggregator.GetEvent<ManualDataSyncOnButtonEvent>().Subscribe(OnManualDataSyncOnButton, ThreadOption.BackgroundThread);
            //subscribe to app close notity
            eventAggregator.GetEvent<AppCloseNotifyEvent>().Subscribe(OnAppCloseNotifyEvent, ThreadOption.BackgroundThread);
            syncTimeout = new System.Timers.Timer();
        }


        /// <summary>
        /// Handles a sync request from the button. If no sync is running, it syncs at once. If one
        /// is running and nothing is queued, it raises IsSyncRequestPending so the running sync
        /// stops at its next stage check, then blocks in ManualDataSync on the lock until that sync
        /// ends. If a request is already queued, this one is dropped, so at most one button request
        /// waits at a time.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnManualDataSyncOnButton(SyncOption obj)
        {
            logger.Info("Update on manual data sync event");
            //check sync process is already running If it is running set pending sync flag to true to inform sync process is updated
            if (isSyncingData)
            {
                if (IsSyncRequestPending)
                {
                    logger.Info("Pending sync");
                    return;
                }
                else
                {
                    //set syncRequestPending flag to true and do the sync as normal
                    logger.Info("Set Pending sync flag to true");
                    IsSyncRequestPending = true;
                }
            }

            ManualDataSync(obj);

            logger.Info("Finished update on manual data sync event");
        }

        /// <summary>
        /// On app close, stops the worker only if one exists and is still busy. Any exception from
        /// stopping is logged, so the close notification goes on.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnAppCloseNotifyEvent()
        {
            try
            {
                if(worker != null && worker.IsBusy)
                {
                    StopService();
                }
            }
            catch(Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Records the most recent Device from an UPDATE_DEVICE request and the time it arrived.
        /// Other operations, and requests that are not a Device, leave both fields unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnHeartbeatDevice(NCheckDataServicePayload obj)
        {
                switch (obj.Operation)
                {
                    case NCheckOperation.UPDATE_DEVICE:
                        Device device = null;
                        device = obj.Request as Device;
                        if (device != null)
                        {
                            latestHeartbeat = device;
                            startTileForHeartbeat = DateTime.Now;
                        } 
                        break;
                    default:
                        break;
                }
        }

        /// <summary>
        /// Unlike the button handler, this path does not raise IsSyncRequestPending. It waits on
        /// the sync lock behind any running sync without cutting that sync short.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnManualDataSync(SyncOption obj)
        {
            ManualDataSync(obj);
        }

        /// <summary>
        /// Applies a new service state under the state lock. START runs StartService once; a
        /// repeated START only logs. STOP, when the service is running, unsubscribes this handler
        /// before stopping the worker, so no later state change reaches this instance. Other
        /// states, such as the RUNNING that StartService publishes, are only stored, and the worker
        /// loop reads that stored value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnDataSyncServiceStateChanged(NCheckDataSyncServiceState serviceState)
        {
            lock (syncclientStateObject)
            {
                this.serviceState = serviceState;
                logger.Info("DATA SYNC STATUS: " + serviceState.ToString());
                switch (serviceState)
                {
                    case NCheckDataSyncServiceState.START:
                        if (!isDataStorageRunning)
                        {
                            this.isDataStorageRunning = true;
                            // StartService publishes RUNNING on this same event. That delivery
                            // happens on a background thread, so the call carrying RUNNING can
                            // store it only after this call releases the lock.
                            StartService();
                        }
                        else
                        {
                            logger.Info("Trying to start data sync service which is already started");
                        }
                        break;

                    case NCheckDataSyncServiceState.STOP:
                        if (isDataStorageRunning)
                        {
                            eventAggregator.GetEvent<NCheckDataSyncServiceStateChangedEvent>().Unsubscribe(OnDataSyncServiceStateChanged);
                            StopService();
                        }
                        else
                        {
                            logger.Info("Trying to stop data sync service which is not started");
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Cancels the worker loop, then tells the UI that the sync option is no longer available.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void StopService()
        {
            logger.Info("Stopping data Synchronization service");
            StopOfflineService();
            eventAggregator.GetEvent<SyncDataOptionAvailabilityChangeEvent>().Publish(false);

        }

        /// <summary>
        /// Starts the worker before publishing RUNNING, then enables the sync option in the UI. The
        /// worker's first five-second wait gives RUNNING time to be stored before the first state
        /// check. If it is not yet stored, that pass skips OldSync.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void StartService()
        {
            logger.Info("Starting data Synchronization service");
            StartOfflineService();
            eventAggregator.GetEvent<NCheckDataSyncServiceStateChangedEvent>().Publish(NCheckDataSyncServiceState.RUNNING);
            eventAggregator.GetEvent<SyncDataOptionAvailabilityChangeEvent>().Publish(true);
        }

        /// <summary>
        /// Cancellation is requested before the event is signalled. The signal wakes the loop, and
        /// the loop must then see CancellationPending in order to exit. In the other order, the
        /// loop could wake, find no cancellation, and sleep through another full interval. After
        /// that, the handlers are detached from this worker.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void StopOfflineService()
        {
            worker.CancelAsync();
            autoResetEvent.Set();
            worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(OnStopOfflineDataAccessService);
            worker.DoWork -= new DoWorkEventHandler(OnRunOfflineService);
        }
        
        /// <summary>
        /// Runs on a timer thread when the sync timeout elapses. It sets the timeout flag and
        /// detaches itself. The timer is never set to stop after one tick, so it keeps ticking, but
        /// the flag is set only once per arming by ManualDataSync.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnTimedEvent(object sender, ElapsedEventArgs e)
        {
            logger.Info("Set time out to true");
            isSyncTimeout = true;
            syncTimeout.Elapsed -= OnTimedEvent;
        }

        /// <summary>
        /// Creates a fresh cancellable worker, wires its handlers and starts OnRunOfflineService on
        /// a pool thread. Each call replaces the worker field, so StopOfflineService only reaches
        /// the worker from the latest call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void StartOfflineService()
        {
            logger.Info("Starting offline service service");
            worker = new BackgroundWorker();
            worker.WorkerSupportsCancellation = true;
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnStopOfflineDataAccessService);
            worker.DoWork += new DoWorkEventHandler(OnRunOfflineService);
            worker.RunWorkerAsync();
            
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnStopOfflineDataAccessService(object sender, RunWorkerCompletedEventArgs e)
        {
            
        }

        /// <summary>
        /// The worker loop. It first waits up to five seconds, or until signalled. It then repeats
        /// four steps: exit if cancellation is pending, start OldSync if the state is RUNNING, read
        /// the interval, and wait for that interval. The settings are resolved on every pass, so a
        /// changed interval takes effect from the next wait.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnRunOfflineService(object sender, DoWorkEventArgs e)
        {
            logger.Info("Started offline service");
            autoResetEvent.WaitOne(5000);

            while (true)
            {
                if (worker.CancellationPending)
                {
                    logger.Info("Canceling offline service");
                    // Setting Cancel marks the run as cancelled in the completed event that the
                    // worker raises after this returns.
                    e.Cancel = true;
                    return;
                }

                if (serviceState == NCheckDataSyncServiceState.RUNNING)
                {
                    // OldSync is started on the thread pool and is not awaited. The interval below
                    // therefore counts from its start, not its end, and a long run can still be
                    // going when the next pass begins.
                    Task.Run(OldSync);
                }
                // Five minutes applies when the device has no RegistrationInfo or runs as
                // Standalone. Otherwise the AUTOMATIC_SYNC_INTERVAL setting is read, with five as
                // its fallback.
                var defaultSyncTime = 5;
                var settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
                if (settings.RegistrationInfo != null &&
                    settings.RegistrationInfo.ServiceInfo.ServiceType != ServiceType.Standalone)
                {
                    defaultSyncTime = DeviceSettingsUtils.GetValueAndCovertFor<int>(ServiceSettingKey.AUTOMATIC_SYNC_INTERVAL, 5);
                }
                logger.Info("Syncing interval " + defaultSyncTime + " mins");

                // Converts minutes to milliseconds: an interval of 5 gives 5 * 60 * 1000 = 300000
                // ms. A signal from StopOfflineService ends the wait early, so the cancellation
                // check runs at once.
                autoResetEvent.WaitOne(defaultSyncTime * 60 * 1000);
            }
        }

        /// <summary>
        /// Runs one sync under the static request lock, so concurrent callers queue. A
        /// client-to-server option runs ModifyDataSets and returns without pinging. Any other
        /// option pings the remote service and, on SUCCESS, hands the reply to SyncDeviceChanges.
        /// Whichever path runs, the finally block clears both the syncing flag and the pending
        /// flag.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ManualDataSync(SyncOption syncOption)
        {
            lock (syncReqObject)
            {
                // The timer is re-armed for every sync. The handler is detached first so it is
                // never attached twice, the flag is cleared, and the interval is read in minutes
                // from AUTOMATIC_SYNC_INTERVAL. With the fallback of 5, the timeout fires after
                // 300000 ms, and after that SyncRemoteChanges skips its remaining stages. An
                // exception from detaching or stopping is swallowed, so re-arming still happens.
                if (syncTimeout != null)
                {
                    try
                    {
                        syncTimeout.Elapsed -= OnTimedEvent;
                        syncTimeout.Stop();
                    }
                    catch (Exception)
                    {

                    }
                    var syncMinutes = DeviceSettingsUtils.GetValueAndCovertFor<int>(ServiceSettingKey.AUTOMATIC_SYNC_INTERVAL, 5);
                    logger.Info("Set sync time out to false");
                    isSyncTimeout = false;
                    syncTimeout.Interval = syncMinutes * 60 * 1000;
                    syncTimeout.Elapsed += OnTimedEvent;
                    syncTimeout.Start();
                }
                logger.Info("Set is syncing flag to true");
                // The flag is set inside the lock, so a button request arriving from here on sees
                // a running sync and queues.
                isSyncingData = true;
                try
                {
                    // Either client-to-server flag takes this branch, even when other flags are
                    // also set. Progress goes to 0, then 100, then back to 0 around
                    // ModifyDataSets, and no SyncDataResultChangeEvent is published on this path.
                    // The early return still runs the finally block.
                    if (syncOption.HasFlag(SyncOption.CLIENT_TO_SERVER) || syncOption.HasFlag(SyncOption.CLIENT_TO_SERVER_EVENTLOGS))
                    {
                        OperationProgress = 0;
                        UpdateUIProgress(OperationProgress);
                        eventAggregator.GetEvent<SyncDataStatusChangeEvent>().Publish(SyncDataStatus.SYNC_STARTED);
                        ModifyDataSets(syncOption);
                        OperationProgress = 100;
                        UpdateUIProgress(OperationProgress);
                        eventAggregator.GetEvent<SyncDataStatusChangeEvent>().Publish(SyncDataStatus.SYNC_FINISHED);
                        OperationProgress = 0;
                        UpdateUIProgress(OperationProgress);
                        return;
                    }

                    logger.Info("Call to ping");
                    
                    // The highest local sync count goes with the ping only when PalmFox enrolment
                    // is enabled; otherwise 0 is sent.
                    bool isPalmFoxEnrolmentEnabled = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.PalmFoxEnrolmentEnabled, false);

                    int highestSyncId = 0;

                    if (isPalmFoxEnrolmentEnabled)
                    {
                        highestSyncId = GetSyncCount();
                    }

                    // The remote service is resolved by the name NCheckRemoteService. If that
                    // resolves to null, the null-conditional call yields null and the failure
                    // branch below runs.
                    var getLatestStatusFromRemote = ContainerLocator.Container.Resolve<INCheckService>("NCheckRemoteService")?.Ping(highestSyncId);

                    // A null reply, or any status other than SUCCESS, publishes a false result
                    // without syncing anything. For a null reply, the log line shows an empty
                    // status.
                    if (getLatestStatusFromRemote != null && getLatestStatusFromRemote.StatusCode == NCheckResponseStatus.SUCCESS)
                    {
                        try
                        {
                            OperationProgress = 0;
                            UpdateUIProgress(OperationProgress);
                            eventAggregator.GetEvent<SyncDataStatusChangeEvent>().Publish(SyncDataStatus.SYNC_STARTED);
                            SyncDeviceChanges(getLatestStatusFromRemote, syncOption);
                            OperationProgress = 100;
                            UpdateUIProgress(OperationProgress);
                            eventAggregator.GetEvent<SyncDataStatusChangeEvent>().Publish(SyncDataStatus.SYNC_FINISHED);
                            OperationProgress = 0;
                            UpdateUIProgress(OperationProgress);
                            // A true result is published only after SyncDeviceChanges returns
                            // without throwing. An exception from it publishes false and is logged
                            // here, so the outer catch never sees it.
                            eventAggregator.GetEvent<SyncDataResultChangeEvent>().Publish(true);
                        }
                        catch (Exception ex)
                        {
                            eventAggregator.GetEvent<SyncDataResultChangeEvent>().Publish(false);
                            logger.Error(ex);
                        }
                    }
                    else
                    {
                        eventAggregator.GetEvent<SyncDataResultChangeEvent>().Publish(false);
                        logger.Info("Update device is not successfull - " + getLatestStatusFromRemote?.StatusCode);
                    }
                }
                catch (Exception ex)
                {
                    // Reached by errors outside the inner catch, such as the ping or an exception
                    // from ModifyDataSets after SYNC_STARTED was published. It still publishes
                    // SYNC_FINISHED and a false result, so a started sync always gets a finish
                    // event.
                    logger.Error(ex.Message);
                    eventAggregator.GetEvent<SyncDataStatusChangeEvent>().Publish(SyncDataStatus.SYNC_FINISHED);
                    eventAggregator.GetEvent<SyncDataResultChangeEvent>().Publish(false);
                }
                finally
                {
                    logger.Info("Set is syncing flag to false");
                    isSyncingData = false;
                    logger.Info("Set Pending sync flag to false");
                    IsSyncRequestPending = false;
                }
            }
        }

        /// <summary>
        /// Does nothing unless the device has RegistrationInfo. Passes are handled only on a
        /// non-free license, and event logs are synchronized for every option. The two option flags
        /// are checked separately, so with both set both blocks run, the clean-up block first.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ModifyDataSets(SyncOption option)
        {
            var settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            if (settings.RegistrationInfo == null)
            {
                return;
            }
            if (!licensingService.IsFree())
            {
                ModifyPass();
            }
            SynchronizeEventLogs();

            if (option.HasFlag(SyncOption.CLIENT_TO_SERVER))
            {
                // string.Compare without options is culture-sensitive and case-sensitive. A result
                // of 0 means the running application is the Admin client, which calls
                // SyncDeleteEventLogsBefore7DaysOnLocalDb; any other client calls the 24-hour
                // variant.
                if (string.Compare(clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.Admin)) == 0)
                {
                    SyncDeleteEventLogsBefore7DaysOnLocalDb();
                }
                else
                {
                    SyncDeleteUnidentifiedEventLogsBefore24HoursOnLocalDb();
                }
            }
            
            if (option.HasFlag(SyncOption.CLIENT_TO_SERVER_EVENTLOGS))
            {
                // This evaluates to ServerVersion, or to null when RegistrationInfo, ServiceInfo
                // or ServerVersion is missing. Only the Admin client with a known server version
                // calls DownloadEventLogs; every other case runs SyncOfflineEventLog.
                var settings2 = settings.RegistrationInfo?.ServiceInfo?.ServerVersion != null ? settings.RegistrationInfo?.ServiceInfo?.ServerVersion : null;
                if (settings2 != null && string.Compare(clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.Admin)) == 0)
                {
                    DownloadEventLogs();
                }
                else
                {
                    SyncOfflineEventLog();
                }
            }

        }

        /// <summary>
        /// Applies the server's change list stage by stage in a fixed order: roster data, event
        /// logs, persons, groups and memberships, devices, passes, then schedules. Before each
        /// stage it checks the pending-request and timeout flags and returns at the first one set.
        /// The group and membership stages run back to back with no check between them. A null list
        /// does nothing at all.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SyncRemoteChanges(List<DeviceUpdate> remoteUpdadedDeviceList, SyncOption option)
        {
            if (remoteUpdadedDeviceList != null)
            {
                // Stages run only for ALL_ENTITIES or SERVER_TO_CLIENT. For other options, only
                // SyncAuthenticationDataFromClientToServer below runs.
                if (option.HasFlag(SyncOption.ALL_ENTITIES) || option.HasFlag(SyncOption.SERVER_TO_CLIENT))
                {
                    if (IsSyncRequestPending || isSyncTimeout)
                    {
                        logger.Info("returning due to pending sync or sync time out");
                        return;
                    }
                    SyncFRTransaction(remoteUpdadedDeviceList);

                    if (IsSyncRequestPending || isSyncTimeout)
                    {
                        logger.Info("returning due to pending sync or sync time out");
                        return;
                    }
                    SyncAuditLog(remoteUpdadedDeviceList);

                    if (IsSyncRequestPending || isSyncTimeout)
                    {
                        logger.Info("returning due to pending sync or sync time out");
                        return;
                    }
                    SyncPersonInfo(remoteUpdadedDeviceList);

                    if (IsSyncRequestPending || isSyncTimeout)
                    {
                        logger.Info("returning due to pending sync or sync time out");
                        return;
                    }
                    SyncUserGroupInfo(remoteUpdadedDeviceList);
                    SyncUserMembershipInfo(remoteUpdadedDeviceList);

                    if (IsSyncRequestPending || isSyncTimeout)
                    {
                        logger.Info("returning due to pending sync or sync time out");
                        return;
                    }
                    SyncDeviceInfo(remoteUpdadedDeviceList);

                    if (IsSyncRequestPending || isSyncTimeout)
                    {
                        logger.Info("returning due to pending sync or sync time out");
                        return;
                    }
                    SyncPassInformation(remoteUpdadedDeviceList);

                    if (IsSyncRequestPending || isSyncTimeout)
                    {
                        logger.Info("returning due to pending sync or sync time out");
                        return;
                    }
                    SyncDailyShiftScheduleData(remoteUpdadedDeviceList);
                }
                // Runs whenever the list is non-null, but only if no stage check above returned
                // early.
                SyncAuthenticationDataFromClientToServer();
            }
        }

        /// <summary>
        /// Acts on the ROSTER_ITEM update against the event log watermark. Unlike the other stages,
        /// it acts only when the remote time is later, not merely different. It shares
        /// LastUpdatedTimeOfflineDatabaseEventLogs with SyncAuditLog, which has already run and may
        /// have advanced it during the same sync.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SyncDailyShiftScheduleData(List<DeviceUpdate> remoteUpdadedDeviceList)
        {
            // Returns before progress is touched when the device has no RegistrationInfo.
            var latestlocalOfflineSettings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            if (latestlocalOfflineSettings.RegistrationInfo == null)
            {
                return;
            }
            OperationProgress = 95;
            UpdateUIProgress(OperationProgress);
            // FirstOrDefault takes the first ROSTER_ITEM entry; any later entries with the same
            // key are ignored. Every stage here picks its entry the same way.
            var latestFRTransaction = remoteUpdadedDeviceList
                .Where(obj => obj.deviceUpdateKey == DeviceUpdateKey.ROSTER_ITEM)
                .FirstOrDefault();
            if (latestFRTransaction != null && latestlocalOfflineSettings.RegistrationInfo != null)
            {
                // A schedule change newer than the event logs' last download brings the event logs since then; an older one is in them already.
                if (DateTime.Compare(latestFRTransaction.lastUpdate, latestlocalOfflineSettings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabaseEventLogs) > 0)
                {
                    // Clamps the start to seven days ago. With now on day 20, a remote time of day
                    // 10 and a stored time of day 5: the remote time is later, so it is moved to
                    // day 13, GetTimeSettings receives day 13 and day 5, and on success day 13 is
                    // stored. The clamp changes the DeviceUpdate object inside the list itself.
                    if (latestFRTransaction.lastUpdate < DateTime.Now.AddDays(-7))
                    {
                        latestFRTransaction.lastUpdate = DateTime.Now.AddDays(-7);
                    }
                    if (SynchronizeEventLogsFromServerToClient(GetTimeSettings(latestFRTransaction.lastUpdate, latestlocalOfflineSettings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabaseEventLogs)))
                    {
                        latestlocalOfflineSettings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabaseEventLogs = latestFRTransaction.lastUpdate;
                        ContainerLocator.Container.Resolve<INCheckSettings>().Settings = latestlocalOfflineSettings;
                    }
                }
            }
        }

        /// <summary>
        /// Pulls person changes when the PERSON update has a different time from the stored one, or
        /// the same time with a higher id. With a stored time T and id 40, a remote T with id 42
        /// syncs, T with id 40 is skipped, and any other time syncs. On success both time and id
        /// are stored. On failure neither moves, and the next sync retries the same range.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SyncPersonInfo(List<DeviceUpdate> remoteUpdadedDeviceList)
        {
            OperationProgress = 65;
            UpdateUIProgress(OperationProgress);
            var latestFRTransaction = remoteUpdadedDeviceList
                .Where(obj => obj.deviceUpdateKey == DeviceUpdateKey.PERSON)
                .FirstOrDefault();
            var latestlocalOfflineSettings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            if (latestFRTransaction != null && latestlocalOfflineSettings.RegistrationInfo != null)
            {
                latestlocalOfflineSettings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
                if (DateTime.Compare(latestFRTransaction.lastUpdate, latestlocalOfflineSettings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabasePerson) != 0 ||
                     (DateTime.Compare(latestFRTransaction.lastUpdate, latestlocalOfflineSettings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabasePerson) == 0 &&
                    latestFRTransaction.LastUpdateId > latestlocalOfflineSettings.OfflineSyncStatus.LastUpdatedPersonId))
                {
                    if (SynchronizePersonUpdateFromServer(GetTimeSettings(latestFRTransaction.lastUpdate, latestlocalOfflineSettings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabasePerson), latestlocalOfflineSettings.OfflineSyncStatus.LastUpdatedPersonId))
                    {
                        latestlocalOfflineSettings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabasePerson = latestFRTransaction.lastUpdate;
                        latestlocalOfflineSettings.OfflineSyncStatus.LastUpdatedPersonId = latestFRTransaction.LastUpdateId;
                        ContainerLocator.Container.Resolve<INCheckSettings>().Settings = latestlocalOfflineSettings;
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same pattern on the GROUPS key, comparing time only. Any difference from the
        /// stored time, earlier or later, starts a download, and only a successful download stores
        /// the remote time. This stage shares progress value 65 with the person and membership
        /// stages, so the UI shows no movement across those three.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SyncUserGroupInfo(List<DeviceUpdate> remoteUpdadedDeviceList)
        {
            OperationProgress = 65;
            UpdateUIProgress(OperationProgress);
            var latestFRTransaction = remoteUpdadedDeviceList
                .Where(obj => obj.deviceUpdateKey == DeviceUpdateKey.GROUPS)
                .FirstOrDefault();
            var latestlocalOfflineSettings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            if (latestFRTransaction != null && latestlocalOfflineSettings.RegistrationInfo != null)
            {
                latestlocalOfflineSettings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
                if (DateTime.Compare(latestFRTransaction.lastUpdate, latestlocalOfflineSettings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabaseUserGroup) != 0)
                {
                    if (SyncUserGroupsFromServer(GetTimeSettings(latestFRTransaction.lastUpdate, latestlocalOfflineSettings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabaseUserGroup)))
                    {
                        latestlocalOfflineSettings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabaseUserGroup = latestFRTransaction.lastUpdate;
                        ContainerLocator.Container.Resolve<INCheckSettings>().Settings = latestlocalOfflineSettings;
                    }

                }
            }
        }

        /// <summary>
        /// The membership counterpart, on GROUP_MEMBERSHIPS with its own watermark. It runs right
        /// after the group stage, with no flag check between them.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SyncUserMembershipInfo(List<DeviceUpdate> remoteUpdadedDeviceList)
        {
            OperationProgress = 65;
            UpdateUIProgress(OperationProgress);
            var latestFRTransaction = remoteUpdadedDeviceList
                .Where(obj => obj.deviceUpdateKey == DeviceUpdateKey.GROUP_MEMBERSHIPS)
                .FirstOrDefault();
            var latestlocalOfflineSettings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            if (latestFRTransaction != null && latestlocalOfflineSettings.RegistrationInfo != null)
            {
                latestlocalOfflineSettings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
                if (DateTime.Compare(latestFRTransaction.lastUpdate, latestlocalOfflineSettings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabaseUserGroupMembership) != 0)
                {
                    if (SyncUserGroupMembershipsFromServer(GetTimeSettings(latestFRTransaction.lastUpdate, latestlocalOfflineSettings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabaseUserGroupMembership)))
                    {
                        latestlocalOfflineSettings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabaseUserGroupMembership = latestFRTransaction.lastUpdate;
                        ContainerLocator.Container.Resolve<INCheckSettings>().Settings = latestlocalOfflineSettings;
                    }

                }
            }
        }

        /// <summary>
        /// Only reports progress and delegates; this method itself makes no RegistrationInfo check.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SyncDeviceInfo(List<DeviceUpdate> remoteUpdadedDeviceList)
        {
            OperationProgress = 85;
            UpdateUIProgress(OperationProgress);
            // The device sync finds the DEVICE update, compares and saves its own time.
            ObsoleteMethod800(remoteUpdadedDeviceList);
        }

        /// <summary>
        /// Changes only the timeout timer's interval, given in minutes: 10 becomes 600000 ms.
        /// ManualDataSync overwrites this value from the setting each time it re-arms the timer.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnSyncIntervalChanged(int syncInterval)
        {
            logger.Info("Sync time out set to " + syncInterval + " mins");
            syncTimeout.Interval = syncInterval * 60 * 1000;
        }

        /// <summary>
        /// Refreshes shifts, then rosters, then roster items. This order puts shifts and rosters
        /// ahead of the items that refer to them; in CompareRosterItemTime, a roster item whose
        /// roster is not yet local is skipped.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SyncFRTransaction(List<DeviceUpdate> remoteUpdadedDeviceList)
        {
            ResetShift(remoteUpdadedDeviceList);
            ResetRoster(remoteUpdadedDeviceList);
            ResetRosterItem(remoteUpdadedDeviceList);
        }

        /// <summary>
        /// Downloads event logs when the EVENTLOGS time differs from the stored watermark in either
        /// direction. The &amp;&amp; chain short-circuits, so no download is tried without an
        /// entry, without RegistrationInfo, or when the times match. The watermark moves only when
        /// the download returns true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SyncAuditLog(List<DeviceUpdate> remoteUpdadedDeviceList)
        {
            var settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            var latestEventLogs = remoteUpdadedDeviceList.FirstOrDefault(obj => obj.deviceUpdateKey == DeviceUpdateKey.EVENTLOGS);
            if (latestEventLogs != null && settings.RegistrationInfo != null &&
                DateTime.Compare(latestEventLogs.lastUpdate, settings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabaseEventLogs) != 0 &&
                SynchronizeEventLogsFromServerToClient(GetTimeSettings(latestEventLogs.lastUpdate, settings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabaseEventLogs)))
            {
                settings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabaseEventLogs = latestEventLogs.lastUpdate;
                ContainerLocator.Container.Resolve<INCheckSettings>().Settings = settings;
            }
        }

        /// <summary>
        /// Runs the same chain for passes, using the PASS key and its own watermark. A failed
        /// download leaves the watermark in place for the next sync to retry.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SyncPassInformation(List<DeviceUpdate> remoteUpdadedDeviceList)
        {
            var settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            var latestPass = remoteUpdadedDeviceList.FirstOrDefault(obj => obj.deviceUpdateKey == DeviceUpdateKey.PASS);
            if (latestPass != null && settings.RegistrationInfo != null &&
                DateTime.Compare(latestPass.lastUpdate, settings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabasePass) != 0 &&
                SyncPassesFromCentral(GetTimeSettings(latestPass.lastUpdate, settings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabasePass)))
            {
                settings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabasePass = latestPass.lastUpdate;
                ContainerLocator.Container.Resolve<INCheckSettings>().Settings = settings;
            }
        }

        /// <summary>
        /// Passes the stored pass watermark straight to SyncPassesFromCentral, without a
        /// GetTimeSettings range. Its result is ignored and the watermark is left as it was. It is
        /// reached only through ModifyDataSets, after that method's RegistrationInfo check.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ModifyPass()
        {
            var settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            SyncPassesFromCentral(settings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabasePass);
        }

        /// <summary>
        /// Requests event logs since the stored watermark. The watermark is not advanced here, so
        /// the same start is used until another stage moves it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void DownloadEventLogs()
        {
            var settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            if (settings.RegistrationInfo != null)
            {
                SynchronizeEventLogsFromServerToClient(settings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabaseEventLogs);
            }
        }

        /// <summary>
        /// Runs both SyncDelete methods, whichever client is running. ModifyDataSets, by contrast,
        /// picks one of them by application name.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnSyncFinished()
        {
            SyncDeleteEventLogsBefore7DaysOnLocalDb();
            SyncDeleteUnidentifiedEventLogsBefore24HoursOnLocalDb();
        }

        /// <summary>
        /// Fetches roster items changed since the given time and merges them into the local
        /// database by SystemId. It returns false with no local change when the service is missing,
        /// the call fails or the list is null, and returns true after saving. All changes go into
        /// one SaveChanges call at the end.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool CompareRosterItemTime(DateTime since)
        {
            var settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            var remoteService = ContainerLocator.Container.Resolve<INCheckService>("NCheckRemoteService");
            var response = remoteService?.GetUpdatedRosterItems(since);
            if (response == null || response.StatusCode != NCheckResponseStatus.SUCCESS || response.ReturnValue == null)
            {
                logger.Error("Get roster items failed");
                return false;
            }
            using (var context = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings), clientInfo.Application))
            {
                foreach (var serverRosterItem in response.ReturnValue)
                {
                    var rosterItem = context.RosterItems.FirstOrDefault(x => x.SystemId == serverRosterItem.SystemId);
                    // A server delete removes the local row if one exists. A delete for an item
                    // never stored locally is ignored.
                    if (serverRosterItem.DeletedDate != null)
                    {
                        if (rosterItem != null)
                        {
                            context.RosterItems.Remove(rosterItem);
                        }
                        continue;
                    }
                    // Items whose roster is not in the local database are skipped; they are
                    // neither added nor updated.
                    var roster = context.Rosters.FirstOrDefault(x => x.SystemId == serverRosterItem.Roster.SystemId);
                    if (roster == null)
                    {
                        continue;
                    }
                    if (rosterItem == null)
                    {
                        // A new row gets only its SystemId here. The assignments below fill in
                        // both new and existing rows.
                        rosterItem = context.RosterItems.Add(new RosterItem { SystemId = serverRosterItem.SystemId }).Entity;
                    }
                    rosterItem.RosterID = roster.RosterID;
                    // ShiftID is the local TaskID of the task with the same SystemId, or null when
                    // no such task is stored.
                    rosterItem.ShiftID = context.Tasks.FirstOrDefault(x => x.SystemId == serverRosterItem.Task.SystemId)?.TaskID;
                    rosterItem.DayNumber = serverRosterItem.DayNumber;
                    rosterItem.CreatedAt = serverRosterItem.CreatedAt;
                    rosterItem.ModifiedAt = serverRosterItem.ModifiedAt;
                }
                context.SaveChanges();
            }
            return true;
        }
    }
}
