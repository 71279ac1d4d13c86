/*
 * Builds a diagnostic zip archive for one application under the machine-wide common application
 * data folder and returns its path. GenrateDiagnosticsText first has CreateDiagnosticZip write a
 * fresh archive holding a single Diagnostic.txt entry. It then reopens that same file to add the
 * client database folder, if asked, and the log folder. The text entry is put together from
 * private helpers that each query one source: the file system, WMI, the registry, the service
 * manager, the drives, or a remote page for the public address. Most sections catch their own
 * exceptions, so a failure becomes a message line rather than ending the report.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.ServiceProcess;
using System.Text;
using System.Text.RegularExpressions;
using NCheck.Core.Util.URLUtils;
using NCheck.Core.Util.Server;
using Ionic.Zip;
using Microsoft.Win32;

namespace Utility
{
    /// <summary>
    /// Util class for diagnostic zip file creation
    /// </summary>
    public static class DiagnosticUtil
    {
        /// <summary>
        /// Creates a zip file and returns the path
        /// </summary>
        /// <returns></returns>
        public static string GenrateDiagnosticsText(string appName, bool includeDb = false)
        {
            string diagnosticFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // Every path in this class is built the same way, as the common application data
            // folder, then the app name, then a subfolder, so the archive sits beside the config,
            // database and log folders it reports on.
            diagnosticFolderPath = Path.Combine(diagnosticFolderPath, appName, "Diagnostics");
            // CreateDirectory also makes any missing parent folders, such as the app-name folder
            // itself.
            if (!Directory.Exists(diagnosticFolderPath))
            {
                Directory.CreateDirectory(diagnosticFolderPath);
            }

            // The name carries the current local time down to the second. Two calls within the
            // same second therefore produce the same path, and the later call overwrites the
            // earlier archive because CreateDiagnosticZip opens it with FileMode.Create.
            var fileName = Path.Combine(diagnosticFolderPath, "Diagnostic_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".zip");
            // This call must come first. AddDatabase and AddLogs open the archive by path with
            // ZipFile, so the file has to exist and be a complete zip before they run.
            CreateDiagnosticZip(appName, fileName);
            if (includeDb)
            {
                AddDatabase(appName, fileName);
            }
            // Logs are added last and in every case. The log tails written into Diagnostic.txt are
            // snapshots, while this step copies the whole log folder into the archive.
            AddLogs(appName, fileName);
            // The returned path points at the finished archive, because each step before this
            // saves to the same file.
            return fileName;
        }

        /// <summary>
        /// creates a new diagnostic zip file a nd addes diagnostic entry
        /// </summary>
        /// <param name="fileName">zip file name</param>
        private static void CreateDiagnosticZip(string appName, string fileName)
        {
            // FileMode.Create truncates any existing file at this path, so each call starts from
            // an empty archive.
            using (var addedfile = File.Open(fileName, FileMode.Create, FileAccess.ReadWrite))
            {
                using (var zip = new ZipOutputStream(addedfile))
                {
                    // The archive holds exactly one entry from this method. Everything the
                    // StreamWriter writes below goes into Diagnostic.txt.
                    zip.PutNextEntry("Diagnostic.txt");
                    // The nested usings close the writer, then the zip stream, then the file, in
                    // that order. The entry and the archive are therefore complete on disk before
                    // the caller reopens the path.
                    using (var writer = new StreamWriter(zip))
                    {
                        // The outer try catches anything that escapes a section, such as the .NET
                        // framework query, which has no try of its own. When that happens, the
                        // exception text replaces all the sections that would have followed.
                        try
                        {
                            writer.WriteLine($"#Installation Directory : {AppDomain.CurrentDomain.BaseDirectory}");
                            writer.WriteLine();
                            // The file listing and the public IP share this try. An exception
                            // while listing files skips the IP line as well, whereas a failure
                            // inside GetPublicIp is already turned into a message by that method.
                            try
                            {
                                writer.WriteLine();
                                // Only the top level of the install folder is listed, not its
                                // subfolders.
                                List<string> list = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.*", SearchOption.TopDirectoryOnly).ToList();
                                foreach (string file in list)
                                {
                                    writer.WriteLine("\t{0}", file);
                                }

                                writer.WriteLine();
                                writer.WriteLine($"#IP Address : {GetPublicIp()}");
                            }
                            catch (Exception)
                            {
                                writer.WriteLine("#File List : Failed to retrieve file list");
                            }

                            writer.WriteLine();

                            try
                            {
                                writer.WriteLine($"#Operating system : {GetOperatingSystemInfo()}");
                            }
                            catch (Exception)
                            {
                                writer.WriteLine($"#Operating system : Failed to detect");
                            }

                            writer.WriteLine();
                            try
                            {
                                // The config file is read into the report whole. If it is missing,
                                // ReadAllText throws and only the failure line is written, while
                                // the path line before it has already been written.
                                string configFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), appName, "config.xml");
                                writer.WriteLine("#Configuration File : {0}", configFile);
                                writer.WriteLine($"#Configuration Content : {Environment.NewLine}{File.ReadAllText(configFile)}");
                            }
                            catch (Exception)
                            {
                                writer.WriteLine($"#Configuration File : Failed to retrieve configuration information");
                            }

                            writer.WriteLine();
                            try
                            {
                                // This is the same folder that AddDatabase copies into the archive
                                // when includeDb is true. Here only the names and byte sizes of
                                // the .db files are recorded, searched recursively.
                                string databaseFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), appName, "Databases", "Client");
                                writer.WriteLine("#Database Files (Client) : {0}", databaseFolder);
                                // If the folder does not exist, GetFiles throws. The server
                                // settings line is then skipped too, because it shares this try.
                                List<string> list = Directory.GetFiles(databaseFolder, "*.db", SearchOption.AllDirectories).ToList();
                                foreach (string file in list)
                                {
                                    writer.WriteLine("\t{0} Size - {1} bytes", file, new FileInfo(file).Length);
                                }

                                writer.WriteLine("#Server settings");
                                // ReadServerSettings never throws for a missing value. It returns
                                // either the stored string or a fixed not-found message.
                                writer.WriteLine(ReadServerSettings());
                            }
                            catch (Exception)
                            {
                                writer.WriteLine($"#Database Files  : Error occurred while retrieving database information");
                            }

                            // Building the path only combines strings, so this section writes the
                            // location whether or not the folder exists.
                            try
                            {
                                string licensepath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                                licensepath = Path.Combine(licensepath, appName, "License");

                                writer.WriteLine($"#License File Location : {licensepath}");
                            }
                            catch (Exception)
                            {
                                writer.WriteLine($"#License File Location : Failed to detect license folder");
                            }

                            writer.WriteLine();
                            writer.WriteLine("#License files :");
                            try
                            {
                                // Only .lic files at the top of the License folder are matched. A
                                // missing folder throws and lands in the catch, which writes the
                                // same message as an empty folder does.
                                string[] licenses = Directory.GetFiles(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), appName, "License"), "*.lic");
                                if (licenses != null && licenses.Length > 0)
                                {
                                    foreach (string licensepath in licenses)
                                    {
                                        // Each license is written as its path, then a row of '='
                                        // as long as that path, then the file's full text. For
                                        // example, a 40-character path gets a 40-character
                                        // underline.
                                        writer.WriteLine("{0}{1}{2}{3}{4}", licensepath, Environment.NewLine, new string('=', licensepath.Length), Environment.NewLine, File.ReadAllText(licensepath));
                                    }
                                }
                                else
                                {
                                    writer.WriteLine("Unable to detect license");
                                }
                            }
                            catch (Exception)
                            {
                                writer.WriteLine("Unable to detect license");
                            }

                            writer.WriteLine();
                            writer.WriteLine("#.Net frameworks :");
                            // GetNetVersionFromRegistry returns an empty string when it finds no
                            // versions. This check then turns that empty string into Not Detected.
                            string netVersionInfo = GetNetVersionFromRegistry().ToString();
                            if (string.IsNullOrEmpty(netVersionInfo))
                            {
                                netVersionInfo = "Not Detected";
                            }

                            writer.WriteLine(netVersionInfo);
                            writer.WriteLine("#Java runtime :");
                            try
                            {
                                // GetJavaVersionFromRegistry does no null checks. A missing
                                // registry key or value throws here and becomes the
                                // unable-to-detect line.
                                writer.WriteLine(GetJavaVersionFromRegistry());
                            }
                            catch (Exception)
                            {
                                writer.WriteLine($"Unable to detect java version");
                            }

                            writer.WriteLine();
                            writer.WriteLine("#Free disk space : ");
                            try
                            {
                                writer.WriteLine(GetFreeDiskSpace());
                            }
                            catch (Exception)
                            {
                                writer.WriteLine($"Unable to detect free disk space");
                            }

                            writer.WriteLine();
                            writer.WriteLine("#NCheck Service Status :");
                            try
                            {
                                // GetServices returns the services on the local machine. Only the
                                // first one whose ServiceName matches exactly, with ordinal and
                                // case-sensitive string equality, has its status written.
                                ServiceController[] services = ServiceController.GetServices();
                                bool isFound = false;
                                foreach (ServiceController s in services)
                                {
                                    if (s.ServiceName == ApplicationConfig.SERVICE_NAME)
                                    {
                                        isFound = true;
                                        // Status is written as the enum's name, for example
                                        // Running or Stopped.
                                        writer.WriteLine(s.Status);
                                        break;
                                    }
                                }

                                if (!isFound)
                                {
                                    writer.WriteLine("Could not find the service");
                                }
                            }
                            catch (Exception)
                            {
                                writer.WriteLine($"Error occurred while getting service status ");
                            }

                            writer.WriteLine();
                            writer.WriteLine("#Log Info :");
                            try
                            {
                                string logFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                                logFolder = Path.Combine(logFolder, appName, "log");
                                // Every file in the log folder and its subfolders is included,
                                // whatever its extension. Each one gets a path header, an
                                // underline and its last 100 lines, as returned by ReadLogTail.
                                if (Directory.Exists(logFolder))
                                {
                                    foreach (string file in Directory.GetFiles(logFolder, "*.*", SearchOption.AllDirectories))
                                    {
                                        writer.WriteLine("{0}{1}{2}{3}{4}", file, Environment.NewLine, new string('=', file.Length), Environment.NewLine, ReadLogTail(file));
                                    }
                                }
                                else
                                {
                                    writer.WriteLine("#Log folder path cannot be found ");
                                }
                            }
                            catch (Exception)
                            {
                                writer.WriteLine($"Error occurred while reading log files");
                            }
                        }
                        catch (Exception e)
                        {
                            // Reached only when an exception escapes the sections' own catches.
                            // The full exception, including its stack trace, goes into the entry.
                            writer.WriteLine(e.ToString());
                        }

                        // Written whether or not the outer catch ran, so the entry always ends
                        // with a blank line.
                        writer.WriteLine();
                    }
                }
            }
        }

        private static void AddDatabase(string appName, string zipFilePath)
        {
            // The archive written by CreateDiagnosticZip is loaded so that new entries can be
            // appended to it, and Save then rewrites it at the same path.
            var zip = new ZipFile(zipFilePath);
            string databasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), appName, "Databases", "Client");
            try
            {
                // The whole client database folder goes under a Database folder inside the
                // archive. If the folder is missing or cannot be added, the error is dropped and
                // the archive is saved unchanged.
                zip.AddDirectory(databasePath, "Database");
            }
            catch (Exception)
            {
                // ignored
            }

            // Saving back to the path it was loaded from rewrites the archive with the original
            // entry plus any added ones. AddLogs depends on this file being a valid zip when it
            // opens it next.
            zip.Save(zipFilePath);
        }

        private static void AddLogs(string appName, string zipFilePath)
        {
            using (var zip = new ZipFile(zipFilePath))
            {
                string logsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), appName, "log");
                // Unlike AddDatabase, this call has no catch. A missing log folder throws out of
                // GenrateDiagnosticsText, after the archive has already been written to disk.
                zip.AddDirectory(logsPath, "log");
                zip.Save(zipFilePath);
            }
        }

        /// <summary>
        /// Reads the service parameters from the registry
        /// </summary>
        /// <returns></returns>
        private static string ReadServerSettings()
        {
            var settingsManager = new SettingsManager();
            // RegKey is used as a full registry path, root included, because Registry.GetValue
            // needs the hive name in its first argument.
            var regKey = SettingsManager.RegKey;
            try
            {
                // Registry.GetValue returns the given default, null here, when the value is
                // absent, and also returns null when the key does not exist. Both cases therefore
                // fall through to the not-found message.
                var appparamsValue = Registry.GetValue(regKey, "AppParameters", null);

                if (appparamsValue != null)
                {
                    // The cast assumes a string value. Any other registry type throws, and the
                    // catch turns that into the same not-found result.
                    return (string)appparamsValue;
                }
            }
            catch (Exception)
            {
                //nothing to be done in this stage
            }

            return "Service configuration is not found";
        }



        /// <summary>
        /// reads the last 100 lines from a text file
        /// </summary>
        /// <param name="f"></param>
        /// <returns></returns>
        private static string ReadLogTail(string f)
        {
            StringBuilder stringBuilder = new StringBuilder();
            try
            {
                // The whole file is read into memory before the tail is taken. A file held open
                // elsewhere, or any other read error, is reported through the catch instead.
                var lines = File.ReadAllLines(f);
                // A file of fewer than 100 lines is copied whole. At 100 lines or more, only the
                // last 100 are kept. For 250 lines, indexes 150 through 249 are taken. At exactly
                // 100 lines, the else branch starts at 0, which gives the same result as copying
                // the whole file.
                if (lines.Length < 100)
                {
                    for (int index = 0; index < lines.Length; index++)
                    {
                        stringBuilder.AppendLine(lines[index]);
                    }
                }
                else
                {
                    for (int index = lines.Length - 100; index < lines.Length; index++)
                    {
                        stringBuilder.AppendLine(lines[index]);
                    }
                }
            }
            catch (Exception e)
            {
                // The error message becomes the tail text for that file, so the report shows which
                // log could not be read and still goes on to the next one.
                stringBuilder.AppendLine("Failed to read log file : " + e.Message);
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Gets the list of disk space avaialable in the current machine
        /// </summary>
        /// <returns></returns>
        private static string GetFreeDiskSpace()
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Drives that are not ready, such as an empty removable drive, are skipped, because
            // reading their label or sizes would throw.
            DriveInfo[] drives = DriveInfo.GetDrives();
            foreach (var drive in drives)
            {
                if (drive.IsReady)
                {
                    stringBuilder.Append("  Volume label: ");
                    stringBuilder.Append(drive.VolumeLabel);
                    stringBuilder.Append("  File system: ");
                    stringBuilder.Append(drive.DriveFormat);
                    // AvailableFreeSpace takes the current user's quotas into account, while
                    // TotalFreeSpace is the raw free space on the volume, so the two can differ.
                    stringBuilder.Append("  Available space to current user: ");
                    stringBuilder.Append(drive.AvailableFreeSpace);
                    stringBuilder.Append(" bytes\n");
                    stringBuilder.Append("  Total available space: ");
                    stringBuilder.Append(drive.TotalFreeSpace);
                    stringBuilder.Append("bytes\n");
                    stringBuilder.Append("  Total size of drive: ");
                    stringBuilder.Append(drive.TotalSize);
                    stringBuilder.Append("bytes\n");
                }

                // Appended for every drive, ready or not, so each drive takes up at least one line
                // and skipped drives show as blank lines.
                stringBuilder.Append("\n");
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Gets the java version installed in the cient machine
        /// </summary>
        /// <returns></returns>
        private static string GetJavaVersionFromRegistry()
        {
            // Chained calls with no checks. A missing key makes OpenSubKey return null, and a
            // missing value makes GetValue return null, so either one throws. The caller relies on
            // that to write its fallback line.
            return Registry.LocalMachine.OpenSubKey("SOFTWARE\\JavaSoft\\Java Runtime Environment").GetValue("CurrentVersion").ToString();
        }

        /// <summary>
        /// Returns the public ip address of the current machine
        /// </summary>
        /// <returns></returns>
        private static string GetPublicIp()
        {
            try
            {
                // Downloads the page as text. Any network failure lands in the catch, so the
                // report gets a message rather than an exception.
                string ip = new WebClient().DownloadString("http://checkip.dyndns.org/");
                // Takes the first dotted group of four runs of 1 to 3 digits in the response. If
                // there is no match, indexing [0] throws and the catch returns the failure
                // message.
                ip = new Regex(@"\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}").Matches(ip)[0].ToString();
                return ip;
            }
            catch (Exception)
            {
                return "Failed to detect public ip address";
            }
        }

        public static string GetOperatingSystemInfo()
        {
            StringBuilder stringBuilder = new StringBuilder();
            try
            {
                // WMI query for the operating system instance. Each property below is appended
                // only when it is present, so missing fields are left out rather than printed
                // empty.
                ManagementObjectSearcher mos = new ManagementObjectSearcher("select * from Win32_OperatingSystem");

                foreach (ManagementObject managementObject in mos.Get())
                {
                    if (managementObject["Caption"] != null)
                    {
                        stringBuilder.Append("Operating System Name  :  " + managementObject["Caption"] + "\n");
                    }

                    if (managementObject["OSArchitecture"] != null)
                    {
                        stringBuilder.Append("Operating System Architecture  :  " + managementObject["OSArchitecture"] + "\n");
                    }

                    if (managementObject["CSDVersion"] != null)
                    {
                        stringBuilder.Append("Operating System Service Pack   :  " + managementObject["CSDVersion"] + "\n");
                    }

                    if (managementObject["TotalVisibleMemorySize"] != null)
                    {
                        stringBuilder.Append("Total visible memory   :  " + managementObject["TotalVisibleMemorySize"] + "\n");
                    }
                }
            }
            catch (Exception)
            {
                // Used when the WMI query throws. It falls back to Environment.OSVersion, so some
                // OS line is still produced.
                stringBuilder.Append(GetOsInfoForOldOs());
                stringBuilder.Append("\n\n");
            }

            // Appended whether or not WMI worked. When GetProcessorInfo returns null,
            // StringBuilder.Append adds nothing.
            stringBuilder.Append(GetProcessorInfo());
            return stringBuilder.ToString();
        }

        /// <summary>
        /// The operating system of the current machine
        /// </summary>
        /// <returns></returns>
        private static string GetOsInfoForOldOs()
        {
            var osver = Environment.OSVersion.Version;

            StringBuilder stringBuilder = new StringBuilder();
            string os = "Not Detected";
            // Maps platform and version numbers to a display name. Any combination not listed
            // keeps Not Detected, while the raw version fields are still printed below.
            switch (Environment.OSVersion.Platform)
            {
                case PlatformID.Win32Windows:
                    {
                        switch (osver.Minor)
                        {
                            case 0:
                                os = "95";
                                break;
                            case 10:
                                // Under the Win32Windows platform, minor version 10 is split by
                                // build number, with only build 2222 reported as 98SE.
                                if (osver.Build == 2222)
                                {
                                    os = "98SE";
                                }
                                else
                                {
                                    os = "98";
                                }
                                break;
                            case 90:
                                os = "Me";
                                break;
                        }
                    }
                    break;

                case PlatformID.Win32NT:
                    switch (osver.Major)
                    {
                        case 3:
                            os = "NT 3.51";
                            break;
                        case 4:
                            os = "NT 4.0";
                            break;
                        case 5:
                            if (osver.Minor == 0)
                            {
                                os = "2000";
                            }
                            else
                            {
                                os = "XP";
                            }
                            break;
                        case 6:
                            // For major version 6 the minor number picks the name. For example,
                            // 6.1 becomes 7. A minor above 3 leaves Not Detected.
                            if (osver.Minor == 0)
                            {
                                os = "Vista";
                            }
                            else if (osver.Minor == 1)
                            {
                                os = "7";
                            }
                            else if (osver.Minor == 2)
                            {
                                os = "8";
                            }
                            else if (osver.Minor == 3)
                            {
                                os = "8.1";
                            }
                            break;
                        case 10:
                            os = "10";
                            break;
                        default:
                            break;
                    }
                    break;
            }
            // The raw version, platform, service pack and version string are always printed after
            // the mapped name, so an unmapped OS can still be identified.
            stringBuilder.Append("operating System: " + os + "\n" + "OS Version: " + Environment.OSVersion.Version.ToString() + "\n" + "OS Platform: " + Environment.OSVersion.Platform.ToString() + "\n" + "OS SP: " + Environment.OSVersion.ServicePack.ToString() + "\n" + "OS Version String: " + Environment.OSVersion.VersionString.ToString());
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Gets the processor information
        /// </summary>
        /// <returns></returns>
        public static string GetProcessorInfo()
        {
            // Reads only the first processor's key, 0, which gives the CPU model name but not the
            // count of processors.
            var key = Registry.LocalMachine.OpenSubKey(@"Hardware\Description\System\CentralProcessor\0", RegistryKeyPermissionCheck.ReadSubTree);
            if (key != null && key.GetValue("ProcessorNameString") != null)
            {
                return key.GetValue("ProcessorNameString").ToString();
            }
            // Null is returned both when the key is missing and when it has no ProcessorNameString
            // value.
            return null;
        }

        public static string GetNetVersionFromRegistry()
        {
            StringBuilder stringBuilder = new StringBuilder();
            List<string> versions = new List<string>();
            // An empty machine name makes OpenRemoteBaseKey open the local machine's hive. The
            // using disposes the opened subkey, but the nulls that OpenSubKey can return are not
            // checked.
            using (RegistryKey baseKey = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, "").OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\"))
            {
                foreach (string versionKeyName in baseKey.GetSubKeyNames())
                {
                    // Only subkeys whose names start with "v" count as framework versions, so
                    // other entries under that key are ignored.
                    if (versionKeyName.StartsWith("v"))
                    {
                        using (RegistryKey versionKey = baseKey.OpenSubKey(versionKeyName))
                        {
                            string version = (string)versionKey.GetValue("Version", "");
                            string sp = versionKey.GetValue("SP", "").ToString();
                            string install = versionKey.GetValue("Install", "").ToString();
                            // A version key with no Install value is listed with its name and
                            // Version. One with Install "1" and a service pack is listed with an
                            // SP suffix. Install "1" without an SP adds nothing at this level.
                            if (install == "")
                            {
                                versions.Add(versionKeyName + "  " + version);
                            }
                            else if (sp != "" && install == "1")
                            {
                                versions.Add(versionKeyName + "  " + version + "  SP" + sp);
                            }

                            // A non-empty Version on the version key itself ends the handling of
                            // that key. Only keys with no Version of their own are searched one
                            // level deeper.
                            if (version != "")
                            {
                                continue;
                            }

                            foreach (string subKeyName in versionKey.GetSubKeyNames())
                            {
                                using (RegistryKey subKey = versionKey.OpenSubKey(subKeyName))
                                {
                                    // When a subkey has no Version, sp is not reread and keeps the
                                    // parent key's value. A child with Install "1" can therefore
                                    // be listed with the parent's service pack.
                                    version = (string)subKey.GetValue("Version", "");
                                    if (version != "")
                                    {
                                        sp = subKey.GetValue("SP", "").ToString();
                                    }

                                    install = subKey.GetValue("Install", "").ToString();
                                    if (install == "")
                                    {
                                        // A child with no Install value is listed under the
                                        // parent's name, not its own, and without indentation.
                                        versions.Add(versionKeyName + "  " + version);
                                    }
                                    else if (sp != "" && install == "1")
                                    {
                                        // Children with Install "1" are indented by two spaces
                                        // under their own name, with an SP suffix only when some
                                        // SP value was found.
                                        versions.Add("  " + subKeyName + "  " + version + "  SP" + sp);
                                    }
                                    else
                                    {
                                        if (install == "1")
                                        {
                                            versions.Add("  " + subKeyName + "  " + version);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Each collected line ends with "\n". When nothing was found the result is an empty
            // string, which the caller turns into Not Detected.
            if (versions.Count > 0)
            {
                foreach (string v in versions)
                {
                    stringBuilder.Append(v + "\n");
                }
            }
            return stringBuilder.ToString();
        }
    }
}
