using AlraTo.Client.Entities;
using System;

namespace AlraTo.Client.Events
{
    public class CALTANORExceptionEventArgs : ClientInfo
    {
        /// <summary>
        ///  The message in an exception.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        ///  The exception instance.
        /// </summary>
        public Exception Exception { get; set; }
    }
}
