/*
 * A Prism view model backing a status bar. It exposes bindable flags and tooltip texts for service
 * mode, server connectivity, internet availability, license, offline operation, warnings, sync
 * progress and group/location info. Warning, sync and group/location values are pushed in through
 * event-aggregator subscriptions made in the constructor. Connectivity and license values are
 * pulled by RefreshAsync, which runs once when the view is navigated to and then on every tick of
 * a 10-second timer. RefreshAsync runs Refresh on a pool thread under a mutex, so a tick that
 * overlaps a running refresh is skipped rather than queued. The timer is torn down by
 * OnNavigatedFrom, by the app-close event or by the finalizer, and `_settings` is the state
 * Refresh writes for the other helpers to read.
 */
using System;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Common.UI.EventAggregators;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using NCheck.Core.Util;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using Timer = System.Timers.Timer;

namespace Common.UI.ViewModels
{
    /// <summary>
    /// Only the derived flags and texts are bound by the view; the private helpers below are what
    /// keep them consistent with the current service type and license.
    /// </summary>
    public class StatusBarUserControlViewModel : BindableBase, INavigationAware
    {

        /// <summary>
        /// Re-read from the container on every Refresh and null until the first one, so
        /// UpdateSyncedUserCountText produces empty text before any refresh has run.
        /// </summary>
        private Settings _settings;
        private IRegionManager _regionManager;
        private IEventAggregator _eventAggregator;
        private ILicensingService _licensingService;
        private INCheckService _service;
        /// <summary>
        /// Exists only between OnNavigatedTo and any teardown path; each teardown nulls it, so a
        /// later OnNavigatedTo creates a fresh timer and repeated teardown does nothing.
        /// </summary>
        private Timer _timer;

        //Service Type
        private ServiceType _mode = ServiceType.Cloud;
        /// <summary>
        /// Stays Cloud until Refresh finds service info in the settings.
        /// </summary>
        public ServiceType Mode { get => _mode; set => SetProperty(ref _mode, value); }

        //Server
        private string _server;
        public string Server { get => _server; set => SetProperty(ref _server, value); }

        //Port
        private string _port;
        public string Port { get => _port; set => SetProperty(ref _port, value); }

        //IsLicenseEnabled
        private bool _isLicenseEnabled = false;
        public bool IsLicenseEnabled { get => _isLicenseEnabled; set => SetProperty(ref _isLicenseEnabled, value); }

        //Is Standalone
        private bool _isStandalone = false;
        public bool IsStandalone { get => _isStandalone; set => SetProperty(ref _isStandalone, value); }

        //Should Show Port
        private bool _shouldShowPort = false;
        public bool ShouldShowPort { get => _shouldShowPort; set => SetProperty(ref _shouldShowPort, value); }

        //Service Mode Tool Tip
        private string _serviceModeToolTip;
        public string ServiceModeToolTip { get => _serviceModeToolTip; set => SetProperty(ref _serviceModeToolTip, value); }

        //Internet Availability ToolTip
        private string _internetAvailabilityToolTip;
        public string InternetAvailabilityToolTip { get => _internetAvailabilityToolTip; set => SetProperty(ref _internetAvailabilityToolTip, value); }

        //License ToolTip
        private string _licenseToolTp;
        /// <summary>
        /// Set from the licensing service on every Refresh, even when settings or registration info
        /// are missing.
        /// </summary>
        public string LicenseToolTp { get => _licenseToolTp; set => SetProperty(ref _licenseToolTp, value); }

        //Server Connectivity
        private bool _serverConnectivity;
        /// <summary>
        /// True only when the last GetDevice call returned a status other than SOCKET_TIMEOUT,
        /// PAGE_NOT_FOUND or DEVICE_NOT_REGISTERED; it feeds IsWorkingOffline and the offline icon
        /// visibility.
        /// </summary>
        public bool ServerConnectivity { get => _serverConnectivity; set => SetProperty(ref _serverConnectivity, value); }

