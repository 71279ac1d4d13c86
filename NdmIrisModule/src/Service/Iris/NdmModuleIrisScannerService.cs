/*
 * Exposes the attached iris scanners to the application. A device manager restricted to iris
 * scanners, with auto-plug enabled, is initialized once, and its Add and Remove events are
 * forwarded through CollectionChanged. GetSources wraps each current device in a new
 * NdmIrisScanner on every call.
 */
using NCheck.Core.LoggerUtil;
using NCheck.Core.Service.Iris;
using Neurotec.Devices;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;

namespace NdmIrisModule.Service.Iris
{
    public class NdmModuleIrisScannerService : IIrisService, IDisposable
    {
        private static readonly ILogger Log = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private NDeviceManager _deviceManager;
        private bool _disposed;
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public NdmModuleIrisScannerService()
        {
            _deviceManager = new NDeviceManager
            {
                DeviceTypes = NDeviceType.IrisScanner,
                AutoPlug = true,
            };
            _deviceManager.Initialize();
            _deviceManager.Devices.CollectionChanged += Devices_CollectionChanged;
        }

        /// <summary>
        /// Only Add and Remove are forwarded; other actions such as Reset or Move are dropped, and
        /// handler exceptions are logged instead of reaching the device manager.
        /// </summary>
        private void Devices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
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
                Log.Error("Error while handling iris scanner collection change: " + ex);
            }
        }

        private void OnDeviceCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }

        ~NdmModuleIrisScannerService()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The _disposed guard makes repeated calls harmless; the finalizer path only sets the flag
        /// and leaves the device manager untouched.
        /// </summary>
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

        public IEnumerable<IIrisScanner> GetSources()
        {
            List<IIrisScanner> scanners = new List<IIrisScanner>();

            // Each call returns fresh wrappers over the same devices, so callers own the returned
            // scanners and their clients.
            foreach (var dev in _deviceManager.Devices)
            {
                if (dev is NIrisScanner scanner)
                {
                    scanners.Add(new NdmIrisScanner(scanner));
                }
            }

            return scanners;
        }

        public void RefreshSources()
        {
        }
    }
}
