using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    /// <summary>
    /// Version of the subject records on the terminal.
    /// </summary>
    [DataContract]
    internal class SubjectRecordVersionData
    {
        [DataMember(Name = "record_version")]
        public int RecordVersion { get; set; }
    }
}
