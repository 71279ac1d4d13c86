/*
 * Records an event in the local database and returns it in an EventReport. RecordEventObsolete
 * builds an EventLog from the request, the chosen shift and the settings, then saves it to get its
 * key. It then attaches identification data and, for attendance events, close-match rows that use
 * that key. Every save runs in turn on the caller's LocalDbContext, so the event log is stored
 * before the close-match work begins, and failures in that last stage are only logged.
 */
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Service;
using Newtonsoft.Json;
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json.Linq;

namespace NCheckDatabase
{
    public partial class NCheckStandaloneService : NCheckStandaloneAdminService, INCheckStanaloneService, INCheckService
    {
        /// <summary>
        /// Callers must pass a peripheral with a Device and a person, because both are used without
        /// null checks; registerEventData.RegisterEventIdData must also be non-null for the loop
        /// below.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private EventReport RecordEventObsolete(LocalDbContext localDbContext, RegisterEventData registerEventData,
            EventType eventType, Peripheral peripheral, Person person, Shift shift, DateTime deviceTime,
            string jobCode = null, EventOrigin eventOrigin = EventOrigin.app, EventLog pendingOutOut = null)
        {
            // With no shift given, the default shift from settings supplies the span, work hours
            // and overtime values below.
            Shift shiftToRecord = shift == null ? settings.DefaultShift : shift;
            // TaskID stays null whenever the default shift stands in, so only a shift passed by
            // the caller links the event to a task.
            long? taskID = shift == null ? null : (long?)shiftToRecord.TaskID as long?;
            // Overtime start is the device time plus the shift's OTStart offset in seconds, so
            // OTStart 3600 on a device time of 08:00 gives 09:00; a null OTStart leaves it null.
            var OTEnd = shiftToRecord.OTStart == null ? (DateTime?)null : deviceTime.AddSeconds((long)shiftToRecord.OTStart);
            // Event times drop their sub-second ticks, so 10:15:30.750 becomes 10:15:30;
            // EventTimeZone is the machine's current UTC offset in seconds (UTC+2 gives 7200), and
            // ShiftSpanSeconds is end minus start, e.g. 61200 - 28800 = 32400.
            var eventLog = localDbContext.EventLogs.Add(new EventLog
            {
                DeviceID = peripheral.Device.DeviceID,
                PersonID = person.PersonID,
                EventType = eventType,
                EventTimeLocal = registerEventData.Time.AddTicks(-registerEventData.Time.Ticks % TimeSpan.TicksPerSecond),
                EventTimeZone = (int)TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalSeconds,
                Longitude = registerEventData.Lon,
                Latitude = registerEventData.Lat,
                Address = registerEventData.Address,
                IsDeleted = false,
                CreatedAt = DateTime.UtcNow,
                ModifiedAt = DateTime.UtcNow,
                JobCode = jobCode,
                TaskID = taskID,
                ShiftSpanSeconds = shiftToRecord.EndTimeSeconds - shiftToRecord.StartTimeSeconds,
                WorkHours = shiftToRecord.WorkHours,
                IsLimitOT = shiftToRecord.RestrictOT,
                MaxOT = shiftToRecord.MaxOT,
                IsOtEnabled = settings.RegistrationInfo.OTEnabled,
                EventOrigin = eventOrigin,
                EventTime = DateTime.SpecifyKind(registerEventData.Time.AddTicks(-registerEventData.Time.Ticks % TimeSpan.TicksPerSecond).ToUniversalTime(), DateTimeKind.Local),
                OtStart = OTEnd,
                OtSpanSeconds = shiftToRecord.MaxOT,
                ShiftStart = deviceTime.AddSeconds(shiftToRecord.StartTimeSeconds),
                SyncStatus = SyncStatus.New
            });

            _logger.Info("NCheckStandaloneService: recording event...");
            // This save must come before the loop, because the identification rows need the key
            // assigned to the new event log.
            localDbContext.SaveChanges();
            _logger.Info("NCheckStandaloneService: event recorded");
            // Only facial, fingerprint and iris entries are kept, each linked to the local
            // peripheral with the same PeripheralCode; entries with no matching local code are
            // skipped.
            foreach (var ad in registerEventData.RegisterEventIdData)
            {
                if (ad.Peripheral.PeripheralType == PeripheralType.Facial ||
                    ad.Peripheral.PeripheralType == PeripheralType.Fingerprint ||
                    ad.Peripheral.PeripheralType == PeripheralType.Iris)
                {
                    var p = localDbContext.Peripherals.FirstOrDefault(x => x.PeripheralCode == ad.Peripheral.PeripheralCode);
                    if (p != null)
                    {
                        localDbContext.EventIdData.Add(new EventIdData
                        {
                            PeripheralID = p.PeripheralID,
                            RawData = ad.RawData,
                            TemplateData = ad.TemplateData,
                            EventLogID = eventLog.Entity.EventLogID
                        });
                    }

                }
            }
            // Stores all identification rows in one batch.
            localDbContext.SaveChanges();

            WorkHourSummary aggregatedEvent = null;

            long attendanceEventId = eventLog.Entity.EventLogID;
            // Reloads the saved event with its Task navigation for the returned report; First
            // finds the row saved above.
            EventLog attendanceEvent =
                localDbContext.EventLogs.Include("Task").Where(x => x.EventLogID == attendanceEventId).First();


            //save close match eevnts
            try
            {
                // Close matches are recorded only for attendance in and out events.
                if (eventType == EventType.AttendanceIn || eventType == EventType.AttendanceOut)
                {
                    if (registerEventData.MatchingDetails != null)
                    {
                        foreach (var closeMatch in registerEventData.MatchingDetails)
                        {
                            // A positive CloseMatchDataId copies an existing close-match row onto
                            // this event; First throws if that row is missing, which ends the loop
                            // through the catch below.
                            if (closeMatch.CloseMatchDataId > 0)
                            {
                                var tempCMatch = localDbContext.CloseMatches.Where(x => x.CloseMatchID == closeMatch.CloseMatchDataId).First();
                                var newCMatch = new CloseMatch()
                                {
                                    PersonId = tempCMatch.PersonId,
                                    EventLogID = attendanceEventId,
                                    Score = tempCMatch.Score,
                                    Threshold = tempCMatch.Threshold,
                                    MatchingImage = tempCMatch.MatchingImage,
                                    CreatedAt = DateTime.Now,
                                    ModifiedAt = DateTime.Now
                                };
                                localDbContext.CloseMatches.Add(newCMatch);
                                // Each close match is saved on its own, so rows written before an
                                // exception stay stored.
                                localDbContext.SaveChanges();

                            }
                            else
                            {
                                // Otherwise the row comes from the matching detail itself, with
                                // the image taken from the referenced authentication data, or left
                                // null when none is found.
                                byte[] tempCMatchImage = null;
                                var closeMatchImgData = localDbContext.AuthenticationData.Where(x => x.AuthenticationDataID == closeMatch.AuthentionDataId).FirstOrDefault();
                                if (closeMatchImgData != null)
                                {
                                    tempCMatchImage = closeMatchImgData.Image;
                                }
                                var newCMatch = new CloseMatch()
                                {
                                    PersonId = closeMatch.PersonID,
                                    EventLogID = attendanceEventId,
                                    Score = closeMatch.Score,
                                    Threshold = closeMatch.Threshold,
                                    MatchingImage = tempCMatchImage,
                                    CreatedAt = DateTime.Now,
                                    ModifiedAt = DateTime.Now
                                };
                                localDbContext.CloseMatches.Add(newCMatch);
                                localDbContext.SaveChanges();
                            }
                        }

                    }
                }
            }
            catch(Exception ex)
            {
                // Errors are logged and not rethrown, so the saved event is still returned.
                _logger.Error(ex);
            }



           
            // The report carries null for WorkHourSummary, UserImage and ErrorEventId.
            return new EventReport()
            {
                EventLog = attendanceEvent,
                WorkHourSummary = aggregatedEvent,
                UserImage = null,
                ErrorEventId =null
            };

        }
    }

}
