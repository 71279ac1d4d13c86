/*
 * Json.NET shape of one attendance event log exchanged during sync. It covers the event itself,
 * its location, the person, task and shift it belongs to, overtime settings, an optional paired
 * event, and a delete flag. Json.NET attributes fix every wire name. Properties marked
 * NullValueHandling.Ignore are left out of output when null, and a null arriving for them is
 * skipped. The others are written as null when empty.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace NCheck.Core.Model
{
    public class SyncEventlogView
    {
        /// <summary>
        /// The wire name is eventId. It is nullable without Ignore handling, so an unset id is sent
        /// as an explicit null.
        /// </summary>
        [JsonProperty("eventId")]public long? EventlogID { get; set; }

        /// <summary>
        /// EventTime is a value type, so it is always written. Ignore only means an incoming null
        /// is skipped, leaving DateTime.MinValue.
        /// </summary>
        [JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
        [JsonProperty("eventTime", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime EventTime { get; set; }

        /// <summary>
        /// The offset is a non-nullable long, so 0 is sent when nothing was set.
        /// </summary>
        [JsonProperty("eventTimezone")] public long EventTimeZone { get; set; }

        [JsonProperty("eventType")] public EventType EventType { get; set; }

        /// <summary>
        /// JsonIgnore keeps this single value out of JSON. Only the NonCompliance list below
        /// travels on the wire.
        /// </summary>
        [JsonIgnore]
        public ComplianceValueType NonComplianceTypes;
        
        [JsonProperty("nonCompliance", NullValueHandling = NullValueHandling.Ignore)] 
        public List<ComplianceValueType> NonCompliance;

        /// <summary>
        /// The coordinates are non-nullable doubles and so are always written, with 0 when unset.
        /// Ignore affects only an incoming null.
        /// </summary>
        [JsonProperty("eventLatitude", NullValueHandling = NullValueHandling.Ignore)] 
        public double EventLatitude { get; set; }

        [JsonProperty("eventLongitude", NullValueHandling = NullValueHandling.Ignore)] 
        public double EventLongitude { get; set; }

        [JsonProperty("eventAddress", NullValueHandling = NullValueHandling.Ignore)] 
        public string EventAddress { get; set; }

        [JsonProperty("eventlogStatus", NullValueHandling = NullValueHandling.Ignore)] 
        public EventlogStatus EventlogStatus { get; set; }

        [JsonProperty("eventDescription", NullValueHandling = NullValueHandling.Ignore)] 
        public string Description { get; set; }

        [JsonProperty("faceMaskConfidence", NullValueHandling = NullValueHandling.Ignore)] 
        public int? FaceMaskConfidence { get; set; }

        [JsonProperty("personSystemId", NullValueHandling = NullValueHandling.Ignore)] 
        public string PersonSystemId { get; set; }

        [JsonProperty("taskSystemId", NullValueHandling = NullValueHandling.Ignore)] 
        public string TaskSystemId { get; set; }

        [JsonProperty("employeeCode", NullValueHandling = NullValueHandling.Ignore)] 
        public string EmployeeCode { get; set; }

        [JsonProperty("jobCode", NullValueHandling = NullValueHandling.Ignore)] 
        public string JobCode { get; set; }

        [JsonProperty("taskName", NullValueHandling = NullValueHandling.Ignore)] 
        public string TaskName { get; set; }

        /// <summary>
        /// There is no Ignore handling here, so a null token for this non-nullable DateTime is left
        /// to JsonDateTimeConverter.
        /// </summary>
        [JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
        [JsonProperty("shiftStart")] 
        public DateTime ShiftStart { get; set; }

        /// <summary>
        /// The span, hours and overtime values below are nullable without Ignore, so unset values
        /// appear as JSON null rather than being omitted.
        /// </summary>
        [JsonProperty("shiftSpanSeconds")] 
        public long? ShiftSpanSeconds { get; set; }

        [JsonProperty("workHours")] 
        public long? WorkHours { get; set; }

        [JsonProperty("isOtEnabled")] 
        public bool IsOTEnabled { get; set; }

        /// <summary>
        /// Nullable with Ignore, so a shift without overtime start omits the otStart key entirely.
        /// </summary>
        [JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
        [JsonProperty("otStart", NullValueHandling = NullValueHandling.Ignore)] 
        public DateTime? OtStart { get; set; }

        [JsonProperty("otSpanSeconds")] 
        public long? OTSpanSeconds { get; set; }

        [JsonProperty("isLimitOT")] 
        public bool IsLimitOT { get; set; }

        [JsonProperty("maxOT")] 
        public long? MaxOT { get; set; }

        [JsonProperty("appointmentSystemId", NullValueHandling = NullValueHandling.Ignore)] 
        public string AppointmentSystemId { get; set; }

        /// <summary>
        /// All paired-event fields are nullable with Ignore. An event with no partner sends none of
        /// these keys.
        /// </summary>
        [JsonProperty("pairedEventId", NullValueHandling = NullValueHandling.Ignore)] 
        public long? PairedEventId { get; set; }

        [JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
        [JsonProperty("pairedEventTime", NullValueHandling = NullValueHandling.Ignore)] 
        public DateTime? PairedEventTime { get; set; }

        [JsonProperty("pairedEventTimezone", NullValueHandling = NullValueHandling.Ignore)]
        public long? PairedEventTimezone { get; set; }

        [JsonProperty("pairedEventType", NullValueHandling = NullValueHandling.Ignore)]
        public EventType? PairedEventType { get; set; }

        /// <summary>
        /// A plain bool, always serialized, and false unless set.
        /// </summary>
        [JsonProperty("delete")]
        public bool Delete { get; set; }
    }
}
