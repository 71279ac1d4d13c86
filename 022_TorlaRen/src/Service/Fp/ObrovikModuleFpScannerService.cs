using NCheck.Core.Service.FP;
using NCheck.Core.Service.Fp;
using NCheck.Core.Util;
using Neurotec.Biometrics.Client;
using Neurotec.Devices;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace TorlaRen.Service.Fp
{
    public class ObrovikModuleFpScannerService: IFpScannerService
    {
        private NDeviceManager _deviceManager;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public ObrovikModuleFpScannerService()
        {
            _deviceManager = new NDeviceManager();
            _deviceManager.DeviceTypes = NDeviceType.FingerScanner;
            _deviceManager.AutoPlug = true;
            _deviceManager.Initialize();
             _deviceManager.Devices.CollectionChanged +=Devices_CollectionChanged;
        }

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
            catch (Exception)
            { }
        }

        private void OnDeviceCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }

        ~ObrovikModuleFpScannerService()
        {
            _deviceManager.Devices.CollectionChanged -= Devices_CollectionChanged;
        }

        public IEnumerable<IFpScanner> GetSources()
        {
            List<IFpScanner> scanners = new List<IFpScanner>();
            foreach (NDevice dev in _deviceManager.Devices)
            {
                if (dev is NFingerScanner scanner)
                {
                    scanners.Add(new ObrovikFpScanner(scanner));
                }
            }
            return scanners;
        }

        public void RefreshSources()
        {
        }
    }
}
