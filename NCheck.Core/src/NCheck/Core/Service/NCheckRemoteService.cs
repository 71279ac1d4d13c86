/*
 * Wraps an asynchronous HTTP API, reached through NCheckServiceProvider's API client, in blocking
 * methods that each return an NCheckResponse<T> and report failure through its status code rather
 * than by throwing. Each wrapper first calls UpdateServiceProvider. When the instance was built by
 * the parameterless or callback-only constructor, that method reads the registration settings from
 * the Prism container and rebuilds the provider whenever the server URL, username or password
 * change. The wrapper then starts the API task, waits on it and returns its result. A faulted task
 * surfaces as AggregateException and is translated by HandleAggregateExceptionResponse into a
 * status code and description; any other exception is logged and replaced by GetEmptyResponse's
 * SOCKET_TIMEOUT response. The provider field, the last settings hash and the SHA256 instance are
 * shared by every call on an instance.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Collections.Generic;
using System.Text;
using NCheck.Core.Model;
using NCheck.Core.LoggerUtil;
using System.IO;
using System.Runtime.CompilerServices;
using Refit;
using Prism.Ioc;
using NCheck.Core.Reports;
using System.Threading.Tasks;
using System.Security.Cryptography;


namespace NCheck.Core.Service
{
    public class NCheckRemoteService : INCheckService
    {
        /// <summary>
        /// GetCurrentMethod runs inside the static field initializer, so DeclaringType resolves to
        /// this class and the logger is named after it.
        /// </summary>
        private static readonly ILogger logger = LoggerManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The provider whose API member every wrapper calls. It is null until an initialization
        /// succeeds, and it is reset to null when the settings hash changes so the next call
        /// rebuilds it. While it is null, wrappers fail with a NullReferenceException that their
        /// generic catch logs.
        /// </summary>
        private NCheckServiceProvider serviceProvider;
        /// <summary>
        /// Base64 SHA-256 of the last seen server URL, username and password. It starts null, so
        /// the first comparison in UpdateServiceProvider always fails and forces a provider build.
        /// </summary>
        private string lastEncodedHash;
        /// <summary>
        /// True for instances built without explicit server details; only then does
        /// UpdateServiceProvider consult the container settings. The full constructor clears it, so
        /// its provider is kept for the instance's lifetime.
        /// </summary>
        private bool _isPreSettingsPhase;
        /// <summary>
        /// Reused across calls but only touched inside the synchronized UpdateServiceProvider, so
        /// no two calls on this instance hash with it at the same time.
        /// </summary>
        private SHA256 sha256;
        /// <summary>
        /// Certificate validation callback copied into every provider built by InitServiceProvider;
        /// null is passed through as is.
        /// </summary>
        private Func<System.Security.Cryptography.X509Certificates.X509Certificate2, System.Net.Security.SslPolicyErrors, bool> _sslCallback;
        public INCheckDeviceAPI API { get; set; }


        /// <summary>
        /// Pre-settings mode with no custom certificate callback. No provider exists until the
        /// first API call reads the registration settings.
        /// </summary>
        public NCheckRemoteService()
        {
            _isPreSettingsPhase = true;
            sha256 = SHA256.Create();
            _sslCallback = null;
        }

        /// <summary>
        /// Same as the parameterless constructor, except that every provider built later receives
        /// the given certificate callback.
        /// </summary>
        public NCheckRemoteService(Func<System.Security.Cryptography.X509Certificates.X509Certificate2, System.Net.Security.SslPolicyErrors, bool> sslCallback)
        {
            _isPreSettingsPhase = true;
            sha256 = SHA256.Create();
            _sslCallback = sslCallback;
        }

        /// <summary>
        /// Builds the provider at once from the given values and leaves pre-settings mode.
        /// UpdateServiceProvider then does nothing for this instance, so the provider built here is
        /// the one every call uses.
        /// </summary>
        public NCheckRemoteService(Uri serverUri, string clientId, string deviceUser, string deviceUserPwd, Func<System.Security.Cryptography.X509Certificates.X509Certificate2, System.Net.Security.SslPolicyErrors, bool> sslCallback = null) : this()
        {
            // The chained this() has just set the callback to null, so it is reassigned here. This
            // must happen before InitServiceProvider, which copies the field into the new
            // provider.
            _sslCallback = sslCallback;
            InitServiceProvider(serverUri, clientId, deviceUser, deviceUserPwd);
            _isPreSettingsPhase = false;
        }

        /// <summary>
        /// Builds the provider in a local variable, setting the callback before Initialize. The
        /// field is assigned only after Initialize returns, so a throwing Initialize leaves the
        /// field unchanged; when called from UpdateServiceProvider that means it stays null, never
        /// half-initialized.
        /// </summary>
        private void InitServiceProvider(Uri serverUri, string clientId, string deviceUser, string deviceUserPwd)
        {
            try
            {
                NCheckServiceProvider serviceProvider = new NCheckServiceProvider();
                serviceProvider.FuncServerCertificateCustomValidationCallback = _sslCallback;
                serviceProvider.Initialize(serverUri, clientId, deviceUser, deviceUserPwd);

                this.serviceProvider = serviceProvider;
            }
            catch (Exception e)
            {
                // The exception is swallowed, so serviceProvider is left as it was. A wrapper that
                // then reads serviceProvider.API gets a NullReferenceException, which its generic
                // catch logs before returning the empty SOCKET_TIMEOUT response.
                logger.Error(e);
            }
        }

        /// <summary>
        /// Synchronized locks on this instance, so concurrent wrappers serialize here and only one
        /// compares hashes or rebuilds the provider at a time. The HTTP calls themselves run after
        /// the lock is released.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
        public void UpdateServiceProvider()
        {
            // Outside pre-settings mode, the provider from the full constructor is used unchanged.
            if (_isPreSettingsPhase)
            {
                // Settings are resolved again on every call, so edits to the registration info
                // take effect on the next request.
                var registrationInfo = ContainerLocator.Container.Resolve<INCheckSettings>().Settings.RegistrationInfo;

                // The URL, username and password are concatenated, UTF-8 encoded, hashed and
                // Base64 encoded into one comparable string. Any change to any of the three, for
                // example a new password, gives a different digest. A null value concatenates as
                // empty text.
                string encodedHash = Convert.ToBase64String(sha256.ComputeHash(Encoding.UTF8.GetBytes(registrationInfo.ServerUrl + registrationInfo.DeviceUsername + registrationInfo.DevicePassword)));

                // On the first call lastEncodedHash is null, so Equals returns false and the
                // provider is rebuilt even though the field is already null.
                if (!encodedHash.Equals(lastEncodedHash))
                {
                    // Dropping the provider first means a failed rebuild below leaves the field
                    // null, instead of keeping a provider built for the old values.
                    serviceProvider = null;
                    // Recorded before the rebuild is attempted. If the rebuild fails, the next
                    // call with the same settings sees a matching hash, and the null check below
                    // retries it.
                    lastEncodedHash = encodedHash;
                }

                // Covers both a settings change and an earlier failed initialization. Each call
                // keeps trying until a provider is built.
                if (serviceProvider == null)
                {
                    // The Uri is constructed here, outside InitServiceProvider's try. A null
                    // ServerUrl or one that is not a valid absolute URI therefore throws out of
                    // this method into the calling wrapper's generic catch, which logs it and
                    // returns the empty response.
                    InitServiceProvider(new Uri(registrationInfo.ServerUrl), "ncheck", registrationInfo.DeviceUsername, registrationInfo.DevicePassword);
                }
            }
        }

        /// <summary>
        /// Unlike the other wrappers, this one converts the DeviceView response into a Device
        /// response. Only StatusCode and the nested Device are copied, so the server's
        /// StatusDescription is not carried over.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<Device> GetDevice()
        {
            try
            {
                UpdateServiceProvider();
                Task<NCheckResponse<DeviceView>> result = serviceProvider.API.getDeviceView();
                // Wait blocks the calling thread until the HTTP call completes. A faulted task
                // throws AggregateException here, and the first catch handles it.
                result.Wait();

                NCheckResponse<DeviceView> response = result.Result;
                NCheckResponse<Device> returnRes = new NCheckResponse<Device>();
                returnRes.StatusCode = response.StatusCode;
                // The null-conditional gives a null ReturnValue when the server sent no view,
                // while the status code is still kept.
                returnRes.ReturnValue = response.ReturnValue?.Device;

                return returnRes;
            }
            catch (AggregateException e)
            {
                // Task failures, such as an HTTP error status or a connection error, become a
                // status code and description here.
                return HandleAggregateExceptionResponse<Device>(e);
            }
            catch (Exception e)
            {
                // Any exception outside the task, such as a null provider or a bad server URL from
                // UpdateServiceProvider, is only logged. The method then falls through to the
                // empty response.
                logger.Error(e);
            }

            return GetEmptyResponse<Device>();
        }

        /// <summary>
        /// Returns the server's response unchanged, with the thumbnail as raw bytes;
        /// GetPersonThumbnail further down returns a string instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<byte[]> GetUserThumbnail(string systemId)
        {
            try
            {
                UpdateServiceProvider();
                Task<NCheckResponse<byte[]>> res = serviceProvider.API.getUserThumbnail(systemId);
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<byte[]>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<byte[]>();
        }

        /// <summary>
        /// Sends the device through the API's updateDevice call and returns the resulting
        /// DeviceView response without conversion, unlike GetDevice.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<DeviceView> RegisterDevice(Device device)
        {
            try
            {
                UpdateServiceProvider();
                Task<NCheckResponse<DeviceView>> res = serviceProvider.API.updateDevice(device);
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<DeviceView>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<DeviceView>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<string> Resource()
        {
            try
            {
                UpdateServiceProvider();
                Task<NCheckResponse<string>> res = serviceProvider.API.getResource();
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<string>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<string>();
        }

        /// <summary>
        /// An unreachable server gives SOCKET_TIMEOUT with the underlying exception message as
        /// description, while an HTTP error status gives the mapped code. Either way, the
        /// ReturnValue is not meaningful on failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<object> Health()
        {
            try
            {
                UpdateServiceProvider();
                Task<NCheckResponse<object>> res = serviceProvider.API.getHealth();
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<object>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<object>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<EventReport> RegisterEvent(RegisterEventData eventData)
        {
            try
            {
                UpdateServiceProvider();
                Task<NCheckResponse<EventReport>> res = serviceProvider.API.registerEvent(eventData);
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<EventReport>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<EventReport>();
        }

        /// <summary>
        /// Only the id of an earlier unidentified record is sent; the overload below uploads image
        /// and template bytes instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<AuthenticationError> SelfEnroll(long unidentifiedId)
        {
            try
            {
                UpdateServiceProvider();
                Task<NCheckResponse<AuthenticationError>> res = serviceProvider.API.enrollBiometricFromUnidentified(unidentifiedId);
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<AuthenticationError>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<AuthenticationError>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<AuthenticationError> SelfEnroll(PeripheralType modality, byte[] image, byte[] template)
        {
            try
            {
                UpdateServiceProvider();
                // Each byte array becomes a named multipart part: the image is labelled
                // image/jpeg, and the template gets no content type. A null array is passed as a
                // null part rather than as an empty one.
                Task<NCheckResponse<AuthenticationError>> res = serviceProvider.API.enrollbiometric(modality, image != null ? new ByteArrayPart(image, "imagefile", "image/jpeg") : null, template != null ? new ByteArrayPart(template, "template") : null);
                res.Wait();
                return res.Result;

            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<AuthenticationError>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<AuthenticationError>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<long> CancelLastEvent()
        {
            try
            {
                UpdateServiceProvider();
                Task<NCheckResponse<long>> res = serviceProvider.API.deleteLastEventlog();
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<long>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<long>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<PageData<Person>> GetGroupUsers(int pageNumber, int pageSize, string searchTerm)
        {
            try
            {
                UpdateServiceProvider();
                Task<NCheckResponse<PageData<Person>>> res = serviceProvider.API.getGroupUsers(-1, -1, searchTerm);
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<PageData<Person>>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<PageData<Person>>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<List<IdentifiedPersonView>> GetIdentifyUsersInGroup(string path)
        {
            try
            {
                UpdateServiceProvider();
                // The file at path is uploaded as a multipart part named imagefile. Constructing
                // FileInfo does not open or check the file, so a missing file is not detected at
                // this point.
                Task<NCheckResponse<List<IdentifiedPersonView>>> res = serviceProvider.API.identifyUsersInGroup(new FileInfoPart(new FileInfo(path), "imagefile"));
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<List<IdentifiedPersonView>>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<List<IdentifiedPersonView>>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<EventReport> RecordMultifaceEvent(List<EventIdData> eventIdData, long personId, int timeZone, DateTime time, double lon, double lat, string bypass)
        {
            try
            {
                UpdateServiceProvider();
                // The arguments go in the API's order, which differs from this method's: time
                // comes before timeZone, and lat before lon. The two swapped pairs have matching
                // types, so any mix-up compiles and sends the wrong values.
                Task<NCheckResponse<EventReport>> res = serviceProvider.API.recordEventlog(eventIdData, personId, time, timeZone, lat, lon, bypass);
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<EventReport>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<EventReport>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<object> RecordUnidentifiedEventlog(int timeZone, DateTime time, double lat, double lon, string address, List<UnIdentifiedIdData> unIdentifiedIdData, ErrorEventType errorEventType)
        {
            try
            {
                UpdateServiceProvider();
                // As with RecordMultifaceEvent, time is passed before timeZone, the reverse of
                // this method's parameter order. The address and unidentified data are forwarded
                // as given.
                Task<NCheckResponse<object>> res = serviceProvider.API.recordUnidentifiedEventlog(time, timeZone, lat, lon, address, unIdentifiedIdData, errorEventType);
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<object>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<object>();
        }

        /// <summary>
        /// Fetches the license content for this device; on any failure the caller gets a status
        /// code and no content.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<LicenseContent> RequestLicense()
        {
            try
            {
                UpdateServiceProvider();
                Task<NCheckResponse<LicenseContent>> res = serviceProvider.API.getLicense();
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<LicenseContent>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<LicenseContent>();
        }

        /// <summary>
        /// Sends the license view and returns the server's resulting view.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<LicenseView> UpdateLicense(LicenseView licenseView)
        {
            try
            {
                UpdateServiceProvider();
                Task<NCheckResponse<LicenseView>> res = serviceProvider.API.updateLicense(licenseView);
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<LicenseView>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<LicenseView>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<object> UpdateEventData(long eventId, EventIdData data)
        {
            try
            {
                UpdateServiceProvider();
                // Attaches the given id data to the existing event with eventId; only the status
                // code is meaningful in the object-typed response.
                Task<NCheckResponse<object>> res = serviceProvider.API.setEventlogIdData(eventId, data);
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<object>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<object>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<object> UpdateUnIdentifiedEventData(long eventId, UnIdentifiedIdData data)
        {
            try
            {
                UpdateServiceProvider();
                // The unidentified-event counterpart of UpdateEventData, keyed the same way by
                // eventId.
                Task<NCheckResponse<object>> res = serviceProvider.API.setUnIdentifiedIdData(eventId, data);
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<object>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<object>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<PageData<Person>> GetUpdatedPersons(DateTime updatedAfter, int pageSize = 0, int currentPage = 0, long personID = 0)
        {
            try
            {
                UpdateServiceProvider();
                // The zero defaults for page size, page and person id are forwarded unchanged. The
                // API takes personID, currentPage and pageSize, the reverse of this method's
                // trailing parameters, and all three are numeric, so an order mix-up would still
                // compile.
                Task<NCheckResponse<PageData<Person>>> res = serviceProvider.API.getUpdatedPersons(updatedAfter, personID, currentPage, pageSize);
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<PageData<Person>>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<PageData<Person>>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<List<UserGroup>> GetUpdatedGroups(DateTime updatedAfter)
        {
            try
            {
                UpdateServiceProvider();
                // Asks only for groups changed after updatedAfter. GetUpdatedMemberships,
                // GetUpdatedTasks, GetUpdatedRosterItems and GetUpdatedRosters follow the same
                // timestamp-based pattern.
                Task<NCheckResponse<List<UserGroup>>> res = serviceProvider.API.getUpdatedGroups(updatedAfter);
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<List<UserGroup>>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<List<UserGroup>>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<List<SyncMembershipView>> GetUpdatedMemberships(DateTime updatedAfter)
        {
            try
            {
                UpdateServiceProvider();
                Task<NCheckResponse<List<SyncMembershipView>>> res = serviceProvider.API.getUpdatedMemberships(updatedAfter);
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<List<SyncMembershipView>>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<List<SyncMembershipView>>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<string> GetPersonThumbnail(string systemId)
        {
            try
            {
                UpdateServiceProvider();
                // Returns the thumbnail as a string, whereas GetUserThumbnail returns raw bytes;
                // how the string encodes the image is set by the API.
                Task<NCheckResponse<string>> res = serviceProvider.API.getPersonThumbnail(systemId);
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<string>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<string>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<PersonUpdateData> GetPersonUpdates(string systemId, bool includeImage, bool includeTemplate)
        {
            try
            {
                UpdateServiceProvider();
                // The two flags are forwarded so the server can include or leave out the image and
                // template data in the returned update.
                Task<NCheckResponse<PersonUpdateData>> res = serviceProvider.API.getPersonUpdates(systemId, includeImage, includeTemplate);
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<PersonUpdateData>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<PersonUpdateData>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<string> GetAuthImage(string systemId, long? authId)
        {
            try
            {
                UpdateServiceProvider();
                Task<NCheckResponse<string>> res = serviceProvider.API.getAuthImage(systemId);
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<string>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<string>();
        }

        /// <summary>
        /// Turns a faulted task's AggregateException into a response without rethrowing. Refit's
        /// ApiException maps by HTTP status, and any other inner exception becomes SOCKET_TIMEOUT
        /// carrying its own message. ReturnValue is never set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private NCheckResponse<T> HandleAggregateExceptionResponse<T>(AggregateException e)
        {
            // These defaults remain only if the AggregateException has no inner exceptions, since
            // every handled inner exception overwrites both fields.
            NCheckResponse<T> result = new NCheckResponse<T>()
            {
                StatusCode = NCheckResponseStatus.SOCKET_TIMEOUT,
                StatusDescription = "Server connection failed"
            };

            // Handle runs the lambda once per inner exception, and returning true marks each one
            // handled so nothing is rethrown. Every pass overwrites result, so with several inner
            // exceptions the last one decides the outcome.
            e.Handle((ex) =>
            {
                if (ex.InnerException is WebException)
                {
                    result.StatusCode = NCheckResponseStatus.SOCKET_TIMEOUT;
                    result.StatusDescription = "Server connection failed";
                }

                // Refit raises ApiException for a response with a non-success HTTP status, and its
                // StatusCode picks the mapping. For example, a 403 gives AUTHENTICATION_FAILED
                // with "Authorization failed", while a 404 falls through to default and gives
                // UNKNOWN_ERROR.
                if (ex is ApiException)
                {
                    switch (((ApiException)ex).StatusCode)
                    {
                        case System.Net.HttpStatusCode.BadRequest:
                            result.StatusCode = NCheckResponseStatus.BAD_REQUEST;
                            result.StatusDescription = "Invalid data";
                            break;
                        case System.Net.HttpStatusCode.Unauthorized:
                        case System.Net.HttpStatusCode.Forbidden:
                        // A 405 is grouped with 401 and 403 and reported as an authorization
                        // failure.
                        case System.Net.HttpStatusCode.MethodNotAllowed:
                            result.StatusCode = NCheckResponseStatus.AUTHENTICATION_FAILED;
                            result.StatusDescription = "Authorization failed";
                            break;
                        // Only exactly 500 maps to SYSTEM_ERROR; other 5xx statuses such as 502 or
                        // 503 reach the default branch.
                        case System.Net.HttpStatusCode.InternalServerError:
                            result.StatusCode = NCheckResponseStatus.SYSTEM_ERROR;
                            result.StatusDescription = "Server error";
                            break;
                        default:
                            result.StatusCode = NCheckResponseStatus.UNKNOWN_ERROR;
                            result.StatusDescription = "Failed with unknown error";
                            break;
                    }
                }
                else
                {
                    // Any failure that is not an HTTP status error is reported as SOCKET_TIMEOUT,
                    // whatever its actual cause. The exception's own message becomes the
                    // description, replacing the default text.
                    result.StatusCode = NCheckResponseStatus.SOCKET_TIMEOUT;
                    result.StatusDescription = ex.Message;
                }
                return true;
            });

            return result;
        }

        /// <summary>
        /// Used after a non-task exception has been logged. Only StatusCode is set, so callers see
        /// the same status as a connection failure, with no description from this class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private NCheckResponse<T> GetEmptyResponse<T>()
        {
            return new NCheckResponse<T>() { StatusCode = NCheckResponseStatus.SOCKET_TIMEOUT };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<List<Shift>> GetUpdatedTasks(DateTime updatedAfter)
        {
            try
            {
                UpdateServiceProvider();
                // The API's tasks come back as Shift objects changed after updatedAfter.
                Task<NCheckResponse<List<Shift>>> res = serviceProvider.API.getUpdatedTasks(updatedAfter);
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<List<Shift>>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<List<Shift>>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<List<RosterItem>> GetUpdatedRosterItems(DateTime updatedAfter)
        {
            try
            {
                UpdateServiceProvider();
                Task<NCheckResponse<List<RosterItem>>> res = serviceProvider.API.getUpdatedRosterItems(updatedAfter);
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<List<RosterItem>>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<List<RosterItem>>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<List<Roster>> GetUpdatedRosters(DateTime updatedAfter)
        {
            try
            {
                UpdateServiceProvider();
                Task<NCheckResponse<List<Roster>>> res = serviceProvider.API.getUpdatedRosters(updatedAfter);
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<List<Roster>>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<List<Roster>>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<Person> UpdatePersonToServer(Person person)
        {
            try
            {
                UpdateServiceProvider();
                // Returns the person as the server stored it, which callers can use in place of
                // the object they sent.
                Task<NCheckResponse<Person>> res = serviceProvider.API.updatePerson(person);
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<Person>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<Person>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<AuthenticationData> UpdateAuthDataToServer(AuthenticationData authData, string systemId, bool deleted = false)
        {
            try
            {
                UpdateServiceProvider();
                // The deleted flag goes first to the API. With the default false the
                // authentication data is sent as an update; with true the same call is used for a
                // deletion.
                Task<NCheckResponse<AuthenticationData>> res = serviceProvider.API.updateAuthData(deleted, systemId, authData);
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<AuthenticationData>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<AuthenticationData>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<EventLogPairView> UpdateEventLogToServer(EventLogPairView eventLog, bool shouldDelete = false)
        {
            try
            {
                UpdateServiceProvider();
                // Same convention as UpdateAuthDataToServer: the delete flag leads, and false
                // means update.
                Task<NCheckResponse<EventLogPairView>> res = serviceProvider.API.updateEventlog(shouldDelete, eventLog);
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<EventLogPairView>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<EventLogPairView>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<List<SyncEventlogResponseView>> UpdateEventLogsToServer(List<SyncEventlogView> eventLogs)
        {
            try
            {
                UpdateServiceProvider();
                // Uploads the whole list in one request, and the server returns a list of per-log
                // response views. On failure the caller gets no per-entry results, only the
                // status.
                Task<NCheckResponse<List<SyncEventlogResponseView>>> res = serviceProvider.API.updateEventlogs(eventLogs);
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<List<SyncEventlogResponseView>>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<List<SyncEventlogResponseView>>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<object> UpdateUnidentifiedEventlog(SyncUnIdentifiedEventlogView unidentifiedData)
        {
            try
            {
                UpdateServiceProvider();
                Task<NCheckResponse<object>> res = serviceProvider.API.updateUnidentifiedEventlog(unidentifiedData);
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<object>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<object>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<PingView> Ping(int pendingEventCount)
        {
            try
            {
                UpdateServiceProvider();
                // Sends the pending event count and receives device updates through
                // getDeviceUpdates; a failure here is reported like any other call.
                Task<NCheckResponse<PingView>> res = serviceProvider.API.getDeviceUpdates(pendingEventCount);
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<PingView>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<PingView>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<List<RestrictedLocation>> GetLocationRestrictions()
        {
            try
            {
                UpdateServiceProvider();
                // Returns the restricted locations configured for this device, or a failure status
                // with no list.
                Task<NCheckResponse<List<RestrictedLocation>>> res = serviceProvider.API.getDeviceRestrictedLocations();
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<List<RestrictedLocation>>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<List<RestrictedLocation>>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<List<ServiceSetting>> GetSettings()
        {
            try
            {
                UpdateServiceProvider();
                // Fetches the device's service settings. These come from the server and are
                // separate from the locally stored registration settings that
                // UpdateServiceProvider reads.
                Task<NCheckResponse<List<ServiceSetting>>> res = serviceProvider.API.getDeviceSettings();
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<List<ServiceSetting>>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<List<ServiceSetting>>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<SyncUpdatedEventlogsView> GetPersonEventlogUpdates(DateTime updatedAfter)
        {
            try
            {
                UpdateServiceProvider();
                // Returns one aggregated view of changed event logs. GetPersonEventlogViewUpdates
                // below returns the changes as a plain list instead.
                Task<NCheckResponse<SyncUpdatedEventlogsView>> res = serviceProvider.API.getPersonEventlogUpdates(updatedAfter);
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<SyncUpdatedEventlogsView>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<SyncUpdatedEventlogsView>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<List<SyncEventlogView>> GetPersonEventlogViewUpdates(DateTime updatedAfter)
        {
            try
            {
                UpdateServiceProvider();
                Task<NCheckResponse<List<SyncEventlogView>>> res = serviceProvider.API.getPersonEventlogViewUpdates(updatedAfter);
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<List<SyncEventlogView>>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<List<SyncEventlogView>>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<List<Pass>> GetPassUpdates(DateTime updatedAfter)
        {
            try
            {
                UpdateServiceProvider();
                // Returns the passes changed after updatedAfter.
                Task<NCheckResponse<List<Pass>>> res = serviceProvider.API.getPassUpdates(updatedAfter);
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<List<Pass>>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<List<Pass>>();
        }

        /// <summary>
        /// An explicit interface implementation, so it is reachable only through INCheckService. It
        /// does not call UpdateServiceProvider. The null-conditional chain yields null when no
        /// provider, token store or token exists yet.
        /// </summary>
        string INCheckService.GetAccessToken()
        {
            return serviceProvider?.TokenStore?.GetToken()?.access_token;
        }

        /// <summary>
        /// Dispatches a raw request to a caller-given path. Only the exact, case-sensitive strings
        /// POST and GET are recognized, and only POST sends requestBody. Any other method value
        /// skips both branches and returns the empty SOCKET_TIMEOUT response without logging
        /// anything.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<object> ExecuteAPI(string path, string method, string requestBody, bool authorize)
        {
            try
            {
                UpdateServiceProvider();
                if ("POST".Equals(method))
                {
                    var res = serviceProvider.API.executeAPI(path, requestBody);
                    res.Wait();
                    return res.Result;
                }
                else if ("GET".Equals(method))
                {
                    var res = serviceProvider.API.executeGetAPI(path);
                    res.Wait();
                    return res.Result;
                }
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<object>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<object>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<EventReport> guardRecordEventlog(long? event_id, long? error_event_id, long? person_id, EventType event_type)
        {
            try
            {
                UpdateServiceProvider();
                // The nullable ids and the event type are forwarded unchanged; which ids must be
                // present is decided by the API.
                Task<NCheckResponse<EventReport>> res = serviceProvider.API.guardRecordEventlog(event_id, error_event_id, person_id, event_type);
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<EventReport>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<EventReport>();
        }

        public NCheckResponse<List<Person>> IdentifyByIdIdData(EventIdData idIdData)
        {
            logger.Error("Not implemented: IdentifyByIdIdData");
            return new NCheckResponse<List<Person>>() { ReturnValue = null, StatusCode = NCheckResponseStatus.ERROR, StatusDescription = "Not implemented." };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<Device> UnregisterDevice()
        {
            try
            {
                UpdateServiceProvider();
                // Only the server-side registration changes. The local provider and its
                // credentials stay in place, so later calls on this instance still use them.
                Task<NCheckResponse<Device>> res = serviceProvider.API.unRegisterUserDevice();
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<Device>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<Device>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<PageData<EventLogView>> GetDevicePersonEvents(long personId, DateTime from, DateTime to, int pageNumber, int pageSize)
        {
            try
            {
                UpdateServiceProvider();
                // The sort is fixed as descending on eventTime, so the first page holds the most
                // recent events in the from–to range.
                Task<NCheckResponse<PageData<EventLogView>>> res = serviceProvider.API.getEventViewUser(personId, from, to, pageNumber, pageSize, "DESC", "eventTime");
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<PageData<EventLogView>>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<PageData<EventLogView>>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<DeviceReportSummary> GetWorkedHourSummary(int timezone = 0)
        {
            try
            {
                UpdateServiceProvider();
                // The default timezone of 0 is sent as is when the caller gives none.
                Task<NCheckResponse<DeviceReportSummary>> res = serviceProvider.API.getWorkedHourSummary(timezone);
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<DeviceReportSummary>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<DeviceReportSummary>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<PageData<ReportView>> GetPersonalWorkedHourReport(DateTime from, DateTime to, string group_type, int group_type_multiply, long shift_id, int pageNumber, int pageSize)
        {
            try
            {
                UpdateServiceProvider();
                // All reporting parameters, including the grouping options and shift id, are
                // forwarded unchanged; the page is chosen by pageNumber and pageSize.
                Task<NCheckResponse<PageData<ReportView>>> res = serviceProvider.API.getWorkedHourReport(from, to, group_type, group_type_multiply, shift_id, pageNumber, pageSize);
                res.Wait();
                return res.Result;
            }
            catch (AggregateException e)
            {
                return HandleAggregateExceptionResponse<PageData<ReportView>>(e);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return GetEmptyResponse<PageData<ReportView>>();
        }
    }

}
