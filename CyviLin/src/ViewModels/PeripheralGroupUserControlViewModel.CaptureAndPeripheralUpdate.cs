/*
 * Turns captures from iris, fingerprint, external, password and keyboard user-id peripherals into
 * a RegisterEventData and hands it to RegisterEvent on a worker thread. The RegisterEventData
 * holds a timestamp, the UTC offset in seconds, and one EventIdData per sample tagged with the
 * matching peripheral from PeripheralGroupInfo.PeripheralList. For the F50 client, the iris,
 * keyboard, external and finger handlers first check location permission and restricted areas,
 * then reject the capture, route it to a bypass prompt, or continue. The second half reconciles
 * the running scanner view models with PeripheralGroupInfo.PeripheralList after the group changes,
 * stopping scanners that were dropped and starting new ones. The handlers share the
 * IsAwaitingForInput and ManualEventData state.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Mvvm;
using Common.UI;
using Common.UI.Domain;
using Common.UI.ViewModels;
using Microsoft.Win32;
using NCheck.Core.Model;
using NCheck.Core.Resources;
using NCheck.Core.Service;
using NCheck.Core.Util;
using NCheck.Core.Util.URLUtils;
using NCheckDatabase;
using CyviLin.Domain;
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace CyviLin.ViewModels
{
    public partial class PeripheralGroupUserControlViewModel : BindableBase
    {
        /// <summary>
        /// Handles an iris capture. Every early exit reports back through sender.SetResult; the
        /// rejection paths pass true as the first argument, and the exception path passes false.
        /// </summary>
        private void OnIrisImageCaptured(BiometricResultEventArgs a, ReusableIrisUserControlViewModel sender)
        {
            try
            {
                // While the group is waiting for other input, iris captures are not registered.
                if (IsAwaitingForInput)
                {
                    sender.SetResult(true, true);
                    return;
                }

                // The null-conditional gives a null id when the control has no current iris
                // device.
                var id = sender.CurrentIris?.HardwareId;
                
                // Iris peripherals are matched through IrisRegistration.MatchesDecodedId.
                // StopIrisScannersOnPeripheralUpdate compares hardware ids against the UTF-8 text
                // of the Base64-decoded PeripheralCode, so iris codes in the list are held in
                // encoded form.
                var peripheral = PeripheralGroupInfo.PeripheralList.Where(p => p.PeripheralType == PeripheralType.IRIS).Where(new IrisRegistration { id = id }.MatchesDecodedId).FirstOrDefault();
                if (peripheral == null)
                {
                    logger.Error("Peripheral is not found.");
                    sender.SetResult(true, true);
                    return;
                }
                List<EventIdData> eventIdData = new List<EventIdData>();

                // Each captured sample becomes one EventIdData tagged IRIS and pointing at the
                // same group peripheral. An empty a.EventIdData yields an empty list, which is
                // still sent on.
                foreach (var data in a.EventIdData)
                {
                    eventIdData.Add(new EventIdData
                    {
                        TemplateData = data.TemplateData,
                        PeripheralType = PeripheralType.IRIS,
                        RawData = data.RawData,
                        Peripheral = new Peripheral() { PeripheralID = peripheral.PeripheralID, PeripheralType = PeripheralType.IRIS, PeripheralCode = peripheral.PeripheralCode }
                    });
                }
                // TimeZone is the current local UTC offset, truncated to whole seconds by the
                // cast. For example, UTC+05:30 gives 19800, and UTC-05:00 gives -18000.
                RegisterEventData registerEventInfo = new RegisterEventData()
                {
                    Time = DateTime.Now,
                    TimeZone = (int)TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalSeconds,
                    RegisterEventIdData = eventIdData
                };
                // A pending manual event supplies the event type; without one, EventType keeps
                // whatever default RegisterEventData gives it.
                if (ManualEventData != null)
                {
                    registerEventInfo.EventType = ManualEventData.EventType;
                }
                // Location gating applies only when the running application name compares equal to
                // the F50 client name. string.Compare without options is culture-sensitive and
                // case-sensitive.
                if (string.Compare(_clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.F50)) == 0)
                {
                    List<RestrictedLocation> restrictedLocations = _settings.RegistrationInfo.RestrictedLocations;
                    // Missing permission blocks the capture only when at least one restricted
                    // location is configured; with none, permission is not consulted.
                    if (restrictedLocations.Count > 0 && GeoLocationWatcher.Permission != GeoPositionPermission.Granted)
                    {
                        sender.EventStatusMessage = Resource.LocationPermissionsDeniedForApplication_Str;
                        sender.SetResult(true, true);
                        return;
                    }
                    var deviceLocation = GeoLocationWatcher.GetPreferedDeviceLocation();
                    // When the device is not inside the restricted areas, a single location with
                    // AllowBypass is enough to pass the already-built event to the bypass prompt
                    // instead of registering it here.
                    var insideRestrictedArea = Util.CheckInsideRestrictedArea(deviceLocation.Latitude, deviceLocation.Longitude, restrictedLocations);
                    if (!insideRestrictedArea)
                    {
                        foreach (var location in restrictedLocations)
                        {
                            if (location.AllowBypass)
                            {
                                ShowLocationBypassConfirmation(sender, registerEventInfo);
                                return;
                            }
                        }
                        // This guard lets an empty restriction list fall through to registration
                        // even when the area check returned false.
                        if (restrictedLocations.Count > 0)
                        {
                            sender.EventStatusMessage = Resource.RestrictedLocationMessage_Str;
                            sender.SetResult(true, true);
                            return;
                        }
                    }
                }
                // Registration runs on the thread pool so the capture callback returns at once.
                // The task is not awaited, so exceptions thrown inside RegisterEvent do not reach
                // the catch below.
                Task.Run(() => RegisterEvent(registerEventInfo, sender));
            }
            catch (Exception ex)
            {
                // A failure while building the event is logged and reported to the control with
                // false as the first SetResult argument.
                logger.Error(ex);
                sender.SetResult(false, true);
            }
        }

        /// <summary>
        /// Registers a submitted secret. The password's UTF-8 bytes fill both TemplateData and
        /// RawData. This handler has no IsAwaitingForInput check and no location check, and errors
        /// are only logged, with no SetResult call.
        /// </summary>
        private void OnPasswordSubmit(string password, ReusablePasswordUserControlViewModel sender)
        {
            try
            {
                var id = sender.CurrentPasswordScanner.HardwareId;

                // Password peripherals are matched by PasswordRegistration.MatchesDecodedId
                // against the scanner's hardware id, after the SECRET entries are copied into a
                // list.
                var peripheral = PeripheralGroupInfo.PeripheralList.Where(p => p.PeripheralType == PeripheralType.SECRET).ToList().Where(new PasswordRegistration { id = id }.MatchesDecodedId).FirstOrDefault();
                
                RegisterEventData registerEventInfo = new RegisterEventData()
                {
                    Time = DateTime.Now,
                    TimeZone = (int)TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalSeconds,
                    RegisterEventIdData = new List<EventIdData>()
                    {
                        new EventIdData
                        {
                            TemplateData = Encoding.UTF8.GetBytes(password),
                            Peripheral = new Peripheral()
                            {
                                PeripheralID = peripheral.PeripheralID,
                                PeripheralType = PeripheralType.SECRET,
                                PeripheralCode = peripheral.PeripheralCode
                            },
                            RawData = Encoding.UTF8.GetBytes(password)
                        }
                    }
                };
                if (ManualEventData != null)
                {
                    registerEventInfo.EventType = ManualEventData.EventType;
                }
                Task.Run(() => RegisterEvent(registerEventInfo, sender));
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Handles a typed user id. Every exit here only logs or sets messages, because the
        /// keyboard control gets no SetResult call.
        /// </summary>
        private void OnUserIdSubmit(KeyboardInputWrapper wrapper, ReusableKeyboardUserControlViewModel sender)
        {
            try
            {
                // While the group is waiting for other input, typed ids are dropped silently, with
                // no message.
                if (IsAwaitingForInput)
                {
                    return;
                }
                if (wrapper.Peripheral == null)
                {
                    logger.Info("Peripheral may either disabled or not registered");
                    PeripheralGroupMessage = Resource.PeripheralMayEitherDisabledOrNotRegistered_Str;
                }
                // The keyboard lookup needs both PeripheralCode and PeripheralType to equal the
                // wrapper's peripheral, with no decoding. This differs from the biometric
                // handlers, which match on hardware id.
                var peripheral = PeripheralGroupInfo.PeripheralList.Where(o => o.PeripheralCode == wrapper.Peripheral.PeripheralCode).Where(p=>p.PeripheralType == wrapper.Peripheral.PeripheralType).FirstOrDefault();
                
                // An unknown or disabled peripheral sets the group-level message instead of a
                // per-control status.
                if (peripheral == null)
                {
                    logger.Info("Peripheral may either disabled or not registered");
                    PeripheralGroupMessage = Resource.PeripheralMayEitherDisabledOrNotRegistered_Str;
                    return;
                }
                var registerEventInfo = new RegisterEventData()
                {
                    Time = DateTime.Now,
                    TimeZone = (int)TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalSeconds,
                    RegisterEventIdData = new List<EventIdData>()
                    {
                        new EventIdData
                        {
                            // The typed value's UTF-8 bytes become the template, RawData is left
                            // null, and unlike the biometric handlers, PeripheralName is copied
                            // onto the event's peripheral.
                            TemplateData = Encoding.UTF8.GetBytes(wrapper.Value),
                            PeripheralType = peripheral.PeripheralType,
                            Peripheral = new Peripheral()
                            {
                                PeripheralID = peripheral.PeripheralID,
                                PeripheralType = peripheral.PeripheralType,
                                PeripheralCode = peripheral.PeripheralCode,
                                PeripheralName = peripheral.PeripheralName
                            },
                            RawData = null
                        }
                    }
                };
                if (ManualEventData != null)
                {
                    registerEventInfo.EventType = ManualEventData.EventType;
                }
                // This is the same F50 location gating as the iris handler. Rejections set only
                // sender.EventStatusMessage and return.
                if (string.Compare(_clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.F50)) == 0)
                {
                    List<RestrictedLocation> restrictedLocations = _settings.RegistrationInfo.RestrictedLocations;
                    if (restrictedLocations.Count > 0 && GeoLocationWatcher.Permission != GeoPositionPermission.Granted)
                    {
                        sender.EventStatusMessage = Resource.LocationPermissionsDeniedForApplication_Str;
                        return;
                    }
                    var deviceLocation = GeoLocationWatcher.GetPreferedDeviceLocation();
                    var insideRestrictedArea = Util.CheckInsideRestrictedArea(deviceLocation.Latitude, deviceLocation.Longitude, restrictedLocations);
                    if (!insideRestrictedArea)
                    {
                        foreach (var location in restrictedLocations)
                        {
                            if (location.AllowBypass)
                            {
                                ShowLocationBypassConfirmation(sender, registerEventInfo);
                                return;
                            }
                        }
                        if (restrictedLocations.Count > 0)
                        {
                            sender.EventStatusMessage = Resource.RestrictedLocationMessage_Str;
                            return;
                        }
                    }
                }
                Task.Run(() => RegisterEvent(registerEventInfo, sender));
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
        /// <summary>
        /// Handles a capture from an external peripheral, which is matched by comparing the
        /// scanner's hardware id directly with PeripheralCode. This is the same raw comparison
        /// StopExternalScannersOnPeripheralUpdate uses.
        /// </summary>
        private void OnExternalImageCaptured(BiometricResultEventArgs a, ReusableExternalPeripheralUserControlViewModel sender)
        {
            try
            {
                if (IsAwaitingForInput)
                {
                    sender.SetResult(true, true);
                    return;
                }

                var id = sender.CurrentScanner.HardwareId;
                
                var peripheral = PeripheralGroupInfo.PeripheralList.Where(o => o.PeripheralCode == id).Where(p => p.PeripheralType == PeripheralType.External).FirstOrDefault();
                
                // RegisterEventIdData is not set here; the loop below creates it only when the
                // first sample arrives, so a capture with no samples leaves it null.
                RegisterEventData registerEventInfo = new RegisterEventData()
                {
                    Time = DateTime.Now,
                    TimeZone = (int)TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalSeconds
                };
                if (ManualEventData != null)
                {
                    registerEventInfo.EventType = ManualEventData.EventType;
                }
                foreach (var e in a.EventIdData)
                {
                    if (registerEventInfo.RegisterEventIdData == null)
                    {
                        registerEventInfo.RegisterEventIdData = new List<EventIdData>();
                    }
                    // The sample keeps its own PeripheralType, while the attached Peripheral takes
                    // its type from the group entry found above.
                    var eventData = new EventIdData()
                    {
                        TemplateData = e?.TemplateData,
                        PeripheralType = e.PeripheralType,
                        RawData = e.RawData,
                        Peripheral = new Peripheral()
                        {
                            PeripheralID = peripheral.PeripheralID,
                            PeripheralType = peripheral.PeripheralType,
                            PeripheralCode = peripheral.PeripheralCode
                        }
                    };
                    registerEventInfo.RegisterEventIdData.Add(eventData);
                }
                // Custom data is UTF-8 encoded and then Base64 encoded. For example, "ab" becomes
                // bytes 0x61 0x62 and then "YWI=".
                if (a.customData != null)
                {
                    var customData = Encoding.UTF8.GetBytes(a.customData);
                    registerEventInfo.CustomData = Convert.ToBase64String(customData);
                }
                // This is the same F50 location gating as the iris handler, and it runs after the
                // custom data is attached, so a bypass prompt receives the complete event.
                if (string.Compare(_clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.F50)) == 0)
                {
                    List<RestrictedLocation> restrictedLocations = _settings.RegistrationInfo.RestrictedLocations;
                    if (restrictedLocations.Count > 0 && GeoLocationWatcher.Permission != GeoPositionPermission.Granted)
                    {
                        sender.EventStatusMessage = Resource.LocationPermissionsDeniedForApplication_Str;
                        sender.SetResult(true, true);
                        return;
                    }
                    var deviceLocation = GeoLocationWatcher.GetPreferedDeviceLocation();
                    var insideRestrictedArea = Util.CheckInsideRestrictedArea(deviceLocation.Latitude, deviceLocation.Longitude, restrictedLocations);
                    if (!insideRestrictedArea)
                    {
                        foreach (var location in restrictedLocations)
                        {
                            if (location.AllowBypass)
                            {
                                ShowLocationBypassConfirmation(sender, registerEventInfo);
                                return;
                            }
                        }
                        if (restrictedLocations.Count > 0)
                        {
                            sender.EventStatusMessage = Resource.RestrictedLocationMessage_Str;
                            sender.SetResult(true, true);
                            return;
                        }
                    }
                }
                Task.Run(() => RegisterEvent(registerEventInfo, sender));
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                sender.SetResult(false, true);
            }
        }
        /// <summary>
        /// Handles a fingerprint capture. This handler has no try/catch, so an exception thrown
        /// while building the event leaves the method instead of being logged and reported.
        /// </summary>
        private async void OnFpFingerImageCaptured(BiometricResultEventArgs a, ReusableFingerUserControlViewModel sender)
        {
            // While waiting for other input, the capture is acknowledged to the control and not
            // registered.
            if (IsAwaitingForInput)
            {
                sender.SetResult(true, true);
                return;
            }

            // A fingerprint capture cancels any user id being typed by clearing it in the first
            // keyboard control, which is the only one StopKeyboardScannersOnPeripheralUpdate ever
            // creates.
            if (ReusableUserIdScannerCollection.Count != 0)
            {
                logger.Info($"{CANCEL_TEXT_INPUT}in Peripheral Group");
                ReusableUserIdScannerCollection[0].UserId = string.Empty;
            }

            var id = sender.CurrentFinger.HardwareId;
            
            // Finger peripherals are matched through FingerRegistration.MatchesDecodedId, and
            // their codes are Base64-encoded as in StopFpFingerScannersOnPeripheralUpdate.
            var peripheral = PeripheralGroupInfo.PeripheralList.Where(p => p.PeripheralType == PeripheralType.FINGER).Where(new FingerRegistration { id = id }.MatchesDecodedId).FirstOrDefault();

            var registerEventInfo = new RegisterEventData()
            {
                Time = DateTime.Now,
                TimeZone = (int)TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalSeconds,
                RegisterEventIdData = new List<EventIdData>()
            };
            if (ManualEventData != null)
            {
                registerEventInfo.EventType = ManualEventData.EventType;
            }
            // Each sample keeps its own type and raw data but points at the single group
            // peripheral matched above.
            foreach (var e in a.EventIdData)
            {
                if (registerEventInfo.RegisterEventIdData == null)
                {
                    registerEventInfo.RegisterEventIdData = new List<EventIdData>();
                }
                var eventData = new EventIdData()
                {
                    TemplateData = e.TemplateData,
                    PeripheralType = e.PeripheralType,
                    RawData = e.RawData,
                    Peripheral = new Peripheral()
                    {
                        PeripheralID = peripheral.PeripheralID,
                        PeripheralType = peripheral.PeripheralType,
                        PeripheralCode = peripheral.PeripheralCode
                    }
                };
                registerEventInfo.RegisterEventIdData.Add(eventData);
            }

            // This variant checks only when restrictions exist. Any out-of-area result without a
            // bypassable location rejects the capture, with no separate count check.
            if (string.Compare(_clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.F50)) == 0)
            {
                List<RestrictedLocation> restrictedLocations = _settings.RegistrationInfo.RestrictedLocations;
                if (restrictedLocations.Count > 0)
                {
                    if (GeoLocationWatcher.Permission != GeoPositionPermission.Granted)
                    {
                        sender.EventStatusMessage = Resource.LocationPermissionsDeniedForApplication_Str;
                        sender.SetResult(true, true);
                        return;
                    }
                    else
                    {
                        var deviceLocation = GeoLocationWatcher.GetPreferedDeviceLocation();
                        var insideRestrictedArea = Util.CheckInsideRestrictedArea(deviceLocation.Latitude, deviceLocation.Longitude, restrictedLocations);
                        if (!insideRestrictedArea)
                        {
                            foreach (var location in restrictedLocations)
                            {
                                if (location.AllowBypass)
                                {
                                    ShowLocationBypassConfirmation(sender, registerEventInfo);
                                    return;
                                }
                            }
                            sender.EventStatusMessage = Resource.RestrictedLocationMessage_Str;
                            sender.SetResult(true, true);
                            return;
                        }
                        else
                        {
                            // Being inside the allowed area sets NotInsideRestrictedArea_Str as
                            // the status, and the event still goes on to registration.
                            sender.EventStatusMessage = Resource.NotInsideRestrictedArea_Str;
                        }

                    }
                }
            }
            // This is fire-and-forget registration, as in the other handlers.
            Task.Run(() => RegisterEvent(registerEventInfo, sender));
        }

        /// <summary>
        /// Stops scanners whose peripherals left the group: cameras and barcodes first, then
        /// password, finger, iris, keyboard and external. Each step reads
        /// PeripheralGroupInfo.PeripheralList, so the new list must already be in place.
        /// UpdatePeripheralGroup runs last, after all the collections are settled.
        /// </summary>
        public void StopRemovedPeripheralsOnPeripheralUpdate()
        {
            StopScannersOnPeripheralUpdate();
            StopPasswordScannersOnPeripheralUpdate();
            StopFpFingerScannersOnPeripheralUpdate();
            StopIrisScannersOnPeripheralUpdate();
            StopKeyboardScannersOnPeripheralUpdate();
            StopExternalScannersOnPeripheralUpdate();
            UpdatePeripheralGroup();
        }

        /// <summary>
        /// Password scanners are kept only when their hardware id equals a SECRET PeripheralCode as
        /// stored, without decoding. Removed ones are unsubscribed and removed, but StopCapturing
        /// is not called.
        /// </summary>
        private void StopPasswordScannersOnPeripheralUpdate()
        {
            var updatedPasswordsForGroup = PeripheralGroupInfo.PeripheralList.Where(o => o.PeripheralType == PeripheralType.SECRET).ToList();
            // The query is materialized with ToList so the loop below can remove items without
            // modifying the collection it is enumerating.
            var removedPasswords = (from item in ReusablePasswordScannerCollection where !updatedPasswordsForGroup!.Exists(o => item.CurrentPasswordScanner.HardwareId == o.PeripheralCode) select item).ToList();
            foreach (var item in removedPasswords)
            {
                item.OnPasswordSubmitEvent -= OnPasswordSubmit;
                ReusablePasswordScannerCollection.Remove(item);
            }
        }

        /// <summary>
        /// A single shared keyboard control serves every USER_ID peripheral. With none left, it is
        /// detached, stopped and removed. Otherwise it is created if missing, or its Peripherals
        /// list is refilled.
        /// </summary>
        private void StopKeyboardScannersOnPeripheralUpdate()
        {
            var updatedKeyboardsForGroup = PeripheralGroupInfo.PeripheralList.Where(o => o.PeripheralType == PeripheralType.USER_ID).ToList();
            if (updatedKeyboardsForGroup.Count < 1)
            {
                // The loop iterates a copy, so removing items from the live collection is allowed;
                // the Clear afterwards empties anything left.
                foreach (var item in ReusableUserIdScannerCollection.ToList())
                {
                    item.OnUserIdSubmitEvent -= OnUserIdSubmit;
                    item.StopCapturing();
                    ReusableUserIdScannerCollection.Remove(item);
                }
                ReusableUserIdScannerCollection.Clear();
            }

            else
            {
                // A new control gets its code label, the submit subscription and the full USER_ID
                // list before StartWndProcHandler is called and the control is added to the
                // collection.
                if (ReusableUserIdScannerCollection.Count == 0)
                {
                    var codeString = Resource.Code_Str;
                    var item = new ReusableKeyboardUserControlViewModel(regionManager, _eventAggregator)
                    {
                        CodeString = codeString
                    };
                    item.OnUserIdSubmitEvent += OnUserIdSubmit;
                    item.Peripherals = new List<Peripheral>();
                    foreach (var prr in updatedKeyboardsForGroup)
                    {
                        item.Peripherals.Add(prr);
                    }
                    item.StartWndProcHandler();
                    ReusableUserIdScannerCollection.Add(item);
                }
                else
                {
                    // An existing control is updated in place, so its subscription and running
                    // handler stay intact while its peripheral list is replaced.
                    ReusableUserIdScannerCollection[0].Peripherals.Clear();
                    foreach (var p in updatedKeyboardsForGroup)
                    {
                        ReusableUserIdScannerCollection[0].Peripherals.Add(p);
                    }
                }
            }
        }

        /// <summary>
        /// Iris scanners stay only if their hardware id equals the UTF-8 text of some
        /// Base64-decoded IRIS PeripheralCode. Convert.FromBase64String throws FormatException for
        /// a code that is not Base64, and nothing here catches it.
        /// </summary>
        private void StopIrisScannersOnPeripheralUpdate()
        {
            var updatedIrisesForGroup = PeripheralGroupInfo.PeripheralList.Where(o => o.PeripheralType == PeripheralType.IRIS).ToList();
            var removedIrisScanners = (from item in ReusableIrisCollection where !updatedIrisesForGroup!.Exists(o => item.CurrentIris.HardwareId == Encoding.UTF8.GetString(Convert.FromBase64String(o.PeripheralCode))) select item).ToList();
            foreach (var item in removedIrisScanners)
            {
                // The handler is unsubscribed before StopCapturing, so a capture fired during
                // shutdown no longer reaches OnIrisImageCaptured.
                item.OnImageCapturedEvent -= OnIrisImageCaptured;
                item.StopCapturing();
                ReusableIrisCollection.Remove(item);
            }
        }

        /// <summary>
        /// External scanners are kept when their hardware id equals an External PeripheralCode
        /// exactly; these codes are not decoded.
        /// </summary>
        private void StopExternalScannersOnPeripheralUpdate()
        {
            var updatedExternalsForGroup = PeripheralGroupInfo.PeripheralList.Where(o => o.PeripheralType == PeripheralType.External).ToList();
            var removedExternalScanners = (from item in ReusableExternalScannerCollection where !updatedExternalsForGroup!.Exists(o => item.CurrentScanner.HardwareId == o.PeripheralCode) select item).ToList();
            foreach (var item in removedExternalScanners)
            {
                item.OnImageCapturedEvent -= OnExternalImageCaptured;
                item.StopCapturing();
                ReusableExternalScannerCollection.Remove(item);
            }
        }

        /// <summary>
        /// Fingerprint scanners use the same Base64-decoded comparison as iris. FpScannerCount is
        /// refreshed afterwards so it matches the remaining collection.
        /// </summary>
        private void StopFpFingerScannersOnPeripheralUpdate()
        {
            var updatedFpsForGroup = PeripheralGroupInfo.PeripheralList.Where(o => o.PeripheralType == PeripheralType.FINGER).ToList();
            var removedFpScanners = (from item in ReusableFingerCollection where !updatedFpsForGroup!.Exists(o => item.CurrentFinger.HardwareId == Encoding.UTF8.GetString(Convert.FromBase64String(o.PeripheralCode))) select item).ToList();
            foreach (var item in removedFpScanners)
            {
                item.OnImageCapturedEvent -= OnFpFingerImageCaptured;
                item.StopCapturing();
                ReusableFingerCollection.Remove(item);
            }
            FpScannerCount = ReusableFingerCollection.Count();
        }

        /// <summary>
        /// Runs under the lock on _object. Each camera control can carry a FACE role and a BARCODE
        /// role. A role is dropped, along with its capture and detection flags, when the matching
        /// code is gone from the group.
        /// </summary>
        private void StopScannersOnPeripheralUpdate()
        {
            logger.Info("Stop cameras on peripheral update");
            lock (_object)
            {
                var peripheralCameraIDs = PeripheralGroupInfo.PeripheralList.Where(o => o.PeripheralType == PeripheralType.FACE).ToList();
                var peripheralBarcodeIDs = PeripheralGroupInfo.PeripheralList.Where(o => o.PeripheralType == PeripheralType.BARCODE).ToList();
                foreach (var item in ReusableCameraCollection)
                {
                    // item.Peripheral maps a type to that control's peripheral, and a role counts
                    // as present only when the lookup yields a non-null value.
                    Peripheral? p = null;
                    item.Peripheral.TryGetValue(PeripheralType.FACE, out p);
                    // The FACE role survives only if the camera's hardware id equals some FACE
                    // PeripheralCode.
                    if (p != null && !peripheralCameraIDs.Any(pr => ((ICaptureDevice)item.CurrentCamera).HardwareId == pr.PeripheralCode))
                    {
                        item.EnableCameraCapture = false;
                        item.EnableDetectFaces = false;
                        item.Peripheral.Remove(PeripheralType.FACE);
                        item.UpdateGuidanceMeessage();
                    }
                    p = null;
                    item.Peripheral.TryGetValue(PeripheralType.BARCODE, out p);
                    // Barcode codes are the camera hardware id with "BARCODE_EXT" appended. For
                    // example, a camera with id "cam1" pairs with the barcode code
                    // "cam1BARCODE_EXT".
                    if (p != null && !peripheralBarcodeIDs.Any(pr => ((ICaptureDevice)item.CurrentCamera).HardwareId + "BARCODE_EXT" == pr.PeripheralCode))
                    {
                        item.EnableBarcodeCapture = false;
                        item.EnableDetectBarcode = false;
                        item.Peripheral.Remove(PeripheralType.BARCODE);
                    }
                }

                //Process Removed camera and barcodes
                var toBeRemoved = ReusableCameraCollection.Where(h => h.IsCapturing).ToList();
                // toBeRemoved holds every control whose IsCapturing is true at this point. Each
                // one is unsubscribed from all three events before it is stopped and removed from
                // the collection.
                foreach (var item in toBeRemoved.ToList())
                {
                    item.OnImageCapturedEvent -= OnCameraImageCaptured;
                    item.OnBarcodeCapturedEvent -= OnCameraBarcodeCaptured;
                    item.OnCaptureSettingsChangedEvent -= OnCaptureSettingsChanged;
                    item.StopCapturing();
                    ReusableCameraCollection.Remove(item);
                }
            }
            logger.Info("End stop cameras on peripheral update");
        }

        /// <summary>
        /// Adds scanners for the peripherals now in the group in a fixed order: password, user id,
        /// iris, external, finger, then cameras. UpdatePeripheralGroup is called last, as in the
        /// stop path.
        /// </summary>
        public void StartPeripheralsOnPeripheralUpdate()
        {
            logger.Info("Start peripherals on peripheral update");
            AddPassword();
            AddUserIdPeripheral();
            AddIris();
            AddExternal();
            AddFinger();
            AddNewCameraList();
            UpdatePeripheralGroup();
        }

 
    }
}
