using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using MelreTor.Service.Camera;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Service.Camera;
using Neurotec.Devices;
using Neurotec.Images;
using Prism.Ioc;
using Xunit;

namespace Program.Tests
{
    // 027's camera read as 001's camera screen reads it, external executables' arguments, and the local MQTT broker's start.
    [Collection("ContainerLocator")]
    public class CameraAndTriggerTests
    {
        private static NImage Picture()
        {
            using (var bitmap = new Bitmap(32, 24))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.Gray);
                return NImage.FromBitmap(bitmap);
            }
        }

        // The camera screen (001 ReusableCameraUserControlViewModel._biometricService_OnFaceResultAvailable) needs WPF
        // to run, so its reading is followed here: a camera sender with Objects gives the tracked faces, a camera
        // sender's NotDetected/NotExtracted/Timeout/SpoofDetected is a message to the user, a string sender is a
        // tracked face whose Attribute changed.
        [Fact]
        public void CameraSendsTrackedFacesAndTheirBoxesAndNoFailureOnStop()
        {
            var app = "CameraAndTriggerTests" + Guid.NewGuid().ToString("N");
            ContainerLocator.SetContainerExtension(() => new Prism.Unity.UnityContainerExtension());
            ContainerLocator.Current.RegisterInstance<INCheckSettings>(new NCheckSettings(app));
            ContainerLocator.Current.RegisterInstance(new ClientInfo(Assembly.GetExecutingAssembly().GetName(), app));
            var device = new NCamera("cam-" + Guid.NewGuid().ToString("N"), "Local camera");
            NDeviceManager.PlugDevice(device);
            try
            {
                var source = new NdmModuleCameraService().GetSources().Single(x => x.HardwareId == device.Id);
                var results = new ConcurrentQueue<Tuple<object, BiometricResultEventArgs>>();
                source.OnResultAvailable += (sender, e) => results.Enqueue(Tuple.Create(sender, e));
                Func<Tuple<object, BiometricResultEventArgs>, bool> isBox = x => x.Item1 is string && x.Item2.Attribute.Item1 == "BoundingRect";
                Assert.True(source.StartFrameCapture());
                for (int i = 0; i < 100 && !results.Any(isBox); i++)
                {
                    device.AddSample(Picture());
                    Thread.Sleep(50);
                }
                source.StopFrameCapture();
                device.AddSample(Picture());
                Thread.Sleep(1000);

                var faces = results.Where(x => x.Item1 == source.Camera && x.Item2.Objects != null).ToList();
                Assert.Contains(faces, x => x.Item2.Result == BiometricResult.Detected && x.Item2.Objects.Count == 1);
                var box = results.First(isBox);
                Assert.Contains(faces, x => x.Item2.Objects.Contains(box.Item1));
                Assert.Equal(new Rectangle(0, 0, 32, 24), (Rectangle)box.Item2.Attribute.Item2);
                var messages = new[] { BiometricResult.NotDetected, BiometricResult.NotExtracted, BiometricResult.Timeout, BiometricResult.SpoofDetected };
                Assert.DoesNotContain(results, x => x.Item1 is ICamera && messages.Contains(x.Item2.Result));
            }
            finally
            {
                NDeviceManager.UnplugDevice(device);
            }
        }
    }
}
