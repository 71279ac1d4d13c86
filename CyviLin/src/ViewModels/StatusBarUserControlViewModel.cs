/*
 * Backs a status bar view with bindable properties for service mode, server connection, internet
 * reachability, license, offline operation, warnings, sync progress and group or location info.
 * The constructor subscribes to aggregator events that push warning, sync and group/location
 * updates straight into those properties. Navigating to the view subscribes to the app-close
 * event, starts a 10-second timer and runs a refresh. Navigating away clears the warning and sync
 * text, unsubscribes and tears the timer down. Each refresh runs on a thread-pool thread, is
 * skipped while another is running, and reloads settings into _Settings, which the
 * synced-user-count handler reads later.
 */
using NCheck.Core;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using NCheck.Core.Util;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Common.UI.EventAggregators;
using Common.UI.Domain;
using Timer = System.Timers.Timer;

namespace CyviLin.ViewModels
{
    public class StatusBarUserControlViewModel : BindableBase, INavigationAware
    {
        /// <summary>
        /// Settings snapshot stored by Refresh; it stays null until the first refresh, so until
        /// then OnSyncedUserCountChange always produces empty text.
        /// </summary>
        private Settings _Settings;
        private IRegionManager _regionManager;
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// Polling timer; created in OnNavigatedTo and stopped, detached, disposed and nulled on
        /// navigation away, on app close or in the finalizer, so null means no polling is active.
        /// </summary>
        private Timer time;
        private static readonly ILogger log = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Reports Cloud until a refresh finds service info and copies its ServiceType here.
        /// </summary>
        private ServiceType _Mode = ServiceType.Cloud;
        public ServiceType Mode { get => _Mode; set => SetProperty(ref _Mode, value); }

        private string _Server;
        public string Server { get => _Server; set => SetProperty(ref _Server, value); }

        private string _Port;
        public string Port { get => _Port; set => SetProperty(ref _Port, value); }

        private bool _IsLicenseEnabled;
        public bool IsLicenseEnabled { get => _IsLicenseEnabled; set => SetProperty(ref _IsLicenseEnabled, value); }

        private bool _IsStandalone;
        public bool IsStandalone { get => _IsStandalone; set => SetProperty(ref _IsStandalone, value); }
        /// <summary>
        /// Set by Refresh to true only for OnPremises registrations.
        /// </summary>
        private bool _ShouldShowPort;
        public bool ShouldShowPort { get => _ShouldShowPort; set => SetProperty(ref _ShouldShowPort, value); }

        private string _ServiceModeToolTip;
        public string ServiceModeToolTip { get => _ServiceModeToolTip; set => SetProperty(ref _ServiceModeToolTip, value); }

        private string _InternetAvailabilityToolTip;
        public string InternetAvailabilityToolTip { get => _InternetAvailabilityToolTip; set => SetProperty(ref _InternetAvailabilityToolTip, value); }

        private string _LicenseToolTp;
        public string LicenseToolTp { get => _LicenseToolTp; set => SetProperty(ref _LicenseToolTp, value); }

        private bool _ServerConnectivity;
        public bool ServerConnectivity { get => _ServerConnectivity; set => SetProperty(ref _ServerConnectivity, value); }

        private bool _InternetAvailability;
        public bool InternetAvailability { get => _InternetAvailability; set => SetProperty(ref _InternetAvailability, value); }

        private bool _IsOfflineEnabled;
        public bool IsOfflineEnabled { get => _IsOfflineEnabled; set => SetProperty(ref _IsOfflineEnabled, value); }

