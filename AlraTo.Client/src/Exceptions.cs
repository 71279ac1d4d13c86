/*
 * Exception types that build their message by putting a fixed English phrase in front of the value
 * the caller passes, so the message names the offending serial number, address, operation or
 * capture mode.
 */
using System;

namespace AlraTo.Client
{
    public class InvalidSerialNumberException : Exception
    {
        public InvalidSerialNumberException(string serialNumber)
            : base("Invalid serial number " + serialNumber)
        { }
    }

    public class DeviceNotFoundException : Exception
    {
        public DeviceNotFoundException(string address)
            : base("Unable to find device at " + address)
        { }

        /// <summary>
        /// The second overload wraps inner_msg in a plain Exception as InnerException, which keeps
        /// the low-level detail out of the top-level message.
        /// </summary>
        public DeviceNotFoundException(string address, string inner_msg)
            : base("Unable to find device at " + address, new Exception(inner_msg))
        { }
    }

    public class DeviceInvalidOperationException : Exception
    {
        public DeviceInvalidOperationException(string description)
            : base("Invalid operation request: " + description)
        { }
    }

    public class InvalidCaptureModeException : Exception
    {
        public InvalidCaptureModeException(string captureMode)
            : base("Invalid capture mode " + captureMode)
        { }
    }
}
