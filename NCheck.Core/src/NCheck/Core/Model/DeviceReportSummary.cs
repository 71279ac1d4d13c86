using Newtonsoft.Json;

namespace NCheck.Core.Model
{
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
}