        private bool _internetAvailability = false;
        public bool InternetAvailability { get => _internetAvailability; set => SetProperty(ref _internetAvailability, value); }

        private bool _isOfflineEnabled = false;
        public bool IsOfflineEnabled { get => _isOfflineEnabled; set => SetProperty(ref _isOfflineEnabled, value); }
        
        private bool _shouldShowInternetAvailability = false;
        public bool ShouldShowInternetAvailability { get => _shouldShowInternetAvailability; set => SetProperty(ref _shouldShowInternetAvailability, value); }
        
        private bool _shouldShowLicenseStatus = false;
        public bool ShouldShowLicenseStatus { get => _shouldShowLicenseStatus; set => SetProperty(ref _shouldShowLicenseStatus, value); }
        
        private bool _shouldShowOfflineStatus = false;
        public bool ShouldShowOfflineStatus { get => _shouldShowOfflineStatus; set => SetProperty(ref _shouldShowOfflineStatus, value); }
        
        private bool _isWorkingOffline = false;
        /// <summary>
        /// Only updated for non-standalone modes, as the negation of ServerConnectivity.
        /// </summary>
        public bool IsWorkingOffline { get => _isWorkingOffline; set => SetProperty(ref _isWorkingOffline, value); }

        private string _onlineOfflineToolTip;
        public string OnlineOfflineToolTip { get => _onlineOfflineToolTip; set => SetProperty(ref _onlineOfflineToolTip, value); }

        private bool _isUserGroup = false;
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
        
        private bool _isWarningMessage = false;
        public bool IsWarningMessage { get => _isWarningMessage; set => SetProperty(ref _isWarningMessage, value); }

        private bool _isSyncing = false;
        public bool IsSyncing { get => _isSyncing; set => SetProperty(ref _isSyncing, value); }

        private int _syncProgress;
        /// <summary>
        /// Whole percent, truncated from the double carried by the progress event.
        /// </summary>
        public int SyncProgress { get => _syncProgress; set => SetProperty(ref _syncProgress, value); }

        private string _syncProgressStr;
        public string SyncProgressStr { get => _syncProgressStr; set => SetProperty(ref _syncProgressStr, value); }

        private string _syncUserCountText;
        public string SyncUserCountText { get => _syncUserCountText; set => SetProperty(ref _syncUserCountText, value); }

        // mutex to maintain only one API call happens
        private Mutex _refreshSettingsMutex = new Mutex();

        /// <summary>
        /// Services are resolved from the static ContainerLocator instead of being injected, so
        /// they must be registered before this view model is built. The remote service is looked up
        /// by its registration name.
        /// </summary>
        public StatusBarUserControlViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            var container = ContainerLocator.Container;

            this._regionManager = regionManager;
            this._eventAggregator = eventAggregator;
            this._licensingService = container.Resolve<ILicensingService>();
            this._service = container.Resolve<INCheckService>("NCheckRemoteService");

            // Only the warning event is marshalled to the UI thread; the other four subscriptions
            // use Prism's default option and run on the publisher's thread.
            _eventAggregator.GetEvent<WarningMessageChangeEvent>().Subscribe(UpdateOnWarningMessageChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<SyncDataStatusChangeEvent>().Subscribe(UpdateOnSyncDataStatusChanged);
            _eventAggregator.GetEvent<SyncDataProgressChangeEvent>().Subscribe(UpdateOnSyncDataProgressChanged);
            _eventAggregator.GetEvent<SyncedUserCountChangeEvent>().Subscribe(UpdateOnSyncedUserCountChanged);
            _eventAggregator.GetEvent<RegisteredGroupPersonLocationInfoChangedEvent>().Subscribe(UpdateOnRegisteredGroupPersonLocationInfoChanged);

            CanShowLocationInfo = false;
            CanShowUserGroupInfo = false;
        }

