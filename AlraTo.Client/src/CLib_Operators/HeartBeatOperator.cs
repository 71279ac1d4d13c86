/*
 * Sends a heartbeat to the device, either once on demand or by switching on the native library's
 * automatic heartbeat at an interval.
 */
namespace AlraTo.Client.CLib_Operators
{
    internal class HeartBeatOperator : OperatorBase
    {
        public HeartBeatOperator(UMXCLockingConnection lockingConnection)
        {
            this.Init(lockingConnection);
        }

        public void HeartBeat()
        {
            this.CheckLockState();

            int retVal = UMXPrevLib.umxc_heartBeat(PrevHandle, IPAddress, LockUID);
            this._lockingConnection.HandleException(retVal);
        }

        /// <summary>
        /// Success means a return of exactly 1, which is not passed to HandleException; any other
        /// value gives false.
        /// </summary>
        public bool StartAutoHeartBeat(bool heartBeat, int interval)
        {
            this.CheckLockState();

            int retVal = UMXPrevLib.umxc_autoHeartBeat(PrevHandle, heartBeat, interval);

            if (retVal == 1)
                return true;
            else
                return false;
        }
    }
}
