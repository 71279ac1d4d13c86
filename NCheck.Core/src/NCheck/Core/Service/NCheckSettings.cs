/*
 * Persists a settings object as XML in config.xml, inside a per-application folder in the
 * machine-wide application data directory. NCheckSettings forwards its Settings property to a
 * SettingsImpl<Settings> built with the application name. SettingsImpl loads the file lazily on
 * the first read and rewrites the whole file on every assignment. Reading from disk and writing
 * share one lock object per instance, while the cached value itself is read and assigned without
 * locking.
 */
using System;

using NCheck.Core.Model;

namespace NCheck.Core.Service
{
    public class NCheckSettings : INCheckSettings
    {
        private SettingsImpl<Settings> _settings;

        public NCheckSettings(string appName)
        {
            _settings = new SettingsImpl<Settings>(appName);
        }

        public Settings Settings
        {
            get
            {
                return _settings.Settings;
            }
            set
            {
                _settings.Settings = value;
            }
        }
    }

    public class SettingsImpl<T> where T : new()
    {
        private T settings;
        /// <summary>
        /// This default name is replaced by the constructor's appName, which decides the folder
        /// used for both reading and writing.
        /// </summary>
        private string AppName = NCheck.Core.Util.URLUtils.ApplicationConfig.APPLICATION_NAME;
        private object writeLocker;

        public T Settings
        {
            get
            {
                // Loads only once: after the first read the cached instance is returned even if
                // the file changes on disk.
                if (settings is null)
                {
                    settings = GetSettings();
                }

                return settings;
            }
            set
            {
                settings = value;
                // Assigning null still writes a file, because WriteSettings substitutes a default
                // T before serializing.
                WriteSettings();
            }
        }
        public SettingsImpl(string appName)
        {
            writeLocker = new object();
            AppName = appName;
        }

        private T GetSettings()
        {
            if (settings is null)
            {
                // Starting from a default T means a missing file, or a deserialize failure
                // swallowed below, still yields a usable non-null object.
                settings = new T();
                string dir = System.IO.Path.Combine(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), AppName), "config.xml");

                if (System.IO.File.Exists(dir))
                {
                    lock (writeLocker)
                    {
                        using (System.IO.StreamReader _TextReader = new System.IO.StreamReader(dir))
                        {
                            try
                            {
                                settings = (T)new System.Xml.Serialization.XmlSerializer(typeof(T)).Deserialize(_TextReader);
                            }
                            catch (Exception) { }
                            finally
                            {
                                _TextReader.Close();
                            }
                        }
                    }
                }
            }

            return settings;
        }

        private void WriteSettings()
        {
            if (settings is null)
            {
                settings = new T();
            }

            string commonFolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), AppName);
            string finalDirectory = System.IO.Path.Combine(commonFolder, "config.xml");

            lock (writeLocker)
            {
                try
                {
                    if (!System.IO.Directory.Exists(commonFolder))
                    {
                        System.IO.Directory.CreateDirectory(commonFolder);
                    }

                    // Only a newly created file gets the extra access rule, which allows full
                    // control to the world SID. An existing file keeps its current permissions,
                    // and any failure here is swallowed so the write below is still attempted.
                    if (!System.IO.File.Exists(finalDirectory))
                    {
                        System.IO.File.Create(finalDirectory).Close();
                        var encryptUser = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null);
                        System.Security.AccessControl.FileSecurity fSecurity = System.IO.File.GetAccessControl(finalDirectory);
                        // Add the FileSystemAccessRule to the security settings.
                        fSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(encryptUser,
                            System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
                        // Set the new access settings.
                        System.IO.File.SetAccessControl(finalDirectory, fSecurity);
                    }
                }
                catch (Exception) { }

                // StreamWriter overwrites the file from the start. Opening it sits outside any
                // try, so an I/O failure here reaches the caller of the Settings setter, while
                // serializer errors are swallowed.
                using (System.IO.StreamWriter _TextWriter = new System.IO.StreamWriter(finalDirectory))
                {
                    try
                    {
                        var ser = new System.Xml.Serialization.XmlSerializer(typeof(T));
                        ser.Serialize(_TextWriter, settings);
                    }
                    catch (Exception) { }
                    finally
                    {
                        _TextWriter.Close();
                    }
                }
            }
        }
    }
}
