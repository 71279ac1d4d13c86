/*
 * Wraps a Spring.NET RestTemplate as the client for a device-facing REST API. Each public method
 * builds a URL from the shared static base address plus a relative path, fills any {placeholders}
 * from its trailing arguments, and returns the decoded TalreRelResponse envelope. The static
 * constructor picks a default host from the client type. Each instance constructor then replaces
 * that static base for every instance and points its own RestTemplate at it. Requests carry the
 * OAuth2 access token as a bearer header when one was given, and payloads are encoded by the
 * converters listed in GetMessageConverters.
 */
using TalreRel.Core.Model;
using TalreRel.Core.Util.URLUtils;
using Spring.Http;
using Spring.Http.Client;
using Spring.Http.Converters;
using Spring.Http.Converters.Json;
using Spring.Http.Converters.Xml;
using Spring.IO;
using Spring.Rest.Client;
using Spring.Social.OAuth2;
using System;
using System.Collections.Generic;

namespace TalreRel.Core.Service
{
    /// <summary>
    /// This is the central class for interacting with the TalreRel REST services.
    /// </summary>
    public class TalreRelServiceTemplate : AbstractOAuth2ApiBinding, INCheckServiceOAuth2
    {
        public static Uri API_URI_BASE;

        static TalreRelServiceTemplate()
        {
            // Runs once before first use; the chosen host lasts only until an instance constructor
            // overwrites it.
            API_URI_BASE = new Uri(ApplicationConfig.CLIENT_TYPE == ClientType.VISITOR_MANAGEMENT ? "https://vmcloud.example" : "https://cloud.example");
        }

        /// <summary>
        /// No access token is passed to the base, so no bearer header is added to requests.
        /// </summary>
        public TalreRelServiceTemplate(String baseUrl) : base()
        {
            API_URI_BASE = new Uri(baseUrl);
            // Called after the static base is replaced, so the template's BaseAddress matches the
            // new URL.
            ConfigureRestTemplate(RestTemplate);
        }

        /// <summary>
        /// The token is sent with every request in the Authorization header, in the format chosen
        /// by GetOAuth2Version.
        /// </summary>
        public TalreRelServiceTemplate(String accessToken, String baseUrl) : base(accessToken)
        {
            API_URI_BASE = new Uri(baseUrl);
            ConfigureRestTemplate(RestTemplate);
        }

        //For test
        public class TestData
        {
            public byte[] data { get; set; }
            public string name { get; set; }
        }

        /// <summary>
        /// Passed to WebClientHttpRequestFactory.Timeout, which is in milliseconds. The 3000
        /// default is kept here and reaches the request factory only through SetTimeout.
        /// </summary>
        private int Timeout = 3000;

        protected override void ConfigureRestTemplate(RestTemplate restTemplate)
        {
            restTemplate.BaseAddress = API_URI_BASE;
        }

        protected override IList<IHttpMessageConverter> GetMessageConverters()
        {
            // New converters are appended after the base ones, and RestTemplate uses the first
            // converter in list order that can handle a type.
            IList<IHttpMessageConverter> converters = base.GetMessageConverters();            
            converters.Add(new StringHttpMessageConverter());
            converters.Add(new NJsonHttpMessageConverter());
            converters.Add(new ByteArrayHttpMessageConverter());
            converters.Add(new FormHttpMessageConverter());
            converters.Add(new ResourceHttpMessageConverter());
            return converters;
        }

        public IRestOperations RestOperations
        {
            get
            {
                // Returns the same configured template, so callers who use it directly share its
                // base address, converters, timeout and token.
                return RestTemplate;
            }
        }

        protected override OAuth2Version GetOAuth2Version()
        {
            // Selects the "Bearer <token>" form of the Authorization header.
            return OAuth2Version.Bearer;
        }

        public void SetTimeout(int value)
        {
            Timeout = value;
            // Only a WebClientHttpRequestFactory gets the new timeout; with any other factory the
            // value is just stored in the field.
            WebClientHttpRequestFactory requestFactory = RestTemplate.RequestFactory as WebClientHttpRequestFactory;
            if (requestFactory != null)
            {
                requestFactory.Timeout = Timeout;
            }
        }

        public TalreRelResponse<string> Resource()
        {
            String baseUrl = API_URI_BASE + "resource";
            return RestTemplate.GetForObject<TalreRelResponse<string>>(baseUrl);
        }

        public TalreRelResponse<object> Health()
        {
            String baseUrl = API_URI_BASE + "health";
            return RestTemplate.GetForObject<TalreRelResponse<object>>(baseUrl);
        }

