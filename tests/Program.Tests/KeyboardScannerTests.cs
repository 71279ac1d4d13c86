using System;
using System.Linq;
using NCheck.Core.Service;
using NCheck.Core.Service.Keyboard;
using PasswordCaptureSupport.Service.PasswordScanner;
using Prism.Ioc;
using UserIdCaptureSupport.Service.UserIdScanner;
using Xunit;

namespace Program.Tests
{
    [Collection("ContainerLocator")]
    public class KeyboardScannerTests
    {
        private static IKeyboardScanner SourceInNewRun(string app, Func<IKeyboardScannerService> service)
        {
            ContainerLocator.SetContainerExtension(() => new Prism.Unity.UnityContainerExtension());
            ContainerLocator.Current.RegisterInstance<INCheckSettings>(new NCheckSettings(app));
            return Assert.Single(service().GetSources());
        }

        [Fact]
        public void UserIdAndPasswordScannersKeepTheirIdAcrossRuns()
        {
            var app = "KeyboardScannerTests" + Guid.NewGuid().ToString("N");
            var userId = SourceInNewRun(app, () => new UserIdScannerService());
            var password = SourceInNewRun(app, () => new PasswordScannerService());
            Assert.False(string.IsNullOrEmpty(userId.HardwareId));
            Assert.Equal(userId.HardwareId, SourceInNewRun(app, () => new UserIdScannerService()).HardwareId);
            Assert.Equal(password.HardwareId, SourceInNewRun(app, () => new PasswordScannerService()).HardwareId);
            Assert.NotEqual(userId.HardwareId, password.HardwareId);
        }
    }
}
