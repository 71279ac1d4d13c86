using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    /// <summary>
    /// Schedules of several users sent at once.
    /// </summary>
    [DataContract]
    internal class UserScheduleDataEx
    {
        [DataMember(Name = "item_size")]
        public int ItemSize { get; set; }

        [DataMember(Name = "users")]
        public UserScheduleData[] users { get; set; }
    }
}
