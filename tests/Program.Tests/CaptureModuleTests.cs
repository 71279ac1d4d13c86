using System;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Drawing;
using System.IO;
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
    // The capture modules as NCheckControlPanel creates them, on the biometric SDK stand-in.
    [Collection("ContainerLocator")]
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
                var scanner = new NdmModuleFpScannerService().GetSources().Single(x => x.HardwareId == device.Id);
                var captured = new BlockingCollection<BiometricResultEventArgs>();
                scanner.OnImageCaptured += (sender, e) => captured.Add(e);
                scanner.OnImageCaptured += (sender, e) => { };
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

        // A program that starts with the camera's loggers, logs one face image to each and lists the ICAO parameters.
        private const string LoggerProgram = @"
using System;
using MelreTor.Service.Camera;
using Neurotec.Images;

public static class LoggerProgram
{
    public static void Main(string[] args)
    {
        var faceImageLogger = new FaceImageLogger(args[0]);
        var icaoLogger = new ICAOLogger(args[0]);
        var image = NImage.FromFile(args[1]);
        faceImageLogger.EnqueImage(image.Save(NImageFormat.Jpeg));
        faceImageLogger.SaveImageQueue(""camera-1"");
        icaoLogger.EnqueImage(image.Save(NImageFormat.Jpeg));
        icaoLogger.SaveImageQueue(""camera-1"");
        foreach (var param in icaoLogger.GetParams())
        {
            Console.WriteLine(param.Key + ""="" + param.Value);
        }
    }
}";

        [Fact]
        public void CameraLoggersSaveImagesWhenStartedWithTheirArguments()
        {
            var app = "CaptureModuleTests" + Guid.NewGuid().ToString("N");
            var work = Path.Combine(Path.GetTempPath(), app);
            var appData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), app);
            Directory.CreateDirectory(appData);
            File.WriteAllText(Path.Combine(appData, "icao.conf"), "Faces.IcaoSharpnessThreshold 30\n");
            var output = Path.GetDirectoryName(typeof(NdmCamera).Assembly.Location);
            var program = Path.Combine(output, app + ".exe");
            try
            {
                var options = new CompilerParameters(new[] { "System.dll", "System.Drawing.dll", Path.Combine(output, "NdmCameraModule.dll"), Path.Combine(output, "Neurotec.dll") }, program) { GenerateExecutable = true };
                var compiled = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(options, LoggerProgram);
                Assert.False(compiled.Errors.HasErrors);
                var image = Path.Combine(appData, "face.jpg");
                using (var picture = Picture(80))
                {
                    File.WriteAllBytes(image, picture.Save(NImageFormat.Jpeg).ToArray());
                }

                var start = new ProcessStartInfo("mono", string.Format("\"{0}\" {1} \"{2}\" enableFaceImageLogging \"icao={3}\"", program, app, image, Path.Combine(work, "icao")))
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    WorkingDirectory = output,
                };
                string listed;
                using (var process = Process.Start(start))
                {
                    listed = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                }

                Assert.Single(Directory.GetFiles(Path.Combine(appData, "ImageLog"), "*.jpg"));
                Assert.Single(Directory.GetFiles(Path.Combine(work, "icao"), "*.jpg"));
                Assert.Contains("Faces.IcaoSharpnessThreshold=30", listed);
            }
            finally
            {
                File.Delete(program);
                Directory.Delete(appData, true);
                if (Directory.Exists(work))
                {
                    Directory.Delete(work, true);
                }
            }
        }

        [Fact]
        public void DirectShowCameraServiceListsCameraAndDeliversFrames()
        {
            var camera = new CameraCaptureWrapper.Camera.Camera("USB camera", "moniker-" + Guid.NewGuid().ToString("N"), new CameraCaptureWrapper.Camera.Resolution(640, 480, 30));
            CameraCaptureWrapper.Camera.CameraService.PlugCamera(camera);
            try
            {
                var service = new DirectShowCameraCaptureSupport.Service.Camera.DirectShowCameraService();
                service.RefreshSources();
                var source = Assert.Single(service.GetSources());
                Assert.Equal(camera.MonikerString, source.Camera.HardwareId);
                Frame delivered = null;
                source.NewFrame += (frameSource, frame, fps) => delivered = frame;
                Assert.True(source.StartFrameCapture());
                using (var bitmap = new Bitmap(16, 16))
                {
                    camera.AddFrame(bitmap);
                }
                source.StopFrameCapture();
                Assert.Equal(16, delivered.OriginalImage.Width);
            }
            finally
            {
                CameraCaptureWrapper.Camera.CameraService.UnplugCamera(camera);
            }
        }
    }
}
