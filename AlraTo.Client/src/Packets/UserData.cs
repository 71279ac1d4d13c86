using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    /// <summary>
    /// Whole user record: subject, templates, faces, user information, cards and authentication period.
    /// </summary>
    [DataContract]
    internal class UserData
    {
        [DataMember(Name = "user_uuid")]
        public string UserUUID { get; set; }

        [DataMember(Name = "record_version")]
        public int RecordVersion { get; set; }

        [DataMember(Name = "first_name")]
        public string FirstName { get; set; }

        [DataMember(Name = "last_name")]
        public string LastName { get; set; }

        [DataMember(Name = "wiegand_facility")]
        public int WiegandFacility { get; set; }

        [DataMember(Name = "wiegand_site")]
        public int WiegandSite { get; set; }

        [DataMember(Name = "wiegand_code")]
        public int WiegandCode { get; set; }

        [DataMember(Name = "wiegand_custom")]
        public string WiegandCustom { get; set; }

        [DataMember(Name = "left_eye_template")]
        public string LeftEyeTemplate { get; set; }

        [DataMember(Name = "right_eye_template")]
        public string RightEyeTemplate { get; set; }

        [DataMember(Name = "match_until")]
        public string MatchUntil { get; set; }

        [DataMember(Name = "access_allowed")]
        public bool AccessAllowed { get; set; }

        [DataMember(Name = "left_image_path")]
        public string LeftImagePath { get; set; }

        [DataMember(Name = "right_image_path")]
        public string RightImagePath { get; set; }

        [DataMember(Name = "faces")]
        public List<UserFaceData> Faces { get; set; }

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

        [DataMember(Name = "cards")]
        public List<UserCardData> Cards { get; set; }

        [DataMember(Name = "auth_period")]
        public UserAuthPeriodData AuthPeriod { get; set; }
    }
}
