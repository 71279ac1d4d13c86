/*
 * Connects, checks and reconnects a USB device through native calls on a handle passed in
 * directly, without Init, so no address, lock identifier or connection is set.
 */
using System;
namespace AlraTo.Client.CLib_Operators
{
    internal class UsbOperator : OperatorBase
    {
        public UsbOperator(IntPtr handle)
        {
            PrevHandle = handle;
        }

        public bool Connect(string port)
        {
            // The native result is returned as is, with no lock check or HandleException.
            return UMXPrevLib.umxc_connectUsbDevice(PrevHandle, port);
        }

        public bool IsConnected()
        {
            return UMXPrevLib.umxc_isUsbConnected(PrevHandle);
        }

        public bool Reconnect()
        {
            return UMXPrevLib.umxc_reconnectUsbDevice(PrevHandle);
        }

    }
}
