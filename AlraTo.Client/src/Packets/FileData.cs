using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    /// <summary>
    /// File content as Base64 with its length in bytes.
    /// </summary>
    [DataContract]
    internal class FileData
    {
        [DataMember(Name = "file")]
        public string file { get; set; }

        [DataMember(Name = "size")]
        public long size { get; set; }
    }
}
