using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    /// <summary>
    /// UUID of an enrolled user whose template matches the one sent.
    /// </summary>
    [DataContract]
    internal class DupUUIDResponseData
    {
        [DataMember(Name = "duplicate_uuid")]
        public string duplicateUUID { get; set; }
    }
}
