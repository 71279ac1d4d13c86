/*
 * Persists licensing settings for an application as XML in config.xml under
 * CommonApplicationData\appName\License, while the License property reads and writes the license
 * text directly in a separate license.lic on each access. ReadConfig always returns an instance,
 * falling back to defaults. SaveConfig trims the status log to its last ten entries before
 * overwriting the file, and IsUpdated lets callers detect a newer save from the file time.
 * NServerConfigFileReader edits a key=value text file by reloading it on every get or set, so its
 * Entries dictionary holds data only during a call.
 */
using NCheck.Core;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Util.URLUtils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;
using System.Collections.Concurrent;

namespace Licensing.Util
{
    /// <summary>
    /// A name/value pair stored in LicenseConfig.Parameters; because Value is typed object,
    /// XmlSerializer records its runtime type in the XML.
    /// </summary>
    [Serializable]
    public class LicenseParameter
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    [Serializable]
    public class LicenseConfig
    {
        private static readonly string ConfigFile = "config.xml";
        private static readonly ILogger Log = LoggerManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Backing field for LicenseStatusLogs; the setter swaps null for an empty list, so
        /// SaveConfig can read Count without a null check.
        /// </summary>
        private List<NCheck.Core.Model.LicenseStatusLog> _licenseStatusLogs = new List<NCheck.Core.Model.LicenseStatusLog>();

        /// <summary>
        /// The initializer runs on construction, including when XmlSerializer creates the instance,
        /// so a config.xml without a Port element yields 5000.
        /// </summary>
        public int Port { get; set; } = 5000;        
        public NCheck.Core.Model.LicenseActivatioMode LicenseMode { get; set; }
        public bool CloudLicense { get; set; }   
        public byte[] File { get; set; }

        /// <summary>
        /// Excluded from the XML, so every get and set goes to license.lic on disk; the path always
        /// uses ApplicationConfig.APPLICATION_NAME, not the appName given to SaveConfig or
        /// ReadConfig.
        /// </summary>
        [XmlIgnoreAttribute]
        public byte[] License
        {
            get
            {
                var licensePath = LicenseUtil.GetLicenseFilePath(ApplicationConfig.APPLICATION_NAME);
                try
                {
                    if (System.IO.File.Exists(licensePath))
                    {
                        // The file is read as text and re-encoded as ASCII, so any character
                        // outside 7-bit ASCII comes back as '?'; a missing file or a read error
                        // returns null.
                        return Encoding.ASCII.GetBytes(System.IO.File.ReadAllText(licensePath));
                    }
                }
                catch (Exception)
                {
                    Log.Error($"License is not found in {licensePath}");
                }
                return null;
            }
            set
            {
                var licensePath = LicenseUtil.GetLicenseFilePath(ApplicationConfig.APPLICATION_NAME);
                try
                {
                    // Null deletes an existing file, and a non-null value overwrites it; the
                    // License folder is not created here, so a write before SaveConfig has created
                    // the folder ends in the catch and is only logged.
                    if (System.IO.File.Exists(licensePath) && value == null)
                    {
                        System.IO.File.Delete(licensePath);
                    }
                    else
                    {
                        System.IO.File.WriteAllText(licensePath, Encoding.ASCII.GetString(value));
                    }
                }
                catch (Exception)
                {
                    Log.Error($"License is not found in {licensePath}");
                }
            }
        }
        public List<NCheck.Core.Model.LicenseStatusLog> LicenseStatusLogs
        {
            get => _licenseStatusLogs;
            set => _licenseStatusLogs = value ?? new List<NCheck.Core.Model.LicenseStatusLog>();
        }
        public string ProxyServer { get; set; }
        public string Server { get; set; }
        /// <summary>
        /// XmlSerializer leaves the element out when ProxyPort equals this default of 0.
        /// </summary>
        [DefaultValue(0)]
        public int ProxyPort { get; set; }
        public List<LicenseParameter> Parameters { get; set; }

        /// <summary>
        /// Updates or inserts by exact, case-sensitive name, so this method never adds a second
        /// entry for a name; Parameters is created on first use.
        /// </summary>
        public void SetParameter(string paramName, object value)
        {
            if (Parameters == null)
            {
                Parameters = new List<LicenseParameter>();
            }
            var param = Parameters.FirstOrDefault(x => x.Name.Equals(paramName));
            if (param != null)
            {
                param.Value = value;
            }
            else
            {
                Parameters.Add(new LicenseParameter { Name = paramName, Value = value });
            }
        }

        public void SaveConfig(string appName)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(LicenseConfig));

