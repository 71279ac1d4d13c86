// Stand-in for the LibUsbDotNet USB library (UsbDevice, UsbRegistry, endpoint reader and writer):
// the members the terminal client calls. No USB bus is reached here: the device list is empty,
// so nothing can be opened.
using System.Collections.Generic;
using LibUsbDotNet.Main;

namespace LibUsbDotNet
{
    public abstract class UsbDevice
    {
        public static UsbRegistryDeviceList AllDevices
        {
            get { return new UsbRegistryDeviceList(); }
        }

        public abstract bool IsOpen { get; }

        public abstract bool Close();

        public abstract UsbEndpointReader OpenEndpointReader(ReadEndpointID readEndpointID);

        public abstract UsbEndpointWriter OpenEndpointWriter(WriteEndpointID writeEndpointID);
    }

    public abstract class UsbEndpointReader
    {
        public abstract ErrorCode Read(byte[] buffer, int timeout, out int transferLength);
    }

    public abstract class UsbEndpointWriter
    {
        public abstract ErrorCode Write(byte[] buffer, int timeout, out int transferLength);
    }
}

namespace LibUsbDotNet.Main
{
    public abstract class UsbRegistry
    {
        public abstract string SymbolicName { get; }

        public abstract string FullName { get; }

        public abstract Dictionary<string, object> DeviceProperties { get; }

        public abstract bool Open(out UsbDevice usbDevice);
    }

    public class UsbRegistryDeviceList : List<UsbRegistry>
    {
    }

    public enum ReadEndpointID
    {
        Ep01 = 0x81,
    }

    public enum WriteEndpointID
    {
        Ep01 = 0x01,
    }

    public enum ErrorCode
    {
        Success = 0,
        IoTimedOut = -2,
    }
}
