using Newtonsoft.Json;
using System;

namespace NCheck.Core.Model
{
    /// <summary>
    /// Represents a summary view of an employee's attendance and work-related time statistics 
    /// during a reporting period.
    /// </summary>
    public class ReportView
    {
        /// <summary>
        /// The start date and time of the reporting period.
        /// </summary>
        [JsonProperty("periodStart", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime PeriodStart { get; set; }

        /// <summary>
        /// The end date and time of the reporting period.
        /// </summary>
        [JsonProperty("periodEnd", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime PeriodEnd { get; set; }

        /// <summary>
        /// The total duration (hours) of the employee's shift.
        /// </summary>
        [JsonProperty("shiftHours", NullValueHandling = NullValueHandling.Ignore)]
        public long ShiftHours { get; set; }

        /// <summary>
        /// The total number of hours the employee was expected to work according to their shift.
        /// </summary>
        [JsonProperty("shiftWorkHours", NullValueHandling = NullValueHandling.Ignore)]
        public long ShiftWorkHours { get; set; }

        /// <summary>
        /// The total number of hours the employee was recorded as working.
        /// </summary>
        [JsonProperty("totalWorkhours", NullValueHandling = NullValueHandling.Ignore)]
        public long TotalWorkhours { get; set; }

        /// <summary>
        /// The total time between the employee's first check-in time and the last check-out time.
        /// </summary>
        [JsonProperty("inOuttime", NullValueHandling = NullValueHandling.Ignore)]
        public long InOuttime { get; set; }

        /// <summary>
        /// The hours when the employee was productive.
        /// </summary>
        [JsonProperty("productiveHours", NullValueHandling = NullValueHandling.Ignore)]
        public long ProductiveHours { get; set; }

        /// <summary>
        /// The hours each employee has worked that were considered productive.
        /// </summary>
        [JsonProperty("productiveWorkHours", NullValueHandling = NullValueHandling.Ignore)]
        public long ProductiveWorkHours { get; set; }

        /// <summary>
        /// The number of hours by which employee has worked above and beyond their standard working hours.
        /// </summary>
        [JsonProperty("overtime", NullValueHandling = NullValueHandling.Ignore)]
        public long Overtime { get; set; }

        /// <summary>
        /// The number of hours the employee checked in before according to their shift's assigned time.
        /// </summary>
        [JsonProperty("earlyArrival", NullValueHandling = NullValueHandling.Ignore)]
        public long EarlyArrival { get; set; }

        /// <summary>
        /// The number of hours the employee checked in after according to their shift's assigned time.
        /// </summary>
        [JsonProperty("lateArrival", NullValueHandling = NullValueHandling.Ignore)]
        public long LateArrival { get; set; }

        /// <summary>
        /// The number of hours the employee checked out before according to their shift's assigned time.
        /// </summary>
        [JsonProperty("earlyDepature", NullValueHandling = NullValueHandling.Ignore)]
        public long EarlyDepature { get; set; }

        /// <summary>
        /// The number of hours the employee checked out after according to their shift's assigned time.
        /// </summary>
        [JsonProperty("lateDepature", NullValueHandling = NullValueHandling.Ignore)]
        public long LateDepature { get; set; }

        /// <summary>
        /// The total duration of time in hours when the employee was not productive.
        /// </summary>
        [JsonProperty("totalUnProductiveHours", NullValueHandling = NullValueHandling.Ignore)]
        public long TotalUnProductiveHours { get; set; }

        /// <summary>
        /// Actual break hours of employees.
        /// </summary>
        [JsonProperty("actualBreakHours", NullValueHandling = NullValueHandling.Ignore)]
        public long ActualBreakHours { get; set; }

        /// <summary>
        /// The timestamp when the employee first checked in during the reporting period.
        /// </summary>
        [JsonProperty("firstCheckin", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime FirstCheckin { get; set; }

        /// <summary>
        /// The timestamp when the employee checked out last during the reporting period.
        /// </summary>
        [JsonProperty("lastCheckout", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime lastCheckout { get; set; }

        /// <summary>
        /// The minimum times an employee was considered absent or late during the reporting period.
        /// </summary>
        [JsonProperty("minAbsentLateCount", NullValueHandling = NullValueHandling.Ignore)]
        public int MinAbsentLateCount { get; set; }

        /// <summary>
        /// The Max times an employee was considered absent or late during the reporting period.
        /// </summary>
        [JsonProperty("maxAbsentLateCount", NullValueHandling = NullValueHandling.Ignore)]
        public int MaxAbsentLateCount { get; set; }

        /// <summary>
        /// The total number of hours the employee was scheduled to take breaks during their shift.
        /// </summary>
        [JsonProperty("breakHours", NullValueHandling = NullValueHandling.Ignore)]
        public long BreakHours { get; set; }

        /// <summary>
        /// The count of attendance on holidays.
        /// </summary>
        [JsonProperty("holiday", NullValueHandling = NullValueHandling.Ignore)]
        public int Holiday { get; set; }

        /// <summary>
        /// The count of attendance on leaves and official missions.
        /// </summary>
        [JsonProperty("leaveAndMission", NullValueHandling = NullValueHandling.Ignore)]
        public int LeaveAndMission { get; set; }

        /// <summary>
        /// The total count of attendance of employees.
        /// </summary>
        [JsonProperty("totalAttendanceCount", NullValueHandling = NullValueHandling.Ignore)]
        public int TotalAttendanceCount { get; set; }

        /// <summary>
        /// The total valid count of attendance of employees.
        /// </summary>
        [JsonProperty("totalValidAttendanceCount", NullValueHandling = NullValueHandling.Ignore)]
        public int TotalValidAttendanceCount { get; set; }

        /// <summary>
        /// The attendance count of employee on holidays.
        /// </summary>
        [JsonProperty("attendanceOnHoliday", NullValueHandling = NullValueHandling.Ignore)]
        public int AttendanceOnHoliday { get; set; }

        /// <summary>
        /// The attendance count of employee on leaves.
        /// </summary>
        [JsonProperty("attendanceOnLeave", NullValueHandling = NullValueHandling.Ignore)]
        public int AttendanceOnLeave { get; set; }

        /// <summary>
        /// The ID of the device being reported on.
        /// </summary>
        [JsonProperty("deviceId", NullValueHandling = NullValueHandling.Ignore)]
        public long? DeviceId { get; set; }

        /// <summary>
        /// The description of the device.
        /// </summary>
        [JsonProperty("deviceDescription")]
        public string DeviceDescription { get; set; }

        /// <summary>
        /// The identification or ordinal position number assigned for reporting purposes 
        /// for the employee in this device.
        /// </summary>
        [JsonProperty("deviceUser", NullValueHandling = NullValueHandling.Ignore)]
        public long DeviceUser { get; set; }

        /// <summary>
        /// A group or team identifier  assigned to the employee for reporting purposes.
        /// </summary>
        [JsonProperty("deviceGroup", NullValueHandling = NullValueHandling.Ignore)]
        public long DeviceGroup { get; set; }
    }
}
