/*
 * Base for operation classes: holds the shared device connection and runs its lock-state check
 * before device calls.
 */
namespace AlraTo.Client.Operators
{
    internal abstract class OperationsBase
    {
        protected DeviceLockingConnection _umxLockingConnection;

        protected void CheckConnection()
        {
            _umxLockingConnection.CheckLockState();
        }

        public DeviceLockingConnection GetLockManager()
        {
            return _umxLockingConnection;
        }
    }
}
