/*
 * Declares the device REST contract through Refit attributes. Each method names an HTTP verb and
 * route, and braces in a route are filled from the parameter of the same name. Parameters left out
 * of the route go on the query string, and [Body] values become the request body. Every method
 * except registerEvent1 returns its reply wrapped in NCheckResponse<T>. The offline GET methods
 * send an update_after timestamp, and the offline POST methods send device-side records.
 */
using NCheck.Core.Model;
using NCheck.Core.Reports;
using Refit;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NCheck.Core.Service
{
    public interface INCheckDeviceAPI
    {
        /// <summary>
        /// Both registerEvent methods post the same body to the same route. This one reads the
        /// reply as a wrapped EventReport, while registerEvent1 returns the raw response text.
        /// </summary>
        [Post("/api/device/v5/registerevent")]
        Task<NCheckResponse<EventReport>> registerEvent([Body] RegisterEventData registerEventDat);

        [Post("/api/device/v5/registerevent")]
        Task<String> registerEvent1([Body] RegisterEventData registerEventDat);


        // Device service 
        [Multipart("----MyGreatBoundary")]
        [Post("/api/device/v5/user/biometric/{modality}")]
        Task<NCheckResponse<AuthenticationError>> enrollbiometric(PeripheralType modality, [AliasAs("imagefile")] ByteArrayPart image, [AliasAs("template")] ByteArrayPart template);
        /// <summary>
        /// Enrolls from an earlier unidentified event using only its id, which fills the path; no
        /// body is sent.
        /// </summary>
        [Post("/api/device/v5/user/biometric/event/{unidentified_event_id}")]
        Task<NCheckResponse<AuthenticationError>> enrollBiometricFromUnidentified(long unidentified_event_id);

        [Get("/api/device/v5/license")]
        Task<NCheckResponse<LicenseContent>> getLicense();

        [Post("/api/device/v5/license")]
        Task<NCheckResponse<LicenseView>> updateLicense(LicenseView licenseView);

        /// <summary>
        /// This route has no /api/device/v5 prefix, so it sits directly under the client's base
        /// address, as do /resource, /health and the /executeapi routes.
        /// </summary>
        [Delete("/license")]
        Task<NCheckResponse<object>> releaseLicense();

        /// <summary>
        /// The id fills the path and the id data is the body; setEventlogIdData below follows the
        /// same pattern for an event log.
        /// </summary>
        [Post("/api/device/v5/unidentified/{id}/iddata")]
        Task<NCheckResponse<object>> setUnIdentifiedIdData(long id, [Body] UnIdentifiedIdData unidentifiedIdData);

        [Post("/api/device/v5/eventlog/{id}/iddata")]
        Task<NCheckResponse<object>> setEventlogIdData(long id, [Body] EventIdData eventIdData);

        /// <summary>
        /// The file goes as one multipart part named imagefile, delimited by the boundary string
        /// given in the Multipart attribute, as in enrollbiometric above.
        /// </summary>
        [Multipart("----MyGreatBoundary")]
        [Post("/api/device/v5/identify/multi_face")]
        Task<NCheckResponse<List<IdentifiedPersonView>>> identifyUsersInGroup(
            [AliasAs("imagefile")] FileInfoPart image);

        /// <summary>
        /// Every placeholder in the query template is filled from the matching parameter, and the
        /// list is sent as the body. If unidentifiedtype is omitted, UNIDENTIFIED is sent.
        /// </summary>
        [Post("/api/device/v5/record/unidentified?time={time}&timezone={timezone}&lat={lat}&lon={lon}&address={address}&unidentifiedtype={unidentifiedtype}")]
        Task<NCheckResponse<object>> recordUnidentifiedEventlog(
            [Query(Format = "yyyy-MM-dd HH:mm:ss")] DateTime time, int timezone, double lat, double lon, string address, [Body] List<UnIdentifiedIdData> unidentifiedIdData, ErrorEventType unidentifiedtype = ErrorEventType.UNIDENTIFIED);

        /// <summary>
        /// The two recordEventlog overloads share a name but not a route. This one sends no body
        /// and carries only the peripheral code, person, time and timezone in the query.
        /// </summary>
        [Post("/api/device/v5/record?time={time}&timezone={timezone}&personId={personId}&peripheral_code={peripheral_code}")]
        Task<NCheckResponse<EventReport>> recordEventlog(string peripheral_code, long personId, [Query(Format = "yyyy-MM-dd HH:mm:ss")] DateTime time, int timezone);

        /// <summary>
        /// Omitted optional arguments are still sent. For example, a call with only the list, id,
        /// time and timezone ends its query with lon=1000&amp;lat=1000&amp;bypass= (bypass empty).
        /// </summary>
        [Post("/api/device/v5/record/event?time={time}&timezone={timezone}&personId={personId}&lon={lon}&lat={lat}&bypass={bypass}")]
        Task<NCheckResponse<EventReport>> recordEventlog([Body] List<EventIdData> eventIdData, long personId, [Query(Format = "yyyy-MM-dd HH:mm:ss")] DateTime time, int timezone, double lat = 1000, double lon = 1000, string bypass = "");

        /// <summary>
        /// Page number and size sit in the path. With no search term, the query is sent as search=
        /// with an empty value.
        /// </summary>
        [Get("/api/device/v5/group/user/{pagenumber}/{pagesize}?search={search}")]
        Task<NCheckResponse<PageData<Person>>> getGroupUsers(
            int pagenumber, int pagesize, [Query] string search = "");

        /// <summary>
        /// Only person_id is in the route. The from and to dates, the paging values and the sort
        /// values are appended as query parameters. Paging defaults to -1 and sorting to DESC on
        /// eventTime unless given.
        /// </summary>
        [Get("/api/device/v5/person/{person_id}/event/")]
        Task<NCheckResponse<PageData<EventLogView>>> getEventViewUser(long person_id,
            [Query(Format = "yyyy-MM-dd HH:mm:ss")] DateTime from,
            [Query(Format = "yyyy-MM-dd HH:mm:ss")] DateTime to,            
            int pagenumber = -1,
            int pagesize = -1, string sort = "DESC", string property = "eventTime");

        [Delete("/api/device/v5/lasteventlog")]
        Task<NCheckResponse<long>> deleteLastEventlog();

        /// <summary>
        /// Marked obsolete, so callers get a build warning pointing to getDeviceView, which reads
        /// the bare /api/device/v5 route and returns a DeviceView instead of a Device.
        /// </summary>
        [Obsolete("GetDevice is deprecated, please use GetDeviceView instead.")]
        [Get("/api/device/v5/offline/device")]
        Task<NCheckResponse<Device>> getDevice();

        [Get("/api/device/v5")]
        Task<NCheckResponse<DeviceView>> getDeviceView();

        /// <summary>
        /// Posts to the same route that getDeviceView reads, sending a Device and receiving a
        /// DeviceView.
        /// </summary>
        [Post("/api/device/v5")]
        Task<NCheckResponse<DeviceView>> updateDevice([Body] Device device);

        [Post("/api/device/v5/unregister")]
        Task<NCheckResponse<Device>> unRegisterUserDevice();

        /// <summary>
        /// The count is sent as a query value; for example, 3 produces ping?events_to_sync=3.
        /// </summary>
        [Get("/api/device/v5/ping?events_to_sync={events_to_sync}")]
        Task<NCheckResponse<PingView>> getDeviceUpdates(int events_to_sync);

        /// <summary>
        /// The update_after parameters here and below carry a Query attribute giving the layout
        /// yyyy-MM-dd HH:mm:ss. Here, omitted person_id, page_number and page_size are sent as 0.
        /// </summary>
        [Get("/api/device/v5/offline/person?update_after={update_after}&page_size={page_size}&page_number={page_number}&person_id={person_id}")]
        Task<NCheckResponse<PageData<Person>>> getUpdatedPersons(
            [Query(Format = "yyyy-MM-dd HH:mm:ss")] DateTime update_after, long person_id = 0, int page_number = 0, int page_size = 0);

        /// <summary>
        /// The two include flags are not in the route, so they go on the query string and default
        /// to false.
        /// </summary>
        [Get("/api/device/v5/offline/person/{system_id}/personupdate")]
        Task<NCheckResponse<PersonUpdateData>> getPersonUpdates(string system_id, bool include_auth_image = false, bool include_auth_template = false);

        /// <summary>
        /// getUserThumbnail and getPersonThumbnail call the same route; they differ only in whether
        /// the payload is typed as bytes or as a string.
        /// </summary>
        [Get("/api/device/v5/person/{system_id}/thumbnail")]
        Task<NCheckResponse<byte[]>> getUserThumbnail(string system_id);

        [Get("/api/device/v5/person/{system_id}/thumbnail")]
        Task<NCheckResponse<String>> getPersonThumbnail(string system_id);

        [Obsolete]
        [Get("/api/device/v5/offline/auth/{system_id}/thumbnail")]
        Task<NCheckResponse<String>> getAuthImage(string system_id);

        /// <summary>
        /// Obsolete in favour of getPersonEventlogViewUpdates, which returns a list of
        /// SyncEventlogView instead of one SyncUpdatedEventlogsView.
        /// </summary>
        [Obsolete("getPersonEventlogUpdates is deprecated, please use getPersonEventlogViewUpdates instead.")]
        [Get("/api/device/v5/offline/eventlogs?update_after={update_after}")]
        Task<NCheckResponse<SyncUpdatedEventlogsView>> getPersonEventlogUpdates(
             [Query(Format = "yyyy-MM-dd HH:mm:ss")] DateTime update_after);

        [Get("/api/device/v5/offline/task?update_after={update_after}")]
        Task<NCheckResponse<List<Shift>>> getUpdatedTasks(
             [Query(Format = "yyyy-MM-dd HH:mm:ss")] DateTime update_after);

        [Get("/api/device/v5/offline/roster?update_after={update_after}")]
        Task<NCheckResponse<List<Roster>>> getUpdatedRosters(
             [Query(Format = "yyyy-MM-dd HH:mm:ss")] DateTime update_after);

        [Get("/api/device/v5/offline/roster_item?update_after={update_after}")]
        Task<NCheckResponse<List<RosterItem>>> getUpdatedRosterItems(
            [Query(Format = "yyyy-MM-dd HH:mm:ss")] DateTime update_after);

        [Get("/api/device/v5/offline/settings")]
        Task<NCheckResponse<List<ServiceSetting>>> getDeviceSettings();

        [Get("/api/device/v5/offline/restricted_locations")]
        Task<NCheckResponse<List<RestrictedLocation>>> getDeviceRestrictedLocations();

        [Get("/api/device/v5/offline/groups?update_after={update_after}")]
        Task<NCheckResponse<List<UserGroup>>> getUpdatedGroups(
            [Query(Format = "yyyy-MM-dd HH:mm:ss")] DateTime update_after);

        [Get("/api/device/v5/offline/group_memberships?update_after={update_after}")]
        Task<NCheckResponse<List<SyncMembershipView>>> getUpdatedMemberships(
            [Query(Format = "yyyy-MM-dd HH:mm:ss")] DateTime update_after);

        [Post("/api/device/v5/offline/person")]
        Task<NCheckResponse<Person>> updatePerson([Body] Person person);

        /// <summary>
        /// The deleted flag and the person's system id travel in the query, while the
        /// authentication data is the body.
        /// </summary>
        [Post("/api/device/v5/offline/authdata?deleted={deleted}&person_system_id={person_system_id}")]
        Task<NCheckResponse<AuthenticationData>> updateAuthData(bool deleted, string person_system_id, [Body] AuthenticationData authentication_data);

        [Post("/api/device/v5/offline/unidentified")]
        Task<NCheckResponse<object>> updateUnidentifiedEventlog([Body] SyncUnIdentifiedEventlogView unidentifiedData);

        /// <summary>
        /// Obsolete in favour of updateEventlogs, which posts a whole list of SyncEventlogView in
        /// one request instead of one pair per call.
        /// </summary>
        [Obsolete("updateEventlog is deprecated, please use updateEventlogs instead.")]
        [Post("/api/device/v5/offline/eventlog?delete={delete}")]
        Task<NCheckResponse<EventLogPairView>> updateEventlog(bool delete, [Body] EventLogPairView eventlogPairView);

        [Get("/api/device/v5/offline/eventlogviews?update_after={update_after}")]
        Task<NCheckResponse<List<SyncEventlogView>>> getPersonEventlogViewUpdates(
             [Query(Format = "yyyy-MM-dd HH:mm:ss")] DateTime update_after);

        [Post("/api/device/v5/offline/eventlogs")]
        Task<NCheckResponse<List<SyncEventlogResponseView>>> updateEventlogs([Body] List<SyncEventlogView> syncEventlogs);

        [Get("/api/device/v5/offline/passes?update_after={update_after}")]
        Task<NCheckResponse<List<Pass>>> getPassUpdates([Query(Format = "yyyy-MM-dd HH:mm:ss")] DateTime update_after);

        [Get("/resource")]
        Task<NCheckResponse<string>> getResource();

        [Get("/health")]
        Task<NCheckResponse<object>> getHealth();

        /// <summary>
        /// The path fills the segment after /executeapi/post/ and the string is posted as the body;
        /// executeGetAPI sends only the path.
        /// </summary>
        [Post("/executeapi/post/{path}")]
        Task<NCheckResponse<object>> executeAPI(string path, [Body] string requestBody);

        [Get("/executeapi/get/{path}")]
        Task<NCheckResponse<object>> executeGetAPI(string path);

        [Post("/api/device/v5/guard/record?event_id={event_id}&error_event_id={error_event_id}&person_id={person_id}&event_type={event_type}")]
        Task<NCheckResponse<EventReport>> guardRecordEventlog(long? event_id, long? error_event_id, long? person_id, EventType event_type);

        /*Report*/

        [Get("/api/device/v5/report/workhour/{from}/{to}")]
        Task<NCheckResponse<PageData<ReportView>>> getWorkedHourReport([Query(Format = "yyyy-MM-dd")] DateTime from,
                                                  [Query(Format = "yyyy-MM-dd")] DateTime to, 
                                                  string group_type = "DAILY",
                                                  int group_type_multiply = 1,
                                                  long shift_id = -1, 
                                                  int pagenumber = -1,
                                                  int pagesize = -1);

        /// <summary>
        /// The workhour report puts its from and to dates in the path with a yyyy-MM-dd layout and
        /// sends grouping, shift and paging as query values. This summary takes only a timezone,
        /// which defaults to 0.
        /// </summary>
        [Get("/api/device/v5/report/workhour/summary")]
        Task<NCheckResponse<DeviceReportSummary>> getWorkedHourSummary(int timezone = 0);
    }
}
