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
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ObsoleteMethod800(List<DeviceUpdate> rosterAndDevice )
        {
            var deviceUpdate = rosterAndDevice?.Where(x => x.deviceUpdate).FirstOrDefault();

            if (deviceUpdate != null)
            {
                var settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
                var _remoteService = ContainerLocator.Container.Resolve<INCheckService>(NCheckServiceFlag.NCheckRemoteService);

                if (_remoteService == null || settings.RegistrationInfo == null)
                {
                    return;
                }

                if (DateTime.Compare(deviceUpdate.lastUpdate, settings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabaseDevice) != 0)
                {
                    var syncDevice = _remoteService.GetDevice();

                    if (syncDevice != null && syncDevice.StatusCode == NCheckResponseStatus.SUCCESS && syncDevice.ReturnValue != null)
                    {
                        using (var _dbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, settings), _clientInfo.Application))
                        {
                            using (var transaction = _dbContext.Database.BeginTransaction())
                            {
                                try
                                {
                                    if (syncDevice.StatusCode == NCheckResponseStatus.SUCCESS && syncDevice.ReturnValue != null)
                                    {
                                        var deviceEntry = syncDevice.ReturnValue;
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
                                            databaseDevice.Location = CreateOrUpdateLocation(_dbContext, deviceEntry.Location);
                                        }

                                        if (deviceEntry.UserGroup != null)
                                        {
                                            databaseDevice.UserGroup = CreateOrUpdateUserGroup(_dbContext, deviceEntry.UserGroup);
                                        }

                                        if (deviceEntry.Person != null)
                                        {
                                            databaseDevice.Person = CreateOrUpdatePerson(_dbContext, deviceEntry.Person);
                                        }

                                        _dbContext.SaveChanges();
                                    }

                                    transaction.Commit();
                                }
                                catch (Exception e)
                                {
                                    _logger.Error("Offline update rosters failed");
                                    _logger.Error(e);
                                
                                    transaction.Rollback();
                                }
                            }
                        }

                        if (UpdateDeviceConfigurationSettings(syncDevice.ReturnValue?.Peripherals, syncDevice.ReturnValue?.DefaultConfiguration))
                        {
                            settings.OfflineSyncStatus.LastUpdatedTimeOfflineDatabaseDevice = deviceUpdate.lastUpdate;
                            ContainerLocator.Container.Resolve<INCheckSettings>().Settings = settings;
                        }

                        settings.RegistrationInfo.DeviceInfo = syncDevice.ReturnValue;
                        ContainerLocator.Container.Resolve<INCheckSettings>().Settings = settings;

                        var devicePayload = new NCheckDataServicePayload()
                        {
                            Operation =NCheckOperation.GET_DEVICE,
                            Response = syncDevice
                        };

                        _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(devicePayload);
                    }
                    else
                    {
                        _logger.Error("Get device failed");
                        if (syncDevice != null)
                        {
                            _logger.Error(syncDevice.StatusCode.ToString());
                        }
                    }
                }
            }
        }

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
                using (var _dbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, settings), _clientInfo.Application))
                {
                    using (var transaction = _dbContext.Database.BeginTransaction())
                    {
                        try
                        {
                            var localDeviceConfiguration = _dbContext.ServiceSettings.ToList();

                            foreach (var deviceConfig in serviceSettings)
                            {
                                var existingConfiguration = localDeviceConfiguration.Where(x => x.Key == deviceConfig.Key).FirstOrDefault();

                                if (existingConfiguration != null)
                                {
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

                                _dbContext.SaveChanges();
                            }

                            transaction.Commit();
                        }
                        catch (Exception e)
                        {
                            ret = false;
                            _logger.Error(e);
                            _logger.Error("Failed to update device configurations");
                        
                            transaction.Rollback();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ret = false;
                _logger.Error(e);
            }

            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ObsoleteMethod46(SyncOption syncOption)
        {
            if (syncOption.HasFlag(SyncOption.UploadOnly) || syncOption.HasFlag(SyncOption.SimpleSync))
            {
                if (_syncingInProgress || _syncTimeOutPending)
                {
                    _logger.Info("returning due to pending sync or sync time out");
                    return;
                }

                const int step = 16;
                PublishSyncPercentage(_syncPercentage);
                UploadOfflineCheckinCheckOut();

                if (_syncingInProgress || _syncTimeOutPending)
                {
                    _logger.Info("returning due to pending sync or sync time out");
                    return;
                }

                _syncPercentage = _syncPercentage + step;
                PublishSyncPercentage(_syncPercentage);
                UploadOfflineEnrollment();

                if (_syncingInProgress || _syncTimeOutPending)
                {
                    _logger.Info("returning due to pending sync or sync time out");
                    return;
                }

                _syncPercentage = _syncPercentage + step;
                PublishSyncPercentage(_syncPercentage);

                if (string.Compare(_clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.STANDARD)) == 0)
                {
                    this.DownloadEventLogsForBridge();
                    
                }
                else
                {
                    UploadUnIdentifiedEventLog();
                }

                _syncPercentage = 50;
                PublishSyncPercentage(_syncPercentage);

                if (_syncingInProgress|| _syncTimeOutPending)
                {
                    _logger.Info("returning due to pending sync or sync time out");
                    return;
                }


                if (string.Compare(_clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.STANDARD)) == 0)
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

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UploadUnIdentifiedEventLogForBridge()
        {
            var settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            var _remoteService = ContainerLocator.Container.Resolve<INCheckService>(NCheckServiceFlag.NCheckRemoteService);

            if (_remoteService == null || settings.RegistrationInfo == null)
            {
                return;
            }

            _logger.Info("Synchronizing Unidentified Event Logs From Client To Server");
            try
            {
                List<NCheck.Core.Model.UnIdentifiedEventLog> logs = new List<NCheck.Core.Model.UnIdentifiedEventLog>();
                using (var _dbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, settings), _clientInfo.Application))
                {
                    logs.AddRange(_dbContext.UnidentifiedEventLogs.Include("Person").Include(x=>x.CloseMatchData).ThenInclude(x=>x.Person).Where(x=> x.SyncStatus == NCheck.Core.Model.SyncStatus.SUCCESS).ToList());
                }

                if (logs.Count > 0)
                {

                    foreach (var unidentifiedEventLog in logs)
                    {
                        var unidentifiedEventIdData = new List<NCheck.Core.Model.UnIdentifiedIdData>();
                        using (var _dbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, settings), _clientInfo.Application))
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

                        var registerEventData = new NCheck.Core.Model.RegisterEventData()
                        {
                            Time = unidentifiedEventLog.timeLocal, // device timestamp is local
                            TimeZone = unidentifiedEventLog.TimeZone,
                            RegisterEventIdData = new List<EventIdData>(),
                            RecordTime = DateTime.Now,
                            ErrorEventType = unidentifiedEventLog.ErrorEventType //Use the same saved value as was unidentified
                        };

                        if (unidentifiedEventLog.ErrorEventType == NCheck.Core.Model.ErrorEventType.EmployeeCodeIdentification && person != null)
                        {
                            registerEventData.EmployeeCode = person.EmployeeCode; //Exists only if the failure was due to employee code identification
                        }
                        else if (unidentifiedEventLog.ErrorEventType == NCheck.Core.Model.ErrorEventType.BridgeFacePartiallyLostWithMatchData)
                        {
                            registerEventData.MatchingDetails = new List<NCheck.Core.Model.MatchingDetails>();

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

                        if (ret.StatusCode == NCheckResponseStatus.SUCCESS)
                        {
                            _logger.Info("Synchronizing unidentified event id data From Client To Server");
                            Task.Run(() =>
                            {
                            });

                            using (var _dbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, settings), _clientInfo.Application))
                            {
                                using (var transaction = _dbContext.Database.BeginTransaction())
                                {
                                    try
                                    {
                                        var eventLog = _dbContext.UnidentifiedEventLogs.Where(x => x.UnIdentifiedEventLogID == unidentifiedEventLog.UnIdentifiedEventLogID).FirstOrDefault();
                                        if (eventLog != null)
                                        {
                                            eventLog.SyncStatus = NCheck.Core.Model.SyncStatus.PENDING;
                                        }

                                        _dbContext.SaveChanges();
                                        transaction.Commit();
                                    }
                                    catch (Exception e)
                                    {
                                        _logger.Error("Offline update unidentified event log failed");
                                        _logger.Error(e);

                                        transaction.Rollback();
                                    }
                                }
                            }
                        }
                        else
                        {
                            _logger.Error($"{ret.StatusCode}");
                        }
                    }

                }
                else
                {
                    _logger.Info("No unidentified event logs to sync to server");
                }
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
            _logger.Info("Synchronizing Unidentified Event Logs From Client To Server finished");
        }
    }
}
