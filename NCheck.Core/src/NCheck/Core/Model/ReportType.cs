/*
 * Report kinds: WorkHourReport is 0 and AttendanceReport is 1.
 */
namespace NCheck.Core.Model
{
    public enum ReportType
    {
        WorkHourReport,
        AttendanceReport
    }
}
