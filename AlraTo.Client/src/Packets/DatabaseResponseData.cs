/*
 * Holds size, status and file values; the properties are internal but are still mapped because
 * each is marked DataMember.
 */
using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    [DataContract]
    internal class DatabaseResponseData
    {
        [DataMember(Name = "size")]
        internal int Size { get; set; }

        [DataMember(Name = "status")]
        internal string Status { get; set; }

        [DataMember(Name = "file")]
        internal string File { get; set; }
    }
}
