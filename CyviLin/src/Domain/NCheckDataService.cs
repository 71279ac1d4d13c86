/*
 * Routes data requests from the rest of the application to either a local service or the remote
 * service, and controls the data sync service around attendance start and stop. Requests arrive as
 * NCheckDataServiceRequestEvent payloads. OnReceiveRequest picks a branch by Operation, calls a
 * service, stores the result in the same payload object's Response and publishes that payload on
 * NCheckDataServiceResponseEvent. The two GetStandalone helpers decide, on every call, whether the
 * local standalone or admin service may be used; when they return null, most branches fall back to
 * _nCheckService. OnAttendanceStateChanged reacts to start and stop requests: it swaps the remote
 * service, tracks the last registration in the _last* fields to notice changes, creates or
 * restarts the sync service, and publishes the resulting START or STOP.
 */
using Common.UI.EventAggregators;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Reports;
using NCheck.Core.Service;
using NCheck.Core.Util;
using NCheck.Core.Util.URLUtils;
using NCheckStandalone;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;

namespace CyviLin.Domain
{
    /// <summary>
    /// Has no public methods besides the constructor; other code reaches it only through the event
    /// aggregator, so requests and responses travel as event payloads.
    /// </summary>
    public class NCheckDataService
    {
        /// <summary>
        /// One logger per type, shared by every instance through the static field.
        /// </summary>
        private static readonly ILogger _logger = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Remote service resolved by the name "NCheckRemoteService". It is replaced on
        /// REQUEST_START for non-standalone registrations and is the fallback whenever no local
        /// service is available.
        /// </summary>
        private INCheckService _nCheckService;
        /// <summary>
        /// Its Application value is compared with the admin application name to decide admin-only
        /// behaviour, such as keeping raw data on registered events.
        /// </summary>
        private ClientInfo _clientInfo;
        /// <summary>
        /// Non-null only while a sync service has been created in OnAttendanceStateChanged. Its
        /// presence decides whether START or RUNNING is published, and whether STOP is sent when
        /// the registration changes or the object is finalized.
        /// </summary>
        private DataSyncService _syncService;
        private ILicensingService _licensingService;
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// Service type seen at the last REQUEST_START that counted as a change; it starts at the
        /// enum's default value until the first start.
        /// </summary>
        private ServiceType _lastservicetype;
        /// <summary>
        /// Database id seen at the last change; null until the first start, so the first start
        /// usually counts as a change.
        /// </summary>
        private string _lastdbname = null;
        /// <summary>
        /// Server URL seen at the last change; stays null for standalone registrations.
        /// </summary>
        private string _lastserverurl = null;

        /// <summary>
        /// Resolves its collaborators from the global container and keeps only the aggregator it is
        /// given. Both subscriptions use ThreadOption.BackgroundThread, so the handlers run on pool
        /// threads rather than on the publisher's thread, and replies reach the requester only
        /// through the response event.
        /// </summary>
        public NCheckDataService(IEventAggregator eventAggregator)
        {
            var container = ContainerLocator.Container;

            _clientInfo = container.Resolve<ClientInfo>();
            _nCheckService = container.Resolve<INCheckService>("NCheckRemoteService");
            _licensingService = container.Resolve<ILicensingService>();

            _eventAggregator = eventAggregator;

            _eventAggregator.GetEvent<AttendanceStateChangedEvent>().Subscribe(OnAttendanceStateChanged, ThreadOption.BackgroundThread);
            _eventAggregator.GetEvent<NCheckDataServiceRequestEvent>().Subscribe(OnReceiveRequest, ThreadOption.BackgroundThread);
        }

