#region Using Namespaces

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Runtime.CompilerServices;
using Prism.Events;
using Prism.Mvvm;
using NCheck.Core.Model;
using Prism.Regions;
using Common.UI.ViewModels;
using NCheck.Core;
using Common.UI.Domain;
using Common.UI.EventAggregators;
using NCheck.Core.Resources;
using NCheck.Core.Util;
using CyviLin.Domain;
using CyviLin.Events;
using Prism.Ioc;

using System.Timers;
using System.Linq.Expressions;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;

#endregion

namespace CyviLin.ViewModels
{
    public partial class PeripheralGroupUserControlViewModel : BindableBase
    {
        #region Private methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsDetectFacesEnabled()
        {
            var result = true;
            if (!_ncheckDataService.IsFree())
            {
                var captureIdFirst = _peripheralGroupInfo.PeripheralConfiguration.CaptureIdFirst;
                var isIdSelectionDefault = !captureIdFirst.HasValue || captureIdFirst.Value;

                switch (PeripheralGroupInfo.PeripheralConfiguration.Mode)
                {
                    case PeripheralConfigMode.SelfEnroll:
                    case PeripheralConfigMode.SelfVerify:
                        result = true;
                        break;
                    case PeripheralConfigMode.CaptureOnly:
                        result = false;
                        break;
                    default:
                        if (_registrationInfo.RegistrationInfo.DeviceInfo.Person != null)
                        {
                            result = true;
                        }
                        else
                        {
                            result = !isIdSelectionDefault;
                        }
                        break;
                }
            }
            else
            {
                result = true;
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsCaptureOnTypingEnabled()
        {
            var result = true;
            if (!_ncheckDataService.IsFree())
            {
                var captureIdFirst = _peripheralGroupInfo.PeripheralConfiguration.CaptureIdFirst;
                var isIdSelectionDefault = !captureIdFirst.HasValue || captureIdFirst.Value;
                switch (PeripheralGroupInfo.PeripheralConfiguration.Mode)
                {
                    case PeripheralConfigMode.SelfEnroll:
                        result = false;
                        break;
                    case PeripheralConfigMode.CaptureOnly:
                        result = true;
                        break;
                    case PeripheralConfigMode.SelfVerify when _registrationInfo.RegistrationInfo.DeviceInfo.Person == null:
                        result = true;
                        break;
                    default:
                        if (_registrationInfo.RegistrationInfo.DeviceInfo.Person != null)
                        {
                            result = false;
                        }
                        else
                        {
                            result = isIdSelectionDefault;
                        }
                        break;
                }
            }
            else
            {
                result = false;
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResetCaptureStatusInfoOnUpdateSettings()
        {
            UnsubscribeTimerEventAndStop();
            _peripheralGroupInfo.Results.Clear();
            _peripheralGroupInfo.IsDataReady = false;
            bool isIdRequired = false;

            if (!_ncheckDataService.IsFree())
            {
                if (PeripheralGroupInfo.PeripheralConfiguration.Mode == PeripheralConfigMode.SemiSupervised)
                {
                    isIdRequired = _registrationInfo.RegistrationInfo.DeviceInfo.Person != null;
                }
                else
                {
                    isIdRequired = true;
                }
            }
            else
            {
                isIdRequired = true;
            }

            var captureIdFirst = _peripheralGroupInfo.PeripheralConfiguration.CaptureIdFirst;
            var isIdSelectionDefault = !captureIdFirst.HasValue || captureIdFirst.Value;

            var captureAfterClickBtn = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.MANUAL_CAPTURE_START, false);
            if (!_ncheckDataService.IsFree())
            {
                if (!captureAfterClickBtn)
                {
                    var isDetectionEnabled = IsDetectFacesEnabled();
                    UpdateDetectionFlag(isDetectionEnabled);
                    var isCaptureEnabled = IsCaptureOnTypingEnabled();
                    UpdateCaptureFromKeyboardFalg(isCaptureEnabled);
                    ManualEventData = null;
                }
                else
                {
                    // Disable detection for all peripherals
                    DisableDetectionOfAllPeripherals();

                    var captueType = DeviceSettingsUtils.GetValueAndCovertFor<ManualCaptureStartTypes>(ServiceSettingKey.MANUAL_CAPTURE_START_TYPE, ManualCaptureStartTypes.Show);
                    if (captueType == ManualCaptureStartTypes.Show)
                    {
                        ManualEventData = new ManualEventData()
                        {
                            EnableCapture = false
                        };
                    }
                    else
                    {
                        ManualEventData = new ManualEventData()
                        {
                            EnableCapture = false,
                            EnableCaptureOnly = true
                        };
                    }
                }
            }
            else
            {
                var captueType = DeviceSettingsUtils.GetValueAndCovertFor<ManualCaptureStartTypes>(ServiceSettingKey.MANUAL_CAPTURE_START_TYPE, ManualCaptureStartTypes.Show);
                if (captueType == ManualCaptureStartTypes.Show)
                {
                    ManualEventData = new ManualEventData()
                    {
                        EnableCapture = false
                    };
                }
                else
                {
                    ManualEventData = null;
                }
            }

            if (isIdRequired)
            {
                if (_timerForPeripheralCaptureStatus != null)
                {
                    CaptureStatusInfo = "";
                    _timerForPeripheralCaptureStatus.Stop();
                    _timerForPeripheralCaptureStatus.Elapsed -= CaptureStatus_Elapsed;
                }
            }
            else
            {
                if (isIdSelectionDefault)
                {
                    CaptureStatusInfo = Resource.EnterEmployeeCode_Str;
                }
                else
                {
                    CaptureStatusInfo = Resource.WaitingForCaptureBiometrics_Str;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateDetectionFlag(bool isDetectionEnabled)
        {
            foreach (var peripheral in ReusableCameraCollection) // Face detection can only be enabled for the webcam
            {
                if (peripheral.EnableCameraCapture && peripheral.Peripheral.Keys.Contains(PeripheralType.FACE))
                {
                    peripheral.EnableDetectFaces = isDetectionEnabled;
                }
            }

            foreach (var peripheral in ReusableFingerCollection)
            {
                peripheral.EnableDetectFingers = isDetectionEnabled;
            }

            foreach (var peripheral in ReusableIrisCollection)
            {
                peripheral.EnableDetectIrises = isDetectionEnabled;
            }

            foreach (var externalPeripheral in ReusableExternalScannerCollection)
            {
                externalPeripheral.EnableDetectModalities = isDetectionEnabled;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateCaptureFromKeyboardFalg(bool isCaptureEnabled)
        {
            foreach (var peripheral in ReusableUserIdScannerCollection)
            {
                peripheral.EnableEnter = isCaptureEnabled;
            }

            foreach (var camera in ReusableCameraCollection)
            {
                if (camera.EnableBarcodeCapture && camera.Peripheral.Keys.Contains(PeripheralType.FACE))
                {
                    camera.EnableDetectBarcode = isCaptureEnabled;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CaptureStatus_Elapsed(object sender, ElapsedEventArgs args)
        {
            if (_peripheralGroupInfo.PeripheralConfiguration.Mode == PeripheralConfigMode.SemiSupervised)
            {
                UnsubscribeTimerEventAndStop();
                _peripheralGroupInfo.Results.Clear();
                _timerForPeripheralCaptureStatus.Stop();
                if (_peripheralGroupInfo.PeripheralConfiguration.CaptureIdFirst == null || _peripheralGroupInfo.PeripheralConfiguration.CaptureIdFirst.Value)
                {
                    CaptureStatusInfo = Resource.EnterEmployeeCode_Str;
                }
                else
                {
                    CaptureStatusInfo = Resource.WaitingForCaptureBiometrics_Str;
                }
                _timerForPeripheralCaptureStatus.Elapsed -= CaptureStatus_Elapsed;

                var captureAfterClickBtn = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.MANUAL_CAPTURE_START, false);
                if (!captureAfterClickBtn)
                {
                    var isDetectionEnabled = IsDetectFacesEnabled();
                    UpdateDetectionFlag(isDetectionEnabled);
                    var isCaptureEnabled = IsCaptureOnTypingEnabled();
                    UpdateCaptureFromKeyboardFalg(isCaptureEnabled);
                }
                else
                {
                    DisableDetectionOfAllPeripherals();
                    ManualEventData.EnableCapture = false;
                    ManualEventData.EventType = null;
                }
            }
            else
            {
                UnsubscribeTimerEventAndStop();
                _peripheralGroupInfo.Results.Clear();
                _timerForPeripheralCaptureStatus.Stop();
                _timerForPeripheralCaptureStatus.Elapsed -= CaptureStatus_Elapsed;
                CaptureStatusInfo = "";
                var isDetectionEnabled = IsDetectFacesEnabled();
                UpdateDetectionFlag(isDetectionEnabled);
                var isCaptureEnabled = IsCaptureOnTypingEnabled();
                UpdateCaptureFromKeyboardFalg(isCaptureEnabled);
                PeripheralGroupInfo.NeedVerification = false;
                PeripheralGroupInfo.SelfEnrollActivated = false;
            }
        }

        /// <summary>
        /// Publishes the first collected result to the data service to register the event
        /// </summary>
        /// <param name="args"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool DoRegisterEvent(object args)
        {
            _logger.Info("Do Register Event");
            try
            {
                if (_peripheralGroupInfo.Results != null)
                {
                    if (PeripheralGroupInfo?.ViewModelObjects is List<object> collectObjects && _peripheralGroupInfo.IsDataReady && collectObjects.Count > 0)
                    {
                        _logger.Info("Do Register Event:  data ready to register event");
                        var registerEventData = _peripheralGroupInfo.Results[0];
                        PhysicalLocation geoLocation = GeoLocationWatcher.GetPreferedDeviceLocation();
                        //Fill data.
                        registerEventData.TimeZone = (int)TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalSeconds;
                        registerEventData.Address = geoLocation.Address;
                        registerEventData.Lat = geoLocation.Latitude;
                        registerEventData.Lon = geoLocation.Longitude;
                        var loginInfo = ContainerLocator.Container.Resolve<ClientInfo>();
                        if (loginInfo?.CurrentRole != null)
                        {
                            registerEventData.Origin = EventOrigin.CheckinHistory;
                        }
                        _logger.Info("Do Register Event:  create payload for register event");
                        NCheckDataServicePayload payload = new NCheckDataServicePayload()
                        {
                            Operation = NCheckOperation.REGSITER_EVENT,
                            Request = registerEventData
                        };
                        _dicRequest.Add(payload, collectObjects[0]);
                        _logger.Info("Do Register Event:  publish payload to data service to register event");
                        _ea.GetEvent<NCheckDataServiceRequestEvent>().Publish(payload);
                    }
                    else
                    {
                        _logger.Info("Do Register Event:  data not ready to register event");
                    }
                }
                else
                {
                    _logger.Info("Do Register Event: peripheralGroupInfo.Results data null");
                }
            }
            catch (Exception ex)
            {
                _peripheralGroupInfo.IsDataReady = false;
                _logger.Error(ex);
                return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ClearDataShowingTimer_Elapsed()
        {
            _clearDataShowingTimer.Stop();
            ClearInfoData();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ClearInfoData()
        {
            EventReportViewData = null;
            VisitorFeedbackData = null;
            IsVisitorFeedbackDataHTML = false;

            _peripheralGroupInfo.IsDataReady = false;
            PeripheralGroupInfo.SelfEnrollActivated = false;
            PeripheralGroupInfo.NeedVerification = false;

            _peripheralGroupInfo.Results.Clear();

            if (ManualEventData != null)
            {
                // Disable detection for all peripherals
                DisableDetectionOfAllPeripherals();
                ManualEventData.EnableCapture = false;
            }
            
            UnsubscribeTimerEventAndStop();
            _logger.Info("Register event process finished.");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckPinChangeAfterCheckinDataClearing_Elapsed(object sender, ElapsedEventArgs e)
        {
            ClearInfoData();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StopIntervalClock(int seconds = 0)
        {
            int second = seconds;
            if (seconds <= 0)
            {
                second = DeviceSettingsUtils.GetValueAndCovertFor<int>(ServiceSettingKey.CyviLinCaptureClearDataPeriod, 5);
                if (second <= 0)
                {
                    second = 5;
                }
            }

            if (_clearDataShowingTimer != null)
            {
                try
                {
                    _clearDataShowingTimer.Stop();
                }
                catch (Exception)
                {

                }

                _clearDataShowingTimer.Interval = second * 1000;
                _clearDataShowingTimer.Start();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void LockReply_DoOnEventPublish(NCheckResponse<EventReport> eventReportRes, Peripheral peripheral, RegisterEventData req)
        {
            if (DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.ShowEventReportResultOnScreen, false) || _registrationInfo?.RegistrationInfo?.DeviceInfo?.Person != null)
            {
                if (eventReportRes.ReturnValue.VisitAppointment != null)
                {
                    SetLastVisitInfoView(eventReportRes.ReturnValue);
                }
                else
                {
                    SetEventReportData(eventReportRes.ReturnValue);
                }
            }

            System.Media.SystemSounds.Asterisk.Play();

            if (_registrationInfo.RegistrationInfo.DeviceInfo.Person != null && PersonalSummary != null)
            {
                double workedSecondsOfTheDay = 0;
                if (eventReportRes != null && eventReportRes.ReturnValue?.WorkHourSummary?.WorkedSecondsOfTheDay != null)
                {
                    workedSecondsOfTheDay = eventReportRes.ReturnValue.WorkHourSummary.WorkedSecondsOfTheDay.TotalSeconds;
                }
                PersonalSummary.UpdateLastEvent(eventReportRes.ReturnValue.EventLog, workedSecondsOfTheDay);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartCommunicationTimeout()
        {
            UpdateDetectionFlag(false);
            UpdateCaptureFromKeyboardFalg(true);

            _timerForPeripheralCaptureStatus.Elapsed += CaptureStatus_Elapsed;
            _timerForPeripheralCaptureStatus.Interval = 10000;
            CaptureStatusInfo = Resource.EnterEmployeeCode_Str;
            _timerForPeripheralCaptureStatus.Start();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void LockReply_UpdateRegisterEventStatus(NCheckResponse<EventReport> eventReportRes, Peripheral peripheral, object peripheralObject, RegisterEventData req)
        {
            _logger.Info("Update Register Event Status");

            string statusMsg = "";
            try
            {
                if (eventReportRes != null)
                {
                    EventReport report = eventReportRes.ReturnValue;
                    //Start: 30709902 D Save Image
                    var images = req.RegisterEventIdData.Where(p => p.RawData != null).ToList();
                    if (report != null)
                    {
                        if (report.EventImage == null && images.Count > 0)
                        {
                            report.EventImage = images[0].RawData;
                        }
                        if (report.EventLog != null && report.EventLog.EventLogData == null)
                        {
                            report.EventLog.EventLogData = req.RegisterEventIdData;
                        }
                        if (report.UnidentifiedEventLogView != null && report.UnidentifiedEventLogView.EventLogData == null)
                        {
                            report.UnidentifiedEventLogView.EventLogData = req.RegisterEventIdData;
                        }
                    }

                    //End: 30709902 C Save Image
                    if (eventReportRes.StatusCode == NCheckResponseStatus.TIMEOUT)
                    {
                        _logger.Info($"Update Register Event Status: {NCheckResponseStatus.TIMEOUT}");
                        statusMsg = Resource.SOCKET_TIMEOUT_Str;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.DEVICE_NOT_REGISTERED)
                    {
                        _logger.Info($"Update Register Event Status: {NCheckResponseStatus.DEVICE_NOT_REGISTERED}");
                        statusMsg = Resource.DEVICE_NOT_REGISTERED_Str;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.NETWORK_ERROR)
                    {
                        _logger.Info($"Update Register Event Status: {NCheckResponseStatus.NETWORK_ERROR}");
                        statusMsg = eventReportRes.StatusDescription;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.NETWORK_ERROR)
                    {
                        _logger.Info($"Update Register Event Status: {NCheckResponseStatus.NETWORK_ERROR}");
                        statusMsg = eventReportRes.StatusDescription;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.SUCCESS)
                    {
                        //30700473 Start Show warning message while localdb cannot be loaded
                        _ea.GetEvent<EventReportAvailableEvent>().Publish(eventReportRes.ReturnValue);
                        //30700473 End Show warning message while localdb cannot be loaded
                        _logger.Info($"Update Register Event Status: {NCheckResponseStatus.SUCCESS}");
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.USER_NOT_AVAILABLE || eventReportRes.StatusCode == NCheckResponseStatus.INVALID_IMAGE)
                    {
                        if (report != null)
                        {
                            if (_registrationInfo.RegistrationInfo.ServiceInfo.ServiceType != ServiceType.Cloud)
                            {
                                if (report.UnidentifiedEventLogView != null && (report.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.NotEnrolledUser || report.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.UserMatchedType))
                                {
                                    _ea.GetEvent<EventReportAvailableEvent>().Publish(report);
                                }
                            }
                            if (report != null && report.UnidentifiedEventLogView != null && report.UnidentifiedEventLogView.CloseMatches != null)
                            {
                                foreach (var match in report.UnidentifiedEventLogView.CloseMatches)
                                {
                                    if (match.Person != null)
                                        _logger.Info($"Person id:{match.Person.PersonID} match with score of:{match.Score}");
                                }
                            }
                        }

                        _logger.Info($"Update Register Event Status: {eventReportRes.StatusCode}");
                        statusMsg = Resource.UserNotFound_Str;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.LOCATION_RESTRICTED)
                    {
                        _logger.Info($"Update Register Event Status: {NCheckResponseStatus.LOCATION_RESTRICTED}");
                        statusMsg = Resource.LOCATION_RESTRICTED_Str;
                        var perpheralBase = peripheralObject as PeripheralBase;
                        DetectAction(perpheralBase, req);
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.LOCATION_RESTRICTED)
                    {
                        _logger.Info($"Update Register Event Status: {NCheckResponseStatus.LOCATION_RESTRICTED}");
                        statusMsg = Resource.LOCATION_RESTRICTED_Str;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.CUSTOMER_BLOCKED)
                    {
                        _logger.Info($"Update Register Event Status: {NCheckResponseStatus.CUSTOMER_BLOCKED}");
                        statusMsg = Resource.CUSTOMER_BLOCKED_Str;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.EVENT_CHECKED)
                    {
                        if (report != null && _registrationInfo.RegistrationInfo.ServiceInfo.ServiceType != ServiceType.Cloud && report.UnidentifiedEventLogView != null && eventReportRes.ReturnValue.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.WorkTimeRestricted)
                        {
                            _ea.GetEvent<EventReportAvailableEvent>().Publish(report);
                        }
                        _logger.Info($"Update Register Event Status: {NCheckResponseStatus.EVENT_CHECKED}");
                        statusMsg = Resource.ATTENDANCE_NOT_ALLOWED_Str;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.UNSUPPORTED_MODALITY)
                    {
                        _logger.Info($"Update Register Event Status: {NCheckResponseStatus.UNSUPPORTED_MODALITY}");
                        statusMsg = Resource.UNSUPPORTED_MODALITY_Str;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.NO_MATCH_FOUND)
                    {
                        _logger.Info($"Update Register Event Status: {NCheckResponseStatus.NO_MATCH_FOUND}");
                        if (report != null && report.UnidentifiedEventLogView != null)
                        {
                            if (report.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.FaceSpoofed)
                            {
                                statusMsg = Resource.SpoofDetected_Str;
                            }
                            else if (report.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.EvidenceExpired ||
                                report.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.PersonExpired ||
                                report.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.PersonTerminated ||
                                report.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.PersonUnassigned ||
                                report.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.FriendFraudDetected ||
                                report.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.PersonNotCurrent ||
                                report.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.PersonTemporaryLeave ||
                                report.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.PersonNoActiveProject)
                            {
                                statusMsg = Resource.FailedToIdentifyTryAgain_Str;
                            }
                            else if (report.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.FormatNotSupported)
                            {
                                statusMsg = Resource.NoFacesAvailable_Str;
                            }
                            else if (report.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.ImageQualityBad)
                            {
                                statusMsg = Resource.FailedToIdentifyTryWithDifferentLighting_Str;
                            }
                            else if (report.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.MatchingServerError)
                            {
                                statusMsg = Resource.MATCHING_SERVER_ERROR_Str;
                            }
                            else if (report.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.NoMatch)
                            {
                                statusMsg = Resource.FailedToIdentify_Str;
                            }
                        }
                        else
                        {
                            statusMsg = Resource.FailedToIdentify_Str;
                        }
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.NETWORK_ERROR)
                    {
                        _logger.Info($"Update Register Event Status: {NCheckResponseStatus.NETWORK_ERROR}");
                        statusMsg = Resource.UNKNOWN_ERROR_Str;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.DEVICE_NOT_REGISTERED)
                    {
                        _logger.Info($"Update Register Event Status: {NCheckResponseStatus.DEVICE_NOT_REGISTERED}");
                        statusMsg = Resource.DEVICE_NOT_REGISTERED_Str;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.ATTENDANCE_NOT_ALLOWED)
                    {
                        _logger.Info($"Update Register Event Status: {NCheckResponseStatus.ATTENDANCE_NOT_ALLOWED}");
                        statusMsg = Resource.INVALID_CLIENT_TIME_Str;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.NO_TEMPLATES_AVAILABLE)
                    {
                        _logger.Info($"Update Register Event Status: {NCheckResponseStatus.NO_TEMPLATES_AVAILABLE}");
                        statusMsg = Resource.NO_TEMPLATES_AVAILABLE_Str;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.TASK_RESTRICTED)
                    {
                        _logger.Info($"Update Register Event Status: {NCheckResponseStatus.TASK_RESTRICTED}");
                        statusMsg = Resource.TASK_NOT_AVAILABLE_Str;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.TASK_NOT_AVAILABLE)
                    {
                        _logger.Info($"Update Register Event Status: {NCheckResponseStatus.TASK_NOT_AVAILABLE}");
                        statusMsg = Resource.TASK_RESTRICTED_Str;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.PERIPHERAL_NOT_AVAILABLE)
                    {
                        _logger.Info($"Update Register Event Status: {NCheckResponseStatus.PERIPHERAL_NOT_AVAILABLE}");
                        statusMsg = Resource.PeripheralNotReady_Str;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.ALREADY_CHECKIN || eventReportRes.StatusCode == NCheckResponseStatus.ALREADY_CHECKOUT)
                    {
                        // 30703464 - A Local time is not aligned to Local time zone started
                        string lastEventTime = eventReportRes.ReturnValue.EventLog.EventTimeLocal.ToString("HH:mm:ss");
                        int waitPeriod = DeviceSettingsUtils.GetValueAndCovertFor<int>(ServiceSettingKey.DUPLICATE_EVENT_TIMEOUT, 3);
                        _logger.Info($"Update Register Event Status: {NCheckResponseStatus.ALREADY_CHECKIN}");
                        // 30703464 - A Local time is not aligned to Local time zone ended
                        if (lastEventTime != null)
                        {
                            statusMsg = $"Last event time {lastEventTime}\nNext event is allowed after {waitPeriod} seconds";
                        }
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.MATCHING_SERVER_ERROR)
                    {
                        _logger.Info($"Update Register Event Status: {NCheckResponseStatus.MATCHING_SERVER_ERROR}");
                        statusMsg = Resource.MATCHING_SERVER_ERROR_Str;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.IS_ON_RESTRICTED_LEAVE)
                    {
                        _logger.Info($"Update Register Event Status: {NCheckResponseStatus.IS_ON_RESTRICTED_LEAVE}");
                        statusMsg = Resource.UserNotAllowedToCheckinWhileOnRestrictedLeave_Str;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.LOCATION_RESTRICTED)
                    {
                        _logger.Info($"Update Register Event Status: {NCheckResponseStatus.LOCATION_RESTRICTED}");
                        statusMsg = Resource.SpoofDetected_Str;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.NO_VALID_VISIT_FOUND)
                    {
                        _logger.Info($"Update Register Event Status: {NCheckResponseStatus.NO_VALID_VISIT_FOUND}");
                        statusMsg = Resource.NoValidVisitFound_Str;
                    }
                    else
                    {
                        _logger.Info($"Update Register Event Status: Error");
                        statusMsg = Resource.ServiceReportedError_Str;
                    }
                }
                else
                {
                    _logger.Error("Update Register Event Status: Return value null");
                }
                RegisterCallback(peripheralObject, statusMsg);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        // 30709902 D Save Image
        [MethodImpl(MethodImplOptions.NoInlining)]
        void LockReply_FetchEventImage(NCheckResponse<EventReport> eventReportRes, Peripheral peripheral, RegisterEventData req)
        {
            int idReference = 1;
            foreach (EventIdData image in req.RegisterEventIdData)
            {
                Dictionary<string, object> param = new Dictionary<string, object>();
                param.Add("eventImage", image);
                param.Add("peripheral", image.Peripheral);
                param.Add("eventIdReference", idReference++);
                NCheckDataServicePayload payload = new NCheckDataServicePayload()
                {
                    ParameterMap = param,
                    Operation = NCheckOperation.GET_AUTHDATA_IMAGE,
                    Request = eventReportRes.ReturnValue,
                };
                _dicInnerRequest.Add(payload);
                _ea.GetEvent<NCheckDataServiceRequestEvent>().Publish(payload);
            }
        }
        #endregion
    }
}
