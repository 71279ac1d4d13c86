/*
 * Holds one device's server connection details, credentials and service options as a bindable
 * object. Six properties write through Prism's SetProperty, which raises PropertyChanged only when
 * the new value differs from the stored one. The remaining auto-properties change without any
 * notification, so bound views won't refresh when they are set.
 */
using Prism.Mvvm;
using System;
using System.Collections.Generic;

namespace NCheck.Core.Model
{
    [Serializable]
    public class RegistrationInfo : BindableBase
    {
        private string _serverUrl;
        private string _serverVersion;
        private string _serverOS;
        private string _databaseId;
        private Device _deviceInfo;
        private ServiceInfo _serviceInfo;

        /// <summary>
        /// Sets a server address and version, turns the allow-all flag on and starts Settings as an
        /// empty list. RestrictedLocations and ServiceSettings stay null until something assigns
        /// them.
        /// </summary>
        public RegistrationInfo()
        {
            ServerUrl = "https://cloud.server.example";
            ServerVersion = "null";
            DefaultShitAllowAll = true;
            Settings = new List<KeyValuePair<string, string>>();
             
        }

        public string ServerUrl
        {
            get { return _serverUrl; }
            // The name string passed to SetProperty must match the property's own name, or
            // listeners receive a notification for the wrong property.
            set { SetProperty(ref _serverUrl, value, "ServerUrl"); }
        }

        public string ServerVersion
        {
            get { return _serverVersion; }
            set { SetProperty(ref _serverVersion, value, "ServerVersion"); }
        }

        public string ServerOS
        {
            get { return _serverOS; }
            set { SetProperty(ref _serverOS, value, "ServerOS"); }
        }
        public string DatabaseId
        {
            get { return _databaseId; }
            set { SetProperty(ref _databaseId, value, "DatabaseId"); }
        }

        public Device DeviceInfo
        {
            get { return _deviceInfo; }
            set { SetProperty(ref _deviceInfo, value, "DeviceInfo"); }
        }

        public string DeviceUsername { get; set; }

        public string DevicePassword { get; set; }

        public byte[] Thumbnail { get; set; }
        public ServiceInfo ServiceInfo
        {
            get { return _serviceInfo; }
            set { SetProperty(ref _serviceInfo, value, "ServiceInfo"); }
        }
        public List<RestrictedLocation> RestrictedLocations { get; set; }
        public List<ServiceSetting> ServiceSettings { get; set; }

        public LicenseContent OfflineNewServerLicense { get; set; }

        public string RefreshToken { get; set; }
        /// <summary>
        /// The constructor doesn't set this, so it starts at 0.
        /// </summary>
        public int DuplicateEventTimeout { get; set; }
        public bool DefaultShitAllowAll { get; set; }
        public bool OTEnabled { get; set; }
        public bool ShowWorkHoursSummary { get; set; }

        public List<KeyValuePair<string, string>> Settings { get; set; }
    }
}
