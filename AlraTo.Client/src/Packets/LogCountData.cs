using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    /// <summary>
    /// Number of log entries.
    /// </summary>
    [DataContract]
    internal class LogCountData
    {
        [DataMember(Name = "count")]
        public int Count { get; set; }
    }
}
