/*
 * Exception for USB communication errors whose message always begins with the device address. An
 * optional message is appended to it. A third argument becomes a plain inner Exception that holds
 * that text.
 */
using System;

namespace AlraTo.Client.Exceptions
{
    public class UsbConditionException : System.Exception
    {
        public UsbConditionException(string address)
            : base("USB communication error at " + address) { }
        public UsbConditionException(string address, string msg)
            : base(string.Format("USB communication error at {0}, Message: {1}", address, msg)) { }
        public UsbConditionException(string address, string msg, string inner_msg)
            : base(string.Format("USB communication error at {0}, Message: {1}", address, msg), new System.Exception(inner_msg)) { }
    }
}
