using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AlraTo.Client.Packets.Schedule
{
    /// <summary>
    /// Several entries sent at once.
    /// </summary>
    [DataContract]
    internal class ScheduleTypeDataEx
    {
        [DataMember(Name = "item_size")]
        public int ItemSize { get; set; }

        [DataMember(Name = "items")]
        public ScheduleTypeData[] Items { get; set; }
    }
}
