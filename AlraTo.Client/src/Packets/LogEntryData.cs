using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    /// <summary>
    /// One device log entry deserialized from JSON. ID defaults to zero and the string members to
    /// null when their keys are absent. The user_uuid key is exposed as SubjectUID, and the image
    /// is held as a string.
    /// </summary>
    [DataContract]
    internal class LogEntryData
    {
        /// <summary>
        /// Get or set ID
        /// </summary>
        [DataMember(Name = "id")]
        public int ID { get; set; }

        /// <summary>
        /// Get or set event type
        /// </summary>
        [DataMember(Name = "event_type")]
        public string EventType { get; set; }

        /// <summary>
        /// Get or set timestamp
        /// </summary>
        [DataMember(Name = "timestamp")]
        public string Timestamp { get; set; }

        /// <summary>
        /// Get or set subject UID
        /// </summary>
        [DataMember(Name = "user_uuid")]
        public string SubjectUID { get; set; }

        /// <summary>
        /// Get or set info
        /// </summary>
        [DataMember(Name = "info")]
        public string Info { get; set; }

        /// <summary>
        /// Get or set additional data
        /// </summary>
        [DataMember(Name = "additional_data")]
        public string AdditionalData { get; set; }

        /// <summary>
        /// Get matched faceimage data
        /// </summary>
        [DataMember(Name = "matched_faceimage_data")]
        public string MatchedFaceImage { get; set; }
    }
}
