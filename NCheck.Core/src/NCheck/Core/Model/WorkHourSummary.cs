/*
 * Worked time for the day, the week and the month. Each value maps to a JSON field named in
 * seconds and passes through JsonSecondsToTimeSpanConverter to be held as a TimeSpan.
 */
using Newtonsoft.Json;
using NCheck.Core.Util;
using System;

namespace NCheck.Core.Model
{
    public class WorkHourSummary
    {
        [JsonProperty("workedSecondsOfTheDay")]
        [JsonConverter(typeof(JsonSecondsToTimeSpanConverter))]
        public TimeSpan WorkedSecondsOfTheDay { get; set; }

        [JsonProperty("workedSecondsOfTheWeek")]
        [JsonConverter(typeof(JsonSecondsToTimeSpanConverter))]
        public TimeSpan WorkedSecondsOfTheWeek { get; set; }

        [JsonProperty("workedSecondsOfTheMonth")]
        [JsonConverter(typeof(JsonSecondsToTimeSpanConverter))]
        public TimeSpan WorkedSecondsOfTheMonth { get; set; }
    }
}
