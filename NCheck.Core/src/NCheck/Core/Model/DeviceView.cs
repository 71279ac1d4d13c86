/*
 * Bundles one device's record with its login credentials, thumbnail, settings, updates, location,
 * last event log and work-hour report into a single object for Newtonsoft.Json. Each property only
 * reads or writes its backing field. Its JsonProperty attribute fixes the JSON key, so renaming a
 * property keeps the JSON the same, while editing an attribute string changes it. Nothing is
 * validated or defaulted, so any member never set stays null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NCheck.Core.Model
{
    public class DeviceView
    {
        private Device device;
        private string deviceUsername;
        private string devicePassword;
        private byte[] thumbnail;
        private ServiceInfo serviceInfo;
        private List<RestrictedLocation> restrictedLocation;
        private List<ServiceSetting> serviceSettings;
        private List<DeviceUpdate> deviceUpdates;
        private PeripheralConfiguration defaultPeripheralConfiguration;
        private PhysicalLocation deviceLocation;
        private EventLog lastEventlog;
        private ReportView workHourReport;

        [JsonProperty("device")]
        public Device Device
        {
            get => device;
            set => device = value;
        }

        [JsonProperty("deviceUsername")]
        public string DeviceUsername
        {
            get => deviceUsername;
            set => deviceUsername = value;
        }

        /// <summary>
        /// No attribute excludes this value, so it is written to and read from JSON like every
        /// other member.
        /// </summary>
        [JsonProperty("devicePassword")]
        public string DevicePassword
        {
            get => devicePassword;
            set => devicePassword = value;
        }

        /// <summary>
        /// Json.NET writes a byte array as a Base64 string and reads it back from one.
        /// </summary>
        [JsonProperty("thumbnail")]
        public byte[] Thumbnail
        {
            get => thumbnail;
            set => thumbnail = value;
        }

        [JsonProperty("serviceInfo")]
        public ServiceInfo ServiceInfo
        {
            get => serviceInfo;
            set => serviceInfo = value;
        }

        /// <summary>
        /// The key is the singular "restrictedLocation" even though the value is a list.
        /// </summary>
        [JsonProperty("restrictedLocation")]
        public List<RestrictedLocation> RestrictedLocation
        {
            get => restrictedLocation;
            // The setter keeps the caller's list reference rather than a copy, so later changes to
            // that list show through this view.
            set => restrictedLocation = value;
        }

        /// <summary>
        /// The key is "deviceSettings", not "serviceSettings", because the attribute decides the
        /// key, not the property name.
        /// </summary>
        [JsonProperty("deviceSettings")]
        public List<ServiceSetting> ServiceSettings
        {
            get => serviceSettings;
            set => serviceSettings = value;
        }

        [JsonProperty("deviceUpdates")]
        public List<DeviceUpdate> DeviceUpdates
        {
            get => deviceUpdates;
            set => deviceUpdates = value;
        }

        [JsonProperty("defaultPeripheralConfiguration")]
        public PeripheralConfiguration DefaultPeripheralConfiguration
        {
            get => defaultPeripheralConfiguration;
            set => defaultPeripheralConfiguration = value;
        }

        [JsonProperty("deviceLocation")]
        public PhysicalLocation DeviceLocation
        {
            get => deviceLocation;
            set => deviceLocation = value;
        }

        [JsonProperty("lastEventlog")]
        public EventLog LastEventlog
        {
            get => lastEventlog;
            set => lastEventlog = value;
        }

        [JsonProperty("workHourReport")]
        public ReportView WorkHourReport
        {
            get => workHourReport;
            set => workHourReport = value;
        }
    }
}
