using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    /// <summary>
    /// Schedule assigned to one user.
    /// </summary>
    [DataContract]
    internal class UserScheduleData
    {
        [DataMember(Name = "user_uuid")]
        public string UserUUID { get; set; }

        [DataMember(Name = "schedule")]
        public int Schedule { get; set; }
    }
}
