// Stand-in for the biometric SDK's devices (namespace Neurotec.Devices). No hardware is reached:
// a device manager lists the devices plugged in with NDeviceManager.PlugDevice (tests do this)
// and the network cameras connected through its "Media" plugin (from the program's settings);
// a camera or scanner yields, once each, the images given to it with AddSample.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Neurotec.Biometrics;
using Neurotec.Collections.ObjectModel;
using Neurotec.ComponentModel;
using Neurotec.Images;
using Neurotec.Media;

namespace Neurotec.Devices
{
    [Flags]
    public enum NDeviceType
    {
        None = 0,
        Camera = 1,
        FingerScanner = 2,
        IrisScanner = 4,
    }

    public abstract class NDevice
    {
        protected NDevice(string id, string displayName)
        {
            Id = id;
            DisplayName = displayName;
        }

        public string Id { get; }

        public string DisplayName { get; }

        public bool IsDisconnectable { get; internal set; }

        internal abstract NDeviceType DeviceType { get; }
    }

    public abstract class NCaptureDevice : NDevice
    {
        private readonly BlockingCollection<NImage> _samples = new BlockingCollection<NImage>();
        private CancellationTokenSource _cancel = new CancellationTokenSource();

        protected NCaptureDevice(string id, string displayName) : base(id, displayName)
        {
        }

        // Gives the device an image to yield as its next frame or capture.
        public void AddSample(NImage image)
        {
            _samples.Add(image);
        }

        public void Cancel()
        {
            Interlocked.Exchange(ref _cancel, new CancellationTokenSource()).Cancel();
        }

        // The next sample given, or null when none comes within the timeout.
        internal NImage TakeSample(int millisecondsTimeout, CancellationToken token)
        {
            using (var linked = CancellationTokenSource.CreateLinkedTokenSource(token, _cancel.Token))
            {
                return _samples.TryTake(out var image, millisecondsTimeout, linked.Token) ? image : null;
            }
        }
    }

    public sealed class NCamera : NCaptureDevice
    {
        private const int FrameWaitMilliseconds = 200;

        private readonly NVideoFormat[] _formats;
        private NMediaFormat _currentFormat;
        private CancellationTokenSource _capturing;

        public NCamera(string id, string displayName, params NVideoFormat[] formats) : base(id, displayName)
        {
            _formats = formats;
            _currentFormat = formats.FirstOrDefault();
        }

        internal override NDeviceType DeviceType => NDeviceType.Camera;

        public bool IsCapturing => _capturing != null;

        public void StartCapturing()
        {
            _capturing = new CancellationTokenSource();
        }

        public void StopCapturing()
        {
            Interlocked.Exchange(ref _capturing, null)?.Cancel();
        }

        public NImage GetFrame()
        {
            var capturing = _capturing;
            if (capturing == null)
            {
                throw new InvalidOperationException("The camera is not capturing.");
            }
            try
            {
                return TakeSample(FrameWaitMilliseconds, capturing.Token);
            }
            catch (OperationCanceledException)
            {
                return null;
            }
        }

        public NMediaFormat[] GetFormats()
        {
            return _formats.ToArray<NMediaFormat>();
        }

        public NMediaFormat GetCurrentFormat()
        {
            return _currentFormat;
        }

        public void SetCurrentFormat(NMediaFormat format)
        {
            if (!_formats.Contains(format))
            {
                throw new ArgumentException("The camera has no such format.", nameof(format));
            }
            _currentFormat = format;
        }
    }

    public sealed class NBiometricDeviceCapturePreviewEventArgs : EventArgs
    {
        internal NBiometricDeviceCapturePreviewEventArgs(NBiometric biometric)
        {
            Biometric = biometric;
        }

        public NBiometric Biometric { get; }
    }

    public abstract class NBiometricDevice : NCaptureDevice
    {
        protected NBiometricDevice(string id, string displayName) : base(id, displayName)
        {
        }

        public event EventHandler<NBiometricDeviceCapturePreviewEventArgs> CapturePreview;

