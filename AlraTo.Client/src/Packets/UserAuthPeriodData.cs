using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    /// <summary>
    /// Authentication period carried inside a user record.
    /// </summary>
    [DataContract]
    internal class UserAuthPeriodData
    {
        [DataMember(Name = "start_date_time")]
        public string StartDateTime { get; set; }

        [DataMember(Name = "end_date_time")]
        public string EndDateTime { get; set; }

        [DataMember(Name = "used")]
        public int Used { get; set; }
    }
}
