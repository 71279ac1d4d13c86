/*
 * Base for operators that copies a connection's native handle, "address:port" string and lock
 * identifier into fields that derived classes pass to native calls. It also forwards lock checks
 * to that connection.
 */
using AlraTo.Client.Entities;
using System;
using System.Threading;

namespace AlraTo.Client.CLib_Operators
{
    internal abstract class OperatorBase
    {
        protected IntPtr PrevHandle;
        protected IntPtr DispatHandle;
        protected string IPAddress;
        protected string LockUID;
        protected Thread TimeoutThread;
        protected bool IsRunTimeout = true;

        protected UMXCLockingConnection _lockingConnection;

        public void Init(UMXCLockingConnection lockingConnection)
        {
            // With a null connection every field keeps its default, including _lockingConnection,
            // which CheckLockState relies on.
            if (lockingConnection == null)
                return;
            PrevHandle = lockingConnection.PrevHandle;
            // Example: address "h" with port 80 gives "h:80".
            IPAddress = string.Format("{0}:{1}", lockingConnection.IPAddress, lockingConnection.Port);
            LockUID = lockingConnection.LockUID;
            _lockingConnection = lockingConnection;
        }

        protected void CheckLockState()
        {
            _lockingConnection.CheckLockState();
        }

        /// <summary>
        /// Only clears the flag and drops the reference; the thread is neither joined nor stopped
        /// here.
        /// </summary>
        public virtual void Destroy()
        {
            if (TimeoutThread != null)
            {
                IsRunTimeout = false;
                TimeoutThread = null;
            }
        }
    }
}
