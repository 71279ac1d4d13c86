namespace NCheck.Core.Reports
{
    public class EventLogView
    {
    }

    public class DeviceReportSummary
    {
    }

    public class WorkHourReportView
    {
    }
}
