/*
 * Holds one recorded event of a person at a device, mapped to a database table through
 * data-annotation attributes and to JSON through Newtonsoft attributes. Device, Person and Task
 * each pair a navigation object with a separate numeric key property. An event can point to
 * neighbouring events by next and previous ids, and to an earlier event through ChangedFrom.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace NCheck.Core.Model
{
    public class EventLog
    {
        /// <summary>
        /// Each new instance starts as ONLINE. When Newtonsoft deserializes through this
        /// constructor, an eventOrigin value in the payload then overwrites that default.
        /// </summary>
        public EventLog()
        {
            EventOrigin = EventOrigin.ONLINE;
        }

        /// <summary>
        /// The database assigns this key on insert. In JSON it travels as eventId, not under the
        /// property name.
        /// </summary>
        [Key]
        [JsonProperty("eventId")]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long EventLogID { get; set; }

        [JsonProperty("eventOrigin")]
        public EventOrigin EventOrigin { get; set; }

        [JsonProperty("device")]
        public Device Device { get; set; }

        /// <summary>
        /// DeviceID and PersonID are non-nullable, so a value is always present. TaskID is
        /// nullable, so an event can exist without a task.
        /// </summary>
        public long DeviceID { get; set; }

        [JsonProperty("person")]
        public Person Person { get; set; }

        public long PersonID { get; set; }

        [JsonProperty("task")]
        public Shift Task { get; set; }

        public long? TaskID { get; set; }

        [JsonProperty("eventTimeLocal", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime EventTimeLocal { get; set; }

        [JsonProperty("eventTime", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime EventTime { get; set; }

        [JsonProperty("eventTimeZone")]
        public long EventTimeZone { get; set; }

        [JsonProperty("nextEventId")]
        public long? NextEventID { get; set; }

        /// <summary>
        /// The JSON key is spelled exactly as written, so payloads must use that spelling to fill
        /// PreviousEventID.
        /// </summary>
        [JsonProperty("priviousEventId")]
        public long? PreviousEventID { get; set; }

        [JsonProperty("eventType")]
        public EventType EventType { get; set; }

        [JsonProperty("isDeleted")]
        public bool IsDeleted { get; set; }

        [JsonProperty("changedFrom")]
        public EventLog ChangedFrom { get; set; }

        [JsonProperty("jobCode", NullValueHandling = NullValueHandling.Ignore)]
        public string JobCode { get; set; }

        /// <summary>
        /// ShiftStart, CreatedAt and ModifiedAt are written and read through JsonDateTimeConverter.
        /// Their JSON format therefore follows that converter rather than Newtonsoft's default date
        /// handling.
        /// </summary>
        [JsonProperty("shiftStart", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
        public DateTime ShiftStart { get; set; }

        [JsonProperty("shiftSpanSeconds", NullValueHandling = NullValueHandling.Ignore)]
        public long ShiftSpanSeconds { get; set; }

        [JsonProperty("workHours", NullValueHandling = NullValueHandling.Ignore)]
        public long WorkHours { get; set; }

        [JsonProperty("isOtEnabled")]
        public bool IsOtEnabled { get; set; }

        [JsonProperty("otStart", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? OtStart { get; set; }

        [JsonProperty("otSpanSeconds")]
        public long? OtSpanSeconds { get; set; }

        [JsonProperty("isLimitOT")]
        public bool IsLimitOT { get; set; }

        [JsonProperty("maxOT")]
        public long? MaxOT { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("latitude", NullValueHandling = NullValueHandling.Ignore)]
        public double Latitude { get; set; }

        [JsonProperty("longitude", NullValueHandling = NullValueHandling.Ignore)]
        public double Longitude { get; set; }

        [JsonProperty("address", NullValueHandling = NullValueHandling.Ignore)]
        public string Address { get; set; }

        [JsonProperty("createdAt", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("modifiedAt", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
        public DateTime ModifiedAt { get; set; }

        [JsonProperty("eventlogStatus", NullValueHandling = NullValueHandling.Ignore)]
        public EventlogStatus EventlogStatus { get; set; }

        [JsonProperty("syncStatus")]
        public SyncStatus SyncStatus { get; set; }

        [JsonProperty("faceMaskConfidence")]
        public int? FaceMaskConfidence { get; set; }

        /// <summary>
        /// This list is never written to or read from JSON. It is virtual, so an ORM proxy can
        /// override it.
        /// </summary>
        [JsonIgnore]
        public virtual List<EventIdData> EventLogData { get; set; }

        /// <summary>
        /// The key is capitalised, unlike the other camel-case keys, so clients must send it as
        /// "CloseMatches".
        /// </summary>
        [JsonProperty("CloseMatches")]
        public virtual List<CloseMatch> CloseMatches { get; set; }

        [JsonIgnore]
        public ComplianceValueType NonCompliance { get; set; }

        /// <summary>
        /// This is a read-only mirror of ShiftStart. NotMapped keeps it out of the table, and
        /// JsonIgnore keeps it out of JSON.
        /// </summary>
        [JsonIgnore, NotMapped]
        public DateTime? Item => ShiftStart;
    }
}