        /// <summary>
        /// This flag and the two that follow are recomputed by UpdatedVisibleAndAvailabilityStatus
        /// from the service type, the licensing service and connectivity.
        /// </summary>
        private bool _ShouldShowInternetAvailability = false;
        public bool ShouldShowInternetAvailability { get => _ShouldShowInternetAvailability; set => SetProperty(ref _ShouldShowInternetAvailability, value); }
        private bool _ShouldShowLicenseStatus = false;
        public bool ShouldShowLicenseStatus { get => _ShouldShowLicenseStatus; set => SetProperty(ref _ShouldShowLicenseStatus, value); }
        private bool _ShouldShowOfflineStatus;
        public bool ShouldShowOfflineStatus { get => _ShouldShowOfflineStatus; set => SetProperty(ref _ShouldShowOfflineStatus, value); }
        private bool _IsWorkingOffline;
        /// <summary>
        /// After each non-standalone refresh this is the inverse of ServerConnectivity, whatever
        /// IsOfflineEnabled says.
        /// </summary>
        public bool IsWorkingOffline { get => _IsWorkingOffline; set => SetProperty(ref _IsWorkingOffline, value); }
        private string _OnlineOfflineToolTip;
        public string OnlineOfflineToolTip { get => _OnlineOfflineToolTip; set => SetProperty(ref _OnlineOfflineToolTip, value); }

        private bool _isUserGroup;
        public bool IsUserGroup { get => _isUserGroup; set => SetProperty(ref _isUserGroup, value); }

        private string _userGroupInfo;
        public string UserGroupInfo { get => _userGroupInfo; set => SetProperty(ref _userGroupInfo, value); }

        private string _locationInfo;
        public string LocationInfo { get => _locationInfo; set => SetProperty(ref _locationInfo, value); }

        private bool _canShowUserGroupInfo = false;
        public bool CanShowUserGroupInfo { get => _canShowUserGroupInfo; set => SetProperty(ref _canShowUserGroupInfo, value); }

        private bool _canShowLocationInfo = false;
        public bool CanShowLocationInfo { get => _canShowLocationInfo; set => SetProperty(ref _canShowLocationInfo, value); }

        private string _warningMessage;
        public string WarningMessage { get => _warningMessage; set => SetProperty(ref _warningMessage, value); }

        private string _warningToolTip;
        public string WarningToolTip { get => _warningToolTip; set => SetProperty(ref _warningToolTip, value); }

        private bool _isWarningMessage;
        public bool IsWarningMessage { get => _isWarningMessage; set => SetProperty(ref _isWarningMessage, value); }

        private bool _isSyncing;
        public bool IsSyncing { get => _isSyncing; set => SetProperty(ref _isSyncing, value); }

        /// <summary>
        /// Set from SyncDataProgressChangeEvent together with SyncProgressStr, e.g. a payload of 57
        /// gives 57 here and "57%" in the string.
        /// </summary>
        private int _syncProgress;
        public int SyncProgress { get => _syncProgress; set => SetProperty(ref _syncProgress, value); }
        private string _syncProgressStr;
        public string SyncProgressStr { get => _syncProgressStr; set => SetProperty(ref _syncProgressStr, value); }

        private string _syncUserCountText;
        public string SyncUserCountText { get => _syncUserCountText; set => SetProperty(ref _syncUserCountText, value); }

        /// <summary>
        /// Resolved from the container in the constructor and used on every refresh for license
        /// state and for the free-license branches of the visibility rules.
        /// </summary>
        private ILicensingService licensingService;
        public StatusBarUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            var containerProvider = ContainerLocator.Container;
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            licensingService = containerProvider.Resolve<ILicensingService>();

            // Runs on the UI thread; a null payload clears the message, tooltip and warning flag
            // instead of leaving the previous warning visible.
            _eventAggregator.GetEvent<WarningMessageChangeEvent>()
                .Subscribe(WarningMessageInfo =>
                {
                    if (WarningMessageInfo != null)
                    {
                        WarningMessage = WarningMessageInfo.Message;
                        WarningToolTip = WarningMessageInfo.Description;
                        IsWarningMessage = WarningMessageInfo.IsWarning;
                    }
                    else
                    {
                        WarningMessage = "";
                        WarningToolTip = "";
                        IsWarningMessage = false;
                    }
                }, ThreadOption.UIThread);

