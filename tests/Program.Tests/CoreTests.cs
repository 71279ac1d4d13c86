using System;
using System.Globalization;
using System.IO;
using NCheck.Core.LocaleHelper;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Util.URLUtils;
using Newtonsoft.Json;
using Xunit;

namespace Program.Tests
{
    public class CoreTests
    {
        [Fact]
        public void ServerJsonReadsUnknownEnumsAsDefaultAndDatesInTheirFormat()
        {
            var group = JsonConvert.DeserializeObject<UserGroup>("{\"groupId\":3,\"createdAt\":\"2024-05-06 07:08:09\"}");
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), group.CreatedAt);
            Assert.Contains("\"createdAt\":\"2024-05-06 07:08:09\"", JsonConvert.SerializeObject(group));

            Assert.Equal(NCheckResponseStatus.UNKNOWN_ERROR, JsonConvert.DeserializeObject<NCheckResponseStatus>("\"NO_SUCH_STATUS\""));
            Assert.Equal(EventType.NOTKNOWN, JsonConvert.DeserializeObject<EventType>("null"));
            Assert.Equal(80, JsonConvert.DeserializeObject<EventLog>("{\"faceMaskConfidence\":80}").FaceMaskConfidence);
            Assert.False(JsonConvert.DeserializeObject<VisitJob>("{\"autoschedule\":false}").autoSchedule);

            var licence = JsonConvert.DeserializeObject<LicenseContent>("{\"expiredAt\":86400}");
            Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc), licence.ExpiredAt);
        }

        [Fact]
        public void SettingsAreSavedToConfigXmlAndReadBack()
        {
            var app = "CoreTests" + Guid.NewGuid().ToString("N");
            var settings = new NCheckSettings(app);
            var s = settings.Settings;
            s.InOutTimeInterval = 42;
            s.CameraGuidanceMessage = "look here";
            settings.Settings = s;

            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), app, "config.xml");
            Assert.True(File.Exists(path));
            var again = new NCheckSettings(app).Settings;
            Assert.Equal(42, again.InOutTimeInterval);
            Assert.Equal("look here", again.CameraGuidanceMessage);
            Directory.Delete(Path.GetDirectoryName(path), true);
        }

        [Fact]
        public void LoggerWritesUnderTheConfiguredPath()
        {
            var product = "CoreTestsLog" + Guid.NewGuid().ToString("N");
            LoggerManager.ConfigureLogPath(product, "Unit");
            LoggerManager.GetLogger(typeof(CoreTests)).Info("hello log");
            log4net.LogManager.Shutdown();

            var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), product, "log", "client", "UnitLog.txt");
            Assert.Contains("hello log", File.ReadAllText(file));
        }

        [Fact]
        public void PasswordPolicyAcceptsOnlyStrongMatchingPasswords()
        {
            Assert.True(PasswordPolicy.ValidatePwd("Abcdef1!", "Abcdef1!"));
            Assert.False(PasswordPolicy.ValidatePwd("Abcdef1!", "Abcdef1?"));
            Assert.False(PasswordPolicy.ValidatePwd("abcdef1!", "abcdef1!"));
            Assert.False(PasswordPolicy.ValidatePwd("Abcdefg1", "Abcdefg1"));
            Assert.False(PasswordPolicy.ValidatePwd("Abc1!", "Abc1!"));
        }

        [Fact]
        public void LocaleHelperKeepsAndRestoresTheCulture()
        {
            var before = CultureInfo.CurrentUICulture;
            try
            {
                LocaleHelper.SetCurrentUiCulture("fr");
                Assert.Equal("fr", LocaleHelper.GetCurrentUiCulture());
                LocaleHelper.InitializeCultures();
                Assert.Equal("fr", CultureInfo.CurrentUICulture.Name);
            }
            finally
            {
                LocaleHelper.SetCurrentUiCulture(LocaleHelper.SupportedLanguage.DefaultLanguage.Culture);
                CultureInfo.CurrentUICulture = before;
            }
        }
    }
}