        public TalreRelResponse<DeviceView> RegisterDevice(Device device)
        {
            String baseUrl = API_URI_BASE + "api/device/v5";
            // Only the decoded envelope in Body is returned; the HTTP status and headers of the
            // exchange are dropped.
            return RestTemplate.Exchange<TalreRelResponse<DeviceView>>(baseUrl, HttpMethod.POST, new HttpEntity(device)).Body;
        }

        public TalreRelResponse<EventReport> RegisterEvent(RegisterEventData eventData)
        {
            String baseUrl = API_URI_BASE + "api/device/v5/registerevent";
            TalreRelResponse<EventReport> result = RestTemplate.Exchange<TalreRelResponse<EventReport>>(baseUrl, HttpMethod.POST, new HttpEntity(eventData)).Body;
            return result;
        }

        public TalreRelResponse<AuthenticationError> SelfEnroll(long unidentifiedId)
        {
            String baseUrl = API_URI_BASE + "api/device/v5/user/biometric/event/{unidentified_event_id}";
            // No body is sent; unidentifiedId fills {unidentified_event_id}, so 42 gives
            // .../biometric/event/42.
            return RestTemplate.Exchange<TalreRelResponse<AuthenticationError>>(baseUrl, HttpMethod.POST, null, unidentifiedId).Body;
        }

        public TalreRelResponse<long> CancelLastEvent()
        {
            String baseUrl = API_URI_BASE + "api/device/v5/lasteventlog";
            var loResult = RestTemplate.Exchange<TalreRelResponse<long?>>(baseUrl, HttpMethod.DELETE);

            return null;
        }

        public TalreRelResponse<PageData<Person>> GetGroupUsers()
        {
            string url = API_URI_BASE + "api/device/v5/group/user/{pagenumber}/{pagesize}";
            // Both placeholders are filled with -1, giving .../group/user/-1/-1.
            return RestTemplate.GetForObject<TalreRelResponse<PageData<Person>>>(url, -1, -1);
        }

        public TalreRelResponse<List<IdentifiedPersonView>> GetIdentifyUsersInGroup(string path)
        {
            string url = API_URI_BASE + "api/device/v5/identify/multi_face";
            IDictionary<string, object> file = new Dictionary<string, object>();
            // Because the dictionary holds a FileResource, the form converter writes it as
            // multipart form data, with the image under the part name imagefile.
            file.Add("imagefile", new FileResource(path));
            return RestTemplate.Exchange<TalreRelResponse<List<IdentifiedPersonView>>>(url, HttpMethod.POST, new HttpEntity(file)).Body;
        }

        public TalreRelResponse<EventReport> RecordMultifaceEvent(long personId, int timeZone, DateTime time, String peripheralCode)
        {
            string url = API_URI_BASE + "api/device/v5/record";
            // Every value is turned into a string first, so the dictionary is written as an
            // ordinary form.
            IDictionary<string, object> data = new Dictionary<string, object>();
            data.Add("peripheral_code", peripheralCode);
            data.Add("personId", personId.ToString());
            // The DateTime is formatted as given, with no time zone conversion. For example,
            // 14:05:09 renders in 24-hour form as 14:05:09, and ':' follows the current culture's
            // time separator. The offset is sent separately in timezone.
            data.Add("time", time.ToString("yyyy-MM-dd HH:mm:ss"));
            data.Add("timezone", timeZone.ToString());
            var loResult = RestTemplate.Exchange<TalreRelResponse<EventReport>>(url, HttpMethod.POST, new HttpEntity(data));
            return loResult.Body;
        }

        public TalreRelResponse<object> RecordUnidentifiedEventlog(int timeZone, DateTime time, List<UnIdentifiedIdData> unIdentifiedIdData)
        {
            String baseUrl = API_URI_BASE + "api/device/v5/record/unidentified?time={time}&timezone={timezone}";
            // The list is the request body, while the formatted time and timeZone fill the two
            // query placeholders in order and are URL-encoded when the template is expanded.
            return RestTemplate.Exchange<TalreRelResponse<object>>(baseUrl, HttpMethod.POST, new HttpEntity(unIdentifiedIdData), time.ToString("yyyy-MM-dd HH:mm:ss"), timeZone).Body;
        }

        public TalreRelResponse<Device> GetDevice()
        {
            String baseUrl = API_URI_BASE + "api/device/v5/offline/device";
            return RestTemplate.GetForObject<TalreRelResponse<Device>>(baseUrl);
        }

        public TalreRelResponse<LicenseView> RequestLicense()
        {
            String baseUrl = API_URI_BASE + "api/device/v5/license";
            return RestTemplate.GetForObject<TalreRelResponse<LicenseView>>(baseUrl);
        }