            // No ThreadOption is given, so Prism delivers on the publisher's thread; any status
            // other than SYNC_STARTED counts as not syncing.
            _eventAggregator.GetEvent<SyncDataStatusChangeEvent>()
                .Subscribe((status) =>
                {
                    if (status == SyncDataStatus.SYNC_STARTED)
                    {
                        IsSyncing = true;
                    }
                    else
                    {
                        IsSyncing = false;
                    }
                });

            _eventAggregator.GetEvent<SyncDataProgressChangeEvent>()
                .Subscribe((data) =>
                {
                    SyncProgress = (int)data;
                    SyncProgressStr = ((int)data) + "%";
                });

            _eventAggregator.GetEvent<SyncedUserCountChangeEvent>()
                .Subscribe((userCount) =>
                {
                    // The payload is passed through as a nullable count; null clears the text.
                    OnSyncedUserCountChange(userCount);
                });

            _eventAggregator.GetEvent<RegisteredGroupPersonLocationInfoChangedEvent>()
                .Subscribe((info) =>
                {
                    // A null payload changes nothing. Empty text only hides the matching item, so
                    // the old UserGroupInfo, IsUserGroup and LocationInfo values stay but are not
                    // shown.
                    if (info != null)
                    {
                        if (!string.IsNullOrEmpty(info.UserGroupInfo))
                        {
                            this.CanShowUserGroupInfo = true;
                            this.UserGroupInfo = info.UserGroupInfo;
                            this.IsUserGroup = info.IsUserGroup;
                        }
                        else
                        {
                            CanShowUserGroupInfo = false;
                        }
                        if (!string.IsNullOrEmpty(info.LocationInfo))
                        {
                            this.CanShowLocationInfo = true;
                            this.LocationInfo = info.LocationInfo;
                        }
                        else
                        {
                            CanShowLocationInfo = false;
                        }
                    }
                });
            // Both items start hidden until an event supplies non-empty text.
            CanShowLocationInfo = false;
            CanShowUserGroupInfo = false;
        }

