/*
 * Json.NET shape of an unidentified attendance event: the error type, a person id, the raw event
 * data and a list of unidentified id entries.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NCheck.Core.Model
{
    public class SyncUnIdentifiedEventlogView
    {
        [JsonProperty("errorEventType")]
        public ErrorEventType ErrorEventType { get; set; }

        /// <summary>
        /// The key personSytemId is matched exactly as written, so the attribute string must stay
        /// unchanged.
        /// </summary>
        [JsonProperty("personSytemId")]
        public string PersonSytemId { get; set; }

        [JsonProperty("attendanceEventData")]
        public AttendanceEventData AttendanceEventData  { get; set; }


        [JsonProperty("unIdentifiedIdData")]
        public List<SyncUnIdentifiedIdDataView> UnIdentifiedIdData { get; set; }
    }
}
