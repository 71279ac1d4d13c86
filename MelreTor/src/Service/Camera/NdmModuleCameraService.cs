/*
 * Keeps a camera device manager in step with the surveillance cameras listed in the settings and
 * hands every camera out as a frame source. The constructor starts a manager that plugs local
 * cameras in by itself. GetSources first connects listed network cameras that are missing and
 * disconnects disconnectable devices no longer listed, then wraps the cameras that remain. Device
 * add and remove events are passed on to subscribers through CollectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using System.Diagnostics;
using NCheck.Core.Service;
using NCheck.Core.Model;
using Prism.Ioc;
using Neurotec.Devices;
using NCheck.Core.Service.Camera;
using Neurotec;
using Neurotec.ComponentModel;

namespace MelreTor.Service.Camera
{
    public class NdmModuleCameraService : ICameraService, IDisposable
    {
        /// <summary>
        /// The settings are held by reference, and GetSources reads SurveillanceCameraList again on
        /// each call.
        /// </summary>
        private Settings _settings;
        private NDeviceManager _deviceManager;
        private bool _disposed;
        private ClientInfo _clientInfo;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public NdmModuleCameraService()
        {
            _settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            _clientInfo = ContainerLocator.Container.Resolve<ClientInfo>();

            // With AutoPlug set, the manager adds and removes local cameras itself, which raises
            // Devices.CollectionChanged.
            _deviceManager = new NDeviceManager
            {
                DeviceTypes = NDeviceType.Camera,
                AutoPlug = true,
            };
            _deviceManager.Initialize();
            _deviceManager.Devices.CollectionChanged += Devices_CollectionChanged;
        }

        private void Devices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                // Only Add and Remove are passed on; Replace, Move and Reset changes raise
                // nothing.
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        OnDeviceCollectionChanged(e);
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        OnDeviceCollectionChanged(e);
                        break;
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("Error while handling camera collection change: {0}", ex);
            }
        }

        ~NdmModuleCameraService()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (_disposed) return;
            _disposed = true;
            if (disposing && _deviceManager != null)
            {
                _deviceManager.Devices.CollectionChanged -= Devices_CollectionChanged;
                _deviceManager.Dispose();
            }
        }

        private void OnDeviceCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }

        public IEnumerable<IFrameSource> GetSources()
        {
            var result = new List<IFrameSource>();
            // A listed camera is connected unless a disconnectable device already has its
            // HardwareId as Id. With listed ids A and B, a disconnectable device A and a local
            // camera X, only B is connected.
            var surveillanceCamerasToBeAdded = _settings.SurveillanceCameraList.Where(x => !_deviceManager.Devices.Any(y => y.Id == x.HardwareId && y.IsDisconnectable)).ToList();
            // Only disconnectable devices are removed, so local cameras stay even though they are
            // never in the settings list.
            var ndeviceCamerasToBeRemoved = _deviceManager.Devices.Where(x => !_settings.SurveillanceCameraList.Any(y => y.HardwareId == x.Id) && x.IsDisconnectable).ToList();

            foreach (var surveillanceCamera in surveillanceCamerasToBeAdded)
            {
                GetIpCameraAsNDevice(surveillanceCamera);
            }
            foreach (var device in ndeviceCamerasToBeRemoved)
            {
                try
                {
                    _deviceManager.DisconnectFromDevice(device);
                }
                catch (Exception)
                {
                }
            }

            // This runs after the connects and disconnects, so the result lists only the cameras
            // present once both are done.
            foreach (var device in _deviceManager.Devices)
            {
                if (device is NCamera camera)
                {
                    result.Add(new NdmCameraFrameSource(new NdmCamera(camera, _clientInfo.Application)));
                }
            }

            return result;
        }

        private NDevice GetIpCameraAsNDevice(SurveillanceCamera ipCamera)
        {
            NCamera ipCameraAsNDevice = null;

            try
            {
                var plugin = NDeviceManager.PluginManager.Plugins["Media"];
                var parameters = new NParameterBag(NDeviceManager.GetConnectToDeviceParameters(plugin));
                // The display name falls back to the Url when Name is null or empty.
                parameters.SetProperty("DisplayName", string.IsNullOrEmpty(ipCamera.Name) ? ipCamera.Url : ipCamera.Name);
                parameters.SetProperty("Url", ipCamera.Url);
                parameters.SetProperty("Id", ipCamera.HardwareId);

                // The connected device is cast to NCamera.
                ipCameraAsNDevice = (NCamera)_deviceManager.ConnectToDevice(plugin, parameters.ToPropertyBag());
            }
            catch (Exception ex)
            {
                Trace.TraceError("Could not connect to surveillance camera {0}: {1}", ipCamera.HardwareId, ex);
            }

            return ipCameraAsNDevice;
        }

        public void RefreshSources()
        {
        }
    }
}
