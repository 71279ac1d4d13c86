/*
 * Holds one attendance record as plain settable properties; CsvExport reads them by reflection, so
 * each public property becomes a CSV column unless its name is excluded.
 */
using System;
using NCheck.Core.Model;

namespace NCheck.Core.Reports
{
    public class AttendanceReportView
    {
        public string Name { get; set; }
        public string EmpCode { get; set; }

        public string ShiftName { get; set; }
        public string Direction { get; set; }
        public DateTime Time { get; set; }

        public TimeZone TimeZone { get; set; }

        public string DeviceLocation { get; set; }
        public string DeviceAddress { get; set; }
        public string Description { get; set; }
    }
}
