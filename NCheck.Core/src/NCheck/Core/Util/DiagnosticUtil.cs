/*
 * Builds a diagnostics zip for an application. It holds a text report on the host and the
 * application's files, and optionally the client database files and the client log files, all read
 * from the application's folder under the common application data directory.
 * GenrateDiagnosticsText opens the archive and fills it in a fixed order: DiagTextFile writes the
 * report entry, AddDbFiles runs only when asked, and AddLogFiles runs last. The report calls the
 * Get* helpers one section at a time, and each section is wrapped so that a failure writes a short
 * message instead of stopping the report. The only state the class shares is its logger, so calls
 * can run in any order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.ServiceProcess;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System.Runtime.CompilerServices;
using NCheck.Core.Util.Server;

// ReSharper disable CommentTypo

namespace NCheck.Core.Util
{
    /// <summary>   Diagnostics utilities. </summary>
    public static class DiagnosticUtil
    {
        /// <summary>   The logger. </summary>
        private static readonly NCheck.Core.LoggerUtil.ILogger logger;

        /// <summary>   Initializes the <see cref="DiagnosticUtil"/> class. </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static DiagnosticUtil()
        {
            // The logger is looked up by the declaring type through reflection, so its log entries
            // carry this class's name.
            logger = NCheck.Core.LoggerUtil.LoggerManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        }

        /// <summary>   Generate diagnostic file. </summary>
        /// <param name="appName">      Name of the application. </param>
        /// <param name="includeDb">    If the database file need to be added as well. </param>
        /// <returns>   Diagnostics file name with path. </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GenrateDiagnosticsText(string appName, bool includeDb = false)
        {
            // Every path this class reads or writes sits under the common application data folder,
            // in a subfolder named by appName.
            string specialFolderbase = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // The Diagnostics subfolder is created on first use, so a fresh install can still
            // produce an archive.
            specialFolderbase = Path.Combine(specialFolderbase, appName, "Diagnostics");
            if (!Directory.Exists(specialFolderbase))
            {
                Directory.CreateDirectory(specialFolderbase);
            }

            // The name carries a timestamp down to the second, for example
            // Diagnostic_2024-01-02_13-05-09.zip. Two calls in the same second get the same name,
            // and FileMode.Create below then overwrites the earlier archive.
            string diagnosticFile = Path.Combine(specialFolderbase, "Diagnostic_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".zip");
            // The nested usings dispose the archive before the stream. Disposing the archive is
            // what writes the zip directory, so the file is only complete once both blocks have
            // exited.
            using (var compressedFileStream = new FileStream(diagnosticFile, FileMode.Create))
            {
                // In Create mode only one entry may be open for writing at a time. Each helper
                // therefore closes its entry stream before it creates the next entry.
                using (var zipArchive = new ZipArchive(compressedFileStream, ZipArchiveMode.Create))
                {
                    // The report entry is written first and ends up at the top of the archive. Its
                    // own errors are caught inside DiagTextFile.
                    DiagTextFile(appName, zipArchive);
                    if (includeDb)
                    {
                        AddDbFiles(appName, zipArchive);
                    }

                    // Exceptions from AddLogFiles are not caught here. They leave the using blocks
                    // and reach the caller, and no path is returned.
                    AddLogFiles(appName, zipArchive);
                }
            }

            // The path is returned only after the archive has been disposed and flushed to disk.
            return diagnosticFile;
        }

        /// <summary>   Generates the diag text file. </summary>
        /// <param name="appName">      Name of the application. </param>
        /// <param name="zipArchive">   The zip archive. </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DiagTextFile(string appName, ZipArchive zipArchive)
        {
            // The writer owns the entry stream. Disposing the writer at the end of this block
            // closes the entry before the caller creates the next one.
            using (StreamWriter stmWriter = new StreamWriter(zipArchive.CreateEntry("Diagnostic.txt").Open()))
            {
                // This outer try catches anything a section does not handle itself, for example
                // the .NET lookup below. It writes the exception text and skips every section that
                // follows.
                try
                {
                    stmWriter.WriteLine("#Installation Directory : " + AppDomain.CurrentDomain.BaseDirectory);
                    stmWriter.WriteLine();
                    try
                    {
                        stmWriter.WriteLine();

                        // Only the top level of the application's base directory is listed, and
                        // full paths are written.
                        List<string> fileList = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.*", SearchOption.TopDirectoryOnly).ToList();
                        foreach (string file in fileList)
                        {
                            stmWriter.WriteLine("\t{0}", file);
                        }

                        stmWriter.WriteLine();

                        // The public address lookup shares this try with the file listing. A
                        // failure while listing files therefore also skips the address line.
                        stmWriter.WriteLine("#IP Address : {0}", GetPublicIPAddress());
                    }
                    catch (Exception)
                    {
                        stmWriter.WriteLine("#File List : Failed to retrieve file list");
                    }

                    stmWriter.WriteLine();

                    try
                    {
                        stmWriter.WriteLine("#Operating system : {0}", GetOperatingSystemInfo());
                    }
                    catch (Exception)
                    {
                        stmWriter.WriteLine("#Operating system : Failed to detect");
                    }

                    stmWriter.WriteLine();

                    try
                    {
                        // The configuration file path is fixed as config.xml in the application's
                        // data folder.
                        string webConfigFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), appName, "config.xml");

                        stmWriter.WriteLine("#Configuration File : {0}", webConfigFile);
                        // Passing -1 to GetFile reads the whole file. A read failure is logged
                        // there and yields an empty content block.
                        stmWriter.WriteLine("#Configuration Content : {0}{1}", Environment.NewLine, GetFile(webConfigFile, -1));
                    }
                    catch (Exception)
                    {
                        stmWriter.WriteLine("#Configuration File : Failed to retrieve configuration information");
                    }

                    stmWriter.WriteLine();

                    try
                    {
                        string dbPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), appName, "Databases", "Client");

                        stmWriter.WriteLine("#Database Files (Client) : {0}", dbPath);
                        // The search is recursive and only matches *.db files. A missing folder
                        // throws, which also skips the server settings lines below.
                        List<string> dbFileList = Directory.GetFiles(dbPath, "*.db", SearchOption.AllDirectories).ToList();
                        foreach (string file in dbFileList)
                        {
                            stmWriter.WriteLine("\t{0} Size - {1} bytes", file, new FileInfo(file).Length);
                        }

                        stmWriter.WriteLine("#Server settings");
                        // The server settings come from a registry value and are written as a
                        // single raw string.
                        stmWriter.WriteLine(GetEWSettingsAsStr());
                    }
                    catch (Exception)
                    {
                        stmWriter.WriteLine("#Database Files  : Error occurred while retrieving database information");
                    }

                    try
                    {
                        string specialFolderbase = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                        specialFolderbase = Path.Combine(specialFolderbase, appName, "License");

                        stmWriter.WriteLine("#License File Location : {0}", specialFolderbase);
                    }
                    catch (Exception)
                    {
                        stmWriter.WriteLine("#License File Location : Failed to detect license folder");
                    }

                    stmWriter.WriteLine();

                    stmWriter.WriteLine("#License files :");

                    try
                    {
                        // Each license file is written in full, headed by its path and an
                        // underline of '=' as long as that path. For example, a 20-character path
                        // gets 20 '=' characters.
                        string[] licenceFiles = Directory.GetFiles(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), appName, "License"), "*.*");

                        if (licenceFiles != null && licenceFiles.Length > 0)
                        {
                            foreach (string file in licenceFiles)
                            {
                                // GetFile is given -1, so no line limit applies to license files.
                                stmWriter.WriteLine("{0}{1}{2}{3}{4}", file, Environment.NewLine, new string('=', file.Length), Environment.NewLine, GetFile(file, -1));
                            }
                        }
                        else
                        {
                            stmWriter.WriteLine("Unable to detect license");
                        }
                    }
                    catch (Exception)
                    {
                        stmWriter.WriteLine("Unable to detect license");
                    }

                    stmWriter.WriteLine();

                    stmWriter.WriteLine("#.Net frameworks :");

                    // An empty result means no matching registry entries were found. It is
                    // replaced with "Not Detected" just below.
                    string frameworks = GetNetVersionFromRegistry().ToString();
                    if (string.IsNullOrEmpty(frameworks))
                    {
                        frameworks = "Not Detected";
                    }

                    stmWriter.WriteLine(frameworks);

                    stmWriter.WriteLine("#Java runtime :");

                    try
                    {
                        stmWriter.WriteLine(GetJavaVersion());
                    }
                    catch (Exception)
                    {
                        stmWriter.WriteLine("Unable to detect java version");
                    }

                    stmWriter.WriteLine();

                    stmWriter.WriteLine("#Free disk space : ");

                    try
                    {
                        stmWriter.WriteLine(GetFreeDiskSpace());
                    }
                    catch (Exception)
                    {
                        stmWriter.WriteLine("Unable to detect free disk space");
                    }

                    stmWriter.WriteLine();

                    stmWriter.WriteLine("#NCheck Service Status :");

                    try
                    {
                        // All installed services are enumerated, and the first one whose
                        // ServiceName matches the configured name exactly, case-sensitively, is
                        // reported.
                        ServiceController[] services = ServiceController.GetServices();

                        bool foundServie = false;
                        foreach (ServiceController svrController in services)
                        {
                            if (svrController.ServiceName == URLUtils.ApplicationConfig.SERVICE_NAME)
                            {
                                foundServie = true;
                                // Status is written as its enum name, for example Running or
                                // Stopped.
                                stmWriter.WriteLine(svrController.Status);
                                break;
                            }
                        }

                        if (!foundServie)
                        {
                            stmWriter.WriteLine("Could not find the service");
                        }
                    }
                    catch (Exception)
                    {
                        stmWriter.WriteLine("Error occurred while getting service status ");
                    }

                    stmWriter.WriteLine();

                    stmWriter.WriteLine("#Log Info :");
                    try
                    {
                        // This section reads the whole log folder recursively and caps each file
                        // at 100 lines. AddLogFiles separately copies complete files from the
                        // client subfolder into the archive.
                        var logFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), appName, "log");
                        if (Directory.Exists(logFolder))
                        {
                            var logFiles = Directory.GetFiles(logFolder, "*.*", SearchOption.AllDirectories);
                            foreach (var file in logFiles)
                            {
                                // Retrieves 100 lines from the file
                                stmWriter.WriteLine("{0}{1}{2}{3}{4}", file, Environment.NewLine, new string('=', file.Length), Environment.NewLine, GetFile(file, 100));
                            }
                        }
                        else
                        {
                            stmWriter.WriteLine("#Log folder path cannot be found ");
                        }
                    }
                    catch (Exception)
                    {
                        stmWriter.WriteLine("Error occurred while reading log files");
                    }
                }
                catch (Exception err)
                {
                    // The full exception, including its stack trace, goes into the report, so a
                    // failed run still leaves a readable cause.
                    stmWriter.WriteLine(err.ToString());
                }

                // This trailing blank line is written on both the success path and the failure
                // path.
                stmWriter.WriteLine();
            }
        }

        /// <summary>   Adds a database files. </summary>
        /// <param name="appName">      Name of the application. </param>
        /// <param name="zipArchive">   The zip archive. </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AddDbFiles(string appName, ZipArchive zipArchive)
        {
            // Database files are copied from the same client folder that the report lists. Unlike
            // the report, every file is taken, not just *.db files, and subfolders are not
            // included.
            string dbLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), appName, "Databases", "Client");

            try
            {
                // A name ending in '/' creates an empty directory entry, so the folder appears in
                // the archive even when it has no files.
                zipArchive.CreateEntry("Databases/Client/");
                var dbFiles = Directory.GetFiles(dbLocation);
                foreach (var dbFile in dbFiles)
                {
                    // The entry is created before the source is opened. If the copy then fails,
                    // the archive still holds an empty entry under that file's name.
                    using (var stm = zipArchive.CreateEntry("Databases/Client/" + Path.GetFileName(dbFile)).Open())
                    {
                        try
                        {
                            // FileShare.ReadWrite lets the file be opened even while another
                            // process holds it open for writing.
                            using (FileStream fs = File.Open(dbFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                fs.CopyTo(stm);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure on one file is logged and the loop moves on to the next
                            // file.
                            logger.Error("Error adding " + dbFile, ex);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>   Adds a log files. </summary>
        /// <param name="appName">      Name of the application. </param>
        /// <param name="zipArchive">   The zip archive. </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AddLogFiles(string appName, ZipArchive zipArchive)
        {
            // Only the client subfolder of the log folder is copied, without its own subfolders.
            string dbLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), appName, "log", "client");

            // The log directory entry is created before the existence check, so every archive has
            // a log/ folder, even an empty one.
            zipArchive.CreateEntry("log/");
            if (!Directory.Exists(dbLocation))
            {
                return;
            }

            var dbFiles = Directory.GetFiles(dbLocation);
            foreach (var dbFile in dbFiles)
            {
                // As with the database files, the entry exists before the copy, so a file that
                // cannot be read shows up empty rather than missing.
                using (Stream stm = zipArchive.CreateEntry("log/" + Path.GetFileName(dbFile)).Open())
                {
                    try
                    {
                        using (FileStream fs = File.Open(dbFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            fs.CopyTo(stm);
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.Error("Error adding " + dbFile, ex);
                    }
                }
            }
        }

        /// <summary>   Gets information about the ew config string. </summary>
        /// <returns>   The ew config string information. </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetEWSettingsAsStr()
        {
            SettingsManager settingsManager = new SettingsManager();
            // Registry.GetValue takes a full key path that includes the root hive. With a default
            // of null, it returns null both when the key is missing and when the value is missing.
            string regKey = NCheck.Core.Util.Server.SettingsManager.RegKey;
            try
            {
                var appParameter = Registry.GetValue(regKey, "AppParameters", null);
                if (appParameter != null)
                {
                    // A value that is not a string makes this cast throw, and the catch then falls
                    // through to the fallback text.
                    return (string)appParameter;
                }
            }
            catch (Exception)
            {
                // ignored
            }

            // This text is returned both when no value is found and when reading it fails.
            return "Service configuration is not found";
        }

        /// <summary>   Gets the file. </summary>
        /// <param name="path"> Full pathname of the file. </param>
        /// <param name="maxLineCount">Number of max lines to read (default = 100, -1 for all)</param>
        /// <returns>   The file. </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetFile(string path, int maxLineCount = 100)
        {
            // The builder collects whatever was read before an error, so a partial read returns
            // the lines already appended.
            StringBuilder sb = new StringBuilder();
            try
            {
                // Opening with FileShare.ReadWrite lets the method read log and license files that
                // are still open for writing elsewhere.
                using (FileStream fs = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (StreamReader reader = new StreamReader(fs))
                    {
                        int lineCount = 0;
                        string line;
                        while ((maxLineCount < 0 || (++lineCount <= maxLineCount)) && (line = reader.ReadLine()) != null)
                        {
                            sb.AppendLine(line);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged rather than thrown, so callers always get a string, possibly
                // an empty one.
                logger.Error("Error adding " + path, ex);
            }
            // Each line ends with Environment.NewLine, because it was added through AppendLine.
            return sb.ToString();
        }

        /// <summary>   Gets the free disk space. </summary>
        /// <returns>   The free disk space. </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetFreeDiskSpace()
        {
            StringBuilder sb = new StringBuilder();
            // All drives are listed, including drives that are not ready.
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                // Reading the label, format or sizes of a drive that is not ready would throw.
                // Such drives are skipped and contribute only the blank separator below.
                if (drive.IsReady)
                {
                    sb.Append("  Volume label: ");
                    sb.Append(drive.VolumeLabel);

                    sb.Append("  File system: ");
                    sb.Append(drive.DriveFormat);

                    sb.Append("  Available space to current user: ");
                    sb.Append(drive.AvailableFreeSpace);
                    sb.Append(" bytes\n");

                    sb.Append("  Total available space: ");
                    sb.Append(drive.TotalFreeSpace);
                    sb.Append("bytes\n");

                    sb.Append("  Total size of drive: ");
                    sb.Append(drive.TotalSize);
                    sb.Append("bytes\n");
                }

                // Every drive, ready or not, is followed by one blank line.
                sb.Append("\n");
            }

            return sb.ToString();
        }

        /// <summary>   Gets the java version. </summary>
        /// <returns>   The java version. </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetJavaVersion()
        {
            // The Java runtime version is read from the machine-wide registry hive.
            using (RegistryKey javaKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\JavaSoft\Java Runtime Environment"))
            {
                // If the key or the CurrentVersion value is missing, this line throws. The caller
                // turns that into its "Unable to detect java version" line.
                return javaKey.GetValue("CurrentVersion").ToString();
            }
        }

        /// <summary>   Gets public ip address. </summary>
        /// <returns>   The public ip address. </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetPublicIPAddress()
        {
            try
            {
                // Querying public ip address
                string response = new System.Net.WebClient().DownloadString("http://checkip.dyndns.org/");
                // The first dotted quad of one to three digits per part is taken from the
                // response. If there is no match, indexing [0] throws, and the catch returns the
                // failure text.
                response = new Regex(@"\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}").Matches(response)[0].ToString();

                return response;
            }
            catch (Exception)
            {
                // All failures end here, including network errors and a response without an
                // address.
                return "Failed to detect public ip address";
            }
        }

        /// <summary>   Gets the operating system information. </summary>
        /// <returns>   The operating system information. </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetOperatingSystemInfo()
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                // Querying operating system information
                var searcher = new ManagementObjectSearcher("select * from Win32_OperatingSystem");
                // Win32_OperatingSystem normally yields one instance. Any instance it returns is
                // appended, each property line only when the property is not null.
                foreach (ManagementObject queryObj in searcher.Get())
                {
                    if (queryObj["Caption"] != null)
                    {
                        sb.Append("Operating System Name  :  " + queryObj["Caption"] + "\n");
                    }

                    if (queryObj["OSArchitecture"] != null)
                    {
                        sb.Append("Operating System Architecture  :  " + queryObj["OSArchitecture"] + "\n");
                    }

                    if (queryObj["CSDVersion"] != null)
                    {
                        sb.Append("Operating System Service Pack   :  " + queryObj["CSDVersion"] + "\n");
                    }

                    if (queryObj["TotalVisibleMemorySize"] != null)
                    {
                        sb.Append("Total visible memory   :  " + queryObj["TotalVisibleMemorySize"] + "\n");
                    }
                }
            }
            catch (Exception)
            {
                // The Environment-based fallback is used only when the WMI query throws. An empty
                // result set adds nothing here.
                sb.Append(GetOSDetailsByVersion());
                sb.Append("\n\n");
            }

            // Processor info is appended on both paths. A null result from GetProcessorInfo
            // appends nothing.
            sb.Append(GetProcessorInfo());

            return sb.ToString();
        }

        /// <summary>   Gets operating system details by version. </summary>
        /// <returns>   The operating system details by version. </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetOSDetailsByVersion()
        {
            Version ver = Environment.OSVersion.Version;
            StringBuilder sb = new StringBuilder();

            string os = "Not Detected";

            // The switch used depends on the platform. Win32Windows is mapped by minor version,
            // and Win32NT by major version.
            if (Environment.OSVersion.Platform == PlatformID.Win32Windows)
            {
                switch (ver.Minor)
                {
                    case 0:
                        os = "95";
                        break;
                    // The guarded case must come before the plain case 10, so that build 2222 is
                    // told apart from other builds with the same minor version.
                    case 10 when ver.Build == 2222:
                        os = "98SE";
                        break;
                    case 10:
                        os = "98";
                        break;
                    case 90:
                        os = "Me";
                        break;
                }
            }
            else if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                switch (ver.Major)
                {
                    case 3:
                        os = "NT 3.51";
                        break;
                    case 4:
                        os = "NT 4.0";
                        break;
                    case 5:
                        // A major version of 5 maps to "2000" for minor 0 and to "XP" for any
                        // other minor.
                        os = ver.Minor == 0 ? "2000" : "XP";
                        break;
                    case 6:
                        // A major version of 6 maps minor 0 to Vista, 1 to 7 and 2 to 8. Any other
                        // minor falls through to 8.1.
                        os = ver.Minor == 0 ? "Vista" : ver.Minor == 1 ? "7" : ver.Minor == 2 ? "8" : "8.1";
                        break;
                    case 10:
                        os = "10";
                        break;
                }
            }

            // The raw version, platform, service pack and version string are always added, so the
            // details remain even when os stays "Not Detected".
            sb.Append("operating System: " + os + 
                      "\nOS Version: " + Environment.OSVersion.Version.ToString() + 
                      "\nOS Platform: " + Environment.OSVersion.Platform.ToString() + 
                      "\nOS SP: " + Environment.OSVersion.ServicePack.ToString() + 
                      "\nOS Version String: " + Environment.OSVersion.VersionString.ToString());

            return (sb.ToString());
        }

        /// <summary>   Gets information about the processor. </summary>
        /// <returns>   The processor information. </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetProcessorInfo()
        {
            // Only the first processor entry, number 0, is read.
            using (var processorKey = Registry.LocalMachine.OpenSubKey(@"Hardware\Description\System\CentralProcessor\0", RegistryKeyPermissionCheck.ReadSubTree))
            {
                if (processorKey != null && processorKey.GetValue("ProcessorNameString") != null)
                {
                    return processorKey.GetValue("ProcessorNameString").ToString();
                }
            }

            // Null means the key or the ProcessorNameString value was missing.
            return null;
        }

        /// <summary>   Gets the net version from registry. </summary>
        /// <returns>   The net version from registry. </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetNetVersionFromRegistry()
        {
            StringBuilder sb = new StringBuilder();
            List<string> netFrameWorkList = new List<string>();
            // An empty machine name opens the local machine's hive. If the NDP key is absent,
            // ndpKey is null and the enumeration below throws.
            using (RegistryKey baseKey = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, ""))
            using (RegistryKey ndpKey = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\"))
            {
                foreach (string versionKeyName in ndpKey.GetSubKeyNames())
                {
                    // Only subkeys whose names start with "v" are treated as framework versions.
                    if (versionKeyName.StartsWith("v"))
                    {
                        RegistryKey versionKey = ndpKey.OpenSubKey(versionKeyName);
                        // A missing Version value gives "". In that case the version is looked up
                        // in the subkeys further down.
                        string name = (string)versionKey.GetValue("Version", "");
                        string sp = versionKey.GetValue("SP", "").ToString();
                        string install = versionKey.GetValue("Install", "").ToString();
                        // A key without an Install value is listed by its name and version alone,
                        // for example "v4  " when the version is also empty.
                        if (install == "")
                        {
                            //no install info, must be later.
                            netFrameWorkList.Add(versionKeyName + "  " + name);
                        }
                        else
                        {
                            // When Install is present, the key is listed only if it is "1" and an
                            // SP value exists, for example "v3.5  <version>  SP1".
                            if (sp != "" && install == "1")
                            {
                                netFrameWorkList.Add(versionKeyName + "  " + name + "  SP" + sp);
                            }
                        }

                        // An empty version marks a key whose details sit one level down, in
                        // subkeys such as Full or Client.
                        if (name == "")
                        {
                            foreach (string subKeyName in versionKey.GetSubKeyNames())
                            {
                                RegistryKey subKey = versionKey.OpenSubKey(subKeyName);
                                // The version is re-read for each subkey. It is not carried over
                                // from the previous subkey.
                                name = (string)subKey.GetValue("Version", "");
                                if (name != "")
                                {
                                    // SP is updated only when the subkey has a version. Otherwise
                                    // the SP value already held from the parent or an earlier
                                    // subkey is kept.
                                    sp = subKey.GetValue("SP", "").ToString();
                                }

                                install = subKey.GetValue("Install", "").ToString();
                                // A subkey without Install is listed under the parent's name, not
                                // the subkey's name.
                                if (install == "")
                                {
                                    netFrameWorkList.Add(versionKeyName + "  " + name);
                                }
                                else
                                {
                                    //install information is exist.
                                    if (sp != "" && install == "1")
                                    {
                                        // Subkey lines start with two spaces, so they read as
                                        // nested under their parent. For example, Full with
                                        // Version X, SP 0 and Install "1" gives "  Full  X  SP0".
                                        netFrameWorkList.Add("  " + subKeyName + "  " + name + "  SP" + sp);
                                    }
                                    else if (install == "1")
                                    {
                                        netFrameWorkList.Add("  " + subKeyName + "  " + name);
                                    }
                                }

                                // Subkeys are opened without using blocks, so each one is disposed
                                // explicitly once it has been read.
                                subKey.Dispose();
                            }
                        }

                        versionKey.Dispose();
                    }
                }
            }

            // Each entry is followed by "\n". No entries gives an empty string, which the report
            // shows as "Not Detected".
            if (netFrameWorkList.Count > 0)
            {
                foreach (string s in netFrameWorkList)
                {
                    sb.Append(s + "\n");
                }
            }

            return sb.ToString();
        }
    }
}
