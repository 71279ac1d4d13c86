/*
 * Lets a guard resolve biometric events held in the local database. The guard can reassign an
 * identified event log to a person, demote it to an unidentified log, or turn an unidentified log
 * into a registered event for a person. Methods that touch the database each open their own
 * LocalDbContext from the current client info and settings and dispose it before returning.
 * Results and failures are reported through an NCheckResponse status code and description. The
 * remaining operations only return an error or a not-allowed status with no return value.
 */
using Microsoft.EntityFrameworkCore;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Reports;
using NCheck.Core.Service;
using NCheckDatabase.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using static Neurotec.Licensing.NLicense;

namespace NCheckDatabase
{
    public partial class NCheckStandaloneService : NCheckStandaloneAdminService, INCheckStanaloneService, INCheckService
    {
        #region Service

        /// <summary>
        /// Handles a guard decision on one event. At least one of event_id and error_event_id must
        /// be given, and person_id, if present, must exist. An identified log with a person is
        /// reassigned to that person. An identified log without a person is soft-deleted and
        /// recreated as an unidentified log. An unidentified log with a person goes through
        /// RegisterEvent. If both ids are supplied, both are loaded and validated, but only the
        /// identified log is acted on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<EventReport> guardRecordEventlog(long? event_id, long? error_event_id, long? person_id, EventType event_type)
        {
            // Any exception from the queries, SaveChanges, HandleUnregisterEventLog or
            // RegisterEvent is caught below and returned as SYSTEM_ERROR instead of propagating.
            try
            {
                using (var dbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings), clientInfo.Application))
                {
                    // Lookup failures are collected rather than returned at the first one, so a
                    // caller with two bad ids sees both messages in one response.
                    List<string> errors = new List<string>();
                    EventLog eventLog = null;
                    UnIdentifiedEventLog unidentifiedEventlog = null;
                    Person person = null;

                    if (event_id == null && error_event_id == null)
                    {
                        errors.Add("eventlog and errorEventlog both are not allowed");
                    }
                    else
                    {
                        if (event_id != null)
                        {
                            // EventLogData and its ComplianceValues are loaded eagerly because the
                            // demotion path copies them into the new unidentified record.
                            eventLog = dbContext.EventLogs
                                .Include("EventLogData")
                                .Include("EventLogData.ComplianceValues")
                                .FirstOrDefault(x => x.EventLogID == event_id);
                            if (eventLog == null)
                            {
                                errors.Add("eventlog not found");
                            }
                        }
                        if (error_event_id != null)
                        {
                            // Peripheral is included because the registration path reads
                            // PeripheralType from it and passes the peripheral on.
                            unidentifiedEventlog = dbContext.UnidentifiedEventLogs
                                .Include("UnIdentifiedIdData")
                                .Include("UnIdentifiedIdData.Peripheral")
                                .Include("UnIdentifiedIdData.ComplianceValues")
                                .FirstOrDefault(x => x.UnIdentifiedEventLogID == error_event_id);
                            if (unidentifiedEventlog == null)
                            {
                                errors.Add("errorEventlog not found");
                            }
                        }
                    }

                    // The person lookup runs only when the event ids were valid. A null person_id
                    // is not an error; it selects the demote or error path further down.
                    if (errors.Count == 0 && person_id != null)
                    {
                        person = dbContext.People.FirstOrDefault(x => x.PersonID == person_id);
                        if (person == null)
                        {
                            errors.Add("person is not valid");
                        }
                    }

                    // The collected messages are joined with commas. For example, an unknown
                    // event_id and an unknown error_event_id give "eventlog not
                    // found,errorEventlog not found".
                    if (errors.Count > 0)
                    {
                        return new NCheckResponse<EventReport>()
                        {
                            StatusCode = NCheckResponseStatus.ERROR,
                            ReturnValue = null,
                            StatusDescription = string.Join(",", errors.ToArray())
                        };
                    }

                    if (eventLog != null)
                    {
                        // Reassignment changes the person and event type in place, stamps local
                        // time as ModifiedAt, and marks the row as synced before saving.
                        if (person != null)
                        {
                            eventLog.Person = person;
                            eventLog.EventType = event_type;
                            eventLog.ModifiedAt = DateTime.Now;
                            eventLog.SyncStatus = SyncStatus.SUCCESS;
                            dbContext.SaveChanges();

                            return new NCheckResponse<EventReport>()
                            {
                                StatusCode = NCheckResponseStatus.SUCCESS,
                                ReturnValue = new EventReport
                                {
                                    EventLog = eventLog,
                                    ErrorEventId = null,
                                }
                            };
                        }
                        else
                        {
                            // The original log is soft-deleted rather than removed. The note is
                            // appended directly to any existing description with no separator.
                            eventLog.IsDeleted = true;
                            eventLog.Description = (eventLog.Description ?? string.Empty) + "Guard moved this to unidentified";
                            eventLog.ModifiedAt = DateTime.Now;
                            eventLog.SyncStatus = SyncStatus.SUCCESS;
                            // The deletion is saved first. The unidentified record is then built
                            // from the already loaded EventLogData.
                            dbContext.SaveChanges();

                            (UnidentifiedEventLogView, long?) returnvalue = (null, null);
                            //create unidentified log for same data
                            if ((eventLog.EventLogData != null) && (eventLog.EventLogData.Count > 0))
                            {
                                // The first data entry's peripheral is used for the whole
                                // unidentified log, even when later entries came from other
                                // peripherals.
                                var previousLog = eventLog.EventLogData[0];
                                var peripheral = previousLog.Peripheral;
                                // Gives each copied entry a 1-based reference in enumeration
                                // order. Three EventLogData entries become references 1, 2 and 3
                                // as ToList runs the Select.
                                var idDataRef = 0;
                                var data = new RegisterEventData
                                {
                                    Time = eventLog.EventTimeLocal,
                                    TimeZone = (int)eventLog.EventTimeZone,
                                    RegisterEventIdData = eventLog.EventLogData
                                        .Select(e => new EventIdData
                                        {
                                            TemplateData = e.TemplateData,
                                            PeripheralType = e.PeripheralType,
                                            Peripheral = e.Peripheral,
                                            RawData = e.RawData,
                                            EventIdReference = ++idDataRef,
                                            ComplianceValues = e.ComplianceValues,
                                        })
                                        .ToList()
                                };

                                // Person is always null here, because this branch only runs
                                // without a person. If the log had no data, returnvalue stays
                                // (null, null) and the success response carries no view and no id.
                                returnvalue = HandleUnregisterEventLog(dbContext, data, ErrorEventType.UNIDENTIFIED, peripheral, person);
                            }

                            return new NCheckResponse<EventReport>
                            {
                                StatusCode = NCheckResponseStatus.SUCCESS,
                                StatusDescription = "Success",
                                ReturnValue = new EventReport
                                {
                                    UnidentifiedEventLogView = returnvalue.Item1,
                                    ErrorEventId = returnvalue.Item2
                                }
                            };
                        }
                    }
                    else if (unidentifiedEventlog != null)
                    {
                        if (person != null)
                        {
                            // Only the first data entry that has compliance values is examined.
                            // The list holds the types whose Value is below Threshold. For
                            // example, {Value 0.4, Threshold 0.5} and {Value 0.9, Threshold 0.5}
                            // yield only the first entry's type. The list stays null when no entry
                            // has compliance values.
                            List<ComplianceValueType> noncompliance = null;
                            if (unidentifiedEventlog.UnIdentifiedIdData != null && unidentifiedEventlog.UnIdentifiedIdData.Count > 0)
                            {
                                if (unidentifiedEventlog.UnIdentifiedIdData.Any(x => x.ComplianceValues != null && x.ComplianceValues.Count > 0))
                                {
                                    noncompliance = unidentifiedEventlog.UnIdentifiedIdData
                                        .FirstOrDefault(x => x.ComplianceValues != null && x.ComplianceValues.Count > 0)
                                        .ComplianceValues
                                        .Where(x => x.Value < x.Threshold).Select(x => x.Type)
                                        .ToList();
                                }
                            }

                            // A registration request is rebuilt from the unidentified log's server
                            // time, time zone and id data. A missing peripheral becomes
                            // PeripheralType.UNKNOWN. Person is non-null on this path, so PersonID
                            // is always the chosen person's id and the -1 fallback does not apply.
                            RegisterEventData eventData = new RegisterEventData()
                            {
                                Time = unidentifiedEventlog.ServerTime,
                                TimeZone = unidentifiedEventlog.TimeZone,
                                RegisterEventIdData = unidentifiedEventlog.UnIdentifiedIdData?.Select(data => new EventIdData
                                {
                                    TemplateData = data.TemplateData,
                                    PeripheralType = data.Peripheral?.PeripheralType ?? PeripheralType.UNKNOWN,
                                    Peripheral = data.Peripheral,
                                    RawData = data.RawData,
                                    ComplianceValues = data.ComplianceValues
                                })
                                .ToList(),

                                EventType = event_type,

                                NonCompliance = noncompliance,
                                PersonID = person?.PersonID ?? -1,
                            };
                            // RegisterEvent's response is returned unchanged. The unidentified log
                            // itself is not modified or saved here.
                            var resonse = RegisterEvent(eventData);
                            return resonse;
                        }
                        else
                        {
                            // An unidentified log without a person has no action and is answered
                            // with an ERROR status.
                            return new NCheckResponse<EventReport>()
                            {
                                ReturnValue = null,
                                StatusCode = NCheckResponseStatus.ERROR,
                                StatusDescription = "Not implemented."
                            };
                        }
                    }
                }

