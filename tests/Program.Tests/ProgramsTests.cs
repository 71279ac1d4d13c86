using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using NCheck.Core.Model;
using NCheck.Core.Util;
using NCheck.Core.Util.URLUtils;
using Xunit;

namespace Program.Tests
{
    public class ProgramsTests
    {
        private static int RunLicenseActivator(params string[] args)
        {
            var entryPoint = Assembly.Load("LicenseActivator").EntryPoint;
            return (int)entryPoint.Invoke(null, new object[] { args });
        }

        [Fact]
        public void LicenseActivatorInstallsLicenseFileAndWritesSerialFile()
        {
            string licenseFolder = Path.Combine(ApplicationConfig.GetApplicationDataPath(), "License");
            string sourceFolder = Path.Combine(Path.GetTempPath(), "activator " + Guid.NewGuid().ToString("N"));
            string sourceFile = Path.Combine(sourceFolder, "test licence.lic");
            string installedFile = Path.Combine(licenseFolder, "test licence.lic");
            string serialFile = Path.Combine(licenseFolder, "NTLicense.lic");
            string savedSerial = File.Exists(serialFile) ? File.ReadAllText(serialFile) : null;
            Directory.CreateDirectory(sourceFolder);
            File.WriteAllText(sourceFile, "licence text");
            try
            {
                // An unquoted path with a space arrives as two arguments.
                string[] pathParts = sourceFile.Split(new[] { ' ' }, 2);
                Assert.Equal((int)LicenseExecutionResultFlag.Success, RunLicenseActivator("LicenseFile", pathParts[0], pathParts[1]));
                Assert.Equal("licence text", File.ReadAllText(installedFile));

                Assert.Equal((int)LicenseExecutionResultFlag.Success, RunLicenseActivator("SerialNumber", "PROJECT-7", "AAAA-BBBB"));
                Assert.Equal("PROJECT-7 AAAA-BBBB", File.ReadAllText(serialFile));

                Assert.Equal((int)LicenseExecutionResultFlag.Error, RunLicenseActivator("LicenseFile", Path.Combine(sourceFolder, "missing.lic")));
            }
            finally
            {
                File.Delete(installedFile);
                File.Delete(serialFile);
                if (savedSerial != null)
                {
                    File.WriteAllText(serialFile, savedSerial);
                }
                Directory.Delete(sourceFolder, true);
            }
        }

        [Fact]
        public void DiagnosticZipIsMadeWhenLogFolderIsMissing()
        {
            string appName = "DiagnosticsTest" + Guid.NewGuid().ToString("N");
            string appFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), appName);
            var proxy = System.Net.WebRequest.DefaultWebProxy;
            // The public-ip lookup names an outside host: send it to a closed local port instead.
            System.Net.WebRequest.DefaultWebProxy = new System.Net.WebProxy("http://127.0.0.1:1");
            try
            {
                string zipFile = DiagnosticUtil.GenrateDiagnosticsText(appName, true);

                using (ZipArchive zip = ZipFile.OpenRead(zipFile))
                {
                    var names = zip.Entries.Select(entry => entry.FullName).ToList();
                    Assert.Equal(new[] { "Diagnostic.txt", "Databases/Client/", "log/" }, names);
                    using (var reader = new StreamReader(zip.GetEntry("Diagnostic.txt").Open()))
                    {
                        Assert.Contains("#IP Address : ", reader.ReadToEnd());
                    }
                }
            }
            finally
            {
                System.Net.WebRequest.DefaultWebProxy = proxy;
                Directory.Delete(appFolder, true);
            }
        }
    }
}