        public TalreRelResponse<byte[]> GetUserThumbnail(string systemId)
        {
            string url = API_URI_BASE + "api/device/v5/person/{system_id}/thumbnail";
            // Uses the same URL as GetPersonThumbnail; only the ReturnValue type differs, byte[]
            // here and string there.
            return RestTemplate.GetForObject<TalreRelResponse<byte[]>>(url, systemId);
        }

        public TalreRelResponse<object> UpdateUnIdentifiedEventData(long id, UnIdentifiedIdData data)
        {
            string url = API_URI_BASE + "api/device/v5/unidentified/{id}/iddata";
            // id fills {id} in the path and data is sent as the body.
            return RestTemplate.Exchange<TalreRelResponse<object>>(url, HttpMethod.POST, new HttpEntity(data), id).Body;
        }

        public TalreRelResponse<object> UpdateEventData(long id, EventIdData data)
        {
            string url = API_URI_BASE + "api/device/v5/eventlog/{id}/iddata";
            return RestTemplate.Exchange<TalreRelResponse<object>>(url, HttpMethod.POST, new HttpEntity(data), id).Body;
        }

        public TalreRelResponse<PageData<Person>> GetUpdatedPersons(DateTime updateAfter, int pageSize, int currentPage, long personID)
        {
            string url = API_URI_BASE + "api/device/v5/offline/person?update_after={update_after}&page_size={page_size}&page_number={page_number}&person_id={person_id}";
            // The four arguments fill the placeholders by position, so their order must match the
            // template: update_after, page_size, page_number, person_id.
            return RestTemplate.GetForObject<TalreRelResponse<PageData<Person>>>(url, updateAfter.ToString("yyyy-MM-dd HH:mm:ss"), pageSize, currentPage, personID);
        }

