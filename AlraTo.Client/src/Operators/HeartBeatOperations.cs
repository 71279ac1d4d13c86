using System;

namespace AlraTo.Client.Operators
{
    /// <summary>
    /// HeartBeat related operations.
    /// </summary>
    internal class HeartBeatOperations : OperationsBase
    {
        /// <summary>
        /// Constructor of <see cref="HeartBeatOperations"/>.
        /// </summary>
        /// <param name="emaLockingConnection">The connection of <see cref="DeviceLockingConnection"/> type.</param>
        public HeartBeatOperations(DeviceLockingConnection emaLockingConnection)
        {
            _umxLockingConnection = emaLockingConnection;
        }

        /// <summary>
        /// Heart beat between the client and device.
        /// </summary>
        public void HeartBeat()
        {
            try
            {
                CheckConnection();
                // This method does not pause between calls; HeartBeatThread handles the pacing.
                _umxLockingConnection.Client.HeartBeat();
            }
            catch (Exception exception)
            {
                // NetState is set to false only after HandleException returns, so an exception
                // rethrown there leaves NetState unchanged.
                _umxLockingConnection.HandleException(exception);
                _umxLockingConnection.NetState = false;
            }

        }

    }
}
