using NCheck.Core.Model;
using NCheck.Core.Reports;
using System;
using System.Collections.Generic;

namespace NCheck.Core.Service
{
    public interface INCheckService
    {
        /// <summary>
        /// API that call NCHECK system to get resources for offline usage.
        /// </summary>
        NCheckResponse<string> Resource();

        /// <summary>
        /// Get device's information.
        /// </summary>
        NCheckResponse<Device> GetDevice();

        /// <summary>
        /// Test whether NCHECK system is available or not.
        /// </summary>
        NCheckResponse<object> Health();

        /// <summary>
        /// Register device into NCHECK server with a set of basic device information.
        /// </summary>
        /// <param name="device">Device information</param>
        NCheckResponse<DeviceView> RegisterDevice(Device device);

        /// <summary>
        /// Unregister device from NCHECK server.
        /// </summary>
        NCheckResponse<Device> UnregisterDevice();

        NCheckResponse<EventReport> RegisterEvent(RegisterEventData eventData);

        /// <summary>
        /// Enroll a user when having unidentified login.
        /// </summary>
        /// <param name="unidentifiedId">Login ID of unidentified login.</param>
        NCheckResponse<AuthenticationError> SelfEnroll(long unidentifiedId);

        NCheckResponse<AuthenticationError> SelfEnroll(PeripheralType modality, byte[] image, byte[] template);

        /// <summary>
        /// Cancel latest login event.
        /// </summary>
        NCheckResponse<long> CancelLastEvent();

        /// <summary>
        /// Get device's license available.
        /// </summary>
        NCheckResponse<LicenseContent> RequestLicense();

        NCheckResponse<LicenseView> UpdateLicense(LicenseView licenseView);

        /// <summary>
        /// Download a thumbnail image of a user via NCheck system's API.
        /// </summary>
        NCheckResponse<byte[]> GetUserThumbnail(String systemId);

        /// <summary>
        /// Register event data to NCheck server and receive login event after successful login.
        /// </summary>
        NCheckResponse<Object> UpdateEventData(long eventId, EventIdData data);

        NCheckResponse<Object> UpdateUnIdentifiedEventData(long eventId, UnIdentifiedIdData data);

        NCheckResponse<PingView> Ping(int pendingEventCount);

        String GetAccessToken();

        NCheckResponse<PageData<Person>> GetUpdatedPersons(DateTime updatedAfter, int pageSize, int currentPage, long personID);

        NCheckResponse<List<UserGroup>> GetUpdatedGroups(DateTime updatedAfter);

        NCheckResponse<List<SyncMembershipView>> GetUpdatedMemberships(DateTime updatedAfter);

        NCheckResponse<String> GetPersonThumbnail(String systemId);

        NCheckResponse<PersonUpdateData> GetPersonUpdates(String systemId, bool includeImage = false, bool includeTemplate = false);

        NCheckResponse<string> GetAuthImage(String systemId, long? authId = null);

        NCheckResponse<List<Shift>> GetUpdatedTasks(DateTime updatedAfter);

        NCheckResponse<List<RosterItem>> GetUpdatedRosterItems(DateTime updatedAfter);

        NCheckResponse<List<Roster>> GetUpdatedRosters(DateTime updatedAfter);

        NCheckResponse<List<RestrictedLocation>> GetLocationRestrictions();

        NCheckResponse<List<ServiceSetting>> GetSettings();

        [Obsolete("Use GetPersonEventlogViewUpdates instead.")]
        NCheckResponse<SyncUpdatedEventlogsView> GetPersonEventlogUpdates(DateTime updatedAfter);

        NCheckResponse<List<SyncEventlogView>> GetPersonEventlogViewUpdates(DateTime updatedAfter);

        NCheckResponse<List<Pass>> GetPassUpdates(DateTime updatedAfter);

        NCheckResponse<Person> UpdatePersonToServer(Person person);

        NCheckResponse<AuthenticationData> UpdateAuthDataToServer(AuthenticationData authData, String systemId, bool deleted = false);

        NCheckResponse<EventLogPairView> UpdateEventLogToServer(EventLogPairView eventLog, bool shouldDelete = false);

        NCheckResponse<List<SyncEventlogResponseView>> UpdateEventLogsToServer(List<SyncEventlogView> eventLogs);


        NCheckResponse<object> UpdateUnidentifiedEventlog(SyncUnIdentifiedEventlogView unidentifiedData);

        NCheckResponse<PageData<Person>> GetGroupUsers(int pageNumber, int pageSize, string searchTerm);
        NCheckResponse<List<IdentifiedPersonView>> GetIdentifyUsersInGroup(string path);
        NCheckResponse<EventReport> RecordMultifaceEvent(List<EventIdData> eventIdData, long personId, int timeZone, DateTime time, double lon, double lat, string bypass);
        NCheckResponse<object> RecordUnidentifiedEventlog(int timeZone, DateTime time, double lat, double lon, string address, List<UnIdentifiedIdData> unIdentifiedIdData, ErrorEventType errorEventTypw);
        NCheckResponse<object> ExecuteAPI(string path, string method, string requestBody, bool authorize);

        NCheckResponse<EventReport> guardRecordEventlog(long? event_id, long? error_event_id, long? person_id, EventType event_type);
        NCheckResponse<List<Person>> IdentifyByIdIdData(EventIdData idIdData);

        NCheckResponse<PageData<EventLogView>> GetDevicePersonEvents(long personId, DateTime from, DateTime to, int pageNumber = -1, int pageSize = -1);

        NCheckResponse<DeviceReportSummary> GetWorkedHourSummary(int timezone = 0);


        NCheckResponse<PageData<ReportView>> GetPersonalWorkedHourReport(DateTime from, DateTime to,
            string group_type = "DAILY",
            int group_type_multiply = 1, long shift_id = -1, int pageNumber = -1, int pageSize = -1);

    }
}