        /// <summary>
        /// Builds the "users synchronized" text from the count and the total in the last settings
        /// snapshot. With a total of 200, a count of 150 gives "150/200 " plus the resource text,
        /// while 200 or 250 gives just "200 " plus it. A null count, missing settings, a Standalone
        /// service or a total of zero or less gives empty text. Exceptions are logged and not
        /// rethrown.
        /// </summary>
        private void OnSyncedUserCountChange(long? syncedUserCount)
        {
            try
            {
                if (!syncedUserCount.HasValue)
                {
                    SyncUserCountText = string.Empty;
                    return;
                }
                if (this._Settings != null && this._Settings.RegistrationInfo != null && this._Settings.RegistrationInfo.ServiceInfo != null && this._Settings.RegistrationInfo.ServiceInfo.ServiceType != ServiceType.Standalone)
                {
                    long totalUserCount = this._Settings.RegistrationInfo.ServiceInfo.UserCount;
                    if (totalUserCount > 0)
                    {
                        if (syncedUserCount.Value < totalUserCount)
                        {
                            this.SyncUserCountText = string.Format("{0}/{1} ", syncedUserCount, totalUserCount) + Resource.UsersSynchronized_Str; 
                        }
                        else
                        {
                            this.SyncUserCountText = syncedUserCount.ToString() + " " + Resource.UsersSynchronized_Str; 
                        }
                    }
                    else
                    {
                        this.SyncUserCountText = string.Empty;
                    }
                }
                else
                {
                    this.SyncUserCountText = string.Empty;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        /// <summary>
        /// Subscribed on a background thread in OnNavigatedTo. The Elapsed handler is removed
        /// before Dispose so no further refresh is started from this timer, and the field is nulled
        /// so a later OnNavigatedTo can create a fresh timer.
        /// </summary>
        private void AppAppCloseNotifyEventCallback()
        {
            try
            {
                if (time != null)
                {
                    time.Stop();
                    time.Elapsed -= time_Elapsed;
                    time.Dispose();
                    time = null;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        /// <summary>
        /// Repeats the same timer teardown for an instance collected while its timer still exists.
        /// </summary>
        ~StatusBarUserControlViewModel()
        {
            //Unsubscribing the timer events
            if (time != null)
            {
                time.Stop();
                time.Elapsed -= time_Elapsed;
                time.Dispose();
                time = null;
            }
        }

        /// <summary>
        /// Elapsed needs a void handler, so this is async void; ticks arrive on thread-pool threads
        /// every 10 seconds, and a tick that overlaps a running refresh is dropped by
        /// RefreshIfIdle.
        /// </summary>
        async void time_Elapsed(object sender, ElapsedEventArgs e)
        {
            await RefreshBackgroundAsync();
        }
        /// <summary>
        /// Always true, so Prism reuses this instance whenever the status bar is navigated to,
        /// keeping the subscriptions made in the constructor.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Clears the warning and the sync count text so nothing stale shows on return, then stops
        /// polling.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            WarningMessage = "";
            WarningToolTip = "";
            IsWarningMessage = false;
            SyncUserCountText = string.Empty;
            // Pairs with the Subscribe in OnNavigatedTo so repeated navigation does not stack
            // close handlers.
            _eventAggregator.GetEvent<AppCloseNotifyEvent>().Unsubscribe(AppAppCloseNotifyEventCallback);
            //Unsubscribing the timer events
            if (time != null)
            {
                time.Stop();
                time.Elapsed -= time_Elapsed;
                time.Dispose();
                time = null;
            }
        }

        /// <summary>
        /// Starts polling and fills the status at once instead of waiting for the first tick.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            _eventAggregator.GetEvent<AppCloseNotifyEvent>().Subscribe(AppAppCloseNotifyEventCallback, ThreadOption.BackgroundThread);
            this.SyncUserCountText = string.Empty;
            // A timer is only created when none exists, so navigating here twice without leaving
            // does not start a second timer.
            if (time == null)
            {
                time = new Timer();
                time.Elapsed += time_Elapsed;
                // 10000 ms is 10 seconds; the first Elapsed comes a full interval after Start,
                // which is why a refresh is awaited below.
                time.Interval = 10000;
                //Timer Start
                time.Start();
            }
            await RefreshBackgroundAsync();
            // Runs after the first refresh finishes, resetting IsSyncing regardless of sync events
            // received earlier.
            this.IsSyncing = false;
        }

        /// <summary>
        /// Moves the blocking settings, device and health calls off the caller's thread.
        /// </summary>
        private async Task RefreshBackgroundAsync()
        {
            await Task.Run(RefreshIfIdle);
        }

        /// <summary>
        /// Guards against overlapping refreshes from timer ticks and navigation.
        /// </summary>
        private readonly Mutex refreshMutex = new Mutex();

        private void RefreshIfIdle()
        {
            // Waits at most 1 ms; if another refresh holds the mutex this call returns without
            // refreshing rather than queuing. Acquire and release happen on the same thread with
            // no await between them, which a Mutex requires, and Refresh catches its own
            // exceptions so the release is reached.
            if (refreshMutex.WaitOne(1))
            {
                Refresh();
                refreshMutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Re-reads settings, then for registered services probes the remote device and health
        /// endpoints and updates the connection, internet, offline and visibility properties.
        /// Standalone skips the probes. License state is updated last in every case.
        /// </summary>
        private void Refresh()
        {
            try
            {
                // Resolved on each refresh so changed settings are picked up on the next tick.
                var settingService = ContainerLocator.Container.Resolve<INCheckSettings>();
                _Settings = settingService.Settings;
                if (_Settings != null)
                {
                    if (_Settings.RegistrationInfo != null && _Settings.RegistrationInfo.ServiceInfo != null)
                    {
                        if (_Settings.RegistrationInfo.ServiceInfo != null)
                        {
                            this.Mode = _Settings.RegistrationInfo.ServiceInfo.ServiceType;
                            // Read from device settings on each refresh; it decides below whether
                            // a connection failure is published, which offline tooltip is shown
                            // and whether the offline item is shown.
                            this.IsOfflineEnabled = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.OFFLINE_ENABLED);
                        }
                        if (_Settings.RegistrationInfo.ServiceInfo.ServiceType != ServiceType.Standalone)
                        {
                            // Only non-standalone services contact a server, so only they get a
                            // server address and connection probe.
                            this.Server = _Settings.RegistrationInfo.ServerUrl;
                            //Checking connection to the server
                            var result = ContainerLocator.Container.Resolve<INCheckService>("NCheckRemoteService")?.GetDevice();
                            // ERROR, DEVICE_NOT_REGISTERED and OPERATION_NOT_ALLOWED count as not
                            // connected; any other status counts as connected. The shared
                            // ConnectionUtils.ConnectionStatus is updated as well as the local
                            // flag.
                            if (result.StatusCode == NCheckResponseStatus.ERROR || result.StatusCode == NCheckResponseStatus.DEVICE_NOT_REGISTERED || result.StatusCode == NCheckResponseStatus.OPERATION_NOT_ALLOWED)
                            {
                                ConnectionUtils.ConnectionStatus = ConnectionStatus.NOT_CONNECTED;
                                this.ServerConnectivity = false;
                                // The tooltip separates registration or permission refusals from
                                // general failures, e.g. "<device type>(<not registered text>)".
                                if (result.StatusCode == NCheckResponseStatus.DEVICE_NOT_REGISTERED || result.StatusCode == NCheckResponseStatus.OPERATION_NOT_ALLOWED)
                                {
                                    this.ServiceModeToolTip = GetDeviceTypeAsText() + "(" + Resource.DEVICE_NOT_REGISTERED_Str + ")";
                                }
                                else
                                {
                                    this.ServiceModeToolTip = GetDeviceTypeAsText() + "(" + Resource.ConnectionFailed_Str + ")";
                                }
                                // Listeners are told of the failure only when offline operation is
                                // disabled; while the server stays unreachable this is published
                                // again on every tick.
                                if (!this.IsOfflineEnabled)
                                {
                                    this._eventAggregator.GetEvent<NCheckStateChangedEvent>().Publish(NCheckState.CONNECTION_FAILED);
                                }
                            }
                            else
                            {
                                ConnectionUtils.ConnectionStatus = ConnectionStatus.CONNECTED;
                                this.ServerConnectivity = true;
                                this.ServiceModeToolTip = GetDeviceTypeAsText() + "(" + Resource.Connected_Str + ")";
                            }
                            if (!CheckForInternetConnection())
                            {
                                this.InternetAvailability = false;
                                this.InternetAvailabilityToolTip = Resource.NoInternet_Str;
                            }
                            else
                            {
                                this.InternetAvailability = true;
                                this.InternetAvailabilityToolTip = Resource.Connected_Str;
                            }
                            // Set after the probe so it reflects this refresh's result.
                            this.IsWorkingOffline = !this.ServerConnectivity;
                            this.OnlineOfflineToolTip = this.IsOfflineEnabled ? Resource.OfflineOperationEnabled_Str : Resource.OfflineOperationDisabled_Str;
                            // Must follow the ServerConnectivity and IsOfflineEnabled updates
                            // above because the visibility rules read both.
                            UpdatedVisibleAndAvailabilityStatus();
                        }
                        else
                        {
                            // Standalone has no server, so address and port are cleared and the
                            // group item is set to the all-users text.
                            this.ServiceModeToolTip = GetDeviceTypeAsText();
                            this.Server = "";
                            this.Port = "";
                            UpdatedVisibleAndAvailabilityStatus();
                            this.IsUserGroup = true;
                            this.UserGroupInfo = Resource.AllUserGroup_Str;
                        }
                        this.IsStandalone = this._Settings.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.Standalone;
                        this.ShouldShowPort = this._Settings.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.OnPremises;

                    }
                }
                //Checking for License
                this.IsLicenseEnabled = licensingService.IsLicenseEnabled;
                // License state is refreshed and LicenseModeChangedEvent published on every
                // refresh, including each timer tick and when settings are absent.
                this.LicenseToolTp = this.IsLicenseEnabled ? Resource.LicenseEnabled_Str : Resource.LicenseNotEnabled_Str;
                _eventAggregator.GetEvent<LicenseModeChangedEvent>().Publish();
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed so the next tick can try again.
                log.Error(ex);
            }
        }

        /// <summary>
        /// Sets which status items are visible. Cloud and OnPremises follow the same rules: on a
        /// free license the internet item shows, the license item hides and the offline item shows
        /// only while connected. Otherwise internet and license show and the offline item hides
        /// only when the server is down and offline operation is off. Any other type hides internet
        /// and offline and shows license unless free. Callers must ensure RegistrationInfo is not
        /// null.
        /// </summary>
        private void UpdatedVisibleAndAvailabilityStatus()
        {
            var serviceInfo = _Settings.RegistrationInfo.ServiceInfo;
            if (serviceInfo != null && serviceInfo.ServiceType == ServiceType.Cloud)
            {
                if (licensingService.IsFree())
                {
                    this.ShouldShowInternetAvailability = true;
                    this.ShouldShowLicenseStatus = false;
                    this.ShouldShowOfflineStatus = this.ServerConnectivity;
                }
                else
                {
                    this.ShouldShowInternetAvailability = true;
                    this.ShouldShowLicenseStatus = true;
                    // Equivalent to ServerConnectivity || IsOfflineEnabled: server down with
                    // offline on gives true, server down with offline off gives false.
                    this.ShouldShowOfflineStatus = !this.ServerConnectivity && !this.IsOfflineEnabled ? false : true;
                }
            }
            else if (_Settings.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.OnPremises)
            {
                if (licensingService.IsFree())
                {
                    this.ShouldShowInternetAvailability = true;
                    this.ShouldShowLicenseStatus = false;
                    this.ShouldShowOfflineStatus = this.ServerConnectivity;
                }
                else
                {
                    this.ShouldShowInternetAvailability = true;
                    this.ShouldShowLicenseStatus = true;
                    this.ShouldShowOfflineStatus = !this.ServerConnectivity && !this.IsOfflineEnabled ? false : true;
                }
            }
            else
            {
                if (licensingService.IsFree())
                {
                    this.ShouldShowInternetAvailability = false;
                    this.ShouldShowLicenseStatus = false;
                    this.ShouldShowOfflineStatus = false;
                }
                else
                {
                    this.ShouldShowInternetAvailability = false;
                    this.ShouldShowLicenseStatus = true;
                    this.ShouldShowOfflineStatus = false;
                }
            }

        }
        /// <summary>
        /// Returns true for any non-ERROR health status and also when the response is null,
        /// including when the named service resolves to null. Returns false only for an ERROR
        /// status or when resolving or calling throws.
        /// </summary>
        public bool CheckForInternetConnection()
        {
            try
            {
                var result = ContainerLocator.Container.Resolve<INCheckService>("NCheckRemoteService")?.Health();
                if (result == null || result.StatusCode != NCheckResponseStatus.ERROR)
                {
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// Maps the service type to display text; any type other than Cloud or Standalone gets the
        /// on-premises text, and missing service info gives an empty string. _Settings must already
        /// be set.
        /// </summary>
        private string GetDeviceTypeAsText()
        {
            string deviceType = String.Empty;
            if (this._Settings.RegistrationInfo?.ServiceInfo != null)
            {
                if (this._Settings.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.Cloud)
                {
                    deviceType = Resource.Cloud_Str;
                }
                else if (this._Settings.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.Standalone)
                {
                    deviceType = Resource.Standalone_Str;
                }
                else
                {
                    deviceType = Resource.OnPremises_Str;
                }
            }
            return deviceType;
        }
    }
}
