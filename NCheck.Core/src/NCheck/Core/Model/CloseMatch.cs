/*
 * Database entity for one close match from biometric matching. A match hangs off either an
 * unidentified or an identified event log, so both links are nullable. Accepted compares Score
 * with an optional Threshold.
 */
namespace NCheck.Core.Model
{
    using System;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.ComponentModel.DataAnnotations;
    using Newtonsoft.Json;

    public class CloseMatch
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity), Key]
        public long CloseMatchID { get; set; }

        /// <summary>
        /// Serialized as authenticationDataId, not under its property name.
        /// </summary>
        [JsonProperty(PropertyName = "authenticationDataId")]
        public long? UnIdentifiedEventLogID { get; set; }

        public UnIdentifiedEventLog UnIdentifiedEventLog { get; set; }

        public long? EventLogID { get; set; }

        public EventLog EventLog { get; set; }

        public long PersonId { get; set; }

        [JsonProperty(PropertyName = "identifiedPerson")]
        public Person Person { get; set; }

        public int Score { get; set; }

        [JsonProperty(PropertyName = "threshold")]
        public int? Threshold { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime ModifiedAt { get; set; }

        [JsonProperty(PropertyName = "authenticationImage")]
        public byte[] MatchingImage { get; set; }

        /// <summary>
        /// Computed on every read and neither stored nor serialized. With no threshold every match
        /// is accepted. Score 48 with Threshold 48 is accepted, and Score 40 with Threshold 48 is
        /// not.
        /// </summary>
        [NotMapped, JsonIgnore]
        public bool Accepted => Threshold == null || Score >= Threshold;
    }
}
