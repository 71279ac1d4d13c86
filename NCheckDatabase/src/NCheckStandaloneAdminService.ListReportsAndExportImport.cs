/*
 * Reads recent blacklist and whitelist events with their stored images, deletes unidentified image
 * records, and backs up, exports and imports data for the admin service. Each database method
 * opens its own LocalDbContext on the path from DbHelper.GetCurrentDbPath(_clientInfo, _Settings),
 * so no context or tracked entity is shared between calls. The backup, export and import entry
 * points chain helper methods that each return a bool, and they turn those results into an
 * NCheckResponse. Most methods catch their own exceptions and log them through _logger, returning
 * an empty list, false or an ERROR response instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using BCrypt.Net;
using System.IO;
using Neurotec.Biometrics;
using System.Text;
using CsvHelper.Configuration;
using System.Collections;
using CsvHelper;
using NCheck.Core.Service;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheckDatabase.Utils;

namespace NCheckDatabase
{
    public partial class NCheckStandaloneAdminService : INCheckAdminService
    {
        /// <summary>
        /// Returns up to 50 non-deleted BLACKLIST unidentified events at or before beforeTime,
        /// newest first, and skips events whose Person is deleted. Because the filter is inclusive
        /// (&lt;=), passing the oldest returned time back as beforeTime returns that event again.
        /// </summary>
        List<EventReportWrapper> GetBlackListEventReports(DateTime beforeTime)
        {
            _logger.Info("Getting Black List Event Reports");

            // Created before the try so the catch can return whatever was gathered before a
            // failure, which may be an empty or partial list.
            var eventReports = new List<EventReportWrapper>();
            try
            {
                using (LocalDbContext dbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application))
                {
                    var _unIdentifiedEventLog = new List<UnIdentifiedEventLog>();
                    // Include("Person") loads the linked person in the same query, so item.Person
                    // is filled when it is copied into the view below.
                    _unIdentifiedEventLog = dbContext.UnidentifiedEventLogs
                        .Include("Person")
                        .Where(x => x.ErrorEventType == ErrorEventType.BLACKLIST
                                    && !x.IsDeleted
                                    && x.timeLocal <= beforeTime
                                    && !x.Person.IsDeleted
                        )
                        .OrderByDescending(x => x.timeLocal)
                        .Take(50)
                        .ToList();

                    foreach (var item in _unIdentifiedEventLog)
                    {

                        // Runs one query per event for its image; only the first matching record
                        // is used, and an event with no record keeps a null EventImage.
                        var _unIdentifiedIdData = dbContext.UnIdentifiedIdData.Where
                                    (x => x.UnIdentifiedEventLogID == item.UnIdentifiedEventLogID)
                            .FirstOrDefault();
                        byte[] image = null;
                        if (_unIdentifiedIdData != null)
                        {
                            image = _unIdentifiedIdData.RawData;

                        }

                        EventReport eventReport = new EventReport()
                        {
                            ErrorEventId = item.UnIdentifiedEventLogID,
                            EventImage = image,
                            UnidentifiedEventLogView = new UnidentifiedEventLogView()
                            {
                                ErrorEventType = ErrorEventType.BLACKLIST,
                                EventTime = DateTime.SpecifyKind(item.timeLocal.ToUniversalTime(), DateTimeKind.Local),
                                EventTimezone = item.TimeZone,
                                Person = item.Person
                            },
                        };
                        // The wrapper keeps the unconverted timeLocal, unlike the converted
                        // EventTime in the view.
                        eventReports.Add(new EventReportWrapper() { EventReport = eventReport, EventTime = item.timeLocal });
                    };

                    return eventReports;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return eventReports;
            }
        }

        /// <summary>
        /// Same paging as the blacklist query, but over EventLogs: up to 50 non-deleted events at
        /// or before beforeTime, newest first, whose Person is not deleted.
        /// </summary>
        List<EventReportWrapper> GetWhiteListEventReports(DateTime beforeTime)
        {
            _logger.Info("Getting White List Event Reports");

            var eventReports = new List<EventReportWrapper>();
            try
            {
                using (LocalDbContext dbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application))
                {
                    var _readyEventLog = new List<EventLog>();
                    _readyEventLog = dbContext.EventLogs
                        .Include("Person")
                        .Where(x => x.EventTimeLocal <= beforeTime
                                    && !x.IsDeleted
                                    && !x.Person.IsDeleted
                        )
                        .OrderByDescending(x => x.EventTimeLocal)
                        .Take(50)
                        .ToList();
                    foreach (var item in _readyEventLog)
                    {

                        // Image data is looked up per event by EventLogID; a missing record leaves
                        // EventImage null.
                        var _eventIdData = dbContext.EventIdData.Where
                                    (x => x.EventLogID == item.EventLogID)
                            .FirstOrDefault();
                        byte[] image = null;
                        if (_eventIdData != null)
                        {
                            image = _eventIdData.RawData;
                        }

                        // The whole EventLog entity, with its included Person, is placed in the
                        // report, and WorkHourSummary is explicitly left null.
                        EventReport eventReport = new EventReport()
                        {
                            EventLog = item,
                            EventImage = image,
                            WorkHourSummary = null
                        };
                        eventReports.Add(new EventReportWrapper() { EventReport = eventReport, EventTime = item.EventTimeLocal });
                    }
                    return eventReports;

                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return eventReports;
            }
        }

        /// <summary>
        /// Deletes the stored record whose UnidentifiedIdDataID matches the argument; no other
        /// field of the argument is read.
        /// </summary>
        public NCheckResponse<UnIdentifiedIdData> RemoveUnidentifiedIdData(UnIdentifiedIdData data)
        {
            try
            {
                using (LocalDbContext dbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application))
                {
                    var foundData = dbContext.UnIdentifiedIdData
                        .Where(x => x.UnidentifiedIdDataID == data.UnidentifiedIdDataID)
                        .FirstOrDefault();
                    // A missing record is not an error: nothing is deleted, and the response below
                    // still reports SUCCESS with a null ReturnValue.
                    if (foundData != null)
                    {
                        dbContext.UnIdentifiedIdData.Remove(foundData);
                        dbContext.SaveChanges();
                    }


                    return new NCheckResponse<UnIdentifiedIdData>()
                    {
                        StatusCode = NCheckResponseStatus.SUCCESS,
                        ReturnValue = foundData,
                        StatusDescription = "Un identified data successfully removed."
                    };
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return new NCheckResponse<UnIdentifiedIdData>()
                {
                    StatusCode = NCheckResponseStatus.ERROR,
                    ReturnValue = null,
                    StatusDescription = "Failed to remove un identified data"
                };

            }
        }

        /// <summary>
        /// Runs four backup steps in a fixed order (people, authentication data, event logs,
        /// settings) into the same folder. A failed step is logged and does not stop the steps
        /// after it.
        /// </summary>
        public NCheckResponse<bool> BackUpDataBase(string path)
        {
            try
            {
                List<string> failedData = new List<string>();
                if (SyncPerson(path) == false)
                {
                    _logger.Error("Error while backing up person");
                    failedData.Add("People");
                }

                if (BackupAuthenticationData(path) == false)
                {
                    _logger.Error("Error while backing up authentication data");
                    failedData.Add("Biometric data");
                }

                if (BackupEventLogs(path) == false)
                {
                    _logger.Error("Error while backing up event logs");
                    failedData.Add("Eventlogs");
                }

                if (ExportSettings(path) == false)
                {
                    _logger.Error("Error while backing up settings");
                    failedData.Add("Settings");
                }

                // ReturnValue is true whenever this point is reached, so StatusCode tells success.
                // For example, if only the settings step fails, StatusCode is ERROR and the
                // description reads "Failed backing up Settings".
                return new NCheckResponse<bool>()
                {
                    StatusCode = failedData.Count == 0 ? NCheckResponseStatus.SUCCESS : NCheckResponseStatus.ERROR,
                    ReturnValue = true,
                    StatusDescription = failedData.Count == 0 ? "Database backed up successfully." : "Failed backing up " + string.Join(",", failedData),
                };
            }
            catch (Exception ex)
            {
                return new NCheckResponse<bool>()
                {
                    StatusCode = NCheckResponseStatus.ERROR,
                    ReturnValue = false,
                    StatusDescription = "Error occurred while backing up database."
                };
            }
        }

        /// <summary>
        /// Writes every ServiceSettings row as a JSON array to settings.json in the given folder,
        /// replacing any existing file.
        /// </summary>
        private bool ExportSettings(string path)
        {
            try
            {
                using (LocalDbContext dbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application))
                {
                    var settings = dbContext.ServiceSettings.ToArray();
                    // An empty settings table writes no file and still counts as success.
                    if (settings.Length > 0)
                    {
                        var jsonData = JsonConvert.SerializeObject(settings);
                        File.WriteAllText(Path.Combine(path, "settings.json"), jsonData);
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Runs only the selected exports in the order person, authentication, event logs, and
        /// returns at the first one that fails. Files written by earlier steps are left in place.
        /// </summary>
        public NCheckResponse<bool> ExportData(string path, bool shouldExportPerson, bool shouldExportAuthentication, bool shouldExportEventLogs)
        {
            if (shouldExportPerson == true && BackupPersonData(path) == false)
                return new NCheckResponse<bool>()
                {
                    StatusCode = NCheckResponseStatus.ERROR,
                    ReturnValue = false,
                    StatusDescription = "Error occurred while exporting person"
                };

            if (shouldExportAuthentication == true && BackupAuthenticationData(path) == false)
                return new NCheckResponse<bool>()
                {
                    StatusCode = NCheckResponseStatus.ERROR,
                    ReturnValue = false,
                    StatusDescription = "Error occurred while exporting authentication data"
                };

            // Calls the one-argument ExportData overload, not this method, for the event log
            // export.
            if (shouldExportEventLogs == true && ExportData(path) == false)
                return new NCheckResponse<bool>()
                {
                    StatusCode = NCheckResponseStatus.ERROR,
                    ReturnValue = false,
                    StatusDescription = "Error occurred while exporting eventlogs"
                };

            return new NCheckResponse<bool>()
            {
                StatusCode = NCheckResponseStatus.SUCCESS,
                ReturnValue = true,
                StatusDescription = "Data exported successfully."
            };

        }

        /// <summary>
        /// Imports people through ExecuteCSVCommand and then event logs through ImportEventlogs. A
        /// failure in the first step is logged and the second step is still tried.
        /// shouldImportAuthentication is not read.
        /// </summary>
        public NCheckResponse<bool> ImportData(string path, bool shouldImportPerson, bool shouldImportAuthentication, bool shouldImportEventLogs)
        {
            try
            {
                var imported = true;
                try
                {
                    if (shouldImportPerson == true && ExecuteCSVCommand(path) == false)
                    {
                        _logger.Error("Error occurred while importing persons");
                        imported = false;
                    }

                    if (shouldImportEventLogs == true && ImportEventlogs(path) == false)
                    {
                        _logger.Error("Error occurred while importing eventlogs");
                        imported = false;
                    }
                }
                catch (Exception ex)
                {
                    // An exception in either import step ends here without logging and without
                    // running the remaining step.
                    return new NCheckResponse<bool>()
                    {
                        StatusCode = NCheckResponseStatus.ERROR,
                        ReturnValue = false,
                        StatusDescription = "Error occured while importing."
                    };
                }

                // ReturnValue is false in every outcome of this method, so only StatusCode and
                // StatusDescription show whether the import worked.
                return new NCheckResponse<bool>()
                {
                    StatusCode = imported ? NCheckResponseStatus.SUCCESS : NCheckResponseStatus.ERROR,
                    ReturnValue = false,
                    StatusDescription = imported ? "Data imported successfully." : "Error occured while importing."
                };
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return new NCheckResponse<bool>()
                {
                    StatusCode = NCheckResponseStatus.ERROR,
                    ReturnValue = false,
                    StatusDescription = "Error occured while restoring."
                };

            }
        }

        /// <summary>
        /// Reads EventLogData.csv from the folder and passes each record to SaveOE on one shared
        /// context. A missing file returns true with nothing imported.
        /// </summary>
        private bool ImportEventlogs(string path)
        {
            var result = true;

            try
            {
                using (LocalDbContext dbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(_clientInfo, _Settings), _clientInfo.Application))
                {
                    // Loads every event log with its person before any CSV record is read; the
                    // list is used only as a non-null check before the import.
                    var eventlog = dbContext.EventLogs
                           .Include("Person")
                           .ToList();
                    if (eventlog != null)
                    {
                        IList<EventLogPairView> eventlogPairViews = new List<EventLogPairView>();
                        if (File.Exists(Path.Combine(path, "EventLogData.csv")))
                        {

                            // The file is read as UTF-8, and the EventLogMap class map controls
                            // how CSV columns bind to EventLogPairView.
                            using (StreamReader reader = new StreamReader(Path.Combine(path, "EventLogData.csv"), Encoding.UTF8))
                            using (CsvReader csvReader = new CsvReader(reader))
                            {
                                csvReader.Configuration.RegisterClassMap<EventLogMap>();
                                // GetRecords reads lazily, so ToList must run inside the using
                                // blocks; enumerating it after the reader is disposed would fail.
                                eventlogPairViews = csvReader.GetRecords<EventLogPairView>().ToList();
                            }

                            if (eventlogPairViews != null)
                            {

                                foreach (var el in eventlogPairViews)
                                {
                                    // Records are saved one at a time in file order. If one
                                    // throws, the catch below returns false, and no later record
                                    // is processed.
                                    SaveOE(dbContext, el);
                                }

                            }
                            else
                                return false;
                        }

                    }
                    else
                        return false;


                }

            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                // Any exception, including a malformed CSV row or a failing SaveOE, is logged and
                // reported to the caller only as false.
                result = false;
            }

            return result;
        }
    }
}
