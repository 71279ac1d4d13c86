/*
 * Three exception types whose messages all read "Unable to find device at " followed by the
 * address, so only the type tells them apart. Each has a second constructor that wraps the extra
 * text in a plain inner Exception. LockingConnection throws LockStateException when the lock is
 * missing, rejected, held by another client or broken, and the status monitor stops when it
 * catches one.
 */
using System;

namespace AlraTo.Client
{
    public class LockStateException : System.Exception
    {
        public LockStateException(string address)
            : base("Unable to find device at " + address) { }

        public LockStateException(string address, string inner_msg)
            : base("Unable to find device at " + address, new System.Exception(inner_msg)) { }
    }
    public class DeviceNotImplementedException : System.Exception
    {
        public DeviceNotImplementedException(string address)
            : base("Unable to find device at " + address) { }

        public DeviceNotImplementedException(string address, string inner_msg)
            : base("Unable to find device at " + address, new System.Exception(inner_msg)) { }
    }
    public class DeviceNotSupportedException : System.Exception
    {
        public DeviceNotSupportedException(string address)
            : base("Unable to find device at " + address) { }

        public DeviceNotSupportedException(string address, string inner_msg)
            : base("Unable to find device at " + address, new System.Exception(inner_msg)) { }
    }
}
