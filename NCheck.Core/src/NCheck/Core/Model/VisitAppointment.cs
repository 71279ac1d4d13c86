/*
 * Links a visit to an attendant's roster item for a time window, with request and appointment
 * status strings. It uses public fields, which Newtonsoft reads and writes like properties.
 */
using System;
using Newtonsoft.Json;

namespace NCheck.Core.Model
{
    public class VisitAppointment
    {
        [JsonProperty("id")]
        public long Id;

        [JsonProperty("customer")]
        public Customer Customer;

        [JsonProperty("visit")]
        public Visit Visit;

        [JsonProperty("attendantRosterItem")]
        public RosterItem AttendantRosterItem;

        /// <summary>
        /// These are not nullable, so a missing start or end deserializes as DateTime.MinValue.
        /// </summary>
        [JsonProperty("appointmentStart")]
        public DateTime AppointmentStart;

        [JsonProperty("appointmentEnd")]
        public DateTime AppointmentEnd;

        [JsonProperty("timeZone")]
        public Int32 TimeZone;

        [JsonProperty("requestStatus")]
        public String RequestStatus;

        [JsonProperty("appointmentStatus")]
        public String AppointmentStatus;

        [JsonProperty("comment")]
        public String Comment;

        /// <summary>
        /// A JSON null for either index is skipped on read, so the field keeps 0.
        /// </summary>
        [JsonProperty("sequenceIndex", NullValueHandling = NullValueHandling.Ignore)]
        public Int32 SequenceIndex;

        [JsonProperty("slotIndex", NullValueHandling = NullValueHandling.Ignore)]
        public Int32 SlotIndex;

    }
}
