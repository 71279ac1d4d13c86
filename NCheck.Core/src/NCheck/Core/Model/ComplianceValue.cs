/*
 * Holds one compliance measurement (a value, its threshold and a detection mode) that is stored as
 * a database row and exchanged as JSON. It hangs off either an EventIdData or an
 * UnIdentifiedIdData record through nullable foreign keys.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace NCheck.Core.Model
{
    public class ComplianceValue
    {
        [JsonIgnore, DatabaseGenerated(DatabaseGeneratedOption.Identity), Key]
        public long ComplianceValueID { get; set; }

        /// <summary>
        /// Ignored in JSON so that serializing an EventIdData, which lists its compliance values,
        /// does not loop back through this reference.
        /// </summary>
        [JsonIgnore]
        public virtual EventIdData EventIdData { get; set; }
        public Nullable<long> EventIdDataID { get; set; }

        [JsonIgnore]
        public virtual UnIdentifiedIdData UnIdentifiedIdData { get; set; }
        public Nullable<long> UnIdentifiedIdDataID { get; set; }

        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public ComplianceValueType Type { get; set; }

        [JsonProperty("value")]
        public int Value { get; set; }

        [JsonProperty("threshold")]
        public int Threshold { get; set; }

        /// <summary>
        /// Serialized but not stored, so a value loaded from the database has the enum's default
        /// mode.
        /// </summary>
        [JsonProperty("mode"), NotMapped]
        public FacePropertyDetectionModes Mode { get; set; }

        public ComplianceValue() { }
        /// <summary>
        /// The byte parameters widen to int, so values built here lie between 0 and 255.
        /// </summary>
        public ComplianceValue(ComplianceValueType type, byte value, byte threshold, FacePropertyDetectionModes mode)
        {
            Type = type;
            Value = value;
            Threshold = threshold;
            Mode = mode;
        }
    }
}