        /// <summary>
        /// Returns the local service only when registration and service info exist, the licence is
        /// not free, and either the registration is standalone or the offline setting is on;
        /// otherwise null. Example: a non-standalone registration with a paid licence and offline
        /// enabled gets the local service, while a free licence always gets null, even when
        /// standalone. Settings are resolved on each call, so the choice follows the current
        /// settings.
        /// </summary>
        private INCheckService GetStandaloneNCheckService()
        {
            var settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;

            if (settings.RegistrationInfo != null &&
                settings.RegistrationInfo.ServiceInfo != null)
            {
                if (_licensingService.IsFree() == false)
                {
                    // The offline flag is read with false as the second argument, used when the
                    // setting is not present.
                    if (settings.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.Standalone ||
                        DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.OFFLINE_ENABLED, false))
                    {
                        return ContainerLocator.Container.Resolve<INCheckStanaloneService>();
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same licence gate as the standalone helper, but it also admits the admin application
        /// whatever the service type or offline flag. It reads ServiceInfo without null checks, so
        /// registration info must already exist when the licence is not free.
        /// </summary>
        private INCheckAdminService GetStandaloneNCheckAdminService()
        {
            var settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;

            if (_licensingService.IsFree() == false)
            {
                // string.Compare returns 0 only for equal strings, and it is case-sensitive, so
                // the admin check needs the application name to match exactly in case.
                if (settings.RegistrationInfo.ServiceInfo.ServiceType == ServiceType.Standalone ||
                    string.Compare(_clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.Admin)) == 0 ||
                    DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.OFFLINE_ENABLED, false))
                {
                    return ContainerLocator.Container.Resolve<INCheckAdminService>();
                }
            }

            return null;
        }

        /// <summary>
        /// Dispatches on payload.Operation through an else-if chain, where the first matching
        /// branch wins. Every branch that answers writes its result to payload.Response and
        /// publishes the same payload object back. Many admin branches publish nothing when no
        /// admin service is available, so a requester waiting for a response gets none. Casts on
        /// Request and ParameterMap expect exact types; unboxing a boxed int as long throws
        /// InvalidCastException. Nothing here catches exceptions from the casts or the service
        /// calls.
        /// </summary>
        private void OnReceiveRequest(NCheckDataServicePayload payload)
        {

            if (payload.Operation == NCheckOperation.UPDATE_DEVICE)
            {
                // The `as` cast turns a Request of another type into null, which is then passed on
                // to RegisterDevice.
                var request = payload.Request as NCheck.Core.Model.Device;

                var result = RegisterDevice(request);
                payload.Response = result;
                _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
            }
            else if (payload.Operation == NCheckOperation.CANCEL_LAST_EVENT)
            {
                // Goes to the local service when one is available and to the remote service
                // otherwise; see CancelLastEvent.
                var result = CancelLastEvent();
                payload.Response = result;
                _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
            }
            else if (payload.Operation == NCheckOperation.GET_DEVICE)
            {
                // Same local-or-remote choice as CancelLastEvent; the response is published even
                // if the call fails.
                var result = GetDevice();
                payload.Response = result;
                _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
            }
            else if (payload.Operation == NCheckOperation.HEALTH)
            {
                // Health always asks the remote service, whatever the standalone or offline state.
                var result = _nCheckService.Health();
                payload.Response = result;
                _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
            }
            else if (payload.Operation == NCheckOperation.GET_USER_IMAGE)
            {
                // A direct cast: a null Request passes through as a null string, but a non-string
                // throws InvalidCastException.
                var request = (string)payload.Request;

                var result = GetUserThumbnail(request);
                payload.Response = result;
                _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
            }
            else if (payload.Operation == NCheckOperation.SELF_ENROLL)
            {
                // Unboxing needs a boxed long; a boxed int in Request throws InvalidCastException
                // here.
                var request = (long)payload.Request;

                var result = SelfEnroll(request);
                payload.Response = result;
                _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
            }
            else if (payload.Operation == NCheckOperation.MULTIFACE_UPDATE_UNIDENTIFIED_DATA)
            {
                // "time" and "timeZone" are read through the indexer, so they must be present, as
                // a boxed DateTime and a boxed int. The remaining entries are optional.
                var unIdentifiedIdData = (List<UnIdentifiedIdData>)payload.Request;
                var eventTime = (DateTime)payload.ParameterMap["time"];
                var timeZone = (int)payload.ParameterMap["timeZone"];
                // Missing optional entries fall back to lat 0, lon 0, a null address and
                // ErrorEventType.UNIDENTIFIED. A present "lat" or "lon" must be a boxed double; a
                // boxed float fails the cast.
                var lat = payload.ParameterMap.TryGetValue("lat", out var latValue) ? (double)latValue : 0;
                var lon = payload.ParameterMap.TryGetValue("lon", out var lonValue) ? (double)lonValue : 0;
                var address = payload.ParameterMap.TryGetValue("address", out var addressValue) ? (string)addressValue : null;

                var unIdenType = payload.ParameterMap.TryGetValue("unidentifiedtype", out var typeValue) ? (ErrorEventType)typeValue : ErrorEventType.UNIDENTIFIED;

                // The result may be an empty response, for example in standalone mode; see
                // RecordUnidentifiedEventlog.
                var result = RecordUnidentifiedEventlog(eventTime, timeZone, lat, lon, address, unIdentifiedIdData, unIdenType);

                payload.Response = result;

                _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
            }
            else if (payload.Operation == NCheckOperation.RESOURCE)
            {
                var result = Resource();
                payload.Response = result;
                _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
            }
            else if (payload.Operation == NCheckOperation.REGSITER_EVENT)
            {
                // Sends an event registration without the raw bytes of any id data that has both
                // raw and template data, and afterwards puts those bytes back on the caller's
                // objects.
                _logger.Info("Data service: " + NCheckOperation.REGSITER_EVENT);
                var checkOutEventIdData = new List<KeyValuePair<EventIdData, byte[]>>();
                var request = payload.Request as RegisterEventData;
                // Stays false unless the caller passes "selfEnrollActivated", which must be a
                // boxed bool.
                var selfEnrollActivated = false;

                // This branch is the only one here that checks ParameterMap for null before
                // reading it.
                if (payload.ParameterMap != null && payload.ParameterMap.ContainsKey("selfEnrollActivated"))
                {
                    selfEnrollActivated = (bool)payload.ParameterMap["selfEnrollActivated"];
                }

                if (request.RegisterEventIdData != null)
                {
                    // Only entries with both RawData and TemplateData are recorded. Example: of
                    // three items where only one has a template, only that one is remembered and
                    // possibly cleared.
                    foreach (var idDate in request.RegisterEventIdData.Where(x => x.RawData != null && x.TemplateData != null))
                    {
                        checkOutEventIdData.Add(new KeyValuePair<EventIdData, byte[]>(idDate, idDate.RawData));
                        // Raw data is kept when the running application is the admin client or
                        // self enrolment is active. In every other case it is nulled before the
                        // service call, so only the template is sent.
                        if (string.Compare(_clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.Admin)) != 0
                            && !selfEnrollActivated)
                        {
                            idDate.RawData = null;
                        }
                    }
                }

                _logger.Info("Data service: Getting event response");
                // The request object is sent while the RawData fields are cleared, so the service
                // sees the stripped id data.
                var result = GetEventResponse(request);
                _logger.Info("Data service: update payload response");

                // Restores every recorded entry, including ones that were not cleared, by writing
                // back the same bytes, so the caller's RegisterEventData looks unchanged
                // afterwards.
                foreach (var idData in checkOutEventIdData)
                {
                    idData.Key.RawData = idData.Value;
                }

                payload.Response = result;
                _logger.Info("Data service: Publish event response");
                _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
            }
            else if (payload.Operation == NCheckOperation.REGSITER_EVENT)
            {
                _logger.Info("Data service: " + NCheckOperation.REGSITER_EVENT);
                var checkOutEventIdData = new List<KeyValuePair<EventIdData, byte[]>>();
                var request = payload.Request as RegisterEventData;
                var selfEnrollActivated = false;
                if (payload.ParameterMap != null && payload.ParameterMap.ContainsKey("selfEnrollActivated"))
                {
                    selfEnrollActivated = (bool)payload.ParameterMap["selfEnrollActivated"];
                }

                if (null != request)
                {

                    foreach (var idDate in request.RegisterEventIdData.Where(x => x.RawData != null && x.TemplateData != null)
                        .Where(x => new List<PeripheralType> { PeripheralType.FINGER, PeripheralType.IRIS, PeripheralType.RFID }.Contains(x.Peripheral.PeripheralType)))
                    {
                        if (!selfEnrollActivated)
                        {
                            checkOutEventIdData.Add(new KeyValuePair<EventIdData, byte[]>(idDate, idDate.RawData));
                            idDate.RawData = null;
                        }
                    }

                    _logger.Info("Data service: Getting event response");
                    var result = GetEventResponse(request);

                    foreach (var idData in checkOutEventIdData)
                    {
                        idData.Key.RawData = idData.Value;
                    }

                    payload.Response = result;
                    _logger.Info("Data service: Publish event response");
                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }
                else
                {

                    _logger.Error("Data service: RegisterEventIdData null");

                }

            }
            else if (payload.Operation == NCheckOperation.UPDATE_UNIDENTIFIED_EVENT_DATA)
            {
                // ParameterMap must hold "peripheral", "eventImage" (an EventIdData) and
                // "eventIdReference" as a boxed int. Request may be null or of another type, which
                // UpdateUnIdentifiedEvent maps to error event id -1.
                var response = payload.Request as EventReport;
                var eventIdData = (Dictionary<string, object>)payload.ParameterMap;
                var peripheral = (NCheck.Core.Model.Peripheral)(eventIdData)["peripheral"];
                var finger = (EventIdData)(eventIdData)["eventImage"];
                int IdReference = (int)(eventIdData)["eventIdReference"];
                var result = UpdateUnIdentifiedEvent(response, finger, peripheral, IdReference);
                payload.Response = result;
                _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
            }
            else if (payload.Operation == NCheckOperation.UPDATE_IDENTIFIED_EVENT_DATA)
            {
                // Uses the same three ParameterMap entries as the unidentified branch, but
                // UpdateIdentifiedEvent reads response.EventLog, so Request must be an EventReport
                // that carries an event log.
                var response = payload.Request as EventReport;
                var eventIdData = (Dictionary<string, object>)payload.ParameterMap;
                var peripheral = (NCheck.Core.Model.Peripheral)(eventIdData)["peripheral"];
                var finger = (EventIdData)(eventIdData)["eventImage"];
                int IdReference = (int)(eventIdData)["eventIdReference"];
                var result = UpdateIdentifiedEvent(response, finger, peripheral, IdReference);
                payload.Response = result;
                _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
            }
            else if (payload.Operation == NCheckOperation.SEARCH_DEVICE_GROUP)
            {
                // Starts as an empty response. A response is always published, from the local
                // service when one is available and otherwise from the remote service.
                var groupUsers = new NCheckResponse<PageData<Person>>();

                var service = GetStandaloneNCheckService();
                var empCode = (string)payload.Request;
                if (service != null)
                {
                    groupUsers = service.GetGroupUsers(1, 1, empCode);
                }
                else
                {
                    groupUsers = _nCheckService.GetGroupUsers(1, 1, empCode);
                }

                payload.Response = groupUsers;
                _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
            }
            else if (payload.Operation == NCheckOperation.GET_PERSON_BY_EMPCODE)
            {
                // The two paths return different types: the admin service's
                // FindPersonByEmployeeCode result, or the remote GetGroupUsers page called with
                // -1, -1. Code that consumes Response has to handle both.
                var service = GetStandaloneNCheckAdminService();
                var empCode = payload.Request as string;

                if (service != null)
                {
                    var adminResult = service.FindPersonByEmployeeCode(empCode);
                    payload.Response = adminResult;
                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }
                else
                {
                    var nCheckResult = _nCheckService.GetGroupUsers(-1, -1, empCode);
                    payload.Response = nCheckResult;
                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }
            }
            else if (payload.Operation == NCheckOperation.GET_AUTHDATA_IMAGE)
            {

                // Looks up an image by the SystemId and AuthenticationDataID of the
                // AuthenticationData passed in Request, locally when possible and otherwise
                // remotely.
                var result = new NCheckResponse<string>();
                var service = GetStandaloneNCheckService();
                var authenticationData = (AuthenticationData)payload.Request;

                if (service != null)
                {
                    result = service.GetAuthImage(authenticationData.SystemId, authenticationData.AuthenticationDataID);
                }
                else
                {
                    result = _nCheckService.GetAuthImage(authenticationData.SystemId, authenticationData.AuthenticationDataID);
                }

                payload.Response = result;
                _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);

            }
            else if (payload.Operation == NCheckOperation.ADD_USER ||
                payload.Operation == NCheckOperation.EDIT_USER)
            {

                // Adding and editing share one call, UpdatePerson. Without an admin service
                // nothing is published.
                var service = GetStandaloneNCheckAdminService();
                if (service != null)
                {
                    var person = payload.Request as Person;
                    var result = service.UpdatePerson(person);
                    payload.Response = result;
                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }
            }
            else if (payload.Operation == NCheckOperation.DELETE_USER)
            {
                var service = GetStandaloneNCheckAdminService();
                if (service != null)
                {
                    // Request must be a boxed long person id.
                    var personId = (long)payload.Request;

                    var result = service.DeletePerson(personId);
                    payload.Response = result;
                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }
            }
            else if (payload.Operation == NCheckOperation.UPDATE_BIOMETRICS)
            {
                var service = GetStandaloneNCheckAdminService();
                if (service != null)
                {
                    // The list comes from Request and the person id from ParameterMap["personId"],
                    // which must be a boxed long.
                    var authenticationData = payload.Request as List<AuthenticationData>;
                    var personId = (long)payload.ParameterMap["personId"];

                    var result = service.UpdateBiometrics(personId, authenticationData);

                    payload.Response = result;
                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }
            }
            else if (payload.Operation == NCheckOperation.DELETE_BIOMETRICS)
            {
                var service = GetStandaloneNCheckAdminService();
                if (service != null)
                {
                    var authenticationData = payload.Request as AuthenticationData;
                    // Only the AuthenticationDataID of the passed object is sent to the service.
                    var result = service.DeleteBiometrics(authenticationData.AuthenticationDataID);

                    payload.Response = result;
                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }
            }
            else if (payload.Operation == NCheckOperation.UPDATE_PASS)
            {
                var service = GetStandaloneNCheckAdminService();
                if (service != null)
                {
                    var pass = payload.Request as Pass;
                    // Passed on as given; a Request of another type reaches the service as null.
                    var result = service.UpdatePass(pass);
                    payload.Response = result;
                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }
            }
            else if (payload.Operation == NCheckOperation.UPDATE_PASSASSIGNMENT)
            {
                var service = GetStandaloneNCheckAdminService();
                if (service != null)
                {
                    var passAssignment = payload.Request as PassAssignment;
                    // Passed on as given, with the same `as` behaviour as the pass update above.
                    var result = service.UpdatePassAssignment(passAssignment);
                    payload.Response = result;
                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }
            }
            else if (payload.Operation == NCheckOperation.GET_PASSASSIGNMENTS)
            {
                var service = GetStandaloneNCheckAdminService();
                if (service != null)
                {
                    // Request must be a boxed long person id.
                    var personId = (long)payload.Request;
                    var result = service.GetPassAssignments(personId);
                    payload.Response = result;
                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }
            }
            else if (payload.Operation == NCheckOperation.GET_PERSON)
            {
                var service = GetStandaloneNCheckAdminService();
                if (service != null)
                {
                    // Request must be a boxed long person id.
                    var personId = (long)payload.Request;

                    var result = service.GetPerson(personId);
                    payload.Response = result;
                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }
            }
            else if (payload.Operation == NCheckOperation.MIGRATE_DB_FROM_PREVIOUS_VERSION)
            {
                var service = GetStandaloneNCheckAdminService();
                if (service != null)
                {
                    // The string in Request is passed as the migration password.
                    var password = payload.Request as string;
                    var result = service.MigrateDbFromPreviousVersion(password);
                    payload.Response = result;
                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }
            }
            else if (payload.Operation == NCheckOperation.RESTORE_DATABASE)
            {
                var service = GetStandaloneNCheckAdminService();
                if (service != null)
                {
                    // The restore time travels as a string and is passed through unparsed.
                    var restoreTime = payload.Request as string;
                    var result = service.RestoreDatabaseData(restoreTime);
                    payload.Response = result;
                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }
            }
            else if (payload.Operation == NCheckOperation.BACKUP_DATABASE)
            {
                var service = GetStandaloneNCheckAdminService();
                if (service != null)
                {
                    var password = payload.Request as string;
                    // The string in Request is passed as the backup password.
                    var result = service.BackUpDataBase(password);
                    payload.Response = result;
                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }
            }
            else if (payload.Operation == NCheckOperation.EXPORT_DATA)
            {
                var service = GetStandaloneNCheckAdminService();
                if (service != null)
                {
                    var fileName = payload.Request as string;
                    // ParameterMap must hold "exportUser" and "exportEventLogs" as boxed bools.
                    // The third argument to ExportData is always false here.
                    var exportUser = (bool)payload.ParameterMap["exportUser"];

                    var exportEventLogs = (bool)payload.ParameterMap["exportEventLogs"];

                    var result = service.ExportData(fileName, exportUser, false, exportEventLogs);
                    payload.Response = result;
                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }
            }
            else if (payload.Operation == NCheckOperation.IMPORT_DATA)
            {
                var service = GetStandaloneNCheckAdminService();
                if (service != null)
                {
                    var fileName = payload.Request as string;
                    // Mirrors export: ParameterMap must hold "importUser" and "importEventLogs" as
                    // boxed bools, and the third argument is always false.
                    var importUser = (bool)payload.ParameterMap["importUser"];
                    var importEventLogs = (bool)payload.ParameterMap["importEventLogs"];

                    var result = service.ImportData(fileName, importUser, false, importEventLogs);
                    payload.Response = result;
                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }
            }
            else if (payload.Operation == NCheckOperation.GET_AUDIT_LOGS)
            {
                var service = GetStandaloneNCheckAdminService();
                if (service != null)
                {
                    // "startDate" and "endDate" must be boxed DateTimes and "auditAction" a
                    // string, which may be null.
                    var startTime = (DateTime)payload.ParameterMap["startDate"];
                    var endTime = (DateTime)payload.ParameterMap["endDate"];
                    var auditAction = (string)payload.ParameterMap["auditAction"];

                    var result = service.GetAuditLogs(startTime, endTime, auditAction);
                    payload.Response = result;
                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }
            }
            else if (payload.Operation == NCheckOperation.GET_WORK_HOUR_REPORT_DATA)
            {
                // The dates are read before the service check, so "startDate" and "endDate" must
                // be present even when no admin service is available and nothing is published.
                var service = GetStandaloneNCheckAdminService();
                var startTime = (DateTime)payload.ParameterMap["startDate"];
                var endTime = (DateTime)payload.ParameterMap["endDate"];
                var person = payload.Request as Person;
                if (service != null)
                {
                    var result = service.GetWorkHourReportData(person, startTime, endTime);
                    payload.Response = result;
                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }
            }
            else if (payload.Operation == NCheckOperation.GET_PERSONAL_WORK_HOUR_REPORT_DATA)
            {
                if (_nCheckService != null)
                {
                    // Remote only. The offset is the local UTC offset at this moment in whole
                    // seconds, truncated by the int cast. Example: UTC+05:30 gives 19800, and
                    // UTC-03:00 gives -10800.
                    var result = _nCheckService.GetWorkedHourSummary((int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalSeconds);
                    payload.Response = result;
                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }
            }
            else if (payload.Operation == NCheckOperation.GET_ATTENDANCE_REPORT_DATA)
            {
                var service = GetStandaloneNCheckAdminService();
                if (service != null)
                {
                    // "startDate" and "endDate" are boxed DateTimes and Request is the Person the
                    // report covers.
                    var startTime = (DateTime)payload.ParameterMap["startDate"];
                    var endTime = (DateTime)payload.ParameterMap["endDate"];
                    var person = payload.Request as Person;
                    var result = service.GetAttendanceReportData(person, startTime, endTime);
                    payload.Response = result;
                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }
            }
            else if (payload.Operation == NCheckOperation.GET_PERSONAL_ATTENDANCE_REPORT_DATA)
            {
                if (_nCheckService != null)
                {
                    // Remote only. "personId" must be a boxed long, and the last two arguments are
                    // passed as -1, -1.
                    var startTime = (DateTime)payload.ParameterMap["startDate"];
                    var endTime = (DateTime)payload.ParameterMap["endDate"];
                    var personId = (long)payload.ParameterMap["personId"];

                    var result = _nCheckService.GetDevicePersonEvents(personId, startTime, endTime, -1, -1);
                    payload.Response = result;
                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }
            }
            else if (payload.Operation == NCheckOperation.GET_UNIDENTIFIED_ID_DATA)
            {
                var service = GetStandaloneNCheckAdminService();
                if (service != null)
                {
                    var startDateTime = (DateTime)payload.ParameterMap["startDate"];
                    var endDateTime = (DateTime)payload.ParameterMap["endDate"];
                    // "modality" must be exactly a List<PeripheralType?>; a list of non-nullable
                    // PeripheralType fails the cast.
                    var peripheralList = (List<PeripheralType?>)payload.ParameterMap["modality"];

                    var result = service.GetUnIdentifiedIdData(startDateTime, endDateTime, peripheralList);
                    payload.Response = result;
                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }
            }
            else if (payload.Operation == NCheckOperation.REMOVE_UNIDENTIFIED_ID_DATA)
            {
                var service = GetStandaloneNCheckAdminService();
                if (service != null)
                {
                    var unIdData = payload.Request as UnIdentifiedIdData;

                    // The UnIdentifiedIdData object from Request is handed to the admin service to
                    // remove.
                    var result = service.RemoveUnidentifiedIdData(unIdData);
                    payload.Response = result;
                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }
            }
            else if (payload.Operation == NCheckOperation.GET_EVENT_LOGS)
            {
                var service = GetStandaloneNCheckAdminService();

                if (service != null)
                {
                    var person = payload.Request as Person;
                    // Request holds the Person and ParameterMap["startDate"] the start time.
                    var startDateTime = (DateTime)payload.ParameterMap["startDate"];

                    var result = service.GetEventLogs(person, startDateTime);
                    payload.Response = result;
                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }
            }
            else if (payload.Operation == NCheckOperation.LOAD_DEVICE_CONFIGURATIONS)
            {
                var service = GetStandaloneNCheckAdminService();

                if (service != null)
                {
                    // Takes no input; the admin service returns the device configurations.
                    var result = service.GetDeviceConfigurations();
                    payload.Response = result;
                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }
            }
            else if (payload.Operation == NCheckOperation.UPDATE_DEVICE_CONFIGURATIONS)
            {
                var service = GetStandaloneNCheckAdminService();

                if (service != null)
                {
                    var serviceSettings = payload.Request as ServiceSetting;

                    // The ServiceSetting from Request is passed to UpdateDeviceConguration under
                    // that name.
                    var result = service.UpdateDeviceConguration(serviceSettings);
                    payload.Response = result;

                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }
            }
            else if (payload.Operation == NCheckOperation.UPDATE_DEVICE)
            {
                var service = GetStandaloneNCheckAdminService();

                if (service != null)
                {
                    var device = payload.Request as Device;
                    var result = service.UpdateDevice(device);
                    payload.Response = result;

                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }
            }
            else if (payload.Operation == NCheckOperation.GET_EVENT_REPORTS)
            {
                var service = GetStandaloneNCheckAdminService();

                if (service != null)
                {
                    // Request is the end DateTime itself, and the filter comes from
                    // ParameterMap["filterType"].
                    var filterType = (EventReportFilterType)payload.ParameterMap["filterType"];
                    var endDateTime = (DateTime)payload.Request;

                    var result = service.GetEventReportsBefore(endDateTime, filterType);
                    payload.Response = result;

                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }
            }
            else if (payload.Operation == NCheckOperation.GET_UNIDENTIFIED_EVENT_BY_ID)
            {
                var service = GetStandaloneNCheckAdminService();
                if (service != null)
                {
                    // Request must be a boxed long event log id.
                    var unidentifiedEventLogID = (long)payload.Request;

                    var result = service.GetUnidentifiedEvent(unidentifiedEventLogID);
                    payload.Response = result;
                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }

            }
            else if (payload.Operation == NCheckOperation.GET_EVENT_BY_ID)
            {
                var service = GetStandaloneNCheckAdminService();
                if (service != null)
                {
                    // Request must be a boxed long event log id.
                    var eventLogId = (long)payload.Request;

                    var result = service.GetEventLog(eventLogId);
                    payload.Response = result;
                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }
            }
            else if (payload.Operation == NCheckOperation.REEVALUATE_EVENT_LOGS)
            {
                var service = GetStandaloneNCheckAdminService();
                if (service != null)
                {
                    // The value stored under "shiftstart" is the one passed to
                    // ReEvaluateEventLogs.
                    var endDateTime = (DateTime)payload.ParameterMap["shiftstart"];

                    var result = service.ReEvaluateEventLogs(endDateTime);
                    payload.Response = result;
                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }
            }
            else if (payload.Operation == NCheckOperation.GET_ALL_SHIFTS)
            {
                var service = GetStandaloneNCheckAdminService();

                if (service != null)
                {
                    // Takes no input; the admin service returns every shift.
                    var result = service.GetAllShifts();
                    payload.Response = result;

                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }
            }
            else if (payload.Operation == NCheckOperation.UPDATE_EVENT_LOG)
            {
                var service = GetStandaloneNCheckAdminService();
                if (service != null)
                {
                    var eventlog = payload.Request as NCheck.Core.Model.EventLog;
                    // "shift" must hold a Shift, which is passed together with the event log from
                    // Request.
                    var shift = (Shift)payload.ParameterMap["shift"];

                    var result = service.UpdateEventLog(eventlog, shift);
                    payload.Response = result;

                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }
            }
            else if (payload.Operation == NCheckOperation.DELETE_EVENT_LOG)
            {
                var service = GetStandaloneNCheckAdminService();
                if (service != null)
                {
                    // Request must be a boxed long event log id.
                    var eventLogId = (long)payload.Request;

                    var result = service.DeleteEventLog(eventLogId);
                    payload.Response = result;

                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }

            }
            else if (payload.Operation == NCheckOperation.CHANGE_DB_PASSWORD)
            {
                var service = GetStandaloneNCheckAdminService();
                if (service != null)
                {
                    // Both passwords come from ParameterMap, under "currentPasswordDb" and
                    // "newPasswordDb".
                    var currentPassword = (string)payload.ParameterMap["currentPasswordDb"];
                    var newPassword = (string)payload.ParameterMap["newPasswordDb"];

                    var result = service.ChangeDbPassword(currentPassword, newPassword);
                    payload.Response = result;

                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }

            }
            else if (payload.Operation == NCheckOperation.CHANGE_ADMIN_PASSWORD)
            {
                var service = GetStandaloneNCheckAdminService();
                if (service != null)
                {
                    // "useEmptyPassword" must be a boxed bool and is passed along with the current
                    // and new password strings.
                    var currentPassword = (string)payload.ParameterMap["currentPassword"];
                    var password = (string)payload.ParameterMap["password"];
                    var useEmptyPassword = (bool)payload.ParameterMap["useEmptyPassword"];

                    var result = service.ChangePassword(currentPassword, password, useEmptyPassword);
                    payload.Response = result;

                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }

            }
            else if (payload.Operation == NCheckOperation.STANDALONE_CONTROL_PANEL_LOGIN)
            {
                var service = GetStandaloneNCheckAdminService();
                if (service != null)
                {
                    // Credentials come from ParameterMap, under "userName" and "password".
                    var userName = (string)payload.ParameterMap["userName"];
                    var password = (string)payload.ParameterMap["password"];

                    var result = service.LogIn(userName, password);
                    payload.Response = result;
                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }

            }
            else if (payload.Operation == NCheckOperation.STANDALONE_CONTROL_PANEL_LOGOUT)
            {
                var service = GetStandaloneNCheckAdminService();
                if (service != null)
                {
                    // Takes no input; the result of Logout is returned in the payload.
                    var result = service.Logout();
                    payload.Response = result;

                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }

            }
            else if (payload.Operation == NCheckOperation.REEXTRACT_BIOMETRICS)
            {
                var service = GetStandaloneNCheckAdminService();
                if (service != null)
                {
                    // Takes no input; the admin service does the re-extraction.
                    var result = service.ReExtractBiometrics();
                    payload.Response = result;
                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }
            }
            else if (payload.Operation == NCheckOperation.GetAllPersons)
            {
                var service = GetStandaloneNCheckAdminService();
                if (service != null)
                {
                    // This operation is answered with GetAllAuthData.
                    var result = service.GetAllAuthData();

                    payload.Response = result;
                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }
            }
            else if (payload.Operation == NCheckOperation.GUARD_RECORD_EVENTLOG)
            {
                _logger.Info("Data service: " + NCheckOperation.GUARD_RECORD_EVENTLOG);
                var request = payload.Request as RegisterEventData;
                // Always publishes a response: the local service when available, otherwise the
                // remote one. A null EventType in the request is sent as EventType.NOTKNOWN.
                var service = GetStandaloneNCheckService();
                NCheckResponse<EventReport> result = null;
                if (service != null)
                    _logger.Info("Data service: Guard record event Response from local service");
                else
                    service = _nCheckService;
                result = service.guardRecordEventlog(request.ValidEventId, request.ErrorEventId, request.PersonID, request.EventType ?? EventType.NOTKNOWN);
                payload.Response = result;
                _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);

            }
            else if (payload.Operation == NCheckOperation.IDENTIFY_BY_PASS)
            {
                _logger.Info("Data service: " + NCheckOperation.IDENTIFY_BY_PASS);
                // Local service only; when no local service is available nothing is published for
                // this operation.
                var service = GetStandaloneNCheckService();
                if (service != null)
                {
                    var request = payload.Request as EventIdData;
                    var result = service.IdentifyByIdIdData(request);
                    payload.Response = result;
                    _eventAggregator.GetEvent<NCheckDataServiceResponseEvent>().Publish(payload);
                }
            }
        }


