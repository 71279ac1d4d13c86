using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    /// <summary>
    /// One card of a user.
    /// </summary>
    [DataContract]
    internal class UserCardData
    {
        [DataMember(Name = "sub_id")]
        public int SubID { get; set; }

        [DataMember(Name = "card")]
        public string Card { get; set; }

        [DataMember(Name = "remark")]
        public string Remark { get; set; }
    }
}
