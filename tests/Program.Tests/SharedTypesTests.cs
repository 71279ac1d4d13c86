using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using NCheck.Core.Model;
using NCheck.Core.Networking;
using NCheck.Core.Service;
using NCheck.Core.Util;
using Prism.Ioc;
using Prism.Unity;
using Xunit;

namespace Program.Tests
{
    [Collection("ContainerLocator")]
    public class SharedTypesTests
    {
        [Fact]
        public void DeviceSettingsConvertSetValuesAndFallBackToDefaults()
        {
            var settings = new NCheckSettings("SharedTypesTests");
            settings.Settings.RegistrationInfo = new RegistrationInfo
            {
                ServiceSettings = new List<ServiceSetting>
                {
                    new ServiceSetting { Key = ServiceSettingKey.FACE_QUALITY.ToString(), Value = "70" },
                    new ServiceSetting { Key = ServiceSettingKey.KIOSK_MODE_ENABLED.ToString(), Value = "True" },
                    new ServiceSetting { Key = ServiceSettingKey.MASK_DETECTION_MODE.ToString(), Value = "REQUIRED" },
                    new ServiceSetting { Key = ServiceSettingKey.IRIS_QUALITY.ToString(), Value = "not a number" }
                }
            };
            var container = new UnityContainerExtension();
            container.RegisterInstance<INCheckSettings>(settings);
            ContainerLocator.SetContainerExtension(() => container);

            Assert.Equal((byte)70, DeviceSettingsUtils.GetValueAndCovertFor<byte>(ServiceSettingKey.FACE_QUALITY, 40));
            Assert.True(DeviceSettingsUtils.GetValueAndCovertFor(ServiceSettingKey.KIOSK_MODE_ENABLED, false));
            Assert.Equal(FacePropertyDetectionModes.REQUIRED, DeviceSettingsUtils.GetValueAndCovertFor(ServiceSettingKey.MASK_DETECTION_MODE, FacePropertyDetectionModes.DETECT));
            Assert.Equal(40, DeviceSettingsUtils.GetValueAndCovertFor(ServiceSettingKey.IRIS_QUALITY, 40));
            Assert.Equal(5, DeviceSettingsUtils.GetValueAndCovertFor(ServiceSettingKey.FINGER_QUALITY, 5));
            Assert.Null(DeviceSettingsUtils.GetValueFor(ServiceSettingKey.FINGER_QUALITY));

            DeviceSettingsUtils.SetServiceSetting(new ServiceSetting { Key = ServiceSettingKey.FACE_QUALITY.ToString(), Value = "80" });
            Assert.Equal(80, DeviceSettingsUtils.GetValueAndCovertFor(ServiceSettingKey.FACE_QUALITY, 0));
            Assert.Equal(4, settings.Settings.RegistrationInfo.ServiceSettings.Count);
        }

        [Fact]
        public void DistanceBetweenParisAndLondonIsAbout344Kilometres()
        {
            double distance = LocationUtils.CalculateDistance(48.8566, 51.5074, 2.3522, -0.1278);
            Assert.InRange(distance, 343000, 344500);
        }

        [Fact]
        public void ProbeFindsLoopbackBeacon()
        {
            using (var beacon = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                var beaconThread = new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            var remote = new IPEndPoint(IPAddress.Any, 0);
                            var request = Encoding.UTF8.GetString(beacon.Receive(ref remote));
                            var answer = Encoding.UTF8.GetBytes(request == "NCheck5" ? "NCheck5:5000" : "Other:1");
                            beacon.Send(answer, answer.Length, remote);
                        }
                    }
                    catch (Exception) { }
                }) { IsBackground = true };
                beaconThread.Start();

                var found = new List<BeaconLocation>();
                var updated = new ManualResetEventSlim();
                var stopped = new ManualResetEventSlim();
                var probe = new Probe("NCheck5") { DiscoveryEndPoint = (IPEndPoint)beacon.Client.LocalEndPoint };
                probe.BeaconsUpdated += beacons => { if (!beacons.Any()) return; found.AddRange(beacons); updated.Set(); probe.Stop(); };
                probe.OnStopped += () => stopped.Set();
                probe.Start();

                Assert.True(updated.Wait(TimeSpan.FromSeconds(10)));
                Assert.True(stopped.Wait(TimeSpan.FromSeconds(10)));
                Assert.Equal(new IPEndPoint(IPAddress.Loopback, 5000), found.Single().Address);
            }
        }
    }
}
