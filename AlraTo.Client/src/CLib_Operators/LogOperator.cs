/*
 * Wraps the reader's log functions in the native library for the rest of the assembly. Each query
 * or delete first calls CheckLockState, then calls a UMXPrevLib function with the handle, IP
 * address and lock UID, and hands the returned code to the locking connection's HandleException
 * before reading any output. Returned LOG_DATA structs become Entities.Log objects through
 * ConvertLogClass. Paged reads reuse one 50-slot buffer and loop while HasMore is set, and
 * date-range reads first ask for a count to size their buffer. ReceivedLogData works the other
 * way: it takes a pushed LOG_DATA and raises the access and match events for Recognition entries,
 * or the device event for every other type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlraTo.Client.Entities;
using AlraTo.Client.Events;

namespace AlraTo.Client.CLib_Operators
{
    /// <summary>
    /// This class has been made to handle the log operations of the reader.
    /// LogOperator being an operator is internal to the assembly and can't be 
    /// accessed from outside the DLL
    /// So, LogOperator can't be instantiated directly from main application.
    /// </summary>
    class LogOperator : OperatorBase
    {
        #region Events

        /// <summary>
        /// Handler types for the three events raised by ReceivedLogData; only the match handler is
        /// public, the access and device handlers stay internal.
        /// </summary>
        public delegate void MatchLogEventHandler(MatchLogEventArgs matchLogEventArgs);
        internal delegate void AccessEventLogEventHandler(AccessEventLogEventArgs eventLogEventArgs);
        internal delegate void DeviceEventLogEventHandler(DeviceEventLogEventArgs eventLogEventArgs);

        /// <summary>
        /// A Recognition entry raises both onAccessEventLog and onMatchLog, in that order, while
        /// any other entry raises only onDeviceEventLog.
        /// </summary>
        public event MatchLogEventHandler onMatchLog;
        internal event AccessEventLogEventHandler onAccessEventLog;
        internal event DeviceEventLogEventHandler onDeviceEventLog;

        #endregion

        /// <summary>
        /// Constructor for the LogOperator.
        /// </summary>
        /// <param name="lockingConnection">Via own UMXCLockingConnection 
        /// instance. This is used when making calls to the libUMXClient.</param>
        public LogOperator(UMXCLockingConnection lockingConnection) { Init(lockingConnection); }

        /// <summary>
        /// The total comes from LOG_DATA_INFO.count as the library fills it; the struct starts with
        /// count 0, so 0 is returned if the library writes nothing there.
        /// </summary>
        public int GetCount()
        {
            CheckLockState();

            LOG_DATA_INFO logDataInfo = new LOG_DATA_INFO();

            int result = UMXPrevLib.umxc_getLogCount(PrevHandle, IPAddress, LockUID, ref logDataInfo);

            _lockingConnection.HandleException(result);

            return logDataInfo.count;
        }

        /// <summary>
        /// Same count limited to a date range; from and to are passed through as strings, so their
        /// format is whatever the library accepts.
        /// </summary>
        public int GetCount(string from, string to)
        {
            CheckLockState();

            LOG_DATA_INFO logDataInfo = new LOG_DATA_INFO();

            int result = UMXPrevLib.umxc_getLogCountFromToDate(PrevHandle, IPAddress, LockUID, from, to, ref logDataInfo);

            _lockingConnection.HandleException(result);

            return logDataInfo.count;
        }

        /// <summary>
        /// The type is sent as the enum member's name through ToString, so LogEventType.Network is
        /// sent as "Network".
        /// </summary>
        public int GetCount(Enums.LogEventType type, string from, string to)
        {
            CheckLockState();

            LOG_DATA_INFO logDataInfo = new LOG_DATA_INFO();

            int result = UMXPrevLib.umxc_getLogCountFromToDateForType(PrevHandle, IPAddress, LockUID, type.ToString(), from, to, ref logDataInfo);

            _lockingConnection.HandleException(result);

            return logDataInfo.count;
        }

        /// <summary>
        /// The library writes into a one-element array and that single entry is converted; an entry
        /// with id 0 or less comes back with no parsed Timestamp (see ConvertLogClass).
        /// </summary>
        public Entities.Log GetLog(int logUID)
        {
            CheckLockState();

            LOG_DATA[] logData = new LOG_DATA[1];

            int result = UMXPrevLib.umxc_getLog(PrevHandle, IPAddress, LockUID, logUID, logData);

            _lockingConnection.HandleException(result);

            return ConvertLogClass(logData[0]);
        }

        /// <summary>
        /// Same one-slot pattern as GetLog, with no id argument.
        /// </summary>
        public Entities.Log GetLatestLog()
        {
            CheckLockState();

            LOG_DATA[] logData = new LOG_DATA[1];

            int result = UMXPrevLib.umxc_getLatestLog(PrevHandle, IPAddress, LockUID, logData);

            _lockingConnection.HandleException(result);

            return ConvertLogClass(logData[0]);
        }

        /// <summary>
        /// The buffer has 50 slots whatever count is asked for, and the loop converts as many
        /// entries as logDataInfo.count reports after the call.
        /// </summary>
        public List<Entities.Log> GetLatestLogs(int count)
        {
            CheckLockState();

            List<Entities.Log> logClassList = new List<Entities.Log>();

            LOG_DATA[] logData = new LOG_DATA[50];
            LOG_DATA_INFO logDataInfo = new LOG_DATA_INFO();

            int result = UMXPrevLib.umxc_getLatestLogs(PrevHandle, IPAddress, LockUID, count, ref logDataInfo, logData);

            _lockingConnection.HandleException(result);

            for (int i = 0; i < logDataInfo.count; i++)
            {
                logClassList.Add(ConvertLogClass(logData[i]));
            }

            return logClassList;
        }

        /// <summary>
        /// Reads every log page by page: each call refills the same buffer and logDataInfo, and
        /// entries are appended in page order. Example: page 1 reports count 50 with HasMore set
        /// and page 2 reports count 20 with HasMore clear, so two calls return 70 logs.
        /// </summary>
        public List<Entities.Log> GetAllLogs()
        {
            CheckLockState();

            List<Entities.Log> logClassList = new List<Entities.Log>();

            // Pages are numbered from 1.
            int pageIterator = 1;

            LOG_DATA[] logDataStructList = new LOG_DATA[50];
            LOG_DATA_INFO logDataInfo = new LOG_DATA_INFO();

            // The do-while makes at least one call, so an empty store still gets one request and
            // returns an empty list.
            do
            {
                int result = UMXPrevLib.umxc_getLogsPageSection(PrevHandle, IPAddress, LockUID, pageIterator, ref logDataInfo, logDataStructList);

                _lockingConnection.HandleException(result);

                for (int i = 0; i < logDataInfo.count; i++)
                {
                    logClassList.Add(ConvertLogClass(logDataStructList[i]));
                }

                // Advances to the next page before HasMore is tested, so a further pass asks for
                // the next page rather than the same one again.
                ++pageIterator;
            }
            while (logDataInfo.HasMore);

            return logClassList;
        }

        /// <summary>
        /// Same paging as GetAllLogs, with fromId and toId passed on every page request along with
        /// the page number.
        /// </summary>
        public List<Entities.Log> GetLogs(int fromId, int toId)
        {
            CheckLockState();

            List<Entities.Log> logClassList = new List<Entities.Log>();

            int pageIterator = 1;

            LOG_DATA[] logDataStructList = new LOG_DATA[50];
            LOG_DATA_INFO logDataInfo = new LOG_DATA_INFO();

            do
            {
                int result = UMXPrevLib.umxc_getLogsFromTo(PrevHandle, IPAddress, LockUID, pageIterator, fromId, toId, ref logDataInfo, logDataStructList);

                _lockingConnection.HandleException(result);

                for (int i = 0; i < logDataInfo.count; i++)
                {
                    logClassList.Add(ConvertLogClass(logDataStructList[i]));
                }

                ++pageIterator;
            }
            while (logDataInfo.HasMore);

            return logClassList;
        }

        /// <summary>
        /// Same paging again, adding the event type's enum name as a filter on every page request.
        /// </summary>
        public List<Entities.Log> GetLogs(int fromId, int toId, Enums.LogEventType type)
        {
            CheckLockState();

            List<Entities.Log> logClassList = new List<Entities.Log>();

            int pageIterator = 1;

            LOG_DATA[] logDataStructList = new LOG_DATA[50];
            LOG_DATA_INFO logDataInfo = new LOG_DATA_INFO();

            do
            {
                int result = UMXPrevLib.umxc_getLogsFromToIDForType(PrevHandle, IPAddress, LockUID, pageIterator, fromId, toId, type.ToString(), ref logDataInfo, logDataStructList);

                _lockingConnection.HandleException(result);

                for (int i = 0; i < logDataInfo.count; i++)
                {
                    logClassList.Add(ConvertLogClass(logDataStructList[i]));
                }

                ++pageIterator;
            }
            while (logDataInfo.HasMore);

            return logClassList;
        }

        public List<Entities.Log> GetLogsFromIDToCount(int fromID, int count)
        {
            return null;
        }

        /// <summary>
        /// Two-step read. The count call fills logInfoStruct.count, which sizes the buffer, and the
        /// fetch call then writes into that buffer and updates the same struct.
        /// </summary>
        public List<Entities.Log> GetLogsFromDate(string date)
        {
            CheckLockState();

            List<Entities.Log> logClassList = new List<Entities.Log>();

            LOG_DATA_INFO logInfoStruct = new LOG_DATA_INFO();
            
            // This call ensures that logInfoStruct.count is set correctly
            UMXPrevLib.umxc_getLogCountFromDate(PrevHandle, IPAddress, LockUID, date, ref logInfoStruct);

            // Ten spare slots beyond the reported count; if the count call reports 5, the array
            // has 15 entries.
            LOG_DATA[] logData = new LOG_DATA[logInfoStruct.count + 10];
            
            int result = UMXPrevLib.umxc_getLogsFromDate(PrevHandle, IPAddress, LockUID, date, ref logInfoStruct, logData);

            _lockingConnection.HandleException(result);

            // The loop uses the count as the fetch call leaves it, and entries with id 0 or less
            // are skipped, so unused zeroed slots never turn into Log objects.
            for (int i = 0; i < logInfoStruct.count; i++)
            {
                if (logData[i].id > 0)
                {
                    logClassList.Add(ConvertLogClass(logData[i]));
                }
            }

            return logClassList;
        }

        /// <summary>
        /// Same count-then-fetch sequence as GetLogsFromDate, over a from/to date range.
        /// </summary>
        public List<Entities.Log> GetLogsFromToDate(string from, string to)
        {
            CheckLockState();

            List<Entities.Log> logClassList = new List<Entities.Log>();

            LOG_DATA_INFO logInfoStruct = new LOG_DATA_INFO();
            
            // This call ensures that logInfoStruct.count is set correctly
            UMXPrevLib.umxc_getLogCountFromToDate(PrevHandle, IPAddress, LockUID, from, to, ref logInfoStruct);

            LOG_DATA[] logData = new LOG_DATA[logInfoStruct.count + 10];
            
            int result = UMXPrevLib.umxc_getLogsFromToDate(PrevHandle, IPAddress, LockUID, from, to, ref logInfoStruct, logData);

            _lockingConnection.HandleException(result);

            for (int i = 0; i < logInfoStruct.count; i++)
            {
                if (logData[i].id > 0)
                {
                    logClassList.Add(ConvertLogClass(logData[i]));
                }
            }

            return logClassList;
        }

        /// <summary>
        /// Same count-then-fetch sequence, with both calls filtered by the type's enum name.
        /// </summary>
        public List<Entities.Log> GetLogsFromToDate(Enums.LogEventType type, string from, string to)
        {
            CheckLockState();

            List<Entities.Log> logClassList = new List<Entities.Log>();

            LOG_DATA_INFO logInfoStruct = new LOG_DATA_INFO();
            
            // This call ensures that logInfoStruct.count is set correctly
            UMXPrevLib.umxc_getLogCountFromToDateForType(PrevHandle, IPAddress, LockUID, type.ToString(), from, to, ref logInfoStruct);


            LOG_DATA[] logData = new LOG_DATA[logInfoStruct.count + 10];
            
            int result = UMXPrevLib.umxc_getLogsFromToDateForType(PrevHandle, IPAddress, LockUID, type.ToString(), from, to, ref logInfoStruct, logData);

            _lockingConnection.HandleException(result);

            for (int i = 0; i < logInfoStruct.count; i++)
            {
                if (logData[i].id > 0)
                {
                    logClassList.Add(ConvertLogClass(logData[i]));
                }
            }

            return logClassList;
        }


        /// <summary>
        /// Calls the library's vacuum service function on the reader, with the usual lock check and
        /// result handling.
        /// </summary>
        public void VacuumServiceLog()
        {
            CheckLockState();
            int result = UMXPrevLib.umxc_setVacuumService(PrevHandle, IPAddress, LockUID);

            _lockingConnection.HandleException(result);
        }

        /// <summary>
        /// Deletes one log by its id.
        /// </summary>
        public void DeleteLog(int id)
        {
            CheckLockState();

            int result = UMXPrevLib.umxc_deleteLogByID(PrevHandle, IPAddress, LockUID, id);

            _lockingConnection.HandleException(result);
        }

        /// <summary>
        /// Deletes the logs between the two ids; the library applies the range.
        /// </summary>
        public void DeleteLog(int fromId, int toId)
        {
            CheckLockState();

            int result = UMXPrevLib.umxc_deleteLogsFromTo(PrevHandle, IPAddress, LockUID, fromId, toId);

            _lockingConnection.HandleException(result);
        }

        /// <summary>
        /// Deletes logs in a date range, with the date strings passed through unchanged.
        /// </summary>
        public void DeleteLogFromToDate(string fromDate, string toDate)
        {
            CheckLockState();

            int result = UMXPrevLib.umxc_deleteLogsFromToDate(PrevHandle, IPAddress, LockUID, fromDate, toDate);

            _lockingConnection.HandleException(result);
        }

        /// <summary>
        /// Here the type is a raw string rather than the enum used by the query methods, so the
        /// caller supplies the name itself, such as "Network".
        /// </summary>
        public void DeleteLogFromToDateType(string fromDate, string toDate, string type)
        {
            CheckLockState();

            int result = UMXPrevLib.umxc_deleteLogsFromToDateType(PrevHandle, IPAddress, LockUID, fromDate, toDate, type);

            _lockingConnection.HandleException(result);
        }

        /// <summary>
        /// Deletes every log of one type, named by a raw string as in DeleteLogFromToDateType.
        /// </summary>
        public void DeleteLogType(string type)
        {
            CheckLockState();

            int result = UMXPrevLib.umxc_deleteLogsType(PrevHandle, IPAddress, LockUID, type);

            _lockingConnection.HandleException(result);
        }

        /// <summary>
        /// Deletes all logs on the reader.
        /// </summary>
        public void DeleteAllLogs()
        {
            CheckLockState();

            int result = UMXPrevLib.umxc_deleteLogs(PrevHandle, IPAddress, LockUID);

            _lockingConnection.HandleException(result);
        }

        public void ReceivedLogData(LOG_DATA log)
        {
            // With no subscriber to any of the three events the method returns at once.
            if (onMatchLog == null && onAccessEventLog == null && onDeviceEventLog == null)
            {
                return;
            }

            // Only an eventType equal to "Recognition" goes to the access and match branch; every
            // other value, including unrecognised ones, goes to the device branch.
            if (log.eventType == Enums.LogEventType.Recognition.ToString())
            {
                #region onAccessEventLog

                AccessEventLogEventArgs accessEventLogEventArgs = new AccessEventLogEventArgs();

                accessEventLogEventArgs.Type = Enums.LogEventType.Recognition;

                // RoundtripKind keeps the UTC or offset kind given in the timestamp text; text
                // DateTime.Parse cannot read throws FormatException here.
                accessEventLogEventArgs.Timestamp = DateTime.Parse(log.timestamp, null, System.Globalization.DateTimeStyles.RoundtripKind);

                accessEventLogEventArgs.Info = log.info;
                accessEventLogEventArgs.SubjectUID = log.userUUID;
                accessEventLogEventArgs.ResultInfo = log.additionalData;
                accessEventLogEventArgs.Image = CALTANORConverter.GetImage(log.imageData);

                // The result is picked by the first substring found, tested in the order Allowed,
                // Denied, "TimeOut"; for example "Allowed/36.5" gives Allowed even though later
                // parts of the text are not checked.
                if (log.additionalData.IndexOf(Enums.AccessEventResult.Allowed.ToString()) >= 0)
                {
                    accessEventLogEventArgs.Result = Enums.AccessEventResult.Allowed;
                }
                else if (log.additionalData.IndexOf(Enums.AccessEventResult.Denied.ToString()) >= 0)
                {
                    accessEventLogEventArgs.Result = Enums.AccessEventResult.Denied;
                }
                else if (log.additionalData.IndexOf("TimeOut") >= 0)
                {
                    accessEventLogEventArgs.Result = Enums.AccessEventResult.Timeout;
                }
                else
                {
                    accessEventLogEventArgs.Result = Enums.AccessEventResult.Unknown;
                }

                if (log.additionalData.IndexOf("/") > 0)
                {
                    string[] reuseData = log.additionalData.Split('/');

                    if (reuseData.Length > 1)
                    {
                        accessEventLogEventArgs.Temperature = (float)Convert.ToDouble(reuseData[1], System.Globalization.CultureInfo.InvariantCulture);
                    }
                }

                // Both arg objects are built whenever any event has a subscriber, but each event
                // is raised only when it has a handler of its own.
                if (onAccessEventLog != null)
                {
                    onAccessEventLog(accessEventLogEventArgs);
                }

                #endregion

                #region onMatchLog

                MatchLogEventArgs matchLogEventArgs = new MatchLogEventArgs();

                matchLogEventArgs.Timestamp = DateTime.Parse(log.timestamp, null, System.Globalization.DateTimeStyles.RoundtripKind);

                matchLogEventArgs.SubjectUID = log.userUUID;
                matchLogEventArgs.Info = log.info;
                matchLogEventArgs.Image = CALTANORConverter.GetImage(log.imageData);

                // Split always returns at least one element, so index 0 exists even when
                // additionalData has no '/'.
                string[] splittedAdditionalData = log.additionalData.Split('/');

                // These are three separate ifs, not else-ifs, so a later match overrides an
                // earlier one: text holding both "Denied" and "Unknown" ends as Unknown. If none
                // matches, Type keeps its default.
                if (splittedAdditionalData[0].IndexOf(MatchType.Allowed.ToString()) >= 0)
                {
                    matchLogEventArgs.Type = MatchType.Allowed;
                }
                if (splittedAdditionalData[0].IndexOf(MatchType.Denied.ToString()) >= 0)
                {
                    matchLogEventArgs.Type = MatchType.Denied;
                }
                if (splittedAdditionalData[0].IndexOf(MatchType.Unknown.ToString()) >= 0)
                {
                    // An Unknown match also clears SubjectUID, so subscribers get no user id for
                    // it.
                    matchLogEventArgs.Type = MatchType.Unknown;
                    matchLogEventArgs.SubjectUID = null;
                }

                if (onMatchLog != null)
                {
                    onMatchLog(matchLogEventArgs);
                }

                #endregion
            }
            else
            {
                #region onDeviceEventLog

                // Device events take the same timestamp parsing and copied fields as access
                // events, with no image and no temperature.
                DeviceEventLogEventArgs deviceEventLogEventArgs = new DeviceEventLogEventArgs();

                deviceEventLogEventArgs.Timestamp = DateTime.Parse(log.timestamp, null, System.Globalization.DateTimeStyles.RoundtripKind);

                deviceEventLogEventArgs.SubjectUID = log.userUUID;
                deviceEventLogEventArgs.Info = log.info;
                deviceEventLogEventArgs.ResultInfo = log.additionalData;

                // Maps the exact type names listed here; any other string, with matching
                // case-sensitive, becomes LogEventType.Unknown.
                switch (log.eventType)
                {
                    case "General":
                        deviceEventLogEventArgs.Type = Enums.LogEventType.General;
                        break;
                    case "InitInfo":
                        deviceEventLogEventArgs.Type = Enums.LogEventType.InitInfo;
                        break;
                    case "AccessControl":
                        deviceEventLogEventArgs.Type = Enums.LogEventType.AccessControl;
                        break;
                    case "Network":
                        deviceEventLogEventArgs.Type = Enums.LogEventType.Network;
                        break;
                    case "CardsData":
                        deviceEventLogEventArgs.Type = Enums.LogEventType.CardsData;
                        break;
                    case "CardsDataByPC":
                        deviceEventLogEventArgs.Type = Enums.LogEventType.CardsDataByPC;
                        break;
                    case "PCEnrollTimeOut":
                        deviceEventLogEventArgs.Type = Enums.LogEventType.PCEnrollTimeOut;
                        break;
                    case "UserData":
                        deviceEventLogEventArgs.Type = Enums.LogEventType.UserData;
                        break;
                    case "UserDataByPC":
                        deviceEventLogEventArgs.Type = Enums.LogEventType.UserDataByPC;
                        break;
                    default:
                        deviceEventLogEventArgs.Type = Enums.LogEventType.Unknown;
                        break;
                }

                // Success is tested before Fail, so text holding both words yields Success.
                if (log.additionalData.IndexOf(Enums.DeviceEventResult.Success.ToString()) >= 0)
                {
                    deviceEventLogEventArgs.Result = Enums.DeviceEventResult.Success;
                }
                else if (log.additionalData.IndexOf(Enums.DeviceEventResult.Fail.ToString()) >= 0)
                {
                    deviceEventLogEventArgs.Result = Enums.DeviceEventResult.Fail;
                }
                else
                {
                    deviceEventLogEventArgs.Result = Enums.DeviceEventResult.Unknown;
                }

                if (onDeviceEventLog != null)
                {
                    onDeviceEventLog(deviceEventLogEventArgs);
                }

                #endregion
            }
        }

        /// <summary>
        /// Converts one LOG_DATA into an Entities.Log. The timestamp is parsed only for ids above
        /// 0, which leaves the zeroed buffer slots returned by the single-entry reads without a
        /// Timestamp instead of parsing them.
        /// </summary>
        private Entities.Log ConvertLogClass(LOG_DATA data)
        {
            Entities.Log log = new Entities.Log();

            log.LogUID = data.id;
            log.EventType = data.eventType;

            if (log.LogUID > 0)
            {
                log.Timestamp = DateTime.Parse(data.timestamp, null, System.Globalization.DateTimeStyles.RoundtripKind);
            }
            
            log.SubjectUID = data.userUUID;
            log.Info = data.info;
            log.AdditionalData = data.additionalData;

            if (data.imageData != null && data.imageData.Length > 0)
            {
                // The image is sent as base64 text; invalid base64 throws FormatException.
                // Image.FromStream needs its stream to stay open while the image is used, so the
                // stream is not disposed here.
                byte[] byte_image = Convert.FromBase64String(data.imageData);
                System.IO.MemoryStream mStream = new System.IO.MemoryStream(byte_image);
                {
                    log.MatchedFaceImage = System.Drawing.Image.FromStream(mStream);
                }
            }

            return log;
        }
    }
}
