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
using NdmIrisModule.Service.Iris;
using Neurotec.Biometrics;
using Neurotec.Devices;
using Neurotec.Images;
using Prism.Ioc;
using TorlaRen.Service.Fp;
using Xunit;

namespace Program.Tests
{
    // The capture modules as 017 creates them, on the biometric SDK stand-in.
    public class CaptureModuleTests
    {
        private static Settings StartProgram()
        {
            var app = "CaptureModuleTests" + Guid.NewGuid().ToString("N");
            ContainerLocator.SetContainerExtension(() => new Prism.Unity.UnityContainerExtension());
            var settings = new NCheckSettings(app);
            ContainerLocator.Current.RegisterInstance<INCheckSettings>(settings);
            ContainerLocator.Current.RegisterInstance(new ClientInfo(Assembly.GetExecutingAssembly().GetName(), app));
            return settings.Settings;
        }

        private static NImage Picture(int grey)
        {
            using (var bitmap = new Bitmap(32, 32))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.FromArgb(grey, grey, grey));
                graphics.FillRectangle(Brushes.White, 8, 8, 8, 8);
                return NImage.FromBitmap(bitmap);
            }
        }

        private static void AssertImageAndTemplate(BiometricResultEventArgs result, PeripheralType type)
        {
            Assert.NotNull(result);
            Assert.Equal(BiometricResult.Extracted, result.Result);
            var data = Assert.Single(result.EventIdData);
            Assert.Equal(type, data.PeripheralType);
            Assert.NotEmpty(data.RawData);
            Assert.NotNull(new NTemplate(data.TemplateData).Save());
        }

        [Fact]
        public void FingerprintScannerCapturesImageAndTemplate()
        {
            StartProgram();
            var device = new NFingerScanner("fp-" + Guid.NewGuid().ToString("N"), "Finger scanner");
            NDeviceManager.PlugDevice(device);
            try
            {
                var scanner = new ObrovikModuleFpScannerService().GetSources().Single(x => x.HardwareId == device.Id);
                var captured = new BlockingCollection<BiometricResultEventArgs>();
                scanner.OnImageCaptured += (sender, e) => captured.Add(e);
                Assert.True(scanner.StartCapture());
                device.AddSample(Picture(90));
                Assert.True(captured.TryTake(out var result, 10000));
                scanner.StopCapture();
                AssertImageAndTemplate(result, PeripheralType.FINGER);
            }
            finally
            {
                NDeviceManager.UnplugDevice(device);
            }
        }

        [Fact]
        public void IrisScannerCapturesImageAndTemplate()
        {
            StartProgram();
            var device = new NIrisScanner("iris-" + Guid.NewGuid().ToString("N"), "Iris scanner", NEPosition.Both);
            NDeviceManager.PlugDevice(device);
            try
            {
                var scanner = new NdmModuleIrisScannerService().GetSources().Single(x => x.HardwareId == device.Id);
                var captured = new BlockingCollection<BiometricResultEventArgs>();
                scanner.OnImageCaptured += (sender, e) => captured.Add(e);
                Assert.True(scanner.StartCapture());
                device.AddSample(Picture(120));
                Assert.True(captured.TryTake(out var result, 10000));
                scanner.StopCapture();
                AssertImageAndTemplate(result, PeripheralType.IRIS);
            }
            finally
            {
                NDeviceManager.UnplugDevice(device);
            }
        }

        [Fact]
        public void CameraServiceFollowsSettingsAndFrameSourceExtracts()
        {
            var settings = StartProgram();
            var device = new NCamera("cam-" + Guid.NewGuid().ToString("N"), "Local camera");
            NDeviceManager.PlugDevice(device);
            try
            {
                var service = new NdmModuleCameraService();
                var ipCamera = new SurveillanceCamera { HardwareId = "ip-" + Guid.NewGuid().ToString("N"), Name = "Gate", Url = "rtsp://127.0.0.1/gate" };
                settings.SurveillanceCameraList.Add(ipCamera);
                var ids = service.GetSources().Select(x => x.HardwareId).ToList();
                Assert.Contains(device.Id, ids);
                Assert.Contains(ipCamera.HardwareId, ids);
                settings.SurveillanceCameraList.Remove(ipCamera);
                var sources = service.GetSources().ToList();
                Assert.DoesNotContain(ipCamera.HardwareId, sources.Select(x => x.HardwareId));

                var source = sources.Single(x => x.HardwareId == device.Id);
                var frames = 0;
                var results = new BlockingCollection<BiometricResultEventArgs>();
                source.NewFrame += (frameSource, frame, fps) => { if (frame.OriginalImage != null) Interlocked.Increment(ref frames); };
                source.OnResultAvailable += (sender, e) => { if (sender == source.Camera && e.Result == BiometricResult.Extracted) results.Add(e); };
                Assert.True(source.StartFrameCapture());
                BiometricResultEventArgs result = null;
                for (int i = 0; i < 100 && result == null; i++)
                {
                    device.AddSample(Picture(60));
                    if (frames > 0)
                    {
                        source.Camera.SetExtraction(true);
                    }
                    results.TryTake(out result, 100);
                }
                source.StopFrameCapture();
                Assert.True(frames > 0);
                Assert.NotNull(result);
                Assert.Equal(PeripheralType.FACE, Assert.Single(result.EventIdData).PeripheralType);
                Assert.NotEmpty(result.EventIdData[0].TemplateData);
            }
            finally
            {
                NDeviceManager.UnplugDevice(device);
            }
        }
    }
}
