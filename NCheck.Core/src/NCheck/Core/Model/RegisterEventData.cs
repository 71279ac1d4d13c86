using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NCheck.Core.Model
{
    /// <summary>
    /// Register a manually created event
    /// </summary>
    public class RegisterEventData
    {
        /// <summary>
        /// The date and time of the actual event
        /// </summary>
        [JsonProperty("time"), JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
        public DateTime Time { get; set; }

        /// <summary>
        /// The time zone the event took place in
        /// </summary>
        [JsonProperty("timezone")]
        public int TimeZone { get; set; }

        /// <summary>
        /// The date and time of when the event was registered inn nCheck
        /// </summary>
        [JsonProperty("recordTime"), JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
        public DateTime? RecordTime { get; set; }

        /// <summary>
        /// Latitude where the event took place
        /// </summary>
        [JsonProperty("lat")]
        public double Lat { get; set; }

        /// <summary>
        /// Longitude where the event took place
        /// </summary>
        [JsonProperty("lon")]
        public double Lon { get; set; }

        /// <summary>
        /// The address for @a lat and @a lon
        /// </summary>
        [JsonProperty("address")]
        public string Address { get; set; }

        /// <summary>
        /// Denotes if the event came from a bypass action or not
        /// </summary>
        [JsonProperty("bypass")]
        public string Bypass { get; set; }

        /// <summary>
        /// The origin of the event (StandardUI, CustomUI, HostServiceStandardMode, HostServiceCustomMode)
        /// </summary>
        [JsonProperty("eventOrigin")]
        public EventOrigin Origin { get; set; }

        [JsonProperty("registerEventIdData")]
        public List<EventIdData> RegisterEventIdData { get; set; }

        [JsonProperty("personId")]
        public long PersonID { get; set; }

        [JsonProperty("employeeCode")]
        public string EmployeeCode { get; set; }

        [JsonProperty("errorEventType")]
        public ErrorEventType? ErrorEventType { get; set; }

        [JsonProperty("eventType")]
        public EventType? EventType { get; set; }

        [JsonIgnore]
        public long? ErrorEventId { get; set; } = -1;

        [JsonIgnore]
        public long? ValidEventId { get; set; } = -1;

        [JsonProperty("matchingDetails")]
        public List<MatchingDetails> MatchingDetails { get; set; }

        [JsonProperty("faceMaskConfidence")]
        public int? FaceMaskConfidence { get; set; }

        /// <summary>
        /// A custom payload from an external system
        /// </summary>
        [JsonProperty("customData")]
        public string CustomData { get; set; }

        /// <summary>
        /// Some noncompliance values that were registered in this event (i.e., Temperature)
        /// </summary>
        [JsonProperty("nonCompliance", NullValueHandling = NullValueHandling.Ignore)]
        public List<ComplianceValueType> NonCompliance;
    }
}
