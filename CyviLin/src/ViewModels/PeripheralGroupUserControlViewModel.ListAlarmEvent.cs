/*
 * Turns a biometric result from a finger capture control into a registration event. If the group
 * is waiting for input, it only completes the control. Otherwise it finds the USER_ID peripheral
 * whose code matches the capturing device's hardware id. It then builds a RegisterEventData from
 * the first capture entry and copies the manual event type when one is set. For the kiosk
 * application a restricted-location check runs before RegisterEvent, and each early exit or
 * exception completes the control through SetResult.
 */
using CefSharp;
using CefSharp.Handler;
using Prism.Mvvm;
using System.Device.Location;
using Common.UI.ViewModels;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Util.URLUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using CyviLin.Domain;

namespace CyviLin.ViewModels
{
    public partial class PeripheralGroupUserControlViewModel : BindableBase
    {
            /// <summary>
            /// Being async void, nothing can await or observe this handler, so the surrounding
            /// catch is the only place failures before the Task.Run hand-off are logged and
            /// reported to the control.
            /// </summary>
            private async void Events_ListAlarmEvent(ReusableFingerUserControlViewModel ctr, BiometricResultEventArgs eventArgs)
            {
                try
                {
                    bool isAwaitingForInput = this.IsAwaitingForInput;
                    if (isAwaitingForInput)
                    {
                        // While input is awaited the result is completed at once and no event is
                        // registered.
                        ctr.SetResult(true, true);
                    }
                    else
                    {
                        await this.InitializePeripherals();
                        string matchFingerId = ((ICaptureDevice)ctr.CurrentFinger).HardwareId;
                        // The inner query keeps only USER_ID peripherals, and the outer one picks
                        // the first whose code equals the device hardware id. FirstOrDefault
                        // yields null on no match, so reading its fields below throws and the
                        // catch completes with SetResult(false, true).
                        Peripheral peripheral = (from p in (from p in this.PeripheralGroupInfo.PeripheralList
                                                            where p.PeripheralType == PeripheralType.USER_ID
                                                            select p).ToList<Peripheral>()
                                                 where p.PeripheralCode == matchFingerId
                                                 select p).FirstOrDefault<Peripheral>();
                        // TimeZone is the local UTC offset in seconds, so a UTC+2 offset stores
                        // 7200.
                        RegisterEventData registerEventData = new RegisterEventData
                        {
                            Time = DateTime.Now,
                            TimeZone = (int)TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalSeconds,
                            RegisterEventIdData = new List<EventIdData>
                                {
                                    new EventIdData
                                    {
                                        // Only the first capture entry is used, and an empty
                                        // EventIdData list throws into the catch.
                                        TemplateData = eventArgs.EventIdData[0].TemplateData,
                                        PeripheralType = PeripheralType.USER_ID,
                                        RawData = eventArgs.EventIdData[0].RawData,
                                        Peripheral = new Peripheral
                                        {
                                            PeripheralID = peripheral.PeripheralID,
                                            PeripheralType = PeripheralType.USER_ID,
                                            PeripheralCode = peripheral.PeripheralCode
                                        }
                                    }
                                }
                        };
                        if (this.ManualEventData != null)
                        {
                            registerEventData.EventType = this.ManualEventData.EventType;
                        }
                        // Geo-location check 
                        if (string.Compare(this._clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.Kiosk)) == 0)
                        {
                            List<RestrictedLocation> _restrictedLocations = _settings.RegistrationInfo.RestrictedLocations;
                            // A configured restriction with location permission not granted stops
                            // here with a message instead of registering.
                            if (_restrictedLocations.Count > 0 && GeoLocationWatcher.Permission != GeoPositionPermission.Granted)
                            {
                                ctr.EventStatusMessage = NCheck.Core.Resources.Resource.LocationPermissionsDeniedForApplication_Str;
                                ctr.SetResult(true, true);
                                return;
                            }
                            PhysicalLocation deviceLocation = GeoLocationWatcher.GetPreferedDeviceLocation();
                            if (!Util.CheckInsideRestrictedArea(deviceLocation.Latitude, deviceLocation.Longitude, _restrictedLocations))
                            {
                                // When the device is outside the area, any single restriction
                                // marked AllowBypass lets registration go ahead. In that case it
                                // runs inline rather than through Task.Run.
                                foreach (RestrictedLocation restrictedLocation in _restrictedLocations)
                                {
                                    if (restrictedLocation.AllowBypass)
                                    {
                                        this.RegisterEvent(registerEventData, ctr);
                                        return;
                                    }
                                }
                                // With no restrictions configured the check never blocks, and
                                // control falls through to the registration below.
                                if (_restrictedLocations.Count > 0)
                                {
                                    ctr.SetResult(true, true);
                                    return;
                                }
                            }
                        }
                        // The task is not awaited, so exceptions thrown inside RegisterEvent do
                        // not reach this method's catch.
                        Task.Run(delegate ()
                        {
                            this.RegisterEvent(registerEventData, ctr);
                        });
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                    // The first argument false marks a failed result, unlike the true passed on
                    // the early exits.
                    ctr.SetResult(false, true);
                }
            }

            private async Task InitializePeripherals()
            {
                await Task.Run(delegate ()
                {
                });
            }
    }
}
