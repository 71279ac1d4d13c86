using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AlraTo.Client.Packets.Schedule
{
    /// <summary>
    /// One schedule entry: which schedule type applies and when it repeats.
    /// </summary>
    [DataContract]
    internal class ScheduleInfoData
    {
        [DataMember(Name = "sc_idx")]
        public int ID { get; set; }

        [DataMember(Name = "si_idx")]
        public int Index { get; set; }

        [DataMember(Name = "st_idx")]
        public int ScheduleTime { get; set; }

        [DataMember(Name = "type")]
        public string Type { get; set; }

        [DataMember(Name = "condition")]
        public string Condition { get; set; }

        [DataMember(Name = "repeat_day")]
        public int RepeatDay { get; set; }

        [DataMember(Name = "start_date")]
        public string StartDate { get; set; }
    }
}
