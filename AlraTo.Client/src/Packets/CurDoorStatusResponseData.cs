using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    /// <summary>
    /// Current door sensor reading.
    /// </summary>
    [DataContract]
    internal class CurDoorStatusResponseData
    {
        [DataMember(Name = "cur_door_status")]
        public int curDoorStatus { get; set; }
    }
}
