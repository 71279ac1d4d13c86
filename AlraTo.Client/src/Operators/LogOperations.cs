/*
 * Reads and deletes a device's service log entries through the shared DeviceLockingConnection, and
 * turns each LogEntryData packet into a Log. Every public method first calls CheckConnection, then
 * calls the connection's Client with the connection's LockUID, and hands any exception to the
 * connection's HandleException. Multi-page reads ask for page 1, 2, 3 and so on, and stop when the
 * response says HasMore is false or the response or its items are null. For a single entry or a
 * delete, the methods turn a 404 from the HTTP or USB path into a DeviceInvalidOperationException
 * that names the missing id or range.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using AlraTo.Client.Entities;
using AlraTo.Client.Packets;
using AlraTo.Client.Exceptions;
using AlraTo.Client.Enums;
using System.ServiceModel;

namespace AlraTo.Client.Operators
{
    internal class LogOperations : OperationsBase
    {
        /// <summary>
        /// Stores the connection in the base-class field that every method uses for both the Client
        /// proxy and the LockUID. All the calls below depend on this field being set here.
        /// </summary>
        public LogOperations(DeviceLockingConnection emaLockingConnection)
        {
            _umxLockingConnection = emaLockingConnection;
        }

        /// <summary>
        /// Sends a single vacuum request for the service log of this lock. It returns nothing, and
        /// a failure goes only to HandleException.
        /// </summary>
        public void VacuumServiceLog()
        {
            try
            {
                CheckConnection();
                _umxLockingConnection.Client.VacuumServiceLog(_umxLockingConnection.LockUID);
            }
            catch (Exception exception)
            {
                _umxLockingConnection.HandleException(exception);
            }
        }

        /// <summary>
        /// Reads the whole log one server page at a time, in the service's default order and page
        /// size, and adds each converted entry to one list. With three pages whose HasMore values
        /// are true, true, false, it requests pages 1, 2 and 3 and then stops.
        /// </summary>
        public List<Log> GetAllLogs()
        {
            List<Log> logs = new List<Log>();
            try
            {
                CheckConnection();

                bool isRunning = true;
                int page = 1;
                while(isRunning)
                {                
                    CommonCollectionResponseData<LogEntryData> logEntries = _umxLockingConnection.Client.GetLogsByPage(_umxLockingConnection.LockUID, page);
                    // A null response, or a null Items array, ends the loop at once. Without this
                    // check the loop would never end if the service returned no items while
                    // HasMore stayed true.
                    if (logEntries != null && logEntries.Items != null)
                    {
                        foreach (LogEntryData logEntry in logEntries.Items)
                        {
                            logs.Add(ConvertLogEntry(logEntry));
                        }
                        isRunning = logEntries.HasMore;
                        page++;
                    }
                    else
                    {
                        isRunning = false;
                    }
                }
            }
            catch (Exception exception)
            {
                // If HandleException returns instead of throwing, the caller still gets the
                // entries gathered from the pages read before the failure.
                _umxLockingConnection.HandleException(exception);
            }
            return logs;
        }

        /// <summary>
        /// Fetches exactly one page and does no paging loop, so HasMore is ignored. The page size
        /// and the sort order (descending by default) are passed through to the service unchanged.
        /// </summary>
        public List<Log> GetLogsByPage(int page, int pageSize = 50, string order = "desc")
        {
            List<Log> logs = new List<Log>();
            try
            {
                CheckConnection();
                
                CommonCollectionResponseData<LogEntryData> logEntries = _umxLockingConnection.Client.GetLogsByPage(_umxLockingConnection.LockUID, page, pageSize, order);
                if (logEntries != null && logEntries.Items != null)
                {
                    foreach (LogEntryData logEntry in logEntries.Items)
                    {
                        logs.Add(ConvertLogEntry(logEntry));
                    }
                }
            }
            catch (Exception exception)
            {
                _umxLockingConnection.HandleException(exception);
            }
            return logs;
        }

        /// <summary>
        /// Returns the log entry with the given id. It returns null only when a failure is passed
        /// to HandleException and that call returns.
        /// </summary>
        public Log GetLog(int logUID)
        {
            Log log = null;
            try
            {
                CheckConnection();

                // The id goes to the service as a string. The returned entry's ID is then compared
                // with the requested id, to find out whether the service really returned that
                // entry.
                LogEntryData logEntry = _umxLockingConnection.Client.GetLogByID(_umxLockingConnection.LockUID, logUID.ToString());
                // This throw happens inside the try, so the general catch below receives it and
                // passes it to HandleException. It is not thrown straight to the caller.
                if (logUID != logEntry.ID) throw new DeviceInvalidOperationException("Log entry with id " + logUID + " does not exist");
                log = ConvertLogEntry(logEntry);
            }
            catch(EndpointNotFoundException e)
            {
                // On the HTTP path the status code is in the inner exception's message. A
                // DeviceInvalidOperationException thrown from a catch block is not caught by the
                // sibling catches, so it goes straight to the caller.
                if (e.InnerException.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Log entry with id " + logUID + " does not exist");
                }
                else
                {
                    _umxLockingConnection.HandleException(e);
                }
            }
            catch(UsbConditionException e)
            {
                // On the USB path the status text is in the exception's own message, so that
                // message is checked for 404 instead.
                if (e.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Log entry with id " + logUID + " does not exist");
                }
                else
                {
                    _umxLockingConnection.HandleException(e);
                }
            }
            catch (Exception exception)
            {
                _umxLockingConnection.HandleException(exception);
            }
            return log;
        }

        /// <summary>
        /// Pages through entries filtered by id range and event type. A negative fromId means "no
        /// lower bound", a toId of zero or less means "no upper bound", and LogEventType.All means
        /// "no type filter". These three choices select one of eight service endpoints, and the
        /// inputs stay the same for every page, so every page request uses the same endpoint.
        /// </summary>
        public List<Log> GetLogsByTypeFromToID(int fromId, int toId, LogEventType type)
        {
            List<Log> logs = new List<Log>();
            try
            {
                CheckConnection();

                bool isRunning = true;
                int page = 1;

                while (isRunning)
                {
                    CommonCollectionResponseData<LogEntryData> logEntries = null;

                    // Example: fromId 100, toId 0 and type All match this first branch, so the
                    // call is GetLogsFromID starting at 100. If toId were 200 instead, the branch
                    // with both bounds (GetLogsFromToID) would be chosen.
                    if (fromId >= 0 && toId <= 0 && type == LogEventType.All)
                    {
                        logEntries = _umxLockingConnection.Client.GetLogsFromID(_umxLockingConnection.LockUID, page, fromId);
                    }
                    else if (fromId < 0 && toId > 0 && type == LogEventType.All)
                    {
                        logEntries = _umxLockingConnection.Client.GetLogsToID(_umxLockingConnection.LockUID, page, toId);
                    }
                    else if (fromId < 0 && toId <= 0 && type != LogEventType.All)
                    {
                        logEntries = _umxLockingConnection.Client.GetLogsByType(_umxLockingConnection.LockUID, page, type.ToString());
                    }
                    else if (fromId >= 0 && toId <= 0 && type != LogEventType.All)
                    {
                        logEntries = _umxLockingConnection.Client.GetLogsByTypeFromID(_umxLockingConnection.LockUID, page, fromId, type.ToString());
                    }
                    else if (fromId < 0 && toId > 0 && type != LogEventType.All)
                    {
                        logEntries = _umxLockingConnection.Client.GetLogsByTypeToID(_umxLockingConnection.LockUID, page, toId, type.ToString());
                    }
                    else if (fromId >= 0 && toId > 0 && type == LogEventType.All)
                    {
                        logEntries = _umxLockingConnection.Client.GetLogsFromToID(_umxLockingConnection.LockUID, page, fromId, toId);
                    }
                    else if (fromId >= 0 && toId > 0 && type != LogEventType.All)
                    {
                        logEntries = _umxLockingConnection.Client.GetLogsByTypeFromToID(_umxLockingConnection.LockUID, page, fromId, toId, type.ToString());
                    }
                    else
                    {
                        // The other seven branches cover every other combination, so this one is
                        // reached only for fromId below 0, toId of 0 or less, and type All. That
                        // is an unfiltered read, the same as GetAllLogs.
                        logEntries = _umxLockingConnection.Client.GetLogsByPage(_umxLockingConnection.LockUID, page);
                    }

                    if (logEntries != null && logEntries.Items != null)
                    {
                        foreach (LogEntryData logEntry in logEntries.Items)
                        {
                            logs.Add(ConvertLogEntry(logEntry));
                        }
                        isRunning = logEntries.HasMore;
                        page++;
                    }
                    else
                    {
                        isRunning = false;
                    }
                }
            }
            catch (Exception exception)
            {
                _umxLockingConnection.HandleException(exception);
            }
            return logs;
        }
        

        /// <summary>
        /// Makes one request for up to count entries starting at fromId, with no paging loop.
        /// </summary>
        public List<Log> GetLogsByFromIDToCount(int fromId, int count)
        {
            // CheckConnection is called before the try, so a failure here goes straight to the
            // caller and is not passed to HandleException.
            CheckConnection();
            List<Log> logs = new List<Log>();
            try
            {
                CommonCollectionResponseData<LogEntryData> logEntries = _umxLockingConnection.Client.GetLogsByCountFromID(_umxLockingConnection.LockUID, fromId, count);
                if (logEntries != null && logEntries.Items != null)
                {
                    foreach (LogEntryData logEntry in logEntries.Items)
                    {
                        logs.Add(ConvertLogEntry(logEntry));
                    }
                }
            }
            catch (Exception exception)
            {
                _umxLockingConnection.HandleException(exception);
            }
            return logs;
        }

        /// <summary>
        /// Asks the service for the single newest entry. An empty or null result gives null.
        /// </summary>
        public Log GetLatestLog()
        {
            try
            {
                CheckConnection();
                CommonCollectionResponseData<LogEntryData> logEntriesData = _umxLockingConnection.Client.GetLatestLogs(_umxLockingConnection.LockUID, 1);
                if (logEntriesData != null && logEntriesData.Items != null)
                {
                    // The return inside the loop converts only the first item and ignores any
                    // others.
                    foreach (LogEntryData logEntry in logEntriesData.Items)
                    {
                        Log log = ConvertLogEntry(logEntry);
                        return log;
                    }
                }
                return null;
            }
            catch (Exception exception)
            {
                _umxLockingConnection.HandleException(exception);
                return null;
            }
        }

        /// <summary>
        /// The count is passed through unchanged. How many entries come back, and in what order, is
        /// decided by the service.
        /// </summary>
        public List<Log> GetLatestLogs(int count)
        {
            List<Log> logs = new List<Log>();
            try
            {
                CheckConnection();
                CommonCollectionResponseData<LogEntryData> logEntriesData = _umxLockingConnection.Client.GetLatestLogs(_umxLockingConnection.LockUID, count);
                if (logEntriesData != null && logEntriesData.Items != null)
                {
                    foreach (LogEntryData logEntry in logEntriesData.Items)
                    {
                        logs.Add(ConvertLogEntry(logEntry));
                    }
                }
            }
            catch (Exception exception)
            {
                _umxLockingConnection.HandleException(exception);
            }
            return logs;
        }

        /// <summary>
        /// Pages through entries filtered by date strings and event type, using a fixed page size
        /// of 50. The dates are sent as given, without parsing. CheckConnection runs outside the
        /// try, so its failure reaches the caller directly.
        /// </summary>
        public List<Log> GetLogsByTypeFromToDate(string fromDate, string toDate, LogEventType type)
        {
            CheckConnection();
            List<Log> logs = new List<Log>();
            try
            {
                bool isRunning = true;
                int page = 1;
                int pageSize = 50;

                while (isRunning)
                {
                    CommonCollectionResponseData<LogEntryData> logEntries = null;

                    // Only three combinations pick an endpoint: start date only with All, both
                    // dates with All, or both dates with a type. Any other combination, such as no
                    // start date, or a type with only a start date, leaves logEntries null.
                    if(fromDate != null && toDate == null && type == LogEventType.All)
                    {
                        logEntries = _umxLockingConnection.Client.GetLogsFromDate(_umxLockingConnection.LockUID, fromDate, page, pageSize);
                    }
                    else if(fromDate != null && toDate != null && type == LogEventType.All)
                    {
                        logEntries = _umxLockingConnection.Client.GetLogsFromToDate(_umxLockingConnection.LockUID, fromDate, toDate, page, pageSize);
                    }
                    else if(fromDate != null && toDate != null && type != LogEventType.All)
                    {
                        logEntries = _umxLockingConnection.Client.GetLogsByTypeFromToDate(_umxLockingConnection.LockUID, type.ToString(), fromDate, toDate, page, pageSize);
                    }

                    // When no endpoint was chosen, the null check ends the loop on its first pass,
                    // and the method returns an empty list.
                    if (logEntries != null && logEntries.Items != null)
                    {
                        foreach (LogEntryData logEntry in logEntries.Items)
                        {
                            logs.Add(ConvertLogEntry(logEntry));
                        }
                        isRunning = logEntries.HasMore;
                        page++;
                    }
                    else
                    {
                        isRunning = false;
                    }
                }
            }
            catch (Exception exception)
            {
                _umxLockingConnection.HandleException(exception);
            }
            return logs;
        }

        /// <summary>
        /// Gets a count for the same three kinds of filter, except that the no-filter case needs
        /// both dates null and type All. Combinations other than these three select no endpoint.
        /// </summary>
        public int GetLogCountByTypeFromToDate(string fromDate, string toDate, LogEventType type)
        {
            try
            {
                CheckConnection();

                LogCountData data = null;

                if (fromDate == null && toDate == null && type == LogEventType.All)
                {
                    data = _umxLockingConnection.Client.GetLogCount(_umxLockingConnection.LockUID);
                }
                else if (fromDate != null && toDate != null && type == LogEventType.All)
                {
                    data = _umxLockingConnection.Client.GetLogCountFromToDate(_umxLockingConnection.LockUID, fromDate, toDate);
                }
                else if (fromDate != null && toDate != null && type != LogEventType.All)
                {
                    data = _umxLockingConnection.Client.GetLogCountByTypeFromToDate(_umxLockingConnection.LockUID, type.ToString(), fromDate, toDate);
                }

                return data.Count;
            }
            catch (Exception exception)
            {
                _umxLockingConnection.HandleException(exception);
            }
            // -1 is reached only when HandleException returns after a failure.
            return -1;
        }

        /// <summary>
        /// Deletes the entries from fromId to toId. A 404 from either the HTTP or the USB path
        /// becomes a DeviceInvalidOperationException that names the range.
        /// </summary>
        public void DeleteLogFromToID(int fromId, int toId)
        {
            try
            {
                CheckConnection();
                _umxLockingConnection.Client.DeleteLogFromToID(_umxLockingConnection.LockUID, fromId, toId);
            }
            catch (EndpointNotFoundException e)
            {
                if (e.InnerException.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Log entries within range " + fromId + " to " + toId + " do not exist");
                }
                else
                {
                    _umxLockingConnection.HandleException(e);
                }
            }
            catch(UsbConditionException e)
            {
                if (e.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Log entries within range " + fromId + " to " + toId + " do not exist");
                }
                else
                {
                    _umxLockingConnection.HandleException(e);
                }
            }
            catch (Exception exception)
            {
                _umxLockingConnection.HandleException(exception);
            }
        }

        /// <summary>
        /// Deletes one entry. The id is sent as a string, and a 404 is reported as that entry not
        /// existing.
        /// </summary>
        public void DeleteLogById(int id)
        {
            try
            {
                CheckConnection();
                _umxLockingConnection.Client.DeleteLogByID(_umxLockingConnection.LockUID, id.ToString());
            }
            catch (EndpointNotFoundException e)
            {
                if (e.InnerException.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Log entry " + id + " does not exist");
                }
                else
                {
                    _umxLockingConnection.HandleException(e);
                }
            }
            catch(UsbConditionException e)
            {
                if (e.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Log entry " + id + " does not exist");
                }
                else
                {
                    _umxLockingConnection.HandleException(e);
                }
            }
            catch (Exception exception)
            {
                _umxLockingConnection.HandleException(exception);
            }
        }

        /// <summary>
        /// Deletes the entries between two date strings, whatever their event type. The dates are
        /// sent to the service unparsed.
        /// </summary>
        public void DeleteLogFromToDate(string fromDate, string toDate)
        {
            try
            {
                CheckConnection();
                _umxLockingConnection.Client.DeleteLogFromToDate(_umxLockingConnection.LockUID, fromDate, toDate);
            }
            catch (EndpointNotFoundException e)
            {
                if (e.InnerException.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Log entries within range " + fromDate + " to " + toDate + " do not exist");
                }
                else
                {
                    _umxLockingConnection.HandleException(e);
                }
            }
            catch(UsbConditionException e)
            {
                if (e.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Log entries within range " + fromDate + " to " + toDate + " do not exist");
                }
                else
                {
                    _umxLockingConnection.HandleException(e);
                }
            }
            catch (Exception exception)
            {
                _umxLockingConnection.HandleException(exception);
            }
        }

        /// <summary>
        /// Like the overload above, but also sends the event type name to limit the deletion to
        /// that type. The message for a 404 names only the dates.
        /// </summary>
        public void DeleteLogFromToDate(string fromDate, string toDate, LogEventType type)
        {
            try
            {
                CheckConnection();
                _umxLockingConnection.Client.DeleteLogFromToDateType(_umxLockingConnection.LockUID, fromDate, toDate, type.ToString());
            }
            catch (EndpointNotFoundException e)
            {
                if (e.InnerException.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Log entries within range " + fromDate + " to " + toDate + " do not exist");
                }
                else
                {
                    _umxLockingConnection.HandleException(e);
                }
            }
            catch (UsbConditionException e)
            {
                if (e.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Log entries within range " + fromDate + " to " + toDate + " do not exist");
                }
                else
                {
                    _umxLockingConnection.HandleException(e);
                }
            }
            catch (Exception exception)
            {
                _umxLockingConnection.HandleException(exception);
            }
        }

        /// <summary>
        /// Deletes by event type name. There is no 404 mapping, so every failure goes to
        /// HandleException.
        /// </summary>
        public void DeleteLogType(LogEventType type)
        {
            try
            {
                CheckConnection();
                _umxLockingConnection.Client.DeleteLogType(_umxLockingConnection.LockUID, type.ToString());
            }
            catch (Exception exception)
            {
                _umxLockingConnection.HandleException(exception);
            }
        }

        /// <summary>
        /// Clears the whole log with one DeleteServiceLogDB request. There is no paging and no
        /// per-entry work.
        /// </summary>
        public void DeleteAllLogs()
        {
            try
            {
                CheckConnection();
                _umxLockingConnection.Client.DeleteServiceLogDB(_umxLockingConnection.LockUID);
            }
            catch (Exception exception)
            {
                _umxLockingConnection.HandleException(exception);
            }
        }

        /// <summary>
        /// Copies the packet fields into a new Log. Only a positive id gets a parsed timestamp, and
        /// only a non-empty base64 face image gets a decoded picture.
        /// </summary>
        private Log ConvertLogEntry(LogEntryData logEntry)
        {
            Log log = new Log();
            log.LogUID = logEntry.ID;
            log.EventType = logEntry.EventType;
            // For an ID of 0 or less, the timestamp string is not parsed, and Timestamp keeps the
            // value it has on a new Log.
            if (log.LogUID > 0)
            {
                // RoundtripKind keeps the DateTimeKind that the string states; for example, a
                // trailing Z gives a Utc value. A string that does not parse throws
                // FormatException, and that exception reaches the calling method's catch.
                log.Timestamp = DateTime.Parse(logEntry.Timestamp, null, System.Globalization.DateTimeStyles.RoundtripKind);
            }
            log.SubjectUID = logEntry.SubjectUID;
            log.Info = logEntry.Info;
            log.AdditionalData = logEntry.AdditionalData;
            if (logEntry.MatchedFaceImage != null && logEntry.MatchedFaceImage.Length > 0)
            {
                // Any failure while decoding the base64 text or the image is swallowed. The entry
                // is then returned without a MatchedFaceImage, instead of dropping the whole log
                // read.
                try
                {
                    byte[] bytesFace = Convert.FromBase64String(logEntry.MatchedFaceImage);
                    using (var ms = new MemoryStream(bytesFace))
                    {
                        // Image.FromStream needs its stream left open for the life of the image.
                        // The image is copied into a new Bitmap so the stream can be disposed here.
                        using (var img = Image.FromStream(ms))
                        {
                            log.MatchedFaceImage = new Bitmap(img);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            return log;
        }
    }
}