        /// <summary>
        /// Chooses a route by mode. A standalone registration only logs and returns an empty
        /// response. Non-standalone with a free licence always goes remote. With a paid licence it
        /// goes to the local service when offline is enabled and the remote service otherwise. Note
        /// that the services take timeZone before time, the reverse of this method's parameter
        /// order.
        /// </summary>
        private object RecordUnidentifiedEventlog(DateTime time, int timeZone, double lat, double lon, string address, List<UnIdentifiedIdData> unIdentifiedIdData, ErrorEventType unIdenType)
        {
            var result = new NCheckResponse<object>();

            // RegistrationInfo and ServiceInfo are dereferenced without null checks below, so
            // registration must have happened.
            var settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            var offlineMode = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.OFFLINE_ENABLED, false);

            if (settings.RegistrationInfo.ServiceInfo.ServiceType != ServiceType.Standalone)
            {

                if (_licensingService.IsFree() == false)
                {

                    if (offlineMode)
                    {
                        var service = GetStandaloneNCheckService();
                        // If no local service is returned, the empty response created above is
                        // what the caller receives.
                        if (service != null)
                            result = service.RecordUnidentifiedEventlog(timeZone, time, lat, lon, address, unIdentifiedIdData, unIdenType);
                    }
                    else
                        result = _nCheckService.RecordUnidentifiedEventlog(timeZone, time, lat, lon, address, unIdentifiedIdData, unIdenType);

                }
                else
                {
                    result = _nCheckService.RecordUnidentifiedEventlog(timeZone, time, lat, lon, address, unIdentifiedIdData, unIdenType);
                }
            }
            else
            {
                _logger.Info("Standalone mode does not support multiface");
            }
            return result;
        }


        /// <summary>
        /// Returns the remote Resource result only for non-standalone registrations that are online
        /// or on a free licence. Standalone mode, and paid offline mode, log a message and return
        /// an empty NCheckResponse&lt;string&gt;.
        /// </summary>
        private object Resource()
        {
            var result = new NCheckResponse<string>();

            var settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            if (settings.RegistrationInfo.ServiceInfo.ServiceType != ServiceType.Standalone)
            {
                var offlineMode = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.OFFLINE_ENABLED, false);

                if (_licensingService.IsFree() == false)
                {

                    if (offlineMode)
                    {
                        _logger.Info("Offline mode does not support resource");
                    }
                    else
                        result = _nCheckService.Resource();
                }
                else
                {
                    result = _nCheckService.Resource();
                }
            }
            else
            {
                _logger.Info("Standalone mode does not support resource");
            }
            return result;
        }


        /// <summary>
        /// Follows the same mode rules as Resource: only the remote service can self-enrol.
        /// Standalone and paid offline modes log a message and return an empty
        /// NCheckResponse&lt;AuthenticationError&gt;.
        /// </summary>
        private object SelfEnroll(long personID)
        {
            var result = new NCheckResponse<AuthenticationError>();

            var settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            if (settings.RegistrationInfo.ServiceInfo.ServiceType != ServiceType.Standalone)
            {

                var offlineMode = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.OFFLINE_ENABLED, false);

                if (_licensingService.IsFree() == false)
                {
                    if (offlineMode)
                    {
                        _logger.Info("Offline mode does not support self enrolling");
                    }
                    else
                        result = _nCheckService.SelfEnroll(personID);
                }
                else
                {
                    result = _nCheckService.SelfEnroll(personID);
                }
            }
            else
            {
                _logger.Info("Standalone mode does not support self enrolling");
            }
            return result;
        }

        /// <summary>
        /// Returns the local thumbnail when a standalone service is available and the remote one
        /// otherwise; the initial empty response is always overwritten.
        /// </summary>
        private object GetUserThumbnail(string empCode)
        {
            var getUserThumbnailResult = new NCheckResponse<byte[]>();
            var service = GetStandaloneNCheckService();
            if (service != null)
            {
                getUserThumbnailResult = service.GetUserThumbnail(empCode);
            }
            else
            {
                getUserThumbnailResult = _nCheckService.GetUserThumbnail(empCode);
            }

            return getUserThumbnailResult;
        }

        /// <summary>
        /// Same local-or-remote choice as the thumbnail lookup, returning the device record.
        /// </summary>
        private NCheckResponse<NCheck.Core.Model.Device> GetDevice()
        {
            var getDeviceResult = new NCheckResponse<NCheck.Core.Model.Device>();
            var service = GetStandaloneNCheckService();
            if (service != null)
            {
                getDeviceResult = service.GetDevice();
            }
            else
            {
                getDeviceResult = _nCheckService.GetDevice();
            }

            return getDeviceResult;
        }

        /// <summary>
        /// Registers the device and, on SUCCESS, copies parts of the returned DeviceView into the
        /// shared settings before writing them back through the INCheckSettings setter. The local
        /// path updates only peripherals, restricted locations and shift defaults. The remote path
        /// replaces the device info and service settings, then either adopts the returned service
        /// info or merges three version fields into the existing one. On a non-success or null
        /// result, the settings are left untouched.
        /// </summary>
        private NCheckResponse<DeviceView> RegisterDevice(Device device)
        {
            var container = ContainerLocator.Container;

            var result = new NCheckResponse<DeviceView>();

            var service = GetStandaloneNCheckService();

            if (service != null)
            {
                result = service.RegisterDevice(device);

                // ReturnValue is used without a null check once StatusCode is SUCCESS.
                if (result != null && result.StatusCode == NCheckResponseStatus.SUCCESS)
                {
                    Settings settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;

                    settings.RegistrationInfo.DeviceInfo.Peripherals = result.ReturnValue.Device.Peripherals;

                    settings.RegistrationInfo.RestrictedLocations = result.ReturnValue.RestrictedLocation;

                    // Shift defaults are refreshed before the settings object is assigned back, so
                    // the assignment carries them too.
                    UpdateSystemShiftSettings(result.ReturnValue.ServiceSettings);

                    container.Resolve<INCheckSettings>().Settings = settings;

                }

            }
            else
            {
                result = _nCheckService.RegisterDevice(device);

                if (result != null && result.StatusCode == NCheckResponseStatus.SUCCESS)
                {
                    Settings settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
                    // Unlike the local path, this path skips the update when there are no settings
                    // or no registration info.
                    if (settings?.RegistrationInfo != null)
                    {
                        settings.RegistrationInfo.DeviceInfo = result.ReturnValue.Device;

                        settings.RegistrationInfo.ServiceSettings = result.ReturnValue.ServiceSettings;
                        UpdateSystemShiftSettings(result.ReturnValue.ServiceSettings);

                        // When no service info exists yet, the returned object is stored as it is.
                        // In that case restricted locations are not copied, because only the merge
                        // branch below copies them.
                        if (settings.RegistrationInfo.ServiceInfo == null)
                        {
                            settings.RegistrationInfo.ServiceInfo = result.ReturnValue.ServiceInfo;
                        }
                        else
                        {
                            settings.RegistrationInfo.ServiceInfo.MinClientVersion = result.ReturnValue.ServiceInfo.MinClientVersion;
                            settings.RegistrationInfo.ServiceInfo.ServerOS = result.ReturnValue.ServiceInfo.ServerOS;
                            settings.RegistrationInfo.ServiceInfo.ServerVersion = result.ReturnValue.ServiceInfo.ServerVersion;
                            settings.RegistrationInfo.RestrictedLocations = result.ReturnValue.RestrictedLocation;
                        }


                        container.Resolve<INCheckSettings>().Settings = settings;
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Copies the current device shift settings into settings.DefaultShift, which must not be
        /// null. Missing values default to an end time of 86400 seconds (24 hours), no check-in or
        /// check-out restriction, and window bounds of 0.
        /// </summary>
        private void UpdateSystemShiftSettings(List<ServiceSetting> serviceSettings)
        {
            Settings settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            settings.DefaultShift.EndTimeSeconds = DeviceSettingsUtils.GetValueAndCovertFor<int>(ServiceSettingKey.SHIFT_END_TIME, 86400);
            settings.DefaultShift.RestrictCheckin = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.RESTRICT_CHECKIN, false);

            settings.DefaultShift.CheckinStart = DeviceSettingsUtils.GetValueAndCovertFor<int>(ServiceSettingKey.CHECKIN_START, 0);
            settings.DefaultShift.CheckinEnd = DeviceSettingsUtils.GetValueAndCovertFor<int>(ServiceSettingKey.CHECKIN_END, 0);
            settings.DefaultShift.RestrictCheckout = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.RESTRICT_CHECKOUT, false);

            settings.DefaultShift.СheckoutStart = DeviceSettingsUtils.GetValueAndCovertFor<int>(ServiceSettingKey.CHECKOUT_START, 0);
            settings.DefaultShift.СheckoutEnd = DeviceSettingsUtils.GetValueAndCovertFor<int>(ServiceSettingKey.CHECKOUT_END, 0);
        }

        /// <summary>
        /// Cancels through the local service when one is available, otherwise through the remote
        /// service.
        /// </summary>
        private NCheckResponse<long> CancelLastEvent()
        {
            var cancelResult = new NCheckResponse<long>();
            var service = GetStandaloneNCheckService();
            if (service != null)
            {
                cancelResult = service.CancelLastEvent();
            }
            else
            {
                cancelResult = _nCheckService.CancelLastEvent();
            }

            return cancelResult;
        }
        /// <summary>
        /// Returns ERROR at once if no event image was supplied. Otherwise it wraps the image's raw
        /// and template data, subtype and compliance values into UnIdentifiedIdData, and uses error
        /// event id -1 when the report is null. Only the remote call sets EventIdReference; the
        /// local call leaves it unset.
        /// </summary>
        private object UpdateUnIdentifiedEvent(EventReport response, EventIdData finger, NCheck.Core.Model.Peripheral peripheral, int referenceNumber)
        {
            _logger.Info("Data service: Update UnIdentified Event Data");
            var result = new NCheckResponse<object>();
            if (finger == null)
            {
                result.StatusCode = NCheckResponseStatus.ERROR;
                return result;
            }

            var service = GetStandaloneNCheckService();

            if (service != null)
            {
                _logger.Info("Data service: Update UnIdentified Event Data from local service");
                result = service.UpdateUnIdentifiedEventData(response?.ErrorEventId ?? -1,
                    new UnIdentifiedIdData { RawData = finger.RawData, TemplateData = finger.TemplateData, Peripheral = peripheral, IdDataSubType = finger.PeripheralType
                    ,ComplianceValues=finger.ComplianceValues});
            }
            else
            {
                _logger.Info("Data service: Update UnIdentified Event Data from remote service");

                result = _nCheckService.UpdateUnIdentifiedEventData(response?.ErrorEventId ?? -1,
                    new UnIdentifiedIdData { RawData = finger.RawData, TemplateData = finger.TemplateData, Peripheral = peripheral, IdDataSubType = finger.PeripheralType, EventIdReference = referenceNumber
                    ,ComplianceValues=finger.ComplianceValues});
            }
            return result;

        }
        /// <summary>
        /// Shrinks the event image to a JPEG of the configured EVENTLOG_IMAGE_SIZE (MEDIUM by
        /// default) for finger, iris and RFID data, then sends it with the template to the local or
        /// remote service. For other peripheral types, or when decoding fails, RawData is sent as
        /// null. A null image gives ERROR, and the report must carry an EventLog.
        /// </summary>
        private object UpdateIdentifiedEvent(EventReport response, EventIdData finger, NCheck.Core.Model.Peripheral peripheral, int referenceNumber)
        {
            _logger.Info("Data service: Update Identified Event Data");


            byte[] scaleRawData = null; ;
            if (finger != null)
            {
                // ArrayList stores the enum values boxed, and Contains compares with Equals, so a
                // boxed PeripheralType from finger matches by value.
                var fingerList = new ArrayList { PeripheralType.FINGER, PeripheralType.IRIS, PeripheralType.RFID, PeripheralType.RFID };
                if (fingerList.Contains(finger.PeripheralType))
                {
                    try
                    {
                        var eventlogPhotoSize = DeviceSettingsUtils.GetValueAndCovertFor<EventlogThumbnailSize>(ServiceSettingKey.EVENTLOG_IMAGE_SIZE, EventlogThumbnailSize.MEDIUM);

                        // A null RawData makes the MemoryStream constructor throw, which the catch
                        // below logs, leaving scaleRawData null.
                        using (MemoryStream memStream = new MemoryStream(finger.RawData))
                        {
                            // GDI+ needs the source stream to stay open while the Bitmap is used,
                            // so the outer stream is disposed only after resizing and saving are
                            // done.
                            using (Bitmap originalSample = new Bitmap(memStream))
                            using (Bitmap imageSample = ImageUtil.ResizeImage(originalSample, eventlogPhotoSize, true, false))
                            using (MemoryStream memStreamScale = new MemoryStream())
                            {
                                // The resized image is always saved as JPEG, whatever the original
                                // format.
                                imageSample.Save(memStreamScale, ImageFormat.Jpeg);
                                scaleRawData = memStreamScale.ToArray();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        _logger.Error("Data service: Failed to scale identified event image");
                        _logger.Error(e);
                    }

                }
            }
            var result = new NCheckResponse<object>();
            // Checked after the scaling block; that block is skipped for a null image, so no work
            // is lost.
            if (finger == null)
            {
                result.StatusCode = NCheckResponseStatus.ERROR;
                return result;
            }

            var service = GetStandaloneNCheckService();

            if (service != null)
            {
                _logger.Info("Data service: Update Identified Event Data from local service");
                // The event log id comes from response.EventLog, so a null report or event log
                // throws here.
                result = service.UpdateEventData(response.EventLog.EventLogID,
                    new EventIdData { RawData = scaleRawData, TemplateData = finger.TemplateData, Peripheral = peripheral, PeripheralType = finger.PeripheralType, EventIdReference = referenceNumber,ComplianceValues=finger.ComplianceValues});
            }
            else
            {
                _logger.Info("Data service: Update Identified Event Data from remote service");

                result = _nCheckService.UpdateEventData(response.EventLog.EventLogID,
                    new EventIdData { RawData = scaleRawData, TemplateData = finger.TemplateData, Peripheral = peripheral, PeripheralType = finger.PeripheralType, EventIdReference = referenceNumber,ComplianceValues=finger.ComplianceValues});

            }

            return result;
        }

        /// <summary>
        /// Sends the registration locally when a standalone service is available, otherwise
        /// remotely, and returns that service's response as it is.
        /// </summary>
        private NCheckResponse<EventReport> GetEventResponse(RegisterEventData request)
        {

            _logger.Info("Data service: Get Event Response");
            var nCheckResponse = new NCheckResponse<EventReport>();

            var service = GetStandaloneNCheckService();

            if (service != null)
            {
                _logger.Info("Data service: Get Event Response from local service");
                nCheckResponse = service.RegisterEvent(request);
            }
            else
            {
                _logger.Info("Data service: Get Event Response from remote service");

                nCheckResponse = _nCheckService.RegisterEvent(request);
            }

            return nCheckResponse;
        }

        /// <summary>
        /// Runs on the finalizer thread when the object is collected. If a sync service was
        /// created, it publishes STOP so that sync listeners shut down.
        /// </summary>
        ~NCheckDataService()
        {
            if (_syncService != null)
            {
                _eventAggregator.GetEvent<NCheckDataSyncServiceStateChangedEvent>().Publish(NCheckDataSyncServiceState.STOP);
            }
        }

        /// <summary>
        /// Handles REQUEST_START and REQUEST_STOP and answers by publishing START or STOP on the
        /// same AttendanceStateChangedEvent. Those START and STOP values reach this handler again
        /// and fall into the default case. Any exception is logged and swallowed, and then no START
        /// or STOP is published. With no registration info the method returns early and also
        /// publishes nothing.
        /// </summary>
        private void OnAttendanceStateChanged(AttendanceState state)
        {
            try
            {
                Settings settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
                if (settings.RegistrationInfo == null)
                {
                    return;
                }

                switch (state)
                {
                    case AttendanceState.REQUEST_START:
                        {
                            // For non-standalone registrations the remote service is resolved
                            // again, so a changed registration uses a fresh resolution.
                            if (settings.RegistrationInfo.ServiceInfo.ServiceType != ServiceType.Standalone)
                            {
                                _nCheckService = ContainerLocator.Container.Resolve<INCheckService>("NCheckRemoteService");
                            }

                            if (settings.RegistrationInfo.ServiceInfo.ServiceType != _lastservicetype ||
                                String.Compare(_lastserverurl, settings.RegistrationInfo.ServerUrl, true) != 0 ||
                                String.Compare(_lastdbname, settings.RegistrationInfo.DatabaseId, false) != 0)
                            {
                                // A change stops the running sync and drops it, so the block below
                                // creates a new one for the new registration.
                                if (_syncService != null)
                                {
                                    _eventAggregator.GetEvent<NCheckDataSyncServiceStateChangedEvent>().Publish(NCheckDataSyncServiceState.STOP);
                                    _syncService = null;
                                }


                                _lastservicetype = settings.RegistrationInfo.ServiceInfo.ServiceType;
                                _lastdbname = settings.RegistrationInfo.DatabaseId;
                                // Standalone registrations store a null URL, so switching back to
                                // a non-standalone server counts as a change on the next start.
                                if (settings.RegistrationInfo.ServiceInfo.ServiceType != ServiceType.Standalone)
                                {
                                    _lastserverurl = settings.RegistrationInfo.ServerUrl;
                                }
                                else
                                {
                                    _lastserverurl = null;
                                }

                                // Sent with a null payload to tell listeners that the synced user
                                // count should be refreshed after a registration change.
                                this._eventAggregator.GetEvent<SyncedUserCountChangeEvent>().Publish(null);
                            }

                            // Sync runs only for a paid licence and a non-standalone registration.
                            // A new DataSyncService gets the current remote service and the admin
                            // helper's result, which can be null, and START is published. An
                            // existing one gets RUNNING and the sync option is enabled.
                            if (_licensingService.IsFree() == false && settings.RegistrationInfo.ServiceInfo.ServiceType != ServiceType.Standalone)
                            {
                                if (_syncService == null)
                                {
                                    _syncService = new DataSyncService(this._eventAggregator, this._nCheckService,
                                        GetStandaloneNCheckAdminService(), this._clientInfo);
                                    _eventAggregator.GetEvent<NCheckDataSyncServiceStateChangedEvent>().Publish(NCheckDataSyncServiceState.START);
                                }
                                else
                                {
                                    _eventAggregator.GetEvent<NCheckDataSyncServiceStateChangedEvent>().Publish(NCheckDataSyncServiceState.RUNNING);
                                    _eventAggregator.GetEvent<SyncDataOptionAvailabilityChangeEvent>().Publish(true);
                                }
                            }
                            else
                            {
                                // Free or standalone setups get the sync option turned off.
                                _eventAggregator.GetEvent<SyncDataOptionAvailabilityChangeEvent>().Publish(false);
                            }
                            // START is published last, after the sync state has been settled.
                            _eventAggregator.GetEvent<AttendanceStateChangedEvent>().Publish(AttendanceState.START);

                        }

                        break;
                    case AttendanceState.REQUEST_STOP:
                        // Uses null-conditional access, unlike the start branch, so missing
                        // service info still counts as not standalone. For a paid licence that
                        // publishes PAUSED rather than STOP, so the sync service object is kept
                        // for the next start.
                        if (settings.RegistrationInfo?.ServiceInfo?.ServiceType != ServiceType.Standalone &&
                            _licensingService.IsFree() == false)
                        {
                            _eventAggregator.GetEvent<NCheckDataSyncServiceStateChangedEvent>().Publish(NCheckDataSyncServiceState.PAUSED);
                        }
                        // STOP is published whatever the sync state.
                        _eventAggregator.GetEvent<AttendanceStateChangedEvent>().Publish(AttendanceState.STOP);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error("Failed to update on attendance changed event");
                _logger.Error(e);
            }

        }

    }
}
