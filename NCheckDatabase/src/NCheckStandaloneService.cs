/*
 * Serves a standalone device's local database: it reads the registered device, returns person
 * thumbnails, passes device registration to UpdateDevice, and records unidentified biometric
 * events with their sensor data and close matches. GetDevice and GetUserThumbnail each open their
 * own LocalDbContext on the path DbHelper derives from the client info and settings. The
 * constructor resolves these dependencies from the Prism container and must run before any method
 * uses them. The event handler saves the event log first, so that its generated id can be attached
 * to the close-match rows that follow.
 */
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Security.Policy;
using NCheck.Core;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheckDatabase.Utils;
using Prism.Ioc;

namespace NCheckDatabase
{
    public partial class NCheckStandaloneService : NCheckStandaloneAdminService, INCheckStanaloneService
    {
        /// <summary>
        /// Resolved once in the constructor; together with settings it selects the database file
        /// that each query opens.
        /// </summary>
        private readonly ClientInfo clientInfo;
        private readonly Settings settings;
        /// <summary>
        /// Stays null when the named registration cannot be resolved in the constructor.
        /// </summary>
        private readonly IBiometricMatchingService bioMatchingService;

        #region private variable

        private static readonly ILogger log = LoggerManager.GetLogger(typeof(NCheckStandaloneService));
        #endregion