        internal void OnCapturePreview(NBiometric biometric)
        {
            CapturePreview?.Invoke(this, new NBiometricDeviceCapturePreviewEventArgs(biometric));
        }
    }

    public sealed class NFingerScanner : NBiometricDevice
    {
        public NFingerScanner(string id, string displayName) : base(id, displayName)
        {
        }

        internal override NDeviceType DeviceType => NDeviceType.FingerScanner;
    }

    public sealed class NIrisScanner : NBiometricDevice
    {
        private readonly NEPosition[] _supportedPositions;

        public NIrisScanner(string id, string displayName, params NEPosition[] supportedPositions) : base(id, displayName)
        {
            _supportedPositions = supportedPositions;
        }

        internal override NDeviceType DeviceType => NDeviceType.IrisScanner;

        public NEPosition[] GetSupportedPositions()
        {
            return (NEPosition[])_supportedPositions.Clone();
        }
    }

    public sealed class NPlugin
    {
        internal NPlugin(string name)
        {
            Name = name;
        }

        internal string Name { get; }
    }

    public sealed class NPluginManager
    {
        internal NPluginManager(params NPlugin[] plugins)
        {
            Plugins = plugins.ToDictionary(x => x.Name);
        }

        public IReadOnlyDictionary<string, NPlugin> Plugins { get; }
    }

    public class NDeviceManager : IDisposable
    {
        private static readonly NPlugin MediaPlugin = new NPlugin("Media");
        private static readonly List<NDevice> PluggedDevices = new List<NDevice>();
        private static event Action<NDevice, bool> PluggedDevicesChanged;

        public static NPluginManager PluginManager { get; } = new NPluginManager(MediaPlugin);

        public NDeviceType DeviceTypes { get; set; }

        public bool AutoPlug { get; set; }

        public NCollection<NDevice> Devices { get; } = new NCollection<NDevice>();

        // Plugs a device in: every initialized manager listing its type, with AutoPlug set, adds it.
        public static void PlugDevice(NDevice device)
        {
            lock (PluggedDevices)
            {
                PluggedDevices.Add(device);
            }
            PluggedDevicesChanged?.Invoke(device, true);
        }

        public static void UnplugDevice(NDevice device)
        {
            lock (PluggedDevices)
            {
                PluggedDevices.Remove(device);
            }
            PluggedDevicesChanged?.Invoke(device, false);
        }

        public void Initialize()
        {
            lock (PluggedDevices)
            {
                foreach (var device in PluggedDevices.Where(IsListed))
                {
                    Devices.Add(device);
                }
            }
            if (AutoPlug)
            {
                PluggedDevicesChanged += OnPluggedDevicesChanged;
            }
        }

        private bool IsListed(NDevice device)
        {
            return (DeviceTypes & device.DeviceType) != 0;
        }

        private void OnPluggedDevicesChanged(NDevice device, bool plugged)
        {
            if (!IsListed(device))
            {
                return;
            }
            if (plugged)
            {
                Devices.Add(device);
            }
            else
            {
                Devices.Remove(device);
            }
        }

        public static NParameterDescriptor[] GetConnectToDeviceParameters(NPlugin plugin)
        {
            return new[] { new NParameterDescriptor("DisplayName"), new NParameterDescriptor("Url"), new NParameterDescriptor("Id") };
        }

        // The Media plugin connects a network camera, which can be disconnected again.
        public NDevice ConnectToDevice(NPlugin plugin, NPropertyBag properties)
        {
            if (plugin != MediaPlugin)
            {
                throw new ArgumentException("The plugin cannot connect devices.", nameof(plugin));
            }
            var camera = new NCamera(properties.GetString("Id"), properties.GetString("DisplayName"))
            {
                IsDisconnectable = true,
            };
            Devices.Add(camera);
            return camera;
        }

        public void DisconnectFromDevice(NDevice device)
        {
            if (!device.IsDisconnectable)
            {
                throw new InvalidOperationException("The device cannot be disconnected.");
            }
            Devices.Remove(device);
        }

        public void Dispose()
        {
            PluggedDevicesChanged -= OnPluggedDevicesChanged;
        }
    }
}
