using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AlraTo.Client.Packets.Schedule
{
    /// <summary>
    /// One time range of a schedule type and the door operation in it.
    /// </summary>
    [DataContract]
    internal class ScheduleTypeData
    {
        [DataMember(Name = "st_idx")]
        public int ID { get; set; }

        [DataMember(Name = "sti_idx")]
        public int Index { get; set; }

        [DataMember(Name = "start_time")]
        public string StartTime { get; set; }

        [DataMember(Name = "end_time")]
        public string EndTime { get; set; }

        [DataMember(Name = "operation")]
        public string Operation { get; set; }
    }
}
