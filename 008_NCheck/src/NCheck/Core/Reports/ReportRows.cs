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
    /// The work hours of the device's person: today, the current day's check-in/out and the month.
    /// </summary>
    public class DeviceReportSummary
    {
        [JsonProperty("dailyReportSummary")]
        public ReportSummary DailyReportSummary { get; set; }

        [JsonProperty("currentDayReport")]
        public ReportView CurrentDayReport { get; set; }

        [JsonProperty("monthlyReportSummary")]
        public ReportSummary MonthlyReportSummary { get; set; }
    }

    /// <summary>
    /// Worked and expected seconds over a period, and the days worked in it.
    /// </summary>
    public class ReportSummary
    {
        [JsonProperty("workHours")]
        public long WorkHours { get; set; }

        [JsonProperty("expectedWorkHours")]
        public long ExpectedWorkHours { get; set; }

        [JsonProperty("workDays")]
        public int WorkDays { get; set; }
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