                return new NCheckResponse<EventReport>()
                {
                    ReturnValue = null,
                    StatusCode = NCheckResponseStatus.UNKNOWN_ERROR,
                    StatusDescription = "Unknown error"
                };
            }
            catch (Exception ex)
            {
                // The exception is logged and only its message reaches the caller.
                log.Error(ex);
                return new NCheckResponse<EventReport>()
                {
                    ReturnValue = null,
                    StatusCode = NCheckResponseStatus.SYSTEM_ERROR,
                    StatusDescription = ex.Message
                };
            }
        }

        /// <summary>
        /// Matches one piece of id data against stored people through
        /// GetPeopleFromToImageEventIdData. A null or empty result gives NO_MATCH_FOUND, exactly
        /// one person gives SUCCESS, and two or more give MULTIPLE_MATCHING. The matched list,
        /// possibly null, is always returned as ReturnValue. Unlike guardRecordEventlog, this
        /// method has no catch, so exceptions reach the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<List<Person>> IdentifyByIdIdData(EventIdData idIdData)
        {
            using (var dbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings), clientInfo.Application))
            {
                List<Person> matchedPersons = GetPeopleFromToImageEventIdData(idIdData, dbContext);
                // These defaults stand unless at least one person matched.
                NCheckResponseStatus statusCode = NCheckResponseStatus.NO_MATCH_FOUND;
                string statusDescription = "Match not found.";
                if (matchedPersons != null && matchedPersons.Count > 0)
                {
                    statusCode = matchedPersons.Count == 1 ? NCheckResponseStatus.SUCCESS : NCheckResponseStatus.MULTIPLE_MATCHING;
                    statusDescription = matchedPersons.Count == 1 ? "Matching user found" : "Multiple matching found";
                }
                return new NCheckResponse<List<Person>>()
                {
                    ReturnValue = matchedPersons,
                    StatusCode = statusCode,
                    StatusDescription = statusDescription
                };
            }
        }

        /// <summary>
        /// Writes an error log entry and returns an ERROR response with a null device; no device
        /// state is read or changed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<Device> UnregisterDevice()
        {
            log.Error("Not implemented: unRegisterDevice");
            return new NCheckResponse<Device>()
            {
                ReturnValue = null,
                StatusCode = NCheckResponseStatus.ERROR,
                StatusDescription = "Not implemented."
            };
        }

        /// <summary>
        /// Ignores the modality, image and template, logs an error and returns ERROR with the
        /// default AuthenticationError.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<AuthenticationError> SelfEnroll(PeripheralType modality, byte[] image, byte[] template)
        {
            log.Error("Not implemented: selfEnroll");
            return new NCheckResponse<AuthenticationError>()
            {
                ReturnValue = default(AuthenticationError),
                StatusCode = NCheckResponseStatus.ERROR,
                StatusDescription = "Not implemented."
            };
        }

        /// <summary>
        /// Ignores the person, date range and paging arguments, logs an error and returns ERROR
        /// with no page.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<PageData<EventLogView>> GetDevicePersonEvents(long personId, DateTime from, DateTime to, int pageNumber, int pageSize)
        {
            log.Error("Not implemented: findDevicePersonEvents");
            return new NCheckResponse<PageData<EventLogView>>()
            {
                ReturnValue = null,
                StatusCode = NCheckResponseStatus.ERROR,
                StatusDescription = "Not implemented."
            };
        }

        /// <summary>
        /// Ignores all report arguments, logs an error and returns ERROR with no page.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<PageData<ReportView>> GetPersonalWorkedHourReport(DateTime from, DateTime to, string group_type, int group_type_multiply, long shift_id, int pageNumber, int pageSize)
        {
            log.Error("Not implemented: GetPersonalWorkedHourReport");
            return new NCheckResponse<PageData<ReportView>>()
            {
                ReturnValue = null,
                StatusCode = NCheckResponseStatus.ERROR,
                StatusDescription = "Not implemented."
            };
        }

        /// <summary>
        /// Rejects every license update with NOT_ALLOWED_IN_STANDALONE and a null value, without
        /// writing a log entry and without reading licenseView.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<LicenseView> UpdateLicense(LicenseView licenseView)
        {
            return new NCheckResponse<LicenseView>
            {
                ReturnValue = null,
                StatusCode = NCheckResponseStatus.NOT_ALLOWED_IN_STANDALONE,
                StatusDescription = "License generation is not allowed"
            };
        }
        #endregion
    }
}