        public TalreRelResponse<List<UserGroup>> GetUpdatedGroups(DateTime updateAfter)
        {
            string url = API_URI_BASE + "api/device/v5/offline/groups?update_after={update_after}";
            // Like the other offline sync reads below, this one takes only the update_after
            // timestamp, in the same format.
            return RestTemplate.GetForObject<TalreRelResponse<List<UserGroup>>>(url, updateAfter.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        public TalreRelResponse<List<SyncMembershipView>> GetUpdatedMemberships(DateTime updateAfter)
        {
            string url = API_URI_BASE + "api/device/v5/offline/group_memberships?update_after={update_after}";
            return RestTemplate.GetForObject<TalreRelResponse<List<SyncMembershipView>>>(url, updateAfter.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        public TalreRelResponse<string> GetPersonThumbnail(string systemId)
        {
            string url = API_URI_BASE + "api/device/v5/person/{system_id}/thumbnail";
            return RestTemplate.GetForObject<TalreRelResponse<string>>(url, systemId);
        }

        public TalreRelResponse<PersonUpdateData> GetPersonUpdates(string systemId, bool includeImage, bool includeTemplate)
        {
            string url = API_URI_BASE + "api/device/v5/offline/person/{system_id}/personupdate?include_auth_image={include_auth_image}&include_auth_template={include_auth_template}";
            // systemId fills the path segment and the two flags fill the query placeholders in
            // that order.
            return RestTemplate.GetForObject<TalreRelResponse<PersonUpdateData>>(url, systemId, includeImage, includeTemplate);
        }

        public TalreRelResponse<string> GetAuthImage(string systemId)
        {
            string url = API_URI_BASE + "api/device/v5/offline/auth/{system_id}/thumbnail";
            return RestTemplate.GetForObject<TalreRelResponse<string>>(url, systemId);
        }

        public TalreRelResponse<string> GetAuthTemplate(string systemId)
        {
            string url = API_URI_BASE + "api/device/v5/offline/auth/{system_id}/template";
            return RestTemplate.GetForObject<TalreRelResponse<string>>(url, systemId);
        }

        public TalreRelResponse<List<Shift>> GetUpdatedTasks(DateTime updatedAfter)
        {
            string url = API_URI_BASE + "api/device/v5/offline/task?update_after={update_after}";
            return RestTemplate.GetForObject<TalreRelResponse<List<Shift>>>(url, updatedAfter.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        public TalreRelResponse<List<RosterItem>> GetUpdatedRosterItems(DateTime updatedAfter)
        {
            string url = API_URI_BASE + "api/device/v5/offline/roster_item?update_after={update_after}";
            RestTemplate.GetForObject<string>(url, updatedAfter.ToString("yyyy-MM-dd HH:mm:ss"));
            return RestTemplate.GetForObject<TalreRelResponse<List<RosterItem>>>(url, updatedAfter.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        public TalreRelResponse<List<Roster>> GetUpdatedRosters(DateTime updatedAfter)
        {
            string url = API_URI_BASE + "api/device/v5/offline/roster?update_after={update_after}";
            return RestTemplate.GetForObject<TalreRelResponse<List<Roster>>>(url, updatedAfter.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        public TalreRelResponse<Person> UpdatePersonToServer(Person person)
        {
            string url = API_URI_BASE + "api/device/v5/offline/person";
            return RestTemplate.Exchange<TalreRelResponse<Person>>(url, HttpMethod.POST, new HttpEntity(person)).Body;
        }

        public TalreRelResponse<AuthenticationData> UpdateAuthDataToServer(AuthenticationData authData, string systemId)
        {
            string url = API_URI_BASE + "api/device/v5/offline/authdata?deleted={deleted}&person_system_id={person_system_id}";
            // authData.IsDeleted is read before any request is made, so a null authData throws
            // NullReferenceException. The flag and systemId fill deleted and person_system_id.
            return RestTemplate.Exchange<TalreRelResponse<AuthenticationData>>(url, HttpMethod.POST, new HttpEntity(authData), authData.IsDeleted, systemId).Body;
        }

        public TalreRelResponse<EventLogPairView> UpdateEventLogToServer(EventLogPairView eventLog, bool shouldDelete = false)
        {
            string url = API_URI_BASE + "api/device/v5/offline/eventlog?delete={delete}";
            // shouldDelete defaults to false, so the delete query value is false unless a caller
            // asks otherwise.
            return RestTemplate.Exchange<TalreRelResponse<EventLogPairView>>(url, HttpMethod.POST, new HttpEntity(eventLog), shouldDelete).Body;
        }

        public TalreRelResponse<object> UpdateUnidentifiedEventlog(SyncUnIdentifiedEventlogView unidentifiedData)
        {
            string url = API_URI_BASE + "api/device/v5/offline/unidentified";
            return RestTemplate.Exchange<TalreRelResponse<object>>(url, HttpMethod.POST, new HttpEntity(unidentifiedData)).Body;
        }

        public TalreRelResponse<PingView> Ping()
        {
            string url = API_URI_BASE + "api/device/v5/ping";
            return RestTemplate.GetForObject<TalreRelResponse<PingView>>(url);
        }

        public TalreRelResponse<List<RestrictedLocation>> GetLocationRestrictions()
        {
            string url = API_URI_BASE + "api/device/v5/offline/restricted_locations";
            return RestTemplate.GetForObject<TalreRelResponse<List<RestrictedLocation>>>(url);
        }

        public TalreRelResponse<List<ServiceSetting>> GetSettings()
        {
            string url = API_URI_BASE + "api/device/v5/offline/settings";
            return RestTemplate.GetForObject<TalreRelResponse<List<ServiceSetting>>>(url);
        }

        public TalreRelResponse<SyncUpdatedEventlogsView> GetPersonEventlogUpdates(DateTime updatedAfter)
        {
            string url = API_URI_BASE + "api/device/v5/offline/eventlogs?update_after={update_after}";
            return RestTemplate.GetForObject<TalreRelResponse<SyncUpdatedEventlogsView>>(url, updatedAfter.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        public string GetAccessToken()
        {
            return null;
        }

        public TalreRelResponse<object> ExecuteAPI(string path, string method, string requestBody, bool authorize)
        {
            // Substring(1) drops the first character, so path is expected to start with '/':
            // "/api/device/v5/ping" becomes the base plus "api/device/v5/ping". An empty path
            // throws ArgumentOutOfRangeException and a null one throws NullReferenceException.
            string url = API_URI_BASE + path.Substring(1);
            var methodHttp = HttpMethod.GET;
            
            // The comparison is exact and case-sensitive, so "post", "PUT", "DELETE" or null all
            // fall back to GET.
            if ("POST".Equals(method))
            {
                methodHttp = HttpMethod.POST;
            }
            
            HttpEntity entity = null;
            if (methodHttp == HttpMethod.POST)
            {
                // Only POST carries a body, the raw requestBody string; GET sends no entity.
                entity = new HttpEntity(requestBody);
            }
            HttpResponseMessage<object> response = RestTemplate.Exchange<object>(url, methodHttp, entity);
            // SUCCESS is set whenever Exchange returns; with RestTemplate's default error handler,
            // an error status raises an exception before this point. The response body is read as
            // a plain object, not as a TalreRelResponse envelope.
            return new TalreRelResponse<object>() { ReturnValue = response.Body, StatusCode = TalreRelResponseStatus.SUCCESS };
        }
    }
}
