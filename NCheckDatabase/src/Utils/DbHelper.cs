/*
 * Builds local database file paths from client paths and registration settings, creating the
 * target directory if needed. GetCurrentDbPath returns the offline path unless the service type is
 * Standalone.
 */
using NCheck.Core.Model;
using System.IO;

namespace NCheckDatabase.Utils
{
    public static class DbHelper
    {
        public static string GetCurrentDbPath(ClientInfo _clientInfo, Settings _settings)
        {
            // The standalone path is computed first in every case, so its directory is created
            // even when the offline path is returned.
            var path = GetStandaloneDbPath(_clientInfo, _settings);
            if (_settings.RegistrationInfo.ServiceInfo.ServiceType != ServiceType.Standalone)
                path = GetOfflineDbPath(_clientInfo, _settings);
            return path;
        }

        public static string GetStandaloneDbPath(ClientInfo _clientInfo, Settings _settings)
        {
            var dir = Path.GetDirectoryName(_clientInfo.DBPath);
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            var dbName = "ncheck_" + _settings.RegistrationInfo.DatabaseId + ".db";
            return Path.Combine(dir, dbName);
        }

        public static string GetOfflineDbPath(ClientInfo _clientInfo, Settings _settings)
        {
            var dir = Path.GetDirectoryName(_clientInfo.DBPathOffline);
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            // A missing device or user group gives an empty code: DatabaseId 7 with group "A1"
            // yields ncheckoffline_7_A1.db, without a group ncheckoffline_7_.db.
            var groupCode = _settings.RegistrationInfo?.DeviceInfo?.UserGroup?.GroupCode ?? string.Empty;
            var dbName = "ncheckoffline_" + _settings.RegistrationInfo.DatabaseId + "_" + groupCode + ".db";
            return Path.Combine(dir, dbName);
        }
    }
}
