/*
 * Holds what the client knows about itself: its assembly name and version, application name, OS,
 * machine name and current role, plus the paths of its local database files under the common
 * application data folder. Most values are fixed when the object is built or read live from
 * Environment; only CurrentRole raises change notification through BindableBase. A version check
 * compares a given version string against a configured minimum and the client's own version.
 * CommonAppData is a separate serializable holder for a list of peripherals.
 */
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using NCheck.Core.Util;

namespace NCheck.Core.Model
{
    [Serializable]
    public class ClientInfo : BindableBase
    {
        private AssemblyName _client;
        private string _appName;
        private string _dbPath;
        private string _currentRole;
        private OperatingSystem _clientOS;

        public ClientInfo()
        {
            _clientOS = Environment.OSVersion;
        }
        /// <summary>
        /// Builds DBPath as CommonApplicationData, then appName, then Databases, then Client, then
        /// ncheck.db.
        /// </summary>
        public ClientInfo(AssemblyName application, string appName)
        {
            _clientOS = Environment.OSVersion;
            _client = application;
            _appName = appName;
            var appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            appDataFolder = Path.Combine(appDataFolder, _appName);
            appDataFolder = Path.Combine(appDataFolder, "Databases");
            appDataFolder = Path.Combine(appDataFolder, "Client");
            appDataFolder = Path.Combine(appDataFolder, "ncheck.db");
            _dbPath = appDataFolder;
        }

        public string Application
        {
            get => _appName;

        }
        public string Executable
        {
            get => _client.Name;
        }
        public Version AppVersion
        {
            get => _client.Version;
        }

        public string AppVersionString
        {
            get => _client.Version.ToString();
        }
        public string ClientOS
        {
            get => _clientOS.VersionString;
        }

        public string ClientOSVersion
        {
            get => _clientOS.Version.ToString();
        }

        public string DeviceName
        {
            // Read from Environment on every access rather than stored.
            get => Environment.MachineName;
        }
        public string CurrentRole
        {
            get => _currentRole;
            set
            {
                // SetProperty raises PropertyChanged only when the new value differs from the
                // stored one.
                SetProperty(ref _currentRole, value);
            }
        }
        public string DBPath
        {
            get => _dbPath;
        }

        public string DBPathOffline
        {
            // Same folder as DBPath but the file is ncheckoffline.db, and the path is rebuilt on
            // every read.
            get => Path.Combine(Path.Combine(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), _appName), "Databases"), "Client"), "ncheckoffline.db");
        }

        /// <summary>
        /// Tell if current client is compatible with the server
        /// </summary>
        /// <returns>true if it's compatible</returns>
        public bool IsServerCompetible(string minServerClientVStr)
        {
            // Throws if the string is not a valid version format.
            var v = new Version(minServerClientVStr);
            var minV = new Version(Util.URLUtils.ApplicationConfig.MIN_SERVER_VERSION);
            // Accepts the version only when it lies between the configured minimum and the
            // client's own version, inclusive. For example, with a minimum of 2.0 and AppVersion
            // 3.0, "2.5" passes and "3.1" fails.
            return v >= minV && v <= AppVersion;
        }
    }
    [Serializable]
    public class CommonAppData
    {
        private List<Peripheral> _barcodeAndRFIDPeripherals;
        public List<Peripheral> BarcodeAndRFIDPeripherals { get => _barcodeAndRFIDPeripherals; set => _barcodeAndRFIDPeripherals = value; }

        public CommonAppData()
        {
            _barcodeAndRFIDPeripherals = new List<Peripheral>();
        }
    }
}
