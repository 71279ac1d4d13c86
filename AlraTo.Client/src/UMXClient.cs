/*
 * Provides the UMX native client with the same capture defaults as the FMX client and the
 * UMX_Native client type. It adds a USB device listing through a fresh UsbClient built with empty
 * strings, and a firmware upload that passes -1 as the file size.
 */
using System;
using System.Collections.Generic;
using AlraTo.Client.Operators;
using AlraTo.Client.Packets;
using AlraTo.Client.Enums;
using AlraTo.Client.Entities;

using static AlraTo.Client.DispatcherLib;

namespace AlraTo.Client
{
    public sealed class UMXClient : ClientBase, IUMXClient, IClient
    {
        IntPtr _dispatHandle = (IntPtr)0;
        CMID_Callback _cmid_callback = null;
        public UMXClient() 
        {
            this.RawData = true;
            this.ImageData = true;
            this.VerticalFlip = false;
            this.YUVSub2Mode = true;
            this.FaceYUVSub2Mode = true;
            _clientType = ClientType.UMX_Native;
        }

        public List<UsbDeviceProperties> GetUSBDeviceList()
        {
            UsbClient usbClient = new UsbClient("");
            return usbClient.GetUsbList("");
        }

        public void UploadFW(string filePath, bool forceUpdate)
        {
            // Passes -1 where the FMX client supplies an actual file size.
            base.UploadFW(filePath, forceUpdate, -1);
        }

        private object dispatchLock = new object();
    }
}
