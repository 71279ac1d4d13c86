/*
 * Runs the device-side part of a sync cycle after a ping response. SyncDeviceChanges is the entry
 * point: it stores the returned service info, checks version compatibility, pulls changed service
 * settings, and for licensed builds pushes heartbeats and license logs. It then applies peripheral
 * and location-restriction updates and moves scans between the local database and the server. Each
 * step resolves the shared settings from the container, compares a server lastUpdate time with a
 * timestamp kept in OfflineSyncStatus, and writes the settings back so the same update is not
 * fetched twice. The Insert*Client helpers upsert entities into a caller-owned LocalDbContext
 * without saving it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Common.UI.EventAggregators;
using Licensing.Util;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using NCheck.Core.Util;
using NCheck.Core.Util.URLUtils;
using NCheckDatabase;
using NCheckDatabase.Utils;
using Prism.Ioc;
using System.Runtime.CompilerServices;
using static Prism.Ioc.ContainerLocator;

namespace CyviLin.Domain
{
    public partial class DataSyncService
    {
        #region Sync Device Settings
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DoCheckVersionCompatibility()
        {
            // Any failure, including a version string that Version cannot parse, is caught and
            // logged, so a bad version never stops the sync that called this.
            try
            {
                var settings = Container.Resolve<INCheckSettings>().Settings;
                // A device that is not registered has no service info to compare, so nothing is
                // checked or published.
                if (settings.RegistrationInfo == null) return;
                string message = string.Empty;
                string description = string.Empty;
                bool isWarning = false;
                string clientVersion = clientInfo?.AppVersionString;
                string serverVersion = settings?.RegistrationInfo?.ServiceInfo?.ServerVersion;
                string minServerVersion = ServerClientVersionUtil.MinimumServerVersion;
                string minClientVersion = settings?.RegistrationInfo?.ServiceInfo?.MinClientVersion;
                // The check runs only for a non-on-premises service that reports a server version,
                // and only when the client version is also known; otherwise no event is published
                // and any earlier warning stays as it was.
                if (!(serverVersion == null || settings.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.OnPremises)
                    && clientVersion != null && serverVersion != null)
                {
                    Version client = new Version(clientVersion);
                    Version server = new Version(serverVersion);
                    Version minServer = new Version(minServerVersion);
                    // With no minimum client version from the server, the minimum is Version()
                    // (0.0), which no parsed client version is below, so only the server check can
                    // warn.
                    Version minClient = minClientVersion == null ? new Version() : new Version(minClientVersion);
                    // The client check wins over the server check: a client at 1.2 against a
                    // minimum of 1.3 produces the client warning even if the server is also too
                    // old.
                    if (client < minClient)
                    {
                        message = Resource.ClientIncompatibleWarning_Str;
                        description = string.Format(Resource.ToolTipClientIncompatibility_Str, clientVersion, minClientVersion);
                        isWarning = true;
                    }
                    else if (server < minServer)
                    {
                        message = Resource.ServerIncompatibleWarning_Str;
                        description = string.Format(Resource.ToolTipServerIncompatibility_Str, serverVersion, minServer);
                        isWarning = true;
                    }
                    // When neither check fails, message and description are still empty strings
                    // and are logged as such.
                    logger.Info(message);
                    logger.Info(description);
                    var warningEvent = eventAggregator.GetEvent<WarningMessageChangeEvent>();
                    // Publishing null when both versions are compatible lets subscribers clear a
                    // warning shown by an earlier sync.
                    WarningMessageInfo warningInfo = isWarning
                        ? new WarningMessageInfo { Message = message, Description = description, IsWarning = isWarning }
                        : null;
                    warningEvent.Publish(warningInfo);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                logger.Error("Error when checking version incompatibility");
            }
        }

        /// <summary>
        /// Refreshes the default shift from the current service settings, using fallback values for
        /// keys that are missing. It is called by SyncServiceSettings after new settings are
        /// stored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateDeviceSettingsFromServiceSettings(List<ServiceSetting> serviceSettings)
        {
            var settings = Container.Resolve<INCheckSettings>().Settings;
            if (settings.RegistrationInfo == null) return;
            // The values are read through DeviceSettingsUtils rather than from serviceSettings, so
            // the caller stores the new settings before calling this.
            settings.DefaultShift.StartTimeSeconds = DeviceSettingsUtils.GetValueAndCovertFor<int>(ServiceSettingKey.SHIFT_START_TIME, 0);
            // 86400 seconds is 24 hours, so with both defaults the shift runs from midnight to the
            // end of the day.
            settings.DefaultShift.EndTimeSeconds = DeviceSettingsUtils.GetValueAndCovertFor<int>(ServiceSettingKey.SHIFT_END_TIME, 86400);
            settings.DefaultShift.RestrictCheckin = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.RESTRICT_CHECKIN, false);
            settings.DefaultShift.CheckinStart = DeviceSettingsUtils.GetValueAndCovertFor<int>(ServiceSettingKey.CHECKIN_START, 0);
            settings.DefaultShift.CheckinEnd = DeviceSettingsUtils.GetValueAndCovertFor<int>(ServiceSettingKey.CHECKIN_END, 0);
            settings.DefaultShift.RestrictCheckout = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.RESTRICT_CHECKOUT, false);
            settings.DefaultShift.СheckoutStart = DeviceSettingsUtils.GetValueAndCovertFor<int>(ServiceSettingKey.CHECKOUT_START, 0);
            settings.DefaultShift.СheckoutEnd = DeviceSettingsUtils.GetValueAndCovertFor<int>(ServiceSettingKey.CHECKOUT_END, 0);
        }

        /// <summary>
        /// Entry point for one sync pass, driven by the ping response pResp. Every error is caught
        /// and logged here, so one failed step ends the pass without reaching the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SyncDeviceChanges(NCheckResponse<PingView> pResp, SyncOption syncOption)
        {
            var settings = Container.Resolve<INCheckSettings>().Settings;
            if (settings.RegistrationInfo == null) return;
            logger.Info("Sync Device Changes");
            try
            {
                logger.Info("Saving service info");
                //update serviceinfo
                if (pResp.ReturnValue.ServiceInfo != null)               
                {
                    // The new service info replaces the stored one and is saved right away, so the
                    // service-type check below and the version check see the latest server values.
                    settings.RegistrationInfo.ServiceInfo = pResp.ReturnValue.ServiceInfo;
                    Container.Resolve<INCheckSettings>().Settings = settings;
                }
                if (settings.RegistrationInfo.ServiceInfo.ServiceType != ServiceType.OnPremises)
                {
                    logger.Info("Checking version compatibility");
                    DoCheckVersionCompatibility();
                }
                logger.Info("Syncing service settings");
                
                // The restrict-checkin flag is read before the settings sync so it can be compared
                // with the value read after it; a difference means the server changed it in this
                // pass.
                bool restrictCheckin = DeviceSettingsUtils.GetValueAndCovertFor<bool>
                            (ServiceSettingKey.DeviceAccessEnableRestrictCheckin);
                // Settings are synced before the offline flag is read, so localChanges reflects
                // the server's current configuration.
                SyncServiceSettings(pResp.ReturnValue.DeviceUpdates);
                bool localChanges = DeviceSettingsUtils.GetValueAndCovertFor<bool>
                            (ServiceSettingKey.OfflineEnableSyncClientDeviceState);

                //if license is free we are in lite version do not need to sync
                if (!licensingService.IsFree())
                {
                    // Heartbeats are pushed when offline sync is enabled now, and also once more
                    // when it was enabled in the previous pass and has just been turned off.
                    logger.Info("Syncing local device changes");
                    if (localChanges)
                    {
                        SyncLocalDeviceChanges();                       
                    }
                    else if (_offlineLocallyEnabled)
                    {
                        //this will force pushdeviceupdate 
                        //if previously offline was locally enabled and offline is disabled 
                        //meaning one last push device update
                        SyncLocalDeviceChanges(); 
                    }

                    bool restrictCheckpointNew = DeviceSettingsUtils.GetValueAndCovertFor<bool>
                            (ServiceSettingKey.DeviceAccessEnableRestrictCheckin);
                    LicenseConfig licenseConfig = LicenseConfig.ReadConfig(clientInfo.Application);
                    // Only the first LICENSE entry of the device updates is used; with no updates
                    // list, dUpd is null.
                    DeviceUpdate dUpd = pResp.ReturnValue.DeviceUpdates?.Where(x => x.deviceUpdateKey == DeviceUpdateKey.LICENSE)?.FirstOrDefault();
                    // This evaluates as (a newer LICENSE update than the stored one) OR (the
                    // restrict-checkin flag changed across the settings sync), so a flag change
                    // alone also sets it.
                    bool dbNeedsUpdate = dUpd != null && (DateTime.Compare(dUpd.lastUpdate, settings.OfflineSyncStatus.LastUpdatedTimeServerAssignedLicense) > 0)|| !(restrictCheckin == restrictCheckpointNew);
                    bool haveOfflineLogs = licenseConfig.LicenseStatusLogs != null && licenseConfig.LicenseStatusLogs.Count > 0;
                    // Turning restrict-checkin on while the local license is still a trial also
                    // triggers a license request.
                    bool licenseModeChanged = restrictCheckpointNew && licenseConfig.LicenseMode == LicenseActivatioMode.TRIAL;
                    bool requestLicense = dbNeedsUpdate || licenseModeChanged;
                    // Pending offline license logs are sent even when no new license is needed;
                    // requestLicense tells the server whether to return one.
                    if (requestLicense || haveOfflineLogs)
                    {
                        UpdateLicense(dUpd, requestLicense);
                    }
                }

                logger.Info("Syncing peripheral changes from server to client");              
                //update device settings
                ObsoleteMethod800(pResp.ReturnValue.DeviceUpdates);
                //after successfull update from server to client 
                //update the restrictedlocation information for the client
                logger.Info("Syncing location restriction changes");
                SyncLocationRestrictions(pResp.ReturnValue.DeviceUpdates);
                
                // The sync interval is reset to 2 on every pass that gets this far and subscribers
                // are notified through OnSyncIntervalChanged.
                _syncInterval = 2;
                OnSyncIntervalChanged(_syncInterval);

                if (localChanges)
                {
                    logger.Info("Offline enabled");
                }
                else
                {
                    logger.Info("Offline disabled");
                }

                if (!licensingService.IsFree())
                { 
                    // The client-to-server and server-to-client steps run when offline sync is
                    // enabled now or was enabled in the previous pass.
                    if (localChanges || _offlineLocallyEnabled)
                    {
                        // A pending sync request or a timeout ends the pass early; the return
                        // skips updating _offlineLocallyEnabled, the user-count event and the
                        // final log line.
                        if (IsSyncRequestPending || isSyncTimeout)
                        {
                            logger.Info("returning due to pending sync or sync time out");
                            return;
                        }
                        logger.Info("Started Syncing client to server");
                        //sync new scans from offline database to the server                       
                        ObsoleteMethod46(syncOption);
                        logger.Info("Finished Syncing client to server");
                        if (IsSyncRequestPending || isSyncTimeout)
                        {
                            logger.Info("returning due to pending sync or sync time out");
                            return;
                        }

                        logger.Info("Started Syncing server to client");
                        SyncRemoteChanges(pResp.ReturnValue.DeviceUpdates, syncOption);//after sync new scans
                        logger.Info("Finished Syncing server to client");
                    }
                    else if (string.Compare(clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.STANDARD)) == 0)
                    {
                        logger.Info("Started Syncing server to client");
                        SyncRemoteChanges(pResp.ReturnValue.DeviceUpdates, syncOption);//after sync new scans
                        logger.Info("Finished Syncing server to client");
                    }
                    UserCount();
                    // The user count is published only if offline sync was enabled in the previous
                    // pass, because _offlineLocallyEnabled is updated on the next line; otherwise
                    // null is published.
                    eventAggregator.GetEvent<SyncedUserCountChangeEvent>().Publish(_offlineLocallyEnabled ? UserCount() : null);
                    // Remembering this pass's offline flag is what lets the next pass detect that
                    // offline sync was just turned off.
                    _offlineLocallyEnabled = localChanges;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            logger.Info("Finished Sync Device Changes");
        }
        
        /// <summary>
        /// Counts the People rows in the current local database. It returns null when the device is
        /// not registered or when opening or querying the database fails.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private long? UserCount()
        {
            Settings settings = Container.Resolve<INCheckSettings>().Settings;
            if (settings.RegistrationInfo == null) { return null; }
            long? userCount = null;
            try
            {
                using (var locDbCtx = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings), clientInfo.Application))
                {
                    userCount = locDbCtx.People.Count();
                }
            }
            catch (Exception e1)
            {
                logger.Error("Failed to get user count");
                logger.Error(e1);
            }
            return userCount;
        }
        
        /// <summary>
        /// Refreshes the restricted-location list from the server when the device updates carry a
        /// RESTRICTED_LOCATIONS entry newer than the last one applied. A null update list or no
        /// such entry leaves everything unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SyncLocationRestrictions(List<DeviceUpdate> remoteDeviceUpdate)
        {
            var settings = Container.Resolve<INCheckSettings>().Settings;
            var webService = Container.Resolve<INCheckService>("NCheckRemoteService");
            if (webService == null || settings.RegistrationInfo == null) { return; }
            DeviceUpdate dUpd = remoteDeviceUpdate != null ? remoteDeviceUpdate.Where(x => x.deviceUpdateKey == DeviceUpdateKey.RESTRICTED_LOCATIONS)?.FirstOrDefault() : null;

            // Only an entry strictly newer than the stored timestamp triggers a fetch, so the same
            // update is applied once.
            if ((dUpd != null) && (DateTime.Compare(dUpd.lastUpdate, settings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabaseLocationRestrictions) > 0))
            {
                //get the location restrictions from the server
                var response = webService.GetLocationRestrictions();
                if (response != null && response.StatusCode == NCheckResponseStatus.SUCCESS && response.ReturnValue != null)
                {
                    settings = Container.Resolve<INCheckSettings>().Settings;
                    settings = Container.Resolve<INCheckSettings>().Settings;
                    // The list is set on the settings object before the database write, but the
                    // settings are saved only if that write succeeds.
                    settings.RegistrationInfo.RestrictedLocations = response.ReturnValue;
                    if (UpdateLocationRestrictions(response.ReturnValue))
                    {
                        // The timestamp advances only after the local database holds the new list,
                        // so a failed write is retried on the next sync.
                        settings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabaseLocationRestrictions = dUpd.lastUpdate;
                        Container.Resolve<INCheckSettings>().Settings = settings;
                    }
                }
                else
                {
                    logger.Error("Get location restrictions failed");
                    if (response != null) { logger.Error(response.StatusCode.ToString()); }
                }
            }
        }
        
        /// <summary>
        /// Replaces the restricted locations that are not linked to a person with the given list,
        /// inside one transaction. It returns true on success and false when the device is not
        /// registered or anything fails.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool UpdateLocationRestrictions(List<RestrictedLocation> restrictedLocations)
        {
            var settings = Container.Resolve<INCheckSettings>().Settings;
            if (settings.RegistrationInfo == null) { return false; }
            bool ret = true;
            try
            {
                using (var locDbCtx = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings), clientInfo.Application))
                {
                    using (var dbTransaction = locDbCtx.Database.BeginTransaction())
                    {
                        try
                        {
                            //drop all RestrictedLocations 
                            var deleteRestrictedLocs = locDbCtx.RestrictedLocation.Where(x => x.Person == null).ToList();
                            // Rows tied to a person are kept; only the shared, customer-level
                            // restrictions are replaced.
                            locDbCtx.RestrictedLocation.RemoveRange(deleteRestrictedLocs);
                            locDbCtx.SaveChanges();

                            //there should be one on the client db
                            long customerID = 1;
                            // The CustomerID falls back to 1 when the local database has no
                            // Customer row.
                            Customer cust = locDbCtx.Customers.FirstOrDefault();
                            if (cust != null) { customerID = cust.CustomerID; }
                            
                            // A null list throws here and takes the catch path, so the deleted
                            // rows come back on rollback.
                            foreach (RestrictedLocation restrictedLoc in restrictedLocations)
                            {
                                locDbCtx.Add(new RestrictedLocation
                                {
                                    Address = restrictedLoc.Address,
                                    AllowBypass = restrictedLoc.AllowBypass,
                                    CreatedAt = restrictedLoc.CreatedAt,
                                    CustomerID = customerID,
                                    Description = restrictedLoc.Description,
                                    Latitude = restrictedLoc.Latitude,
                                    Longitude = restrictedLoc.Longitude,
                                    ModifiedAt = restrictedLoc.ModifiedAt,
                                    Name = restrictedLoc.Name,
                                    Radius = restrictedLoc.Radius
                                });
                                // Each row is saved as it is added, but none of it is permanent
                                // until Commit; a failure on any row rolls back the delete as
                                // well.
                                locDbCtx.SaveChanges();
                            }
                            dbTransaction.Commit();
                        }
                        catch (Exception e2)
                        {
                            ret = false;
                            logger.Error(e2);
                            logger.Error("Failed to update location restrictions");
                            dbTransaction.Rollback();
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                // This outer handler covers failures to open the database or start the
                // transaction, where there is nothing to roll back.
                ret = false;
                logger.Error(e1);
            }
            return ret;
        }
        
        /// <summary>
        /// Inserts or updates a user group matched by GroupCode, copying the server fields onto the
        /// tracked entity. The caller must call SaveChanges on db; a null grp returns null and
        /// changes nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private UserGroup InsertUserGroupClient(LocalDbContext db, UserGroup grp)
        {
            UserGroup grpToUpd = null;
            if (grp != null)
            {                
                grpToUpd = db.UserGroups.Where(x => x.GroupCode == grp.GroupCode).FirstOrDefault();
                // At least one Customer row is required: with none, reading CustomerID from the
                // null result throws.
                long customerID = db.Customers.FirstOrDefault().CustomerID;
                if (grpToUpd == null)
                {
                    grpToUpd = db.UserGroups.Add(new UserGroup()).Entity;
                }
                grpToUpd.CustomerID = customerID;
                grpToUpd.GroupCode = grp.GroupCode;
                grpToUpd.Description = grp.Description;
                grpToUpd.DeletedDate = grp.DeletedDate;
                grpToUpd.CreatedAt = grp.CreatedAt;
                grpToUpd.ModifiedAt = grp.ModifiedAt;
            }
            return grpToUpd;
        }

        /// <summary>
        /// Inserts or updates a person matched by EmployeeCode, copying the server fields onto the
        /// tracked entity. Like the group helper, it needs a Customer row, leaves saving to the
        /// caller and returns null for a null person.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Person InsertPersonClient(LocalDbContext db, Person person)
        {          
            if (person != null)
            {
                Person personToUpd = db.People.Where(x => x.EmployeeCode == person.EmployeeCode).FirstOrDefault();
                long customerID = db.Customers.FirstOrDefault().CustomerID;
                if (personToUpd == null)
                {
                    personToUpd = db.People.Add(new Person()).Entity;
                }
                personToUpd.CustomerID = customerID;
                personToUpd.FirstName = person.FirstName;
                personToUpd.LastName = person.LastName;
                personToUpd.EMail = person.EMail;
                personToUpd.Blocked = person.Blocked;
                personToUpd.CreatedAt = person.CreatedAt;
                personToUpd.ModifiedAt = person.ModifiedAt;
                personToUpd.EmployeeCode = person.EmployeeCode;
                personToUpd.Telephone = person.Telephone;
                personToUpd.Address1 = person.Address1;
                personToUpd.Address2 = person.Address2;
                personToUpd.City = person.City;
                personToUpd.Country = person.Country;
                personToUpd.State = person.State;
                personToUpd.ZipCode = person.ZipCode;
                personToUpd.SystemId = person.SystemId;
                personToUpd.IsDeleted = person.IsDeleted;
                personToUpd.thumbnail = person.thumbnail;
                personToUpd.CustomerID = customerID;
                personToUpd.RFIDCode = person.RFIDCode;
                personToUpd.Barcode = person.Barcode;
                return personToUpd;
            }
            return null;
        }

        /// <summary>
        /// Inserts or updates a physical location matched by LocationCode. Unlike the person and
        /// group helpers, it sets no CustomerID; the caller still owns SaveChanges.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private PhysicalLocation InsertPhysicalLocationClient(LocalDbContext db, PhysicalLocation loc)
        {
            PhysicalLocation locToUpdate = null;
            if (loc != null)
            {
                locToUpdate = db.PhysicalLocations.FirstOrDefault(x => x.LocationCode.Equals(loc.LocationCode));
                if (locToUpdate == null)
                {
                    locToUpdate = db.Add(new PhysicalLocation()).Entity;
                }
                locToUpdate.LocationCode = loc.LocationCode;
                locToUpdate.Description = loc.Description;
                locToUpdate.Latitude = loc.Latitude;
                locToUpdate.Longitude = loc.Longitude;
            }
            return locToUpdate;
        }

        /// <summary>
        /// Pushes the latest heartbeat to the server when it started after the last heartbeat
        /// already sent, and then records its start time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SyncLocalDeviceChanges()
        {
            var settings = Container.Resolve<INCheckSettings>().Settings;
            var webService = Container.Resolve<INCheckService>("NCheckRemoteService");
            if (webService == null || settings.RegistrationInfo == null) { return; }
            // The comparison against the stored time makes sure a heartbeat is sent once; calling
            // this again without a newer startTileForHeartbeat does nothing.
            if (DateTime.Compare(startTileForHeartbeat, settings.OfflineSyncStatus.DeviceLastUpdatedTimeOfflineDatabaseToServer) > 0)
            {
                webService.RegisterDevice(latestHeartbeat);
                settings.OfflineSyncStatus.DeviceLastUpdatedTimeOfflineDatabaseToServer = startTileForHeartbeat;
                Container.Resolve<INCheckSettings>().Settings = settings;
            }
        }

        /// <summary>
        /// Sends the stored license status logs, the client's license and file, and the
        /// requestLicense flag to the server. On success it drops the sent logs and, if a new
        /// license came back, stores it for offline use.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateLicense(DeviceUpdate deviceUpdate, bool requestLicense)
        {
            var settings = Container.Resolve<INCheckSettings>().Settings;
            var webService = Container.Resolve<INCheckService>("NCheckRemoteService");
            // The license config is read before the service and registration checks, so a read
            // failure happens even when the method would return early.
            LicenseConfig licenseConfig = LicenseConfig.ReadConfig(clientInfo.Application);
            if (webService == null || settings.RegistrationInfo == null) { return; }
            var licenseStatusLog = licenseConfig.LicenseStatusLogs;
            var licResponse = webService.UpdateLicense(new LicenseView()
            {
                LicenseStatus = licenseStatusLog,
                License = new LicenseContent
                {
                    ClientActivatedLicense = licenseConfig.License,
                    File = licenseConfig.File
                },
                requestLicense = requestLicense
            });
            if (licResponse != null && licResponse.StatusCode == NCheckResponseStatus.SUCCESS)
            {
                // licenseStatusLog is the same list as LicenseStatusLogs, so every entry matches
                // its own Id and the list is emptied before the config is saved.
                licenseConfig.LicenseStatusLogs?.RemoveAll(x => licenseStatusLog.Where(y => y.Id == x.Id).Any());
                licenseConfig.SaveConfig(clientInfo.Application);
                if (requestLicense)
                {
                    // A new license is stored only when one was requested and the response carries
                    // one; otherwise the stored license and timestamp stay as they are.
                    if (licResponse?.ReturnValue?.License != null)
                    {
                        settings.RegistrationInfo.OfflineNewServerLicense = licResponse.ReturnValue?.License;
                        // With no LICENSE entry, deviceUpdate is null and the timestamp is left
                        // alone, so a later LICENSE update is still seen as newer.
                        if (deviceUpdate != null) { settings.OfflineSyncStatus.LastUpdatedTimeServerAssignedLicense = deviceUpdate.lastUpdate; }                        
                        Container.Resolve<INCheckSettings>().Settings = settings;

                        // Publishing CHECK_LICENSE tells the rest of the application to check the
                        // newly stored license.
                        eventAggregator.GetEvent<NCheckStateChangedEvent>().Publish(NCheckState.CHECK_LICENSE);
                    }
                }
            }
        }

        /// <summary>
        /// Fetches service settings from the server when the device updates carry a SETTINGS entry
        /// newer than the last one applied. It then stores them, refreshes the default shift and
        /// announces the new configuration.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SyncServiceSettings(List<DeviceUpdate> remoteDeviceUpdate)
        {
            DeviceUpdate dUpd = remoteDeviceUpdate?.Where(x => x.deviceUpdateKey == DeviceUpdateKey.SETTINGS)?.FirstOrDefault();
            if (dUpd != null)
            {
                var settings = Container.Resolve<INCheckSettings>().Settings;
                var webService = Container.Resolve<INCheckService>("NCheckRemoteService");
                if (webService == null || settings.RegistrationInfo == null) { return; }
      
                if (DateTime.Compare(dUpd.lastUpdate, settings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabaseSettings) > 0)
                {
                    //get the settings from the server
                    var serviceResponse = webService.GetSettings();
                    if (serviceResponse != null && serviceResponse.StatusCode == NCheckResponseStatus.SUCCESS && serviceResponse.ReturnValue != null)
                    {
                        ObsoleteMethod400(serviceResponse.ReturnValue);
                        // The timestamp is advanced and saved only after a successful response; a
                        // failed fetch leaves it so the next sync tries again.
                        settings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabaseSettings = dUpd.lastUpdate;
                        Container.Resolve<INCheckSettings>().Settings = settings;                        
                        
                        //update device settings
                        settings.RegistrationInfo.ServiceSettings = serviceResponse.ReturnValue;
                        UpdateDeviceSettingsFromServiceSettings(serviceResponse.ReturnValue);
                        Container.Resolve<INCheckSettings>().Settings = settings;
                        _ = Container.Resolve<INCheckSettings>().Settings;

                        // The payload carries the whole settings response under
                        // LOAD_DEVICE_CONFIGURATIONS so subscribers can reload device
                        // configuration from it.
                        NCheckDataServicePayload payload = new NCheckDataServicePayload 
                        {Operation=NCheckOperation.LOAD_DEVICE_CONFIGURATIONS,Response = serviceResponse };
                        eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                    }
                    else
                    {
                        //error
                        logger.Error("Get settings failed");
                        if (serviceResponse != null) { logger.Error(serviceResponse.StatusCode.ToString()); }
                    }
                }
            }
        }

        #endregion
    }
}
