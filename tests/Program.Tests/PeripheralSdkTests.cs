using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using Neurotec.NCheck.PeripheralSDK;
using Xunit;

namespace Program.Tests
{
    // The capture plug-in loader (Neurotec.NCheck.PeripheralSDK) as Common.UI uses it, with the Futronic plug-in on the stand-in scanner.
    public class PeripheralSdkTests : IDisposable
    {
        private class Listener : ICaptureDeviceListener
        {
            public readonly List<CaptureDeviceStatus> Statuses = new List<CaptureDeviceStatus>();
            public readonly ManualResetEventSlim Captured = new ManualResetEventSlim();
            public CaptureDataType DataType;
            public byte[] ImageData;

            public void onDeviceStatusReceived(CaptureDeviceStatus status)
            {
                lock (Statuses) Statuses.Add(status);
            }

            public void onCaptureDataReceived(CaptureDataType dataType, byte[] imageData, string strData, byte[] templateData)
            {
                DataType = dataType;
                ImageData = imageData;
                Captured.Set();
            }

            public void onDeviceInfoReceived(string name, List<CaptureDataType> dataTypes, List<Point> resolutions)
            {
            }
        }

        private static readonly string PluginFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Futronic.dll");
        private readonly string frameFile = Path.GetTempFileName();

        public PeripheralSdkTests()
        {
            // The stand-in scanner is attached and its sensor sees this frame: a 4x3 grey ramp.
            byte[] header = System.Text.Encoding.ASCII.GetBytes("P5\n4 3\n255\n");
            byte[] pixels = { 0, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100, 110 };
            using (FileStream stream = File.Create(frameFile))
            {
                stream.Write(header, 0, header.Length);
                stream.Write(pixels, 0, pixels.Length);
            }
            Environment.SetEnvironmentVariable("FTRSCAN_FRAME", frameFile);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("FTRSCAN_FRAME", null);
            File.Delete(frameFile);
        }

        [Fact]
        public void PluginCapturesFingerprintImageThroughListener()
        {
            Listener listener = new Listener();
            ExternalCaptureDevice device = new ExternalCaptureDevice(PluginFile);
            device.SetCaptureDeviceListener(listener);
            device.Connect();
            device.Capture(CaptureDataType.FINGERPRINT, new Point(0, 0));
            Assert.True(listener.Captured.Wait(TimeSpan.FromSeconds(20)));
            device.Disconnect();

            Assert.Equal(CaptureDataType.FINGERPRINT, listener.DataType);
            using (System.Drawing.Bitmap image = new System.Drawing.Bitmap(new MemoryStream(listener.ImageData)))
            {
                Assert.Equal(4, image.Width);
                Assert.Equal(3, image.Height);
                // The plug-in asks the scanner for inverted images.
                Assert.Equal(255 - 70, image.GetPixel(3, 1).R);
            }
        }

        [Fact]
        public void DisconnectReachesListenerAsDisconnected()
        {
            Listener listener = new Listener();
            ExternalCaptureDevice device = new ExternalCaptureDevice(PluginFile);
            device.SetCaptureDeviceListener(listener);
            device.Connect();
            Assert.True(LastStatusBecomes(listener, CaptureDeviceStatus.READY));
            device.Disconnect();
            // A poll of the scanner queued before the disconnect runs after it: the scanner stays disconnected.
            var service = device.Service;
            service.GetType().GetMethod("CheckNCaptureFingerprint", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, new object[] { null });
            Assert.Null(service.GetType().GetField("mConectionRetryTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service));

            lock (listener.Statuses)
            {
                Assert.Equal(CaptureDeviceStatus.DISCONECTED, listener.Statuses[listener.Statuses.Count - 1]);
            }
        }

        private static bool LastStatusBecomes(Listener listener, CaptureDeviceStatus status) =>
            SpinWait.SpinUntil(() => { lock (listener.Statuses) return listener.Statuses.Count > 0 && listener.Statuses[listener.Statuses.Count - 1] == status; }, TimeSpan.FromSeconds(20));

        [Fact]
        public void AScannerUnpluggedAndThenDisconnectedIsClosedOnce()
        {
            Listener listener = new Listener();
            ExternalCaptureDevice device = new ExternalCaptureDevice(PluginFile);
            device.SetCaptureDeviceListener(listener);
            device.Connect();
            Assert.True(LastStatusBecomes(listener, CaptureDeviceStatus.READY));

            // The scanner is unplugged: the plug-in's polling finds it gone and closes it.
            Environment.SetEnvironmentVariable("FTRSCAN_FRAME", null);
            Assert.True(LastStatusBecomes(listener, CaptureDeviceStatus.NOT_READY));
            Assert.Equal(IntPtr.Zero, device.Service.GetType().GetField("mDeviceHandle", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(device.Service));
            device.Disconnect();
            Assert.True(LastStatusBecomes(listener, CaptureDeviceStatus.DISCONECTED));
        }

        [Fact]
        public void ModuleWithoutServiceFailsToConnect()
        {
            ExternalCaptureDevice device = new ExternalCaptureDevice(typeof(ExternalCaptureDevice).Assembly.Location);

            Assert.Throws<NCheckCaptureServieException>(() => device.Connect());
        }
    }
}
