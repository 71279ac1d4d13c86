/*
 * Carries one attendance event as JSON: the server and client times of the event, an integer time
 * zone, a latitude and longitude with an address, a bypass comment and the event type.
 */
using Newtonsoft.Json;
using System;

namespace NCheck.Core.Model
{
    public class AttendanceEventData
    {
        /// <summary>
        /// Both timestamps use the same custom converter rather than Newtonsoft's default date
        /// handling, so that converter sets their wire format.
        /// </summary>
        [JsonProperty("eventTime")]
        [JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]

        public DateTime EventTime { get; set; }
        [JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
        [JsonProperty("clientEventTime")]
        public DateTime ClientEventTime { get; set; }
        [JsonProperty("eventTimeZone")]
        public int EventTimeZone { get; set; }
        [JsonProperty("lat")]
        public double Lat { get; set; }
        [JsonProperty("lon")]
        public double Lon { get; set; }
        [JsonProperty("address")]
        public string Address { get; set; }
        [JsonProperty("bypassComment")]
        public string BypassComment { get; set; }
        [JsonProperty("eventType")]
        public EventType EventType { get; set; }
        
	}
}