        /// <summary>
        /// A null payload leaves every value unchanged. Each part becomes visible only when its
        /// text is non-empty; when it is empty, only the visibility flag is cleared and the old
        /// text remains. IsUserGroup is updated only together with a non-empty group text.
        /// </summary>
        private void UpdateOnRegisteredGroupPersonLocationInfoChanged(Domain.RegisteredGroupPersonLocationInfo info)
        {
            if(info != null)
            {
               
                if (!string.IsNullOrEmpty(info.UserGroupInfo))
                {
                    CanShowUserGroupInfo = true;
                    UserGroupInfo = info.UserGroupInfo;
                    IsUserGroup = info.IsUserGroup;
                }
                else
                {
                    CanShowUserGroupInfo = false;
                }
                if (!string.IsNullOrEmpty(info.LocationInfo))
                {
                    CanShowLocationInfo = true;
                    LocationInfo = info.LocationInfo;
                }
                else
                {
                    CanShowLocationInfo = false;
                }
            }
        }

        private void UpdateOnSyncedUserCountChanged(long? syncedUserCount)
        {
            UpdateSyncedUserCountText(syncedUserCount);
        }

        /// <summary>
        /// Example with a registered user count of 100: 40 synced gives "40/100 " plus the resource
        /// text, while 100 or 120 synced gives "120 " plus the text with no total. A null count,
        /// missing settings, Standalone mode or a user count of zero or less all give empty text.
        /// Any exception is logged and leaves the previous text in place.
        /// </summary>
        private void UpdateSyncedUserCountText(long? syncedUserCount)
        {
            try
            {

                if (!syncedUserCount.HasValue)
                {
                    this.SyncUserCountText = string.Empty;
                    return;
                }

                if (_settings != null && _settings.RegistrationInfo != null && _settings.RegistrationInfo.ServiceInfo != null && _settings.RegistrationInfo.ServiceInfo.ServiceType != ServiceType.Standalone)
                {
                    // The comparison below is a lifted long? comparison, but HasValue has already
                    // been checked, so it compares real numbers.
                    var userCount = (long)_settings.RegistrationInfo.ServiceInfo.UserCount;
                    if (userCount > 0)
                    {
                        if (syncedUserCount < userCount)
                        {
                            this.SyncUserCountText = $"{syncedUserCount}/{userCount} " + NCheck.Core.Resources.Resource.UsersSynchronized_Str;
                        }
                        else
                        {
                            this.SyncUserCountText = $"{syncedUserCount}" + " " + NCheck.Core.Resources.Resource.UsersSynchronized_Str;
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
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Runs on a background thread because of how it is subscribed in OnNavigatedTo. The timer
        /// is stopped, unhooked and disposed in that order and then nulled, so a later
        /// OnNavigatedTo builds a new one.
        /// </summary>
        private void OnAppCloseNotifyEvent()
        {
            try
            {
                if(this._timer != null)
                {
                    this._timer.Stop();
                    this._timer.Elapsed -= timer_Elapsed;
                    this._timer.Dispose();
                    this._timer = null;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// The cast truncates toward zero, so 42.9 becomes 42 and "42%".
        /// </summary>
        private void UpdateOnSyncDataProgressChanged(double progress)
        {
            SyncProgress = (int)progress;
            SyncProgressStr = ((int)progress).ToString() + "%";
        }

        /// <summary>
        /// Any status other than SYNC_STARTED, whether finished, failed or otherwise, clears the
        /// syncing indicator.
        /// </summary>
        private void UpdateOnSyncDataStatusChanged(SyncDataStatus syncStatus)
        {
            if (syncStatus == SyncDataStatus.SYNC_STARTED)
            {
                this.IsSyncing = true;
            }
            else
            {
                this.IsSyncing = false;
            }
        }

        /// <summary>
        /// A null message clears all three warning values and hides the warning.
        /// </summary>
        private void UpdateOnWarningMessageChanged(WarningMessageInfo msgInfo)
        {
            if (msgInfo != null)
            {
                this.WarningMessage = msgInfo.Message;
                this.WarningToolTip = msgInfo.Description;
                this.IsWarningMessage = msgInfo.IsWarning;
            }
            else
            {
                this.WarningMessage = "";
                this.WarningToolTip = "";
                this.IsWarningMessage = false;
            }
        }

        

        /// <summary>
        /// The same teardown as OnAppCloseNotifyEvent, used when the instance is collected while a
        /// timer still exists.
        /// </summary>
        ~StatusBarUserControlViewModel()
        {
            if(this._timer != null)
            {
                this._timer.Stop();
                this._timer.Elapsed -= timer_Elapsed;
                this._timer.Dispose();
                this._timer = null;
            }
        }

        /// <summary>
        /// Raised on a thread-pool thread by System.Timers. Failures inside Refresh are caught and
        /// logged there, so the await does not surface them here.
        /// </summary>
        private async void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Refresh repeatedly for every timer interval
            await RefreshAsync();
        }

        // INavigationAware impl START ---------------

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse this instance for every navigation to its view, so
            // the timer null check in OnNavigatedTo matters.
            return true;
        }

        /// <summary>
        /// Clears warning and sync-count text, drops the app-close subscription and stops the
        /// timer. The constructor's five event subscriptions remain active.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            this.WarningMessage = "";
            this.WarningToolTip = "";
            this.IsWarningMessage = false;
            this.SyncUserCountText = string.Empty;
            this._eventAggregator.GetEvent<AppCloseNotifyEvent>().Unsubscribe(OnAppCloseNotifyEvent);
            if (this._timer != null)
            {
                // Disposing the timer
                this._timer.Stop();
                this._timer.Elapsed -= timer_Elapsed;
                this._timer.Dispose();
                this._timer = null;
            }
        }

        /// <summary>
        /// Subscribes to app close, starts the timer only if none exists, and then refreshes
        /// immediately instead of waiting up to 10 seconds for the first tick. IsSyncing is reset
        /// only after that first refresh completes.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            this._eventAggregator.GetEvent<AppCloseNotifyEvent>().Subscribe(OnAppCloseNotifyEvent, ThreadOption.BackgroundThread);
            this.SyncUserCountText = string.Empty;

            if (this._timer == null)
            {
                this._timer = new Timer();
                this._timer.Elapsed += timer_Elapsed;
                // 10000 ms, so one refresh attempt every 10 seconds.
                this._timer.Interval = 10000;
                this._timer.Start();
            }

            await RefreshAsync();
            this.IsSyncing = false;
        }

        // INavigationAware impl END ---------------

        private async Task RefreshAsync()
        {
            // Task.Run moves the blocking service calls off the caller's thread, which is the UI
            // thread when called from OnNavigatedTo. WaitOne(1) gives up after one millisecond if
            // another refresh holds the mutex, and that refresh is skipped. The release happens
            // inside the same lambda and thread that acquired it, and Refresh catches its own
            // exceptions, so the release is reached.
            await Task.Run(() =>
            {
                if (_refreshSettingsMutex.WaitOne(1))
                {
                    Refresh();
                    _refreshSettingsMutex.ReleaseMutex();
                }
            });
        }

        /// <summary>
        /// A static logger named after the declaring type, which is found through reflection.
        /// </summary>
        private static readonly ILogger Log = LoggerManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Pulls fresh settings and, for non-standalone modes, queries the device endpoint and the
        /// health endpoint. Results go into connectivity, tooltips and icon visibility. The license
        /// part runs even when settings are incomplete, and LicenseModeChangedEvent is published on
        /// every refresh, so subscribers hear from it every 10 seconds.
        /// </summary>
        private void Refresh()
        {
            try
            {
                //Get settings from container
                _settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;

                // Without registration and service info, all mode, server and visibility values
                // are left untouched.
                if (_settings != null && _settings.RegistrationInfo != null && _settings.RegistrationInfo.ServiceInfo != null)
                {
                    if (_settings.RegistrationInfo.ServiceInfo != null)
                    {
                        //Set Mode
                        this.Mode = _settings.RegistrationInfo.ServiceInfo.ServiceType;

                        //is Offline Oprn enabled
                        this.IsOfflineEnabled = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.OFFLINE_ENABLED, false);

                    }

                    // Cloud and OnPremises take this branch. Standalone skips every network call.
                    if (_settings.RegistrationInfo.ServiceInfo.ServiceType != ServiceType.Standalone)
                    {
                        //Set Server
                        this.Server = _settings.RegistrationInfo.ServerUrl;

                        //Check server connectivity
                        var healthCheck = _service.GetDevice();
                        // Only these three statuses count as a failure. Any other status,
                        // including other errors, is treated as connected.
                        if (healthCheck.StatusCode == NCheckResponseStatus.SOCKET_TIMEOUT
                            || healthCheck.StatusCode == NCheckResponseStatus.PAGE_NOT_FOUND
                            || healthCheck.StatusCode == NCheckResponseStatus.DEVICE_NOT_REGISTERED)
                        {
                            //Set flag to deactivate from Syncing if it's on.
                            ConnectionUtils.ConnectionStatus = ConnectionStatus.NOT_CONNECTED;

                            // For example, a SOCKET_TIMEOUT in Cloud mode yields the Cloud text
                            // followed by the connection-failed text in parentheses.
                            ServerConnectivity = false;

                            //Check if device is not registered.
                            if (healthCheck.StatusCode == NCheckResponseStatus.DEVICE_NOT_REGISTERED || healthCheck.StatusCode == NCheckResponseStatus.PAGE_NOT_FOUND)
                            {
                                // PAGE_NOT_FOUND is reported with the same not-registered text as
                                // DEVICE_NOT_REGISTERED.
                                ServiceModeToolTip = GetServiceTypeString() + "(" + NCheck.Core.Resources.Resource.DEVICE_NOT_REGISTERED_Str + ")";
                            }
                            else
                            {
                                ServiceModeToolTip = GetServiceTypeString() + "(" + NCheck.Core.Resources.Resource.ConnectionFailed_Str + ")";
                            }

                            //Publish NCheckStateChangedEvent if offline operation is not enabled
                            if (this.IsOfflineEnabled == false)
                            {
                                // Published again on each failing refresh for as long as the
                                // failure lasts and offline operation stays disabled.
                                this._eventAggregator.GetEvent<NCheckStateChangedEvent>().Publish(NCheckState.CONNECTION_FAILED);
                            }
                        }
                        else
                        {
                            //Set flag to activate Syncing.
                            ConnectionUtils.ConnectionStatus = ConnectionStatus.CONNECTED;

                            ServerConnectivity = true;
                            ServiceModeToolTip = GetServiceTypeString() + "(" + NCheck.Core.Resources.Resource.Connected_Str + ")";
                        }

                        //Check for internet

                        if (CheckForInternetConnection() == false)
                        {
                            this.InternetAvailability = false;
                            this.InternetAvailabilityToolTip = NCheck.Core.Resources.Resource.NoInternet_Str;
                        }
                        else
                        {
                            this.InternetAvailability = true;
                            this.InternetAvailabilityToolTip = NCheck.Core.Resources.Resource.Connected_Str;
                        }

                        // Driven only by the device check above, not by the internet check.
                        this.IsWorkingOffline = !this.ServerConnectivity;
                        this.OnlineOfflineToolTip = this.IsOfflineEnabled ? NCheck.Core.Resources.Resource.OfflineOperationEnabled_Str : NCheck.Core.Resources.Resource.OfflineOperationDisabled_Str;

                        UpdateVisibilityOfStatusbarIcons();
                    }
                    else
                    {
                        // Standalone clears server and port and always shows the all-user-group
                        // text. Connectivity and internet values keep whatever they last held.
                        ServiceModeToolTip = GetServiceTypeString();
                        Server = "";
                        Port = "";
                        UpdateVisibilityOfStatusbarIcons();
                        this.IsUserGroup = true;
                        this.UserGroupInfo = NCheck.Core.Resources.Resource.AllUserGroup_Str;
                    }

                    //Set Is Standalone
                    IsStandalone = _settings.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.Standalone;

                    //Set Should Show Port
                    ShouldShowPort = _settings.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.OnPremises;
                }
                
                // IsLicenseEnabled is assigned first because the tooltip on the next line reads it
                // back through the property.
                IsLicenseEnabled = _licensingService.IsLicenseEnabled;
                LicenseToolTp = IsLicenseEnabled ? NCheck.Core.Resources.Resource.LicenseEnabled_Str : NCheck.Core.Resources.Resource.LicenseNotEnabled_Str;
                this._eventAggregator.GetEvent<LicenseModeChangedEvent>().Publish();

            }
            catch (Exception ex)
            {
                Log.Error(ex);

            }

        }

        /// <summary>
        /// The Cloud and OnPremises branches set the same values. Any other service type is treated
        /// as Standalone. For a free license, the offline icon appears only while the server is
        /// reachable. For a paid license, it also appears when offline operation is enabled.
        /// Standalone never shows the internet or offline icons and shows the license icon only
        /// when the license is not free. Callers must have checked that settings, registration info
        /// and service info are present.
        /// </summary>
        private void UpdateVisibilityOfStatusbarIcons()
        {
            //Set Should ShowInternetAvailability
            if (_settings.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.Cloud)//cloud
            {
                if (_licensingService.IsFree())
                {
                    ShouldShowInternetAvailability = true;
                    ShouldShowLicenseStatus = false;
                    ShouldShowOfflineStatus = ServerConnectivity;
                }
                else
                {
                    ShouldShowInternetAvailability = true;
                    ShouldShowLicenseStatus = true;
                    ShouldShowOfflineStatus = ServerConnectivity || IsOfflineEnabled;
                }
            }
            else if(_settings.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.OnPremises)//onpremise
            {
                if (_licensingService.IsFree())
                {
                    ShouldShowInternetAvailability = true;
                    ShouldShowLicenseStatus = false;
                    ShouldShowOfflineStatus = ServerConnectivity;
                }
                else
                {
                    ShouldShowInternetAvailability = true;
                    ShouldShowLicenseStatus = true;
                    ShouldShowOfflineStatus = ServerConnectivity || IsOfflineEnabled;
                }
            }
            else //Standalone
            {
                if (_licensingService.IsFree())
                {
                    ShouldShowInternetAvailability = false;
                    ShouldShowLicenseStatus = false;
                    ShouldShowOfflineStatus = false;
                }
                else
                {
                    ShouldShowInternetAvailability = false;
                    ShouldShowLicenseStatus = true;
                    ShouldShowOfflineStatus = false;
                }
            }
        }

        /// <summary>
        /// Calls the service's Health endpoint and returns true for any status except
        /// SOCKET_TIMEOUT. A null service makes response null, and the resulting exception, like
        /// any other, is swallowed and gives false.
        /// </summary>
        public bool CheckForInternetConnection()
        {
            try
            {
                var response = _service?.Health();
                if(response.StatusCode != NCheckResponseStatus.SOCKET_TIMEOUT)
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
        /// Returns an empty string when registration or service info is missing, and the
        /// on-premises text for any type other than Cloud or Standalone. `_settings` itself is not
        /// null-checked, so this must only be called after Refresh has confirmed it.
        /// </summary>
        private string GetServiceTypeString()
        {
            string serviceTypeString = "";
            if (_settings.RegistrationInfo?.ServiceInfo != null)
            {
                if (_settings.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.Cloud)
                {
                    serviceTypeString = NCheck.Core.Resources.Resource.Cloud_Str;
                }
                else if (_settings.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.Standalone)
                {
                    serviceTypeString = NCheck.Core.Resources.Resource.Standalone_Str;
                }
                else
                {
                    serviceTypeString = NCheck.Core.Resources.Resource.OnPremises_Str;
                }
            }
            return serviceTypeString;
        }
    }
}