            try
            {
                // Keeps the last ten entries in list order and also changes the in-memory list;
                // with 13 entries, RemoveRange(0, 3) drops the first three.
                if (LicenseStatusLogs.Count > 10)
                {
                    LicenseStatusLogs.RemoveRange(0, LicenseStatusLogs.Count - 10);
                }

                // CreateDirectory does nothing when the folder exists, and it must run before the
                // StreamWriter opens, because StreamWriter does not create missing folders.
                Directory.CreateDirectory(GetLicenseFolder(appName));

                // StreamWriter truncates config.xml when it opens, so a serialization error leaves
                // the file empty or partial; errors are logged and not rethrown, so callers cannot
                // tell that a save failed.
                using (var streamWriter = new StreamWriter(Path.Combine(GetLicenseFolder(appName), ConfigFile)))
                {
                    try
                    {
                        serializer.Serialize(streamWriter, this);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex.Message, ex);
                    }
                    finally
                    {
                        streamWriter.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Builds the same path as LicenseUtil.GetLicenseFolder, which keeps config.xml in the
        /// folder that holds license.lic.
        /// </summary>
        private static string GetLicenseFolder(string appName)
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                appName, "License");
        }

        /// <summary>
        /// Never returns null: a missing file or a deserialization error yields a new instance with
        /// default values such as Port 5000.
        /// </summary>
        public static LicenseConfig ReadConfig(string appName)
        {
            LicenseConfig licenseConfig = null;

            XmlSerializer serializer = new XmlSerializer(typeof(LicenseConfig));

            if (System.IO.File.Exists(Path.Combine(GetLicenseFolder(appName), ConfigFile)))
            {
                using (var streamReader = new StreamReader(Path.Combine(GetLicenseFolder(appName), ConfigFile)))
                {
                    try
                    {
                        licenseConfig = (LicenseConfig)serializer.Deserialize(streamReader);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex.Message, ex);
                    }
                    finally
                    {
                        streamReader.Close();
                    }
                }
            }

            if (licenseConfig == null)
                licenseConfig = new LicenseConfig();

            return licenseConfig;
        }

        /// <summary>
        /// Returns true only when the file's local last-write time is strictly later than after,
        /// and false when the file is missing or an error occurs; a caller that passes the time of
        /// its last ReadConfig learns whether a later SaveConfig happened.
        /// </summary>
        public static bool IsUpdated(string appName, DateTime after)
        {
            try
            {
                var configPath = Path.Combine(GetLicenseFolder(appName), ConfigFile);
                if (System.IO.File.Exists(configPath))
                {
                    return System.IO.File.GetLastWriteTime(configPath) > after;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            return false;
        }           
    }

    public class NServerConfigFileReader
    {
        public Dictionary<string, string> Entries { get; set; }
        private static readonly ILogger Log = LoggerManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        private string _path;

        public NServerConfigFileReader(string path)
        {
            _path = path;
            Entries = new Dictionary<string, string>();
        }

        private void LoadFile()
        {
            Log.Info($"Loading file - NServer.conf");
            Entries.Clear();

            try
            {
                if (!string.IsNullOrEmpty(_path) && File.Exists(_path))
                {
                    var lines = File.ReadAllLines(_path).ToList();
                    foreach (var line in lines)
                    {
                        // Only non-empty lines that contain '=' and do not begin with ';', '#' or
                        // an apostrophe are parsed; a leading space stops a line from being
                        // treated as a comment.
                        if (!string.IsNullOrEmpty(line) &&
                            !line.StartsWith(";") &&
                            !line.StartsWith("#") &&
                            !line.StartsWith("'") &&
                            line.Contains('='))
                        {
                            var split = line.Split('=');
                            // Keys and values are trimmed; a key repeated in the file makes Add
                            // throw, and the catch ends the load while keeping the entries read so
                            // far.
                            Entries.Add(split[0].Trim(), split[1].Trim());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            Log.Info($"Finished loading file - NServer.conf");
        }

        private void WriteFile()
        {
            Log.Info($"Writing to file - NServer.conf");

            try
            {
                // Rewrites the whole file from Entries in dictionary enumeration order, so comment
                // lines and skipped lines are not written back.
                using (StreamWriter outputFile = new StreamWriter(_path))
                {
                    foreach (var entry in Entries)
                    {
                        outputFile.WriteLine(string.Format("{0}={1}", entry.Key, entry.Value));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            Log.Info($"Finished writing to file - NServer.conf");
        }

        /// <summary>
        /// Loads the file afresh on each call and returns an empty string, never null, when the key
        /// or the file is missing; the finally block clears Entries afterwards.
        /// </summary>
        public string GetProperty(string key)
        {
            Log.Info($"Getting property:{key} - NServer.conf");

            var val = string.Empty;
            try
            {
                LoadFile();
                if (Entries.Keys.Contains(key))
                {
                    val = Entries[key];
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                Entries.Clear();
            }
            return val;
        }

        /// <summary>
        /// Reloads the file, adds or replaces the key, and rewrites the file, creating it if the
        /// folder exists; the finally block clears Entries afterwards.
        /// </summary>
        public void SetProperty(string key, string value)
        {
            Log.Info($"Setting property:{key} value:{value} - NServer.conf");

            try
            {
                LoadFile();

                if (!Entries.Keys.Contains(key))
                {
                    Entries.Add(key, "");
                }

                Entries[key] = value;
                WriteFile();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                Entries.Clear();
            }
        }
    }
}
