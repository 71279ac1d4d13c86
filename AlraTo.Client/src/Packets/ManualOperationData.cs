using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    /// <summary>
    /// Manual door operation in force.
    /// </summary>
    [DataContract]
    internal class ManualOperationData
    {
        [DataMember(Name = "operation")]
        public int Operation { get; set; }
    }
}
