using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    /// <summary>
    /// Card, PIN and access settings of a user.
    /// </summary>
    [DataContract]
    internal class UserInfoData
    {
        [DataMember(Name = "user_uuid")]
        public string UserUUID { get; set; }

        [DataMember(Name = "card")]
        public string Card { get; set; }

        [DataMember(Name = "pin")]
        public string Pin { get; set; }

        [DataMember(Name = "admin")]
        public int Admin { get; set; }

        [DataMember(Name = "group_index")]
        public int GroupIndex { get; set; }

        [DataMember(Name = "bypass_card")]
        public int ByPassCard { get; set; }

        [DataMember(Name = "indivisual")]
        public int Indivisual { get; set; }

        [DataMember(Name = "three_out_status")]
        public int ThreeOutStatus { get; set; }

        [DataMember(Name = "three_out_access_allowed")]
        public int ThreeOutAccessAllowed { get; set; }

        [DataMember(Name = "job_code")]
        public int JobCode { get; set; }

        [DataMember(Name = "time_schedule_code")]
        public int TimeScheduleCode { get; set; }

        [DataMember(Name = "apb_status")]
        public int APBStatus { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }
    }
}
