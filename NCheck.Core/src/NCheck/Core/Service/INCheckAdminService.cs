/*
 * Admin service contract in which every operation wraps its payload in NCheckResponse. It covers
 * people, biometrics, passes, event logs, reports, peripherals, devices, settings and database
 * maintenance. Update and delete calls on a record return that record's type, and maintenance
 * calls such as backup, export, import and password changes return a bool payload. LogIn and
 * Logout sit on the same interface as the data calls.
 */
using NCheck.Core.Model;
using System;
using System.Collections.Generic;
using NCheck.Core.Reports;

namespace NCheck.Core.Service
{
    public interface INCheckAdminService
    {

        
        NCheckResponse<Person> UpdatePerson(Person person);
        NCheckResponse<Person> DeletePerson(long personId);
        /// <summary>
        /// start and size are plain ints with no range set by the signature, and the filter and
        /// sort values pass through as strings.
        /// </summary>
        NCheckResponse<List<Person>> SearchPeople(int start, int size, string stratWith,string orderBy, string orderDir);
        NCheckResponse<Person> FindPersonByEmployeeCode(string employeeCode);
        NCheckResponse<UnIdentifiedEventLog> GetUnidentifiedEvent(long id);
        NCheckResponse<EventLog> GetEventLog(long id);

        NCheckResponse<Person> GetPerson(long personId);

        NCheckResponse<ClientResponseCode> MigrateDbFromPreviousVersion(string filePath);

        NCheckResponse<DeviceView> UpdateDevice(Device device);
        /// <summary>
        /// modality defaults to null and holds nullable PeripheralType entries, so both the list
        /// and its elements may be null.
        /// </summary>
        NCheckResponse<List<UnIdentifiedIdData>> GetUnIdentifiedIdData(DateTime fromDate, DateTime toDate, List< PeripheralType?> modality = null);
        NCheckResponse<UnIdentifiedIdData> RemoveUnidentifiedIdData(UnIdentifiedIdData data);
        /// <summary>
        /// Takes a cutoff time and one EventReportFilterType, whose Any member is -1.
        /// </summary>
        NCheckResponse<List<EventReportWrapper>> GetEventReportsBefore(DateTime beforeTime, EventReportFilterType filterType);

        /// <summary>
        /// Login to admin interface to access services
        /// </summary>
        NCheckResponse<bool> LogIn(string userName, string password);
        NCheckResponse<Person> UpdateBiometrics(long personId, List<AuthenticationData> authenticationData);
        /// <summary>
        /// Takes an authentication data id, not a person id, yet returns a Person.
        /// </summary>
        NCheckResponse<Person> DeleteBiometrics(long authenticationDataId);
        NCheckResponse<Pass> UpdatePass(Pass pass);
        NCheckResponse<PassAssignment> UpdatePassAssignment(PassAssignment passAssignment);
        NCheckResponse<List<PassAssignment>> GetPassAssignments(long personId);

        /// <summary>
        /// The payload is a list of Person, not AuthenticationData.
        /// </summary>
        NCheckResponse<List<Person>> GetAllAuthData();

        NCheckResponse<List<WorkHourReportView>> GetWorkHourReportData(Person selectedPerson, DateTime startDate, DateTime endDate);
        /// <summary>
        /// timezone is an int that defaults to 0 when omitted.
        /// </summary>
        NCheckResponse<DeviceReportSummary> GetWorkedHourSummary(int timezone = 0);
        NCheckResponse<List<AttendanceReportView>> GetAttendanceReportData(Person selectedPerson, DateTime startDate, DateTime endDate);
        NCheckResponse<List<EventLog>> GetEventLogs(Person selectedPerson, DateTime startDate);
        NCheckResponse<bool> ReEvaluateEventLogs(DateTime shiftstart);

        NCheckResponse<List<Shift>> GetAllShifts();

        /// <summary>
        /// Takes the Shift together with the event log; the Shift parameter is named task.
        /// </summary>
        NCheckResponse<EventLog> UpdateEventLog(EventLog eventLog, Shift task);

        NCheckResponse<EventLog> DeleteEventLog(long eventLogId);

        NCheckResponse<Peripheral> GetPeripheralByHardwareId(string id);

        /// <summary>
        /// Looks up by an int port number, while the sibling lookup above uses a string hardware
        /// id.
        /// </summary>
        NCheckResponse<Peripheral> GetDeviceBySerialPort(int port);
        NCheckResponse<Peripheral> PutPeripheral(Peripheral peripheral);
        /// <summary>
        /// useEmptyPassword is a separate flag beside both password strings.
        /// </summary>
        NCheckResponse<bool> ChangePassword(string currentPassword, string newpassword, bool useEmptyPassword);
        NCheckResponse<bool> BackUpDataBase(string path);
        /// <summary>
        /// Three flags pick which of persons, authentication data and event logs to export;
        /// ImportData takes the same three flags.
        /// </summary>
        NCheckResponse<bool> ExportData(string path, bool shouldExportPerson, bool shouldExportAuthentication, bool shouldExportEventLogs);
        NCheckResponse<bool> ImportData(string path, bool shouldImportPerson, bool shouldImportAuthentication, bool shouldImportEventLogs);
        NCheckResponse<bool> RestoreDatabaseData(string path);

        NCheckResponse<bool> ChangeDbPassword(string currentPassword, string newPassword);
        NCheckResponse<bool> ReExtractBiometrics();
        NCheckResponse<List<AuditLog>> GetAuditLogs(DateTime startDate, DateTime endDate, string auditAction);

        NCheckResponse<List<ServiceSetting>> GetDeviceConfigurations();
        /// <summary>
        /// Takes and returns one ServiceSetting, while GetDeviceConfigurations returns the whole
        /// list.
        /// </summary>
        NCheckResponse<ServiceSetting> UpdateDeviceConguration(ServiceSetting config);
      
        NCheckResponse<bool> Logout();
    }
}
