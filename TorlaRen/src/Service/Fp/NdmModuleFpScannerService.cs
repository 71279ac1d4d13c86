/*
 * Keeps a Neurotec device manager limited to finger scanners with auto-plug on. Its device add and
 * remove notifications are relayed through CollectionChanged. On request it wraps each attached
 * scanner in a new NdmFpScanner. Dispose unhooks and disposes the manager once, while the
 * finalizer only marks the object disposed.
 */
using NCheck.Core.Service.FP;
using NCheck.Core.Service.Fp;
using NCheck.Core.Util;
using Neurotec.Biometrics.Client;
using Neurotec.Devices;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;

namespace TorlaRen.Service.Fp
{
    public class NdmModuleFpScannerService: IFpScannerService, IDisposable
    {
        private NDeviceManager _deviceManager;
        private bool _disposed;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public NdmModuleFpScannerService()
        {
            _deviceManager = new NDeviceManager();
            _deviceManager.DeviceTypes = NDeviceType.FingerScanner;
            _deviceManager.AutoPlug = true;
            _deviceManager.Initialize();
             // The handler is attached after Initialize, so scanners already present at startup
             // raise no event and are found through GetSources.
             _deviceManager.Devices.CollectionChanged +=Devices_CollectionChanged;
        }

        private void Devices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                // Only Add and Remove are forwarded. Replace, Move and Reset are dropped.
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
                // Exceptions thrown by subscribers are logged here instead of reaching the device
                // manager's notification.
                Trace.TraceError("Error while handling finger scanner collection change: {0}", ex);
            }
        }

        private void OnDeviceCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }

        ~NdmModuleFpScannerService()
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
            // Makes repeated Dispose calls a no-op.
            if (_disposed) return;
            _disposed = true;
            // The finalizer path passes false and leaves the managed device manager alone.
            if (disposing && _deviceManager != null)
            {
                _deviceManager.Devices.CollectionChanged -= Devices_CollectionChanged;
                _deviceManager.Dispose();
            }
        }

        /// <summary>
        /// Each call builds new wrappers, each with its own client. This service keeps no reference
        /// to them and never disposes them.
        /// </summary>
        public IEnumerable<IFpScanner> GetSources()
        {
            List<IFpScanner> scanners = new List<IFpScanner>();
            foreach (NDevice dev in _deviceManager.Devices)
            {
                if (dev is NFingerScanner scanner)
                {
                    scanners.Add(new NdmFpScanner(scanner));
                }
            }
            return scanners;
        }

        public void RefreshSources()
        {
        }
    }
}
