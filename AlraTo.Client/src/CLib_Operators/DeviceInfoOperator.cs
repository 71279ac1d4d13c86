/*
 * Reads the device version and gets or sets its communication mode through native calls. Each
 * method checks the lock state first and hands the native return code to the connection's
 * HandleException.
 */
using AlraTo.Client.Entities;

namespace AlraTo.Client.CLib_Operators
{
    internal class DeviceInfoOperator : OperatorBase
    {

        public DeviceInfoOperator(UMXCLockingConnection lockingConnection)
        {
            Init(lockingConnection);
        }

        public string GetVersion()
        {
            CheckLockState();
            VERSION_CONVERTER version = new VERSION_CONVERTER();
            var ret = UMXPrevLib.umxc_getVersion(PrevHandle, IPAddress, LockUID, ref version);
            _lockingConnection.HandleException(ret);

            return version.version;
        }

        public void SetCommMode(UMX_COMM_MODE mode)
        {
            CheckLockState();
            // The mode is set on the handle alone, with no address or lock identifier.
            var ret = UMXPrevLib.umxc_setMode(PrevHandle, mode);
            _lockingConnection.HandleException(ret);
        }

        public UMX_COMM_MODE GetCommMode()
        {
            CheckLockState();
            int mode;
            var ret = UMXPrevLib.umxc_getMode(PrevHandle, out mode);
            _lockingConnection.HandleException(ret);
            // The raw integer is cast without checking, so a value with no matching enum member is
            // still returned.
            return (UMX_COMM_MODE)mode;
        }

    }
}
