/*
 * Tracks the device's geographic position through a single shared GeoCoordinateWatcher and keeps
 * the latest latitude, longitude, address and permission in static properties. Init or
 * SetLocationEvent must run first: it creates the watcher and subscribes to position and status
 * events, and both handlers send the location to updateLocation. GetPreferedDeviceLocation then
 * answers callers with either a predefined location from device settings or these cached values,
 * depending on the location preference setting.
 */
using System;
using System.Device.Location;
using System.Reflection;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Util;
using Newtonsoft.Json;

namespace CyviLin.Domain
{
    public static class GeoLocationWatcher
    {
        static ILogger logger = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// 1000 lies outside any valid degree range and stays until the first known position is
        /// stored.
        /// </summary>
        public static double Lat { get; set; } = 1000;
        public static double Lon { get; set; } = 1000;
        /// <summary>
        /// Reports NoData until the watcher exists.
        /// </summary>
        public static GeoPositionStatus Status => watcher?.Status ?? GeoPositionStatus.NoData;
        public static string Address { get; set; }
        public static GeoPositionPermission Permission { get; set; }

        private static GeoCoordinateWatcher watcher;

        public static void Init()
        {
            SetLocationEvent();
        }
        public static void SetLocationEvent()
        {
            try
            {
                // Returns early once a watcher exists, so repeated calls never add a second
                // watcher or duplicate event handlers.
                if (watcher != null)
                    return;
                watcher = new GeoCoordinateWatcher();
                watcher.PositionChanged += positionChanged;
                watcher.StatusChanged += statusChanged;
                // The false argument lets the platform show its permission prompt, and the call
                // waits at most five seconds for the watcher to start.
                watcher.TryStart(false, TimeSpan.FromMilliseconds(5000));
            }
            catch (Exception ex)
            {
                logger.Error("Unable to get device location");
                logger.Error(ex);
            }
        }

        private static void positionChanged(object sender, GeoPositionChangedEventArgs<GeoCoordinate> e)
        {
            updateLocation(e.Position.Location);
        }
        private static void updateLocation(GeoCoordinate location)
        {
            try
            {
                if (!location.IsUnknown)
                {
                    var addr = string.Empty;
                    // The address is resolved from the watcher's current position, not from the
                    // location passed in.
                    if (!watcher.Position.Location.IsUnknown)
                    {
                        var resolver = new CivicAddressResolver();
                        var loc = resolver.ResolveAddress(watcher.Position.Location);
                        if (!loc.IsUnknown)
                            addr = loc.ToString();
                    }

                    Lat = location.Latitude;
                    Lon = location.Longitude;
                    Permission = watcher.Permission;
                    // An empty resolution keeps the previous Address rather than clearing it.
                    if (!string.IsNullOrEmpty(addr))
                        Address = addr;
                }
                else
                {
                    logger.Info("Unknown latitude and longitude.");
                }
            }
            catch (Exception ex)
            {
                logger.Error("Error in set location");
                logger.Error(ex);
            }
        }
        private static void statusChanged(object sender, GeoPositionStatusChangedEventArgs e)
        {
            try
            {
                if (e.Status == GeoPositionStatus.Ready)
                {
                    // Reaching Ready reads the current position at once, without waiting for a
                    // PositionChanged event.
                    updateLocation(watcher.Position.Location);
                }
            }
            catch (Exception ex)
            {
                logger.Error("Unable to get device location on sttus changed");
                logger.Error(ex);
            }
        }

        public static PhysicalLocation GetPreferedDeviceLocation()
        {
            PhysicalLocation location = null;
            var prefLoc = DeviceSettingsUtils.GetValueAndCovertFor(NCheck.Core.Model.ServiceSettingKey.LocationPreference, default(LocationPreference));
            // Because && binds tighter than ||, the predefined location is used for
            // ALWAYS_PREDEFINED, or for GPS_PREFERED while the watcher is not Ready.
            if (prefLoc == LocationPreference.ALWAYS_PREDEFINED || prefLoc == LocationPreference.GPS_PREFERED && Status != GeoPositionStatus.Ready)
            {
                try
                {
                    location = JsonConvert.DeserializeObject<PhysicalLocation>(DeviceSettingsUtils.GetValueAndCovertFor(NCheck.Core.Model.ServiceSettingKey.PREDEFINED_LOCATION, string.Empty));
                }
                catch (Exception ex)
                {
                    logger.Error("Predefined location parsing error", ex);
                }
            }
            // Falls back to the cached values when no predefined location was chosen, when parsing
            // threw, or when it produced null; before any fix, Lat and Lon are still 1000.
            if (location == null)
            {
                location = new PhysicalLocation
                {
                    Address = Address,
                    Latitude = Lat,
                    Longitude = Lon
                };
            }

            return location;
        }
    }
}
