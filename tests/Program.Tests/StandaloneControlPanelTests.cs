using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Common.UI.EventAggregators;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheckDatabase;
using NCheckStandalone.ViewModels;
using Prism.Events;
using Prism.Ioc;
using Prism.Unity;
using Xunit;

namespace Program.Tests
{
    // The standalone control panel's view model as its view wires it: Log out asks the data service to log
    // the administrator out and leaves the admin screens.
    [Collection("ContainerLocator")]
    public class StandaloneControlPanelTests : IDisposable
    {
        private readonly string app = "StandaloneControlPanelTests" + Guid.NewGuid().ToString("N");

        public void Dispose()
        {
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), app);
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        [Fact]
        public void LogOutLogsTheAdministratorOutAndReturnsToAttendance()
        {
            var settings = new NCheckSettings(app);
            settings.Settings.RegistrationInfo = new RegistrationInfo
            {
                DeviceInfo = new Device { DeviceCode = "DEV-1", HardwareId = "HW-1" },
                ServiceInfo = new ServiceInfo { ServiceType = ServiceType.Standalone }
            };
            ContainerLocator.SetContainerExtension(() => new UnityContainerExtension());
            ContainerLocator.Current.RegisterInstance(typeof(INCheckSettings), settings);
            ContainerLocator.Current.RegisterInstance(typeof(ClientInfo), new ClientInfo(new AssemblyName("NCheck") { Version = new Version(5, 2, 0, 0) }, app));
            ContainerLocator.Current.RegisterInstance(typeof(ILicensingService), new AdminServiceTests.RefusingLicensing());
            ContainerLocator.Current.RegisterInstance(typeof(IBiometricService), new AdminServiceTests.UnusedBiometrics());
            new NCheckDatabaseModule(null).RegisterTypes(ContainerLocator.Current);
            var events = new EventAggregator();
            var states = new List<NCheckState>();
            events.GetEvent<NCheckStateChangedEvent>().Subscribe(states.Add);
            var requests = new List<NCheckOperation>();
            events.GetEvent<NCheckDataServiceRequestEvent>().Subscribe(p => requests.Add(p.Operation));

            var panel = new StandaloneControlPanelViewModel(null, events);
            Assert.True(panel.IsStandalone);
            panel.LogOutCommand.Execute(null);

            Assert.Equal(NCheckOperation.STANDALONE_CONTROL_PANEL_LOGOUT, Assert.Single(requests));
            Assert.Equal(NCheckState.CONTINUE_ATTENDANCE, Assert.Single(states));
        }

        // The re-extraction screen asks the data service to re-extract and shows its answer; a failed one is not shown as finished.
        [Fact]
        public void ReExtractionShowsAFailedAnswerAsFailed()
        {
            var events = new EventAggregator();
            events.GetEvent<NCheckDataServiceRequestEvent>().Subscribe(p =>
            {
                p.Response = new NCheckResponse<bool> { StatusCode = NCheckResponseStatus.ERROR, ReturnValue = false };
                events.GetEvent<NCheckDataServiceResponseEvent>().Publish(p);
            });

            var screen = new BiometricReExtractionUserControlViewModel(null, events);
            screen.ReEnrollTemplatesCommand.Execute(null);
            // The answer reaches the screen on the test's synchronization context.
            for (int i = 0; i < 50 && screen.IsEnrolling; i++)
                Thread.Sleep(100);

            Assert.Equal(NCheck.Core.Resources.Resource.FAILED_TO_EXTRACT_Str, screen.Status);
            Assert.False(screen.CanFinish);
        }
    }
}
