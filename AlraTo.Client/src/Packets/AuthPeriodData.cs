using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    /// <summary>
    /// Period in which a user may authenticate.
    /// </summary>
    [DataContract]
    internal class AuthPeriodData
    {
        [DataMember(Name = "user_uuid")]
        public string UserUUID { get; set; }

        [DataMember(Name = "start_date_time")]
        public string StartDateTime { get; set; }

        [DataMember(Name = "end_date_time")]
        public string EndDateTime { get; set; }

        [DataMember(Name = "used")]
        public int Used { get; set; }
    }
}
