using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    /// <summary>
    /// Enrolled person record exchanged with the device as JSON. The user_uuid key maps to
    /// UserUUID, the same key LogEntryData exposes as SubjectUID, which lets log entries be tied to
    /// persons. The Wiegand numbers default to zero when absent, while WiegandCustom and MatchUntil
    /// are carried as strings. AccessAllowed reads as false whenever the key is missing.
    /// </summary>
    [DataContract]
    internal class SubjectData
    {
        /// <summary>
        /// Get or set user UID
        /// </summary>
        [DataMember(Name = "user_uuid")]
        public string UserUUID { get; set; }

        /// <summary>
        /// Get or set record version 
        /// </summary>
        [DataMember(Name = "record_version")]
        public int RecordVersion { get; set; }

        /// <summary>
        /// Get or set subject first name
        /// </summary>
        [DataMember(Name = "first_name")]
        public string FirstName { get; set; }

        /// <summary>
        /// Get or set subject last name
        /// </summary>
        [DataMember(Name = "last_name")]
        public string LastName { get; set; }

        /// <summary>
        /// Get or set match until
        /// </summary>
        [DataMember(Name = "match_until")]
        public string MatchUntil { get; set; }

        /// <summary>
        /// Get or set wiegand facility
        /// </summary>
        [DataMember(Name = "wiegand_facility")]
        public int WiegandFacility { get; set; }

        /// <summary>
        /// Get or set wiegand site
        /// </summary>
        [DataMember(Name = "wiegand_site")]
        public int WiegandSite { get; set; }

        /// <summary>
        /// Get or set wiegand code
        /// </summary>
        [DataMember(Name = "wiegand_code")]
        public int WiegandCode { get; set; }

        /// <summary>
        /// Get wiegand custom number
        /// </summary>
        [DataMember(Name = "wiegand_custom")]
        public string WiegandCustom { get; set; }

        /// <summary>
        /// Get or set left eye template image
        /// </summary>
        [DataMember(Name = "left_eye_template")]
        public string LeftEyeTemplate { get; set; }

        /// <summary>
        /// Get or set right eye template image
        /// </summary>
        [DataMember(Name = "right_eye_template")]
        public string RightEyeTemplate { get; set; }

        /// <summary>
        /// Can access
        /// </summary>
        [DataMember(Name = "access_allowed")]
        public bool AccessAllowed { get; set; }
    }
}
