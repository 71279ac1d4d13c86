/*
 * Records an attendance event for a person in the local database and builds the report returned to
 * the caller. RecordEvent adds an EventLog row from the registration data and the shift, falling
 * back to the default shift when none is given. It saves that row to get its generated ID, then
 * links the previous event, stores biometric ID data and, for check-in and check-out, copies
 * close-match records under the new event. GetWorkHourSummary, called from RecordEvent, fills
 * today's, this week's and this month's productive work totals when a client setting allows it.
 * The SaveChanges calls run in sequence because later steps need the IDs that earlier saves
 * assign.
 */
using BCrypt.Net;
using CsvHelper;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Win32;
using Newtonsoft.Json;
using NCheck.Core;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Reports;
using NCheck.Core.Service;
using NCheck.Core.Util;
using Neurotec.Biometrics;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace NCheckDatabase
{
    public partial class NCheckStandaloneService : NCheckStandaloneAdminService, INCheckStanaloneService, INCheckService
    {
        // The method that records the event
        [MethodImpl(MethodImplOptions.NoInlining)]
        private EventReport RecordEvent(LocalDbContext _localDbContext, RegisterEventData registerEventData, EventType eventType, Peripheral peripheral, Person person, Shift currentShift, DateTime shiftStart, string jobCode = null, EventOrigin eventOrigin = EventOrigin.ADMIN, EventLog previousEventLog = null)
        {
            log.Info("Start Recording Event");
            // A null currentShift falls back to settings.DefaultShift for the shift figures, but
            // taskId is only taken from a shift that was actually passed in, so the default shift
            // never supplies a TaskID.
            var activeShift = currentShift ?? settings.DefaultShift;
            long? taskId = null;
            if (currentShift != null)
            {
                taskId = activeShift.TaskID;
            }
            DateTime? otStartDate = null;
            // OTStart counts seconds from the moment of recording, not from the shift start; for
            // example, an OTStart of 3600 stores an OtStart one hour after now.
            if (activeShift.OTStart != null)
            {
                otStartDate = DateTime.Now.AddSeconds(activeShift.OTStart.Value);
            }
            log.Info("Recording Event");
            // Both event times drop the sub-second part by subtracting Ticks % TicksPerSecond, so
            // 10:15:30.750 becomes 10:15:30. EventTimeZone is the current UTC offset in seconds,
            // so UTC+2 gives 7200. A TaskID of zero or less is stored as null. ShiftStart adds
            // StartTimeSeconds to the passed date, so midnight plus 28800 gives 08:00.
            // NonCompliance ORs the flags together: a null or empty list gives NONE.
            EntityEntry<EventLog> eventLog = _localDbContext.EventLogs.Add(new EventLog
            {
                DeviceID = peripheral.Device.DeviceID,
                PersonID = person.PersonID,
                EventType = eventType,
                EventTimeLocal = registerEventData.Time.AddTicks(-registerEventData.Time.Ticks % TimeSpan.TicksPerSecond),//round seconds
                EventTimeZone = (long)TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalSeconds,
                Longitude = registerEventData.Lon,
                Latitude = registerEventData.Lat,
                Description = registerEventData.Bypass,
                Address = registerEventData.Address,
                IsDeleted = false,
                CreatedAt = DateTime.UtcNow,
                ModifiedAt = DateTime.UtcNow,
                JobCode = jobCode,
                TaskID = (taskId != null && taskId <= 0) ? null : taskId,
                ShiftSpanSeconds = activeShift.EndTimeSeconds - activeShift.StartTimeSeconds,
                WorkHours = activeShift.WorkHours,
                IsLimitOT = activeShift.RestrictOT,
                MaxOT = activeShift.MaxOT,
                IsOtEnabled = settings.RegistrationInfo.OTEnabled,
                EventOrigin = eventOrigin,
                EventTime = DateTime.SpecifyKind(registerEventData.Time.AddTicks(-registerEventData.Time.Ticks % TimeSpan.TicksPerSecond).ToUniversalTime(), DateTimeKind.Local),
                OtStart = otStartDate,
                OtSpanSeconds = activeShift.MaxOT,
                FaceMaskConfidence = registerEventData.FaceMaskConfidence,
                ShiftStart = shiftStart.AddSeconds(activeShift.StartTimeSeconds),
                SyncStatus = SyncStatus.PENDING,
                PreviousEventID =  previousEventLog == null ? (long?) null : previousEventLog.EventLogID,
                NonCompliance = (registerEventData.NonCompliance ?? new List<ComplianceValueType>()).Aggregate(ComplianceValueType.NONE, (current, value) => current | value)
            });
            log.Info("NCheckStandaloneService: Saving event log");
            // This first save is needed to get the generated EventLogID. The previous-event link,
            // the EventIdData rows, the reload and the close-match copies below all rely on it.
            _localDbContext.SaveChanges();
            log.Info("NCheckStandaloneService: Saved event log");
            if (previousEventLog != null)
            {
                // NextEventID is only written by the next SaveChanges if previousEventLog is
                // tracked by _localDbContext.
                previousEventLog.NextEventID = eventLog.Entity.EventLogID;
            }
            foreach (EventIdData identifyInfo in registerEventData.RegisterEventIdData)
            {
                // Only finger, face and iris entries are stored; other peripheral types are
                // skipped.
                if (identifyInfo.Peripheral.PeripheralType == PeripheralType.FINGER ||
                    identifyInfo.Peripheral.PeripheralType == PeripheralType.FACE ||
                    identifyInfo.Peripheral.PeripheralType == PeripheralType.IRIS)
                {
                    // The peripheral is looked up again by its code in the local database. If no
                    // row matches, that entry's data is dropped without any log.
                    Peripheral pharealityperipheral = _localDbContext.Peripherals.Where(x => x.PeripheralCode == identifyInfo.Peripheral.PeripheralCode).FirstOrDefault();
                    if (pharealityperipheral != null)
                    {
                        _localDbContext.EventIdData.Add(new EventIdData()
                        {
                            PeripheralID = pharealityperipheral.PeripheralID,
                            RawData = identifyInfo.RawData,
                            TemplateData = identifyInfo.TemplateData,
                            EventLogID = eventLog.Entity.EventLogID,
                            PeripheralType = identifyInfo.PeripheralType,
                            ComplianceValues = identifyInfo.ComplianceValues
                        });
                    }
                }
            }
            log.Info("NCheckStandaloneService: Saving id data");
            _localDbContext.SaveChanges();
            log.Info("NCheckStandaloneService: Saved id data");
            // The summary is computed after both saves have run.
            WorkHourSummary workHourSummary = GetWorkHourSummary(person);
            long attendanceEventId = eventLog.Entity.EventLogID;
            // The event is reloaded with its Task navigation included, so the returned EventLog
            // carries the related task.
            EventLog attendanceEvent = _localDbContext.EventLogs.Include("Task").Where(x => x.EventLogID == attendanceEventId).First();
            log.Info("Finished recording event");
            // Only the close-match copying is inside this try. A failure there is logged and the
            // event is still returned; the earlier saves stay committed.
            try
            {
                if (eventType == EventType.CHECKIN || eventType == EventType.CHECKOUT)
                {
                    if (registerEventData.MatchingDetails != null)
                    {
                        foreach (var closeMatch in registerEventData.MatchingDetails)
                        {
                            // A positive CloseMatchDataId means an existing CloseMatch row is
                            // copied under the new event. First throws if that row is missing,
                            // which ends the loop at the catch. Copies saved before that point
                            // remain, because each one is saved on its own.
                            if (closeMatch.CloseMatchDataId > 0)
                            {
                                var closeMatchDB = _localDbContext.CloseMatches.Where(x => x.CloseMatchID == closeMatch.CloseMatchDataId).First();
                                var closeMatchDataToSend = new CloseMatch()
                                {
                                    PersonId = closeMatchDB.PersonId,
                                    EventLogID = attendanceEventId,
                                    Score = closeMatchDB.Score,
                                    Threshold = closeMatchDB.Threshold,
                                    MatchingImage = closeMatchDB.MatchingImage,
                                    CreatedAt = DateTime.Now,
                                    ModifiedAt = DateTime.Now
                                };
                                _localDbContext.CloseMatches.Add(closeMatchDataToSend);
                                _localDbContext.SaveChanges();
                            }
                            else
                            {
                                byte[] matchedImage = null;
                                // Otherwise the score and person come from the matching detail
                                // itself, and the image from AuthenticationData. If no row
                                // matches, MatchingImage stays null.
                                var image = _localDbContext.AuthenticationData.Where(x => x.AuthenticationDataID == closeMatch.AuthentionDataId).FirstOrDefault();
                                if (image != null)
                                {
                                    matchedImage = image.Image;
                                }
                                var closeMatchDataToSend = new CloseMatch()
                                {
                                    PersonId = closeMatch.PersonID,
                                    EventLogID = attendanceEventId,
                                    Score = closeMatch.Score,
                                    Threshold = closeMatch.Threshold,
                                    MatchingImage = matchedImage,
                                    CreatedAt = DateTime.Now,
                                    ModifiedAt = DateTime.Now
                                };
                                _localDbContext.CloseMatches.Add(closeMatchDataToSend);
                                _localDbContext.SaveChanges();
                            }


                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }


            // EventImage is the RawData of the first RegisterEventIdData entry, even when that
            // entry was skipped above. An empty list fails here, outside the try.
            return new EventReport()
            {
                EventLog = attendanceEvent,
                WorkHourSummary = workHourSummary,
                UserImage = null,
                EventImage = registerEventData.RegisterEventIdData[0].RawData,
                ErrorEventId = null,
            };
        }

        // The method that calculates the work hours
        [MethodImpl(MethodImplOptions.NoInlining)]
        private WorkHourSummary GetWorkHourSummary(Person person)
        {
            // The setting defaults to true. When it is false, the method returns null and runs no
            // report queries.
            var showWorkHourSummaryDashboard = DeviceSettingsUtils.GetValueAndCovertFor<bool>(ServiceSettingKey.SHOW_WORK_HOURS_CLIENT, true);
            WorkHourSummary summary = null;
            if (showWorkHourSummaryDashboard)
            {
                log.Info("Calculating work hours");
                summary = new WorkHourSummary();
                var workHourReportDataToday = GetWorkHourReportData(person, DateTime.Now.Date, DateTime.Now.Date);
                if (workHourReportDataToday != null && workHourReportDataToday.StatusCode == NCheckResponseStatus.SUCCESS && workHourReportDataToday.ReturnValue != null && workHourReportDataToday.ReturnValue.Count > 0)
                {
                    // Each period takes ProductiveWorkHours from only the first returned row. The
                    // field stays unset when the call fails or returns no rows.
                    summary.WorkedSecondsOfTheDay = workHourReportDataToday.ReturnValue[0].ProductiveWorkHours;
                }

                var weekStart = 1; //Mon by default
                DateTime weekDate = DateTime.Now.Date;
                // This finds the most recent Monday, with Sunday as 0. From Tuesday to Saturday
                // the first branch steps back DayOfWeek minus 1 days, so Thursday (4) goes back 3
                // days. On Sunday (0) the second branch gives (0 - 1 + 7) % 7 = 6 days back. On
                // Monday it gives 0, so the range starts today.
                if (weekStart < (int)DateTime.Now.DayOfWeek)
                {
                    weekDate = DateTime.Now.Date.AddDays(weekStart - (int)DateTime.Now.DayOfWeek);
                }
                else
                {
                    weekDate = DateTime.Now.Date.AddDays(-(((int)DateTime.Now.DayOfWeek - weekStart + 7) % 7));
                }
                // The week range ends at tomorrow's date. The day and month ranges end on their
                // own last date.
                var workHourReportDataThisWeek = GetWorkHourReportData(person, weekDate, DateTime.Now.Date.AddDays(1));
                if (workHourReportDataThisWeek != null && workHourReportDataThisWeek.StatusCode == NCheckResponseStatus.SUCCESS && workHourReportDataThisWeek.ReturnValue != null && workHourReportDataThisWeek.ReturnValue.Count > 0)
                {
                    summary.WorkedSecondsOfTheWeek = workHourReportDataThisWeek.ReturnValue[0].ProductiveWorkHours;
                }

                // The month runs from the 1st to the day before the next month's 1st, so a 30-day
                // month ends on the 30th.
                DateTime monthStartDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                DateTime monthEndDate = monthStartDate.AddMonths(1).AddDays(-1);
                var workHourReportData = GetWorkHourReportData(person, monthStartDate, monthEndDate);
                if (workHourReportData != null && workHourReportData.StatusCode == NCheckResponseStatus.SUCCESS && workHourReportData.ReturnValue != null && workHourReportData.ReturnValue.Count > 0)
                {
                    summary.WorkedSecondsOfTheMonth = workHourReportData.ReturnValue[0].ProductiveWorkHours;
                }
            }
            return summary;
        }

    }
}
