/*
 * Decides, from the license, the configured peripheral mode and the device's assigned person,
 * whether biometric detection and typed or barcode ID entry are on. It pushes those flags onto the
 * reusable peripheral collections and drives the status prompt and its timers. DoRegisterEvent
 * publishes the first collected result as a data-service request, and the LockReply handlers turn
 * the reply into an on-screen report, a sound, a status message and per-image update requests.
 * Shared state includes the group's Results and IsDataReady, ManualEventData, CaptureStatusInfo,
 * _timerForPeripheralCaptureStatus and reCaptureTimer, which StopIntervalClock restarts.
 */
#region Using Namespaces

using URLUtils = NCheck.Core.Util.URLUtils;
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

        /// <summary>
        /// Returns whether biometric detection should be on. A free license turns it on outright.
        /// Otherwise IDENTIFICATION and BIOMETRIC_OR_ID turn it on and NONE turns it off. Any other
        /// mode turns it on when the device has a person assigned, or else only when CaptureIdFirst
        /// is explicitly false. Example: VERIFICATION with no person and CaptureIdFirst null gives
        /// false, since the ID is expected first; the same case with CaptureIdFirst false gives
        /// true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsDetectFacesEnabled()
        {
            var result = true;
            if (!_licensingService.IsFree())
            {
                var captureIdFirst = _peripheralGroupInfo.PeripheralConfiguration.CaptureIdFirst;
                // A missing CaptureIdFirst counts as ID-first, so only an explicit false selects
                // biometrics first.
                var isIdSelectionDefault = !captureIdFirst.HasValue || captureIdFirst.Value;

                switch (PeripheralGroupInfo.PeripheralConfiguration.Mode)
                {
                    case PeripheralConfigMode.IDENTIFICATION:
                    case PeripheralConfigMode.BIOMETRIC_OR_ID:
                        result = true;
                        break;
                    case PeripheralConfigMode.NONE:
                        result = false;
                        break;
                    // Reached by VERIFICATION and by any mode not listed above.
                    default:
                        if (_settings.RegistrationInfo.DeviceInfo.Person != null)
                        {
                            result = true;
                        }
                        else
                        {
                            // With no person, this branch gives the inverse of the default branch
                            // in IsCaptureOnTypingEnabled, so only one of biometric detection and
                            // typed ID entry is switched on.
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

        /// <summary>
        /// Returns whether typed ID entry and barcode capture should be on, largely the counterpart
        /// of IsDetectFacesEnabled. A free license, IDENTIFICATION, or any other mode with a person
        /// assigned turns it off. NONE turns it on, and so does BIOMETRIC_OR_ID with no person. The
        /// remaining cases turn it on exactly when the ID is captured first. Example: VERIFICATION
        /// with no person and CaptureIdFirst null yields true here, while detection yields false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsCaptureOnTypingEnabled()
        {
            var result = true;
            if (!_licensingService.IsFree())
            {
                var captureIdFirst = _peripheralGroupInfo.PeripheralConfiguration.CaptureIdFirst;
                var isIdSelectionDefault = !captureIdFirst.HasValue || captureIdFirst.Value;
                switch (PeripheralGroupInfo.PeripheralConfiguration.Mode)
                {
                    case PeripheralConfigMode.IDENTIFICATION:
                        result = false;
                        break;
                    case PeripheralConfigMode.NONE:
                        result = true;
                        break;
                    // The when guard sends BIOMETRIC_OR_ID with a person into default, where the
                    // person check returns false.
                    case PeripheralConfigMode.BIOMETRIC_OR_ID when _settings.RegistrationInfo.DeviceInfo.Person == null:
                        result = true;
                        break;
                    default:
                        if (_settings.RegistrationInfo.DeviceInfo.Person != null)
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

        /// <summary>
        /// Returns capture state to idle after a settings change. It stops the status timer, clears
        /// collected results and marks the data not ready. It then works out whether an ID is
        /// required, recomputes which inputs are enabled and what ManualEventData holds, and
        /// finally sets or clears the status prompt.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResetCaptureStatusInfoOnUpdateSettings()
        {
            UnsubscribeTimerEventAndStop();
            _peripheralGroupInfo.Results.Clear();
            _peripheralGroupInfo.IsDataReady = false;
            // An ID counts as not required only for a licensed VERIFICATION device with no person
            // assigned; that is the one case that gets a waiting prompt at the end.
            bool isIdRequired = false;

            if (!_licensingService.IsFree())
            {
                if (PeripheralGroupInfo.PeripheralConfiguration.Mode == PeripheralConfigMode.VERIFICATION)
                {
                    isIdRequired = _settings.RegistrationInfo.DeviceInfo.Person != null;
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

            // MANUAL_CAPTURE_START reads as false when unset. When it is true, detection is
            // switched off on every peripheral and ManualEventData is created with capture
            // disabled.
            var captureAfterClickBtn = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.MANUAL_CAPTURE_START, false);
            if (!_licensingService.IsFree())
            {
                if (!captureAfterClickBtn)
                {
                    var isDetectionEnabled = IsDetectFacesEnabled();
                    UpdateDetectionFlag(isDetectionEnabled);
                    var isCaptureEnabled = IsCaptureOnTypingEnabled();
                    UpdateCaptureFromKeyboardFalg(isCaptureEnabled);
                    // Null ManualEventData marks automatic mode; ClearInfoData tests it for null
                    // to tell the modes apart.
                    ManualEventData = null;
                }
                else
                {
                    // Disable detection for all peripherals
                    DisableDetectionOfAllPeripherals();

                    // The start type defaults to CHECK_IN_CHECKOUT_SELECTION; any other type
                    // additionally sets EnableCaptureOnly.
                    var captueType = DeviceSettingsUtils.GetValueAndCovertFor<ManualCaptureStartTypes>(ServiceSettingKey.MANUAL_CAPTURE_START_TYPE, ManualCaptureStartTypes.CHECK_IN_CHECKOUT_SELECTION);
                    if (captueType == ManualCaptureStartTypes.CHECK_IN_CHECKOUT_SELECTION)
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
                // On a free license the peripheral flags are left as they are. Only
                // ManualEventData is set here, and it stays null for start types other than the
                // selection type.
                var captueType = DeviceSettingsUtils.GetValueAndCovertFor<ManualCaptureStartTypes>(ServiceSettingKey.MANUAL_CAPTURE_START_TYPE, ManualCaptureStartTypes.CHECK_IN_CHECKOUT_SELECTION);
                if (captueType == ManualCaptureStartTypes.CHECK_IN_CHECKOUT_SELECTION)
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
                // The timer is stopped and its handler detached because StartCommunicationTimeout
                // attaches CaptureStatus_Elapsed with +=. Removing a handler that is not attached
                // has no effect, so repeating this changes nothing.
                if (_timerForPeripheralCaptureStatus != null)
                {
                    CaptureStatusInfo = "";
                    _timerForPeripheralCaptureStatus.Stop();
                    _timerForPeripheralCaptureStatus.Elapsed -= CaptureStatus_Elapsed;
                }
            }
            else
            {
                // Prompts for the employee code when the ID comes first, otherwise for biometrics.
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

        /// <summary>
        /// Sets the detection flag on every reusable finger, iris and external-scanner peripheral.
        /// A camera gets the flag only when camera capture is on and it serves the FACE type; other
        /// cameras keep their current flag.
        /// </summary>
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

        /// <summary>
        /// Sets EnableEnter on every user-ID scanner. EnableDetectBarcode is set only on cameras
        /// that have barcode capture on and serve the FACE type.
        /// </summary>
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

        /// <summary>
        /// Handler for _timerForPeripheralCaptureStatus once its interval runs out. It stops and
        /// detaches itself, clears collected results and restores the mode-dependent input flags.
        /// In VERIFICATION it also puts back the ID-first or biometrics-first prompt; in other
        /// modes it blanks the prompt.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CaptureStatus_Elapsed(object sender, ElapsedEventArgs args)
        {
            if (_peripheralGroupInfo.PeripheralConfiguration.Mode == PeripheralConfigMode.VERIFICATION)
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
                // Detaching leaves the timer without this handler, so the next
                // StartCommunicationTimeout attaches it once rather than a second time.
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
                    // In manual-start mode detection stays off, and ManualEventData is reset to no
                    // capture and no event type. This path dereferences ManualEventData, which
                    // ResetCaptureStatusInfoOnUpdateSettings creates for licensed manual mode.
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
                // Outside VERIFICATION, pending verification and self-enrolment end with the
                // timeout as well.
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
            // Returns false only when an exception is thrown, after marking the data not ready. It
            // returns true both when a request was published and when nothing was ready.
            // Publishing needs non-null Results, ViewModelObjects as a non-empty List<object>, and
            // IsDataReady set. If Results is then empty, indexing it throws and the method returns
            // false.
            logger.Info("Do Register Event");
            try
            {
                if (_peripheralGroupInfo.Results != null)
                {
                    // The pattern match fails, and nothing is sent, when ViewModelObjects is null
                    // or not a List<object>.
                    if (PeripheralGroupInfo?.ViewModelObjects is List<object> collectObjects && _peripheralGroupInfo.IsDataReady && collectObjects.Count > 0)
                    {
                        logger.Info("Do Register Event:  data ready to register event");
                        var registerEventData = _peripheralGroupInfo.Results[0];
                        PhysicalLocation geoLocation = GeoLocationWatcher.GetPreferedDeviceLocation();
                        //Fill data.
                        registerEventData.TimeZone = (int)TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalSeconds;
                        // TimeZone above holds the local UTC offset in whole seconds at this
                        // moment, for example 19800 for UTC+05:30 or -18000 for UTC-05:00. The
                        // address and coordinates come from the preferred device location.
                        registerEventData.Address = geoLocation.Address;
                        registerEventData.Lat = geoLocation.Latitude;
                        registerEventData.Lon = geoLocation.Longitude;
                        var loginInfo = ContainerLocator.Container.Resolve<ClientInfo>();
                        // A resolved ClientInfo with a current role marks the event as coming from
                        // an admin; otherwise Origin keeps whatever the result already held.
                        if (loginInfo?.CurrentRole != null)
                        {
                            registerEventData.Origin = EventOrigin.ADMIN;
                        }
                        logger.Info("Do Register Event:  create payload for register event");
                        NCheckDataServicePayload payload = new NCheckDataServicePayload()
                        {
                            Operation = NCheckOperation.REGSITER_EVENT,
                            Request = registerEventData
                        };
                        // The payload is recorded with the first view-model object before Publish,
                        // so the pairing already exists if a subscriber handles the request at
                        // once.
                        total_payload.Add(payload, collectObjects[0]);
                        logger.Info("Do Register Event:  publish payload to data service to register event");
                        _eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(payload);
                    }
                    else
                    {
                        logger.Info("Do Register Event:  data not ready to register event");
                    }
                }
                else
                {
                    logger.Info("Do Register Event: peripheralGroupInfo.Results data null");
                }
            }
            catch (Exception ex)
            {
                _peripheralGroupInfo.IsDataReady = false;
                logger.Error(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stopping reCaptureTimer first keeps it from firing again after the shown data has been
        /// cleared.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ClearDataShowingTimer_Elapsed()
        {
            reCaptureTimer.Stop();
            ClearInfoData();
        }

        /// <summary>
        /// Returns the screen and capture state to idle after an event. It drops the shown report
        /// and feedback, clears the results and the ready, self-enrol and verification flags, and
        /// stops the status timer. In manual-start mode, marked by non-null ManualEventData, it
        /// also turns detection off and disables capture, so a new event must be started again.
        /// </summary>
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
            logger.Info("Register event process finished.");
        }

        /// <summary>
        /// Does the same clearing as ClearInfoData, but reCaptureTimer is not stopped here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckPinChangeAfterCheckinDataClearing_Elapsed(object sender, ElapsedEventArgs e)
        {
            ClearInfoData();
        }

        /// <summary>
        /// Restarts reCaptureTimer so it fires after the given delay. A non-positive argument falls
        /// back to the CyviLinCaptureClearDataPeriod setting, and a non-positive setting falls back
        /// to 5 seconds. Example: seconds 0 with a setting of 8 gives an interval of 8000 ms; a
        /// setting of -2 gives 5000 ms. Nothing happens when the timer is null.
        /// </summary>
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

            if (reCaptureTimer != null)
            {
                try
                {
                    // Stop followed by Start restarts the countdown from zero. Any exception from
                    // Stop is ignored so the restart still happens.
                    reCaptureTimer.Stop();
                }
                catch (Exception)
                {

                }

                reCaptureTimer.Interval = second * 1000;
                reCaptureTimer.Start();
            }
        }

        /// <summary>
        /// Shows the returned report when ShowEventReportResultOnScreen is on or a person is
        /// assigned. A report with a visit appointment goes to OnReceivedEventReport and any other
        /// goes to SetEventReportData. It then plays the system asterisk sound and, for a
        /// person-bound device with a summary, records the last event and the day's worked time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void LockReply_DoOnEventPublish(NCheckResponse<EventReport> eventReportRes, Peripheral peripheral, RegisterEventData req)
        {
            if (DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.ShowEventReportResultOnScreen, false) || _settings?.RegistrationInfo?.DeviceInfo?.Person != null)
            {
                if (eventReportRes.ReturnValue.VisitAppointment != null)
                {
                    OnReceivedEventReport(eventReportRes.ReturnValue);
                }
                else
                {
                    SetEventReportData(eventReportRes.ReturnValue);
                }
            }

            // The sound plays whether or not the report was shown.
            System.Media.SystemSounds.Asterisk.Play();

            if (_settings.RegistrationInfo.DeviceInfo.Person != null && PersonalSummary != null)
            {
                // Worked time stays 0 when the reply carries no summary; a summary of 2 h 30 min
                // passes 9000 seconds.
                double workedSecondsOfTheDay = 0;
                if (eventReportRes != null && eventReportRes.ReturnValue?.WorkHourSummary?.WorkedSecondsOfTheDay != null)
                {
                    workedSecondsOfTheDay = eventReportRes.ReturnValue.WorkHourSummary.WorkedSecondsOfTheDay.TotalSeconds;
                }
                PersonalSummary.UpdateLastEvent(eventReportRes.ReturnValue.EventLog, workedSecondsOfTheDay);
            }
        }

        /// <summary>
        /// Switches the group to ID entry for a limited time: detection off, typed and barcode
        /// entry on, and the prompt set to the employee code. The handler is attached and the
        /// interval set before Start, so the tick after 10000 ms, that is 10 s, reaches
        /// CaptureStatus_Elapsed, which restores the mode's normal flags.
        /// </summary>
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

        /// <summary>
        /// Turns a register-event reply into a status message and passes it with the peripheral
        /// object to PeripheralSelectionDismissed. It first fills gaps in the report from the
        /// request: the first entry with raw data becomes EventImage, and the request's id data
        /// fills missing EventLogData. Some statuses also publish EventReportAvailableEvent or ask
        /// for a location bypass. A null reply is logged and dismissed with an empty message; an
        /// exception is logged and skips the dismissal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void LockReply_UpdateRegisterEventStatus(NCheckResponse<EventReport> eventReportRes, Peripheral peripheral, object peripheralObject, RegisterEventData req)
        {
            logger.Info("Update Register Event Status");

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
                        logger.Info($"Update Register Event Status: {NCheckResponseStatus.TIMEOUT}");
                        statusMsg = Resource.SOCKET_TIMEOUT_Str;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.DEVICE_NOT_REGISTERED)
                    {
                        logger.Info($"Update Register Event Status: {NCheckResponseStatus.DEVICE_NOT_REGISTERED}");
                        statusMsg = Resource.DEVICE_NOT_REGISTERED_Str;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.NETWORK_ERROR)
                    {
                        logger.Info($"Update Register Event Status: {NCheckResponseStatus.NETWORK_ERROR}");
                        statusMsg = eventReportRes.StatusDescription;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.NETWORK_ERROR)
                    {
                        logger.Info($"Update Register Event Status: {NCheckResponseStatus.NETWORK_ERROR}");
                        statusMsg = eventReportRes.StatusDescription;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.SUCCESS)
                    {
                        //30700473 Start Show warning message while localdb cannot be loaded
                        _eventAggregator.GetEvent<EventReportAvailableEvent>().Publish(eventReportRes.ReturnValue);
                        //30700473 End Show warning message while localdb cannot be loaded
                        logger.Info($"Update Register Event Status: {NCheckResponseStatus.SUCCESS}");
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.USER_NOT_AVAILABLE || eventReportRes.StatusCode == NCheckResponseStatus.INVALID_IMAGE)
                    {
                        // On a non-cloud service, reports for unidentified or close-matching
                        // events are still published. Close matches with a person are logged with
                        // the person id and score.
                        if (report != null)
                        {
                            if (_settings.RegistrationInfo.ServiceInfo.ServiceType != ServiceType.Cloud)
                            {
                                if (report.UnidentifiedEventLogView != null && (report.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.UNIDENTIFIED || report.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.CloseMatching))
                                {
                                    _eventAggregator.GetEvent<EventReportAvailableEvent>().Publish(report);
                                }
                            }
                            if (report != null && report.UnidentifiedEventLogView != null && report.UnidentifiedEventLogView.CloseMatches != null)
                            {
                                foreach (var match in report.UnidentifiedEventLogView.CloseMatches)
                                {
                                    if (match.Person != null)
                                        logger.Info($"Person id:{match.Person.PersonID} match with score of:{match.Score}");
                                }
                            }
                        }

                        logger.Info($"Update Register Event Status: {eventReportRes.StatusCode}");
                        statusMsg = Resource.UserNotFound_Str;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.LOCATION_RESTRICTED)
                    {
                        logger.Info($"Update Register Event Status: {NCheckResponseStatus.LOCATION_RESTRICTED}");
                        statusMsg = Resource.LOCATION_RESTRICTED_Str;
                        // The peripheral object goes to the bypass confirmation as a
                        // PeripheralBase, or as null if it is of another type. The message is set
                        // before the confirmation is requested.
                        var perpheralBase = peripheralObject as PeripheralBase;
                        ShowLocationBypassConfirmation(perpheralBase, req);
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.LOCATION_RESTRICTED)
                    {
                        logger.Info($"Update Register Event Status: {NCheckResponseStatus.LOCATION_RESTRICTED}");
                        statusMsg = Resource.LOCATION_RESTRICTED_Str;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.CUSTOMER_BLOCKED)
                    {
                        logger.Info($"Update Register Event Status: {NCheckResponseStatus.CUSTOMER_BLOCKED}");
                        statusMsg = Resource.CUSTOMER_BLOCKED_Str;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.EVENT_CHECKED)
                    {
                        // Only a non-cloud report whose unidentified view has the
                        // TASK_NOT_AVAILABLE error type is published here.
                        if (report != null && _settings.RegistrationInfo.ServiceInfo.ServiceType != ServiceType.Cloud && report.UnidentifiedEventLogView != null && eventReportRes.ReturnValue.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.TASK_NOT_AVAILABLE)
                        {
                            _eventAggregator.GetEvent<EventReportAvailableEvent>().Publish(report);
                        }
                        logger.Info($"Update Register Event Status: {NCheckResponseStatus.EVENT_CHECKED}");
                        statusMsg = Resource.ATTENDANCE_NOT_ALLOWED_Str;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.UNSUPPORTED_MODALITY)
                    {
                        logger.Info($"Update Register Event Status: {NCheckResponseStatus.UNSUPPORTED_MODALITY}");
                        statusMsg = Resource.UNSUPPORTED_MODALITY_Str;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.NO_MATCH_FOUND)
                    {
                        // The unidentified view's error type picks a finer message. An error type
                        // not listed here leaves statusMsg empty, and a report without that view
                        // gets the generic failure text.
                        logger.Info($"Update Register Event Status: {NCheckResponseStatus.NO_MATCH_FOUND}");
                        if (report != null && report.UnidentifiedEventLogView != null)
                        {
                            if (report.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.SPOOF_DETECTED)
                            {
                                statusMsg = Resource.SpoofDetected_Str;
                            }
                            else if (report.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.VerificationFailed ||
                                report.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.BLACKLIST ||
                                report.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.BLACKLIST ||
                                report.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.BLACKLIST ||
                                report.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.MULTIPLE_MATCHING ||
                                report.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.BLACKLIST ||
                                report.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.RESTRICTED_LEAVE ||
                                report.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.BLACKLIST)
                            {
                                statusMsg = Resource.FailedToIdentifyTryAgain_Str;
                            }
                            else if (report.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.OBJECT_NOT_FOUND)
                            {
                                statusMsg = Resource.NoFacesAvailable_Str;
                            }
                            else if (report.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.BAD_LIGHTING)
                            {
                                statusMsg = Resource.FailedToIdentifyTryWithDifferentLighting_Str;
                            }
                            else if (report.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.BIOMETRIC_MATCHER_ERROR)
                            {
                                statusMsg = Resource.MATCHING_SERVER_ERROR_Str;
                            }
                            else if (report.UnidentifiedEventLogView.ErrorEventType == ErrorEventType.UNIDENTIFIED)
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
                        logger.Info($"Update Register Event Status: {NCheckResponseStatus.NETWORK_ERROR}");
                        statusMsg = Resource.UNKNOWN_ERROR_Str;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.DEVICE_NOT_REGISTERED)
                    {
                        logger.Info($"Update Register Event Status: {NCheckResponseStatus.DEVICE_NOT_REGISTERED}");
                        statusMsg = Resource.DEVICE_NOT_REGISTERED_Str;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.ATTENDANCE_NOT_ALLOWED)
                    {
                        logger.Info($"Update Register Event Status: {NCheckResponseStatus.ATTENDANCE_NOT_ALLOWED}");
                        statusMsg = Resource.INVALID_CLIENT_TIME_Str;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.NO_TEMPLATES_AVAILABLE)
                    {
                        logger.Info($"Update Register Event Status: {NCheckResponseStatus.NO_TEMPLATES_AVAILABLE}");
                        statusMsg = Resource.NO_TEMPLATES_AVAILABLE_Str;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.TASK_RESTRICTED)
                    {
                        logger.Info($"Update Register Event Status: {NCheckResponseStatus.TASK_RESTRICTED}");
                        statusMsg = Resource.TASK_NOT_AVAILABLE_Str;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.TASK_NOT_AVAILABLE)
                    {
                        logger.Info($"Update Register Event Status: {NCheckResponseStatus.TASK_NOT_AVAILABLE}");
                        statusMsg = Resource.TASK_RESTRICTED_Str;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.PERIPHERAL_NOT_AVAILABLE)
                    {
                        logger.Info($"Update Register Event Status: {NCheckResponseStatus.PERIPHERAL_NOT_AVAILABLE}");
                        statusMsg = Resource.PeripheralNotReady_Str;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.ALREADY_CHECKIN || eventReportRes.StatusCode == NCheckResponseStatus.ALREADY_CHECKOUT)
                    {
                        // 30703464 - A Local time is not aligned to Local time zone started
                        string lastEventTime = eventReportRes.ReturnValue.EventLog.EventTimeLocal.ToString("HH:mm:ss");
                        // The message shows the last event's local time in 24-hour form and the
                        // DUPLICATE_EVENT_TIMEOUT setting, which defaults to 3, for example "Last
                        // event time 14:05:09" followed on a new line by "Next event is allowed
                        // after 3 seconds".
                        int waitPeriod = DeviceSettingsUtils.GetValueAndCovertFor<int>(ServiceSettingKey.DUPLICATE_EVENT_TIMEOUT, 3);
                        logger.Info($"Update Register Event Status: {NCheckResponseStatus.ALREADY_CHECKIN}");
                        // 30703464 - A Local time is not aligned to Local time zone ended
                        if (lastEventTime != null)
                        {
                            statusMsg = $"Last event time {lastEventTime}\nNext event is allowed after {waitPeriod} seconds";
                        }
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.MATCHING_SERVER_ERROR)
                    {
                        logger.Info($"Update Register Event Status: {NCheckResponseStatus.MATCHING_SERVER_ERROR}");
                        statusMsg = Resource.MATCHING_SERVER_ERROR_Str;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.IS_ON_RESTRICTED_LEAVE)
                    {
                        logger.Info($"Update Register Event Status: {NCheckResponseStatus.IS_ON_RESTRICTED_LEAVE}");
                        statusMsg = Resource.UserNotAllowedToCheckinWhileOnRestrictedLeave_Str;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.LOCATION_RESTRICTED)
                    {
                        logger.Info($"Update Register Event Status: {NCheckResponseStatus.LOCATION_RESTRICTED}");
                        statusMsg = Resource.SpoofDetected_Str;
                    }
                    else if (eventReportRes.StatusCode == NCheckResponseStatus.NO_VALID_VISIT_FOUND)
                    {
                        logger.Info($"Update Register Event Status: {NCheckResponseStatus.NO_VALID_VISIT_FOUND}");
                        statusMsg = Resource.NoValidVisitFound_Str;
                    }
                    else
                    {
                        // Any status not matched above gets the generic service-error text.
                        logger.Info($"Update Register Event Status: Error");
                        statusMsg = Resource.ServiceReportedError_Str;
                    }
                }
                else
                {
                    logger.Error("Update Register Event Status: Return value null");
                }
                // Runs for every reply that reaches here, including a null one, where statusMsg is
                // still empty.
                PeripheralSelectionDismissed(peripheralObject, statusMsg);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        // 30709902 D Save Image
        [MethodImpl(MethodImplOptions.NoInlining)]
        void LockReply_FetchEventImage(NCheckResponse<EventReport> eventReportRes, Peripheral peripheral, RegisterEventData req)
        {
            // Publishes one UPDATE_IDENTIFIED_EVENT_DATA request for each entry in the request's
            // id data. Each carries the entry, its peripheral, the returned report and a 1-based
            // reference; two entries give references 1 and 2. Every payload is added to
            // total_payload_count before it is published, and an empty list publishes nothing.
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
                    Operation = NCheckOperation.UPDATE_IDENTIFIED_EVENT_DATA,
                    Request = eventReportRes.ReturnValue,
                };
                total_payload_count.Add(payload);
                _eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Publish(payload);
            }
        }
        #endregion
    }
}