        public NCheckResponse<Device> GetDevice()
        {
            var context = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings), clientInfo.Application);
            // Takes the first device row, with its default configuration and peripherals loaded,
            // as the registered device.
            var device = context.Devices.Include(x => x.DefaultConfiguration).Include(x => x.Peripherals).FirstOrDefault();
            // A missing configuration is filled from the registration settings on the returned
            // object only; no save follows, so the database row is unchanged.
            if (device != null && device.DefaultConfiguration == null)
            {
                device.DefaultConfiguration = settings.RegistrationInfo.DeviceInfo.DefaultConfiguration;
            }
            // A null device gives DEVICE_NOT_REGISTERED in both the code and the description, with
            // a null value.
            return new NCheckResponse<Device>()
            {
                ReturnValue = device,
                StatusCode = device == null ? NCheckResponseStatus.DEVICE_NOT_REGISTERED : NCheckResponseStatus.SUCCESS,
                StatusDescription = device == null ? NCheckResponseStatus.DEVICE_NOT_REGISTERED.ToString() : NCheckResponseStatus.SUCCESS.ToString()
            };
        }

        /// <summary>
        /// Returns success with empty strings and touches no database.
        /// </summary>
        public NCheckResponse<string> Resource()
        {
            return new NCheckResponse<string>()
            {
                ReturnValue = "",
                StatusCode = NCheckResponseStatus.SUCCESS,
                StatusDescription = ""
            };
        }

        /// <summary>
        /// Registration goes entirely through UpdateDevice, which produces the DeviceView response.
        /// </summary>
        public NCheckResponse<DeviceView> RegisterDevice(Device device)
        {
            return UpdateDevice(device);
        }

        public NCheckStandaloneService() : base()
        {
            IContainerProvider container = ContainerLocator.Container;
            clientInfo = container.Resolve<ClientInfo>();
            settings = container.Resolve<INCheckSettings>().Settings;

            // Resolution by the name BiometricMatchingService is guarded so that a missing
            // registration only logs an error instead of failing construction.
            try
            {
                bioMatchingService = ContainerLocator.Container.Resolve<IBiometricMatchingService>("BiometricMatchingService");
            }
            catch (Exception)
            {
                log.Error("Biometric matching service not resolved");
            }

            initializeDatabase();
        }

        private void initializeDatabase()
        {
        }

        public NCheckResponse<byte[]> GetUserThumbnail(string systemId)
        {
            var context = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings), clientInfo.Application);
            // Looks up the person by SystemId; if several rows share the id, the first one
            // returned is used.
            var user = context.People.FirstOrDefault(x => x.SystemId == systemId);
            // An unknown id yields USER_NOT_AVAILABLE, while a known person without a thumbnail
            // still yields SUCCESS with a null value.
            if (user != null)
            {
                return new NCheckResponse<byte[]>()
                {
                    ReturnValue = user.thumbnail,
                    StatusCode = NCheckResponseStatus.SUCCESS,
                    StatusDescription = NCheckResponseStatus.SUCCESS.ToString()
                };
            }
            else
            {
                return new NCheckResponse<byte[]>()
                {
                    ReturnValue = null,
                    StatusCode = NCheckResponseStatus.USER_NOT_AVAILABLE,
                    StatusDescription = "User not found"
                };
            }
        }

        /// <summary>
        /// Stores one unidentified event with its biometric id data and close matches on the given
        /// context, then returns a view of it and its database id.
        /// </summary>
        private (UnidentifiedEventLogView log, long? id) HandleUnregisterEventLog(LocalDbContext context, RegisterEventData data, ErrorEventType errorEventType, Peripheral peripheral, Person person)
        {
            var cus = context.Customers.FirstOrDefault();
            // At least one customer row and one device row must exist, because both are
            // dereferenced when the log entity is built.
            var ent1 = context.Devices.FirstOrDefault();
            // Subtracting Ticks modulo TicksPerSecond (10,000,000) drops sub-second precision, so
            // 12:00:05.750 becomes 12:00:05.000. ServerTime is that truncated time converted to
            // UTC but labelled with Local kind. TimeZone is the current UTC offset in seconds, so
            // UTC+05:30 gives 19800.
            var unidentifiedEventLog = context.Add(new UnIdentifiedEventLog()
            {
                CustomerID = context.Customers.FirstOrDefault().CustomerID,
                DeviceID = ent1.DeviceID,
                PersonID = person?.PersonID,
                UserGroupID = settings.RegistrationInfo.DeviceInfo.UserGroupID,
                ErrorEventType = errorEventType,
                timeLocal = data.Time.AddTicks(-data.Time.Ticks % TimeSpan.TicksPerSecond),
                ServerTime = DateTime.SpecifyKind(data.Time.AddTicks(-data.Time.Ticks % TimeSpan.TicksPerSecond).ToUniversalTime(), DateTimeKind.Local),
                TimeZone = (int)TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalSeconds,
                latitude = data.Lat.ToString(),
                longitude = data.Lon.ToString(),
                address = data.Address,
                SyncStatus = SyncStatus.PENDING,
                IsDeleted = false
            });
            if (data.RegisterEventIdData != null)
            {
                foreach (EventIdData eventIdData in data.RegisterEventIdData)
                {

                    // Only face, iris and finger entries are kept. Each must also match a locally
                    // registered peripheral by code; all other entries are dropped without notice.
                    if (eventIdData.Peripheral.PeripheralType == PeripheralType.FACE || eventIdData.Peripheral.PeripheralType == PeripheralType.IRIS || eventIdData.Peripheral.PeripheralType == PeripheralType.FINGER)
                    {
                        var registeredSensor = context.Peripherals.Where(x => x.PeripheralCode == eventIdData.Peripheral.PeripheralCode)
                            .FirstOrDefault();
                        if (registeredSensor != null)
                        {
                            // Links to the log through the entity rather than an id, because the
                            // log has no id until SaveChanges runs.
                            context.UnIdentifiedIdData.Add(new UnIdentifiedIdData
                            {
                                PeripheralID = registeredSensor.PeripheralID,
                                RawData = eventIdData.RawData,
                                TemplateData = eventIdData.TemplateData,
                                UnIdentifiedEventLog = unidentifiedEventLog.Entity,
                                IdDataSubType = registeredSensor.PeripheralType,
                                ComplianceValues = eventIdData.ComplianceValues
                            });
                        }
                    }
                }
            }
            // One save writes the log and its id rows together and assigns the generated log id
            // that the close-match rows below need.
            context.SaveChanges();
            // Failures while recording close matches are logged and swallowed, so the already
            // saved event log is still returned.
            try
            {
                // Close matches are recorded only for these three error types.
                if (errorEventType == ErrorEventType.SPOOF_DETECTED ||
                    errorEventType == ErrorEventType.UNIDENTIFIED ||
                    errorEventType == ErrorEventType.MULTIPLE_MATCHING
                    )
                {
                    if (data.MatchingDetails != null)
                    {
                        foreach (MatchingDetails closeMatch in data.MatchingDetails)
                        {
                            // A positive CloseMatchDataId copies the stored close match's person,
                            // score, threshold and image onto a new row for this log. First throws
                            // when that id does not exist; the catch absorbs this, and the
                            // remaining matches are skipped.
                            if (closeMatch.CloseMatchDataId > 0)
                            {
                                var d = context.CloseMatches.First(x => x.CloseMatchID == closeMatch.CloseMatchDataId);
                                var cm = new CloseMatch
                                {
                                    PersonId = d.PersonId,
                                    UnIdentifiedEventLogID = unidentifiedEventLog.Entity.UnIdentifiedEventLogID,
                                    Score = d.Score,
                                    Threshold = d.Threshold,
                                    MatchingImage = d.MatchingImage,
                                    CreatedAt = DateTime.Now,
                                    ModifiedAt = DateTime.Now
                                };
                                context.CloseMatches.Add(cm);
                                // Each row is saved as soon as it is added, so matches handled
                                // before a later failure stay stored.
                                context.SaveChanges();
                            }
                            else
                            {
                                // Otherwise the details supply the person, score and threshold.
                                // The image comes from the referenced authentication data when
                                // that row exists and stays null when it does not.
                                byte[] matchimg = null;
                                //Getting Authntication data for match image
                                var dsa = context.AuthenticationData.FirstOrDefault(x => x.AuthenticationDataID == closeMatch.AuthentionDataId);
                                if (dsa != null)
                                {
                                    matchimg = dsa.Image;
                                }
                                var cm = new CloseMatch
                                {
                                    PersonId = closeMatch.PersonID,
                                    UnIdentifiedEventLogID = unidentifiedEventLog.Entity.UnIdentifiedEventLogID,
                                    Score = closeMatch.Score,
                                    Threshold = closeMatch.Threshold,
                                    MatchingImage = matchimg,
                                    CreatedAt = DateTime.Now,
                                    ModifiedAt = DateTime.Now
                                };
                                context.CloseMatches.Add(cm);
                                context.SaveChanges();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            var unidentifiedEventLogView = new UnidentifiedEventLogView();
            // Converts the truncated local time to UTC and labels it Local, the same convention
            // ServerTime uses.
            unidentifiedEventLogView.EventTime = DateTime.SpecifyKind(unidentifiedEventLog.Entity.timeLocal.ToUniversalTime(), DateTimeKind.Local);
            unidentifiedEventLogView.EventTimezone = unidentifiedEventLog.Entity.TimeZone;
            unidentifiedEventLogView.ErrorEventType = unidentifiedEventLog.Entity.ErrorEventType;
            unidentifiedEventLogView.CloseMatches = unidentifiedEventLog.Entity.CloseMatchData;
            unidentifiedEventLogView.Person = person;

            // The id is returned with the view so the caller can refer to the stored log.
            return (unidentifiedEventLogView, unidentifiedEventLog.Entity.UnIdentifiedEventLogID);
        }
    }
}
