/*
 * Describes an error event in JSON form: its error type, a person, a maximum score, how many close
 * matches there were and the matches themselves, plus the event time and timezone value.
 */
namespace NCheck.Core.Model
{
    using System;
    using System.Collections.Generic;

    using Newtonsoft.Json;

    public class UnidentifiedEventLogView
    {
        #region Properties

        [JsonProperty("errorEventType")]
        public ErrorEventType ErrorEventType { get; set; }

        [JsonProperty("person")]
        public Person Person { get; set; }

        [JsonProperty("maximumScore")]
        public int MaximumScore { get; set; }

        /// <summary>
        /// Uses the JSON name closeMatchingCount.
        /// </summary>
        [JsonProperty("closeMatchingCount")]
        public int CloseMatchingConut { get; set; }

        [JsonProperty("eventTime")]
        public DateTime EventTime { get; set; }

        [JsonProperty("eventTimezone")]
        public int EventTimezone { get; set; }

        [JsonProperty("closeMatches")]
        public List<CloseMatch> CloseMatches { get; set; }

        /// <summary>
        /// Not serialized; set only in memory.
        /// </summary>
        [JsonIgnore]
        public virtual List<EventIdData> EventLogData { get; set; }
        #endregion 
    }
}
