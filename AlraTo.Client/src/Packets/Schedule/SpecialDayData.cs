using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AlraTo.Client.Packets.Schedule
{
    /// <summary>
    /// Special day of the device or of one user.
    /// </summary>
    [DataContract]
    internal class SpecialDayData
    {
        [DataMember(Name = "sd_type")]
        public string Type { get; set; }

        [DataMember(Name = "uuid")]
        public string UserID { get; set; }

        [DataMember(Name = "sd_date")]
        public string Day { get; set; }

        [DataMember(Name = "st_idx")]
        public int ScheduleType { get; set; }
    }
}
