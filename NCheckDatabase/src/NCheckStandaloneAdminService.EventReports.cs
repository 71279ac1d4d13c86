/*
 * Gathers up to 50 of the newest event reports at or before a cutoff time from the local database,
 * for the admin service. The public method picks category readers by filter and merges their
 * lists. The two readers shown each open their own LocalDbContext and load up to 50 non-deleted
 * logs of one error type. They attach the stored image bytes and wrap each report with its raw
 * local time for sorting. A reader that throws logs the error and hands back the items built so
 * far, so only a failure outside the readers yields an ERROR response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheckDatabase.Utils;

namespace NCheckDatabase
{
    public partial class NCheckStandaloneAdminService : INCheckAdminService
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NCheckResponse<List<EventReportWrapper>> GetEventReportsBefore(DateTime beforeTime, EventReportFilterType filterType)
        {
            _logger.Info("Getting Event Reports");
            try
            {
                List<EventReportWrapper> eventReports = new List<EventReportWrapper>();                
                // Any calls all four readers, so the merged list can exceed 50 before the final
                // cut. A filter value that matches none of these branches leaves the list empty
                // and still returns SUCCESS.
                if (filterType==EventReportFilterType.Any)
                {
                    _logger.Info("Getting All Event Reports");
                    eventReports.AddRange(GetWhiteListEventReports(beforeTime));
                    eventReports.AddRange(GetBlackListEventReports(beforeTime));
                    eventReports.AddRange(GetSuspiciousEventReports(beforeTime));                    
                    eventReports.AddRange(GetMultiMatchEventReports(beforeTime));
                    
                }
                else if (filterType == EventReportFilterType.WhiteList)
                {
                    eventReports.AddRange(GetWhiteListEventReports(beforeTime));
                }
                else if (filterType == EventReportFilterType.BlackList)
                {
                    eventReports.AddRange(GetBlackListEventReports(beforeTime));
                }
                else if (filterType == EventReportFilterType.Unidentified)
                {
                    eventReports.AddRange(GetSuspiciousEventReports(beforeTime));
                }
                else if (filterType == EventReportFilterType.CloseMatch)
                {
                    eventReports.AddRange(GetMultiMatchEventReports(beforeTime));
                }
                // The readers' lists are joined category by category, so this sort restores
                // newest-first order across categories. Take then applies to the merged result: 50
                // multi-match plus 50 unidentified items become the 50 newest of the 100.
                eventReports = eventReports.OrderByDescending(e => e.EventTime).Take(50).ToList();
                return new NCheckResponse<List<EventReportWrapper>>()
                {
                    StatusCode = NCheckResponseStatus.SUCCESS,
                    ReturnValue = eventReports,
                    StatusDescription = "Event logs data successfully retrieved."
                };
            }
            catch (Exception exception)
            {
                // ReturnValue is null here, unlike the success path, so callers must check
                // StatusCode before using the list.
                _logger.Error(exception);
                return new NCheckResponse<List<EventReportWrapper>>()
                {
                    StatusCode = NCheckResponseStatus.ERROR,
                    ReturnValue = null,
                    StatusDescription = "Failed to retrive event logs"
                };
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<EventReportWrapper> GetMultiMatchEventReports(DateTime beforeTime)
        {
            _logger.Info("Getting Multi Match Event Reports");
            List<EventReportWrapper> eventReports = new List<EventReportWrapper>();
            try
            {
                // The context is created and disposed inside each reader, so the Any filter opens
                // a separate context per category against the current database path.
                using (LocalDbContext localDbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application, null))
                {
                    // Person and each close match's Person are loaded with the logs, so the
                    // scoring below reads them without further queries. The query keeps
                    // multiple-matching logs not flagged deleted, sorts them newest first and
                    // keeps 50.
                    List<UnIdentifiedEventLog> unidentifiedEventLogs = localDbContext.UnidentifiedEventLogs.Include(nameof(Person))
                        .Include(p => p.CloseMatchData).ThenInclude(cm => cm.Person)
                        .Where(x => x.ErrorEventType == ErrorEventType.MULTIPLE_MATCHING && x.IsDeleted != true && x.timeLocal <= beforeTime)
                        .OrderByDescending(s => s.timeLocal).Take(50).ToList();
                    foreach (var item in unidentifiedEventLogs)
                    {
                        // This is one extra query per log, and only the first stored row is used.
                        // A log without a row gets a null image.
                        UnIdentifiedIdData idData = localDbContext.UnIdentifiedIdData.FirstOrDefault(x => x.UnIdentifiedEventLogID == item.UnIdentifiedEventLogID);
                        byte[] imageData = null;
                        if (idData != null)
                        {
                            imageData = idData.RawData;
                        }
                        // Only close matches scoring 48 or more are counted. For example, scores
                        // 30, 52 and 60 keep 52 and 60, giving a count of 2 and a maximum of 60.
                        List<CloseMatch> closeMatchData = item.CloseMatchData.Where(c => c.Score >= 48).ToList();                        
                        // DefaultIfEmpty stops Max from throwing when no candidate passes the
                        // threshold; the maximum score is then 0.
                        int maxFinalScore = closeMatchData.Select(c => c.Score).DefaultIfEmpty().Max();
                        // On a tie this takes the first candidate at the top score, in the order
                        // CloseMatchData holds them. With no candidates, the score is 0, nothing
                        // matches, and person is null.
                        Person person = closeMatchData.Where(x => x.Score == maxFinalScore).FirstOrDefault()?.Person;
                        // The view's EventTime takes timeLocal converted to UTC but labelled Local
                        // kind, while the wrapper below keeps the unconverted timeLocal.
                        EventReport eventReport = new EventReport()
                        {
                            ErrorEventId = item.UnIdentifiedEventLogID,
                            EventImage = imageData,
                            UnidentifiedEventLogView = new UnidentifiedEventLogView()
                            {
                                ErrorEventType = ErrorEventType.MULTIPLE_MATCHING,
                                EventTime = DateTime.SpecifyKind(item.timeLocal.ToUniversalTime(), DateTimeKind.Local),
                                EventTimezone = item.TimeZone,
                                CloseMatchingConut = closeMatchData.Count,
                                MaximumScore = maxFinalScore,
                                Person = person
                            }
                        };
                        // The wrapper's EventTime is the raw timeLocal, and GetEventReportsBefore
                        // sorts and cuts on it.
                        eventReports.Add(new EventReportWrapper()
                        {
                            EventReport = eventReport,
                            EventTime = item.timeLocal
                        });
                    }
                    return eventReports;
                }
            }
            catch (Exception exception)
            {
                // The list may already hold some reports, and they are returned. The outer call
                // then reports SUCCESS with fewer items rather than an error.
                _logger.Error(exception);
                return eventReports;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<EventReportWrapper> GetSuspiciousEventReports(DateTime beforeTime)
        {
            _logger.Info("Getting Unidentified Event Reports");
            List<EventReportWrapper> eventReports = new List<EventReportWrapper>();
            try
            {
                using (LocalDbContext localDbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application, null))
                {
                    // This is the same query as the multi-match reader but for UNIDENTIFIED logs
                    // and without loading close matches, since none are reported for this type.
                    List<UnIdentifiedEventLog> unidentifiedEventLogs = localDbContext.UnidentifiedEventLogs.Include(nameof(Person))
                        .Where(x => x.ErrorEventType == ErrorEventType.UNIDENTIFIED && x.IsDeleted != true && x.timeLocal <= beforeTime)
                        .OrderByDescending(s => s.timeLocal).Take(50).ToList();
                    foreach (var item in unidentifiedEventLogs)
                    {
                        UnIdentifiedIdData idData = localDbContext.UnIdentifiedIdData.FirstOrDefault(x => x.UnIdentifiedEventLogID == item.UnIdentifiedEventLogID);
                        byte[] imageData = null;
                        if (idData != null)
                        {
                            imageData = idData.RawData;
                        }
                        // The close-match count, maximum score and person are not set here, so the
                        // view keeps their default values for unidentified events.
                        EventReport eventReport = new EventReport()
                        {
                            ErrorEventId = item.UnIdentifiedEventLogID,
                            EventImage = imageData,
                            UnidentifiedEventLogView = new UnidentifiedEventLogView()
                            {
                                ErrorEventType = ErrorEventType.UNIDENTIFIED,
                                EventTime = DateTime.SpecifyKind(item.timeLocal.ToUniversalTime(), DateTimeKind.Local),
                                EventTimezone = item.TimeZone,
                            }
                        };
                        eventReports.Add(new EventReportWrapper()
                        {
                            EventReport = eventReport,
                            EventTime = item.timeLocal
                        });
                    }
                    return eventReports;
                }
            }
            catch (Exception exception)
            {
                // As in the multi-match reader, a failure returns whatever reports were built
                // before the exception, so the whole request still succeeds.
                _logger.Error(exception);
                return eventReports;
            }
        }
    }
}
