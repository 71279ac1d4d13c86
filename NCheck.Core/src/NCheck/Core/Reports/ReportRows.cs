using NCheck.Core.Model;
using Newtonsoft.Json;
using System;

namespace NCheck.Core.Reports
{
    /// <summary>
    /// One event of a person, as listed in the event reports.
    /// </summary>
    public class EventLogView
    {
        [JsonProperty("eventLogId")]
        public long EventLogId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("employeeCode")]
        public string EmployeeCode { get; set; }

        [JsonProperty("eventType")]
        public EventType EventType { get; set; }

        [JsonProperty("eventTime")]
        public DateTime EventTime { get; set; }

        /// <summary>
        /// The offset of the event's time zone, in seconds.
        /// </summary>
        [JsonProperty("timeZone")]
        public int TimeZone { get; set; }

        public DateTime EventTimeLocal { get; set; }
    }

    /// <summary>
    /// The productive work hours of one person on one day.
    /// </summary>
    public class WorkHourReportView
    {
        public DateTime Date { get; set; }

        public string Name { get; set; }

        public string EmpCode { get; set; }

        public TimeSpan ProductiveWorkHours { get; set; }
    }
}
