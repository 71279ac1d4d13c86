/*
 * Defines three exception types. NotImplementedException and NotSupportedException build the same
 * device-address message, and their two-argument form wraps the extra text in a plain inner
 * Exception. UMXException adds a fixed tag before its text. Inside AlraTo.Client, these
 * unqualified names resolve to these classes, not the System ones.
 */
using AlraTo.Client.Entities;
using AlraTo.Client.Enums;
using Newtonsoft.Json;
using System;
using System.ServiceModel;

namespace AlraTo.Client
{
    public class NotImplementedException : Exception
    {
        public NotImplementedException(string address) : base("Unable to find device at " + address) { }

        public NotImplementedException(string address, string inner_msg) : base("Unable to find device at " + address, new Exception(inner_msg)) { }
    }

    public class NotSupportedException : Exception
    {
        public NotSupportedException(string address) : base("Unable to find device at " + address) { }

        public NotSupportedException(string address, string inner_msg) : base("Unable to find device at " + address, new Exception(inner_msg)) { }
    }

    public class UMXException : Exception
    {
        public UMXException(string errMsg) : base("[UMX ERROR] " + errMsg) { }
    }
}
