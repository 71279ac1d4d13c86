/*
 * Polls a device on a background thread and turns new log entries and pending match records into
 * events. At start DoWork records the newest LogUID and clears stored match data. It then loops
 * through ProcMatchLog, ProcMatchData and a TimeInterval sleep until cancellation is requested.
 * ProcMatchLog keeps _lastID across cycles so logs are reported in ascending LogUID order.
 * ProcMatchData decodes Base64 images and templates from the first match record, raises
 * FoundAccessMatchData, then calls ClearMatchData. Every event is raised directly on the worker
 * thread, so handlers that touch UI must marshal themselves.
 */
using AlraTo.Client.Entities;
using AlraTo.Client.Enums;
using AlraTo.Client.Events;
using AlraTo.Client.Operators;
using AlraTo.Client.Packets;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.ComponentModel;

namespace AlraTo.Client
{
    internal class MatchMonitorThread : BackgroundWorker
    {
        #region Members
        private LogOperations _logOperations;
        private MatchOperations _matchOperations;
        /// <summary>
        /// Stamped onto every log event; match data events take the serial number from the record
        /// itself instead.
        /// </summary>
        private string _serialNumber = null;
        /// <summary>
        /// Highest LogUID already handled; entries at or below it are skipped. It is read and
        /// written only on the worker thread, by DoWork and ProcMatchLog.
        /// </summary>
        private int _lastID;
        #endregion

        #region Properties
        /// <summary>
        /// Pause in milliseconds between successful polls. It is read on every loop pass, so a
        /// change takes effect from the next cycle; the error path uses a fixed 5000 ms instead.
        /// </summary>
        public int TimeInterval { get; set; }
        #endregion

        #region Events
        /// <summary>
        /// Handlers are called synchronously from the polling loop. An exception thrown by a
        /// handler lands in the loop's general catch, is reported through MonitorError and delays
        /// the next poll by 5 seconds.
        /// </summary>
        internal delegate void FoundMatchLogEventHandler(FoundMatchLogEventArgs foundMatchLogEventArgs);
        internal event FoundMatchLogEventHandler FoundMatchLog;
        internal delegate void AccessEventLogEventHandler(AccessEventLogEventArgs eventLogEventArgs);
        internal event AccessEventLogEventHandler FoundAccessEventLog;

        internal delegate void FoundMatchDataEventHandler(FoundMatchDataEventArgs foundMatchDataEventArgs);
        internal event FoundMatchDataEventHandler FoundAccessMatchData;

        internal delegate void DeviceEventLogEventHandler(DeviceEventLogEventArgs eventLogEventArgs);
        internal event DeviceEventLogEventHandler FoundDeviceEventLog;

        /// <summary>
        /// Receives only ex.Message; the exception object and its stack trace are not passed on.
        /// </summary>
        internal delegate void MonitorExceptionEventHandler(string message);
        internal event MonitorExceptionEventHandler MonitorError;
        #endregion

        #region Constructor
        internal MatchMonitorThread(LogOperations logOperations, MatchOperations matchOperations, string serialNumber, int timeInterval)
        {
            _logOperations = logOperations;
            _matchOperations = matchOperations;
            _serialNumber = serialNumber;
            TimeInterval = timeInterval;

            // Cancellation is checked once per cycle, so a stop request can take up to one poll
            // plus TimeInterval to be noticed.
            DoWork += new DoWorkEventHandler(_backgroundWorker_DoWork);
        }
        #endregion

        #region Methods

        private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            try
            {
                // Remember the latest log and clear match data
                List<Log> logs = _logOperations.GetLatestLogs(1);
                // Seeding _lastID with the newest LogUID keeps logs written before the monitor
                // started from being reported. If the list is empty or the call throws, _lastID
                // keeps its prior value (0 on a first run), and the first pass reports up to 10
                // existing logs.
                if (logs.Count > 0) _lastID = logs[0].LogUID;

                // Discards any match record left from before startup. Failures anywhere in this
                // setup block are swallowed, and the loop starts anyway.
                _matchOperations.ClearMatchData();
            }
            catch { }

            while (!worker.CancellationPending)
            {
                try
                {
                    // Logs are handled before match data in each cycle. When either call throws,
                    // this sleep is skipped and the catch below sleeps instead.
                    ProcMatchLog();
                    ProcMatchData();
                    Thread.Sleep(TimeInterval);
                }
                catch (LockStateException)
                {
                    // LockStateException ends the worker at once, marked as cancelled, without
                    // raising MonitorError.
                    e.Cancel = true;
                    return;
                }
                catch (Exception ex)
                {
                    // Any other failure is reported and the loop retries after 5 seconds. Work
                    // already done in the failed cycle stays done, including any advance of
                    // _lastID.
                    if (MonitorError != null) MonitorError(ex.Message);
                    Thread.Sleep(5000);
                }
            }

            // Normal exit after a cancellation request: the run is reported as cancelled, with
            // Result set to false.
            e.Result = false;
            e.Cancel = true;
        }

        private void ProcMatchData()
        {
            // With no subscriber, match data is neither fetched nor cleared, so a stored record
            // stays in place until a handler is attached.
            if (FoundAccessMatchData == null) return;

            CommonCollectionResponseData<MatchData> matchDatas = null;
            matchDatas = _matchOperations.GetMatchData();

            if (matchDatas != null && matchDatas.Items != null && matchDatas.Items.Length > 0)
            {
                // Only the first record is turned into an event in each cycle.
                MatchData matchData = matchDatas.Items[0];

                FoundMatchDataEventArgs foundMatchDataEventArgs = new FoundMatchDataEventArgs();
                foundMatchDataEventArgs.Completed = true;
                foundMatchDataEventArgs.EncounterId = matchData.EncounterId;
                // RoundtripKind keeps the Kind implied by the text: a trailing Z gives Utc, an
                // offset gives Local, and no zone gives Unspecified. A null or malformed timestamp
                // throws, which aborts the cycle before the event is raised or the data is
                // cleared.
                foundMatchDataEventArgs.Timestamp = DateTime.Parse(matchData.Timestamp, null, System.Globalization.DateTimeStyles.RoundtripKind);
                foundMatchDataEventArgs.SerialNumber = matchData.SerialNumber;
                foundMatchDataEventArgs.UUID = matchData.UUID;
                foundMatchDataEventArgs.LogId = matchData.LogId;

                // Manage eye image
                if (matchData.LeftEye != null && matchData.LeftEye.Length > 0)
                {
                    // Each image keeps its raw decoded bytes plus a GDI+ Image decoded from a
                    // second copy of the same Base64 text. A null or empty string leaves both
                    // unset, and invalid Base64 throws FormatException out of the cycle.
                    foundMatchDataEventArgs.LeftEye8bitBmpByteArray = Convert.FromBase64String(matchData.LeftEye);
                    MemoryStream ms = new MemoryStream(Convert.FromBase64String(matchData.LeftEye));
                    {
                        foundMatchDataEventArgs.LeftEye = Image.FromStream(ms);
                    }    

                    // Quality metrics are attached only when the matching eye image is present.
                    foundMatchDataEventArgs.LeftEyeImageQualityMetrics = new ImageQualityMetrics(matchData.LeftEyeUsableIrisArea, matchData.LeftEyeQualityScore, matchData.LeftEyeQualityOk);
                }

                if (matchData.RightEye != null && matchData.RightEye.Length > 0)
                {
                    foundMatchDataEventArgs.RightEye8bitBmpByteArray = Convert.FromBase64String(matchData.RightEye);
                    MemoryStream ms = new MemoryStream(Convert.FromBase64String(matchData.RightEye));
                    {
                        foundMatchDataEventArgs.RightEye = Image.FromStream(ms);
                    }

                    foundMatchDataEventArgs.RightEyeImageQualityMetrics = new ImageQualityMetrics(matchData.RightEyeUsableIrisArea, matchData.RightEyeQualityScore, matchData.RightEyeQualityOk);
                }

                // Manage iris template
                foundMatchDataEventArgs.IrisTemplate = CreateIrisTemplate(matchData.LeftEyeIrisTemplate, matchData.RightEyeIrisTemplate);

                // Manage iris-off-face image
                if (matchData.IrisOffFace != null && matchData.IrisOffFace.Length > 0)
                {
                    foundMatchDataEventArgs.IrisOffFace24bitBmpByteArray = null;
                    MemoryStream ms = new MemoryStream(Convert.FromBase64String(matchData.IrisOffFace));
                    {
                        foundMatchDataEventArgs.IrisOffFace = Image.FromStream(ms);
                    }
                }

                // Manage far-off-face image
                if (matchData.FarOffFace != null && matchData.FarOffFace.Length > 0)
                {
                    foundMatchDataEventArgs.FarOffFace24bitBmpByteArray = Convert.FromBase64String(matchData.FarOffFace);
                    MemoryStream ms = new MemoryStream(Convert.FromBase64String(matchData.FarOffFace));
                    {
                        foundMatchDataEventArgs.FarOffFace = Image.FromStream(ms);
                    }

                    // Face metadata and feature bytes are read only when the image is present. The
                    // same pattern repeats for the far-on, near-off and near-on faces below.
                    foundMatchDataEventArgs.FarOffFaceFeatureInfo = new FaceFeatureInfo(matchData.FarOffFaceEyeWidth, matchData.FarOffFaceFeatureSize, matchData.FarOffFaceFrontalFaceScore, matchData.FarOffFaceLeftEyeX, matchData.FarOffFaceRightEyeX, matchData.FarOffFaceRoll, matchData.FarOffFaceScore, matchData.FarOffFaceLEDState, matchData.FarOffFaceAlgoVersion);
                    // CreateFaceFeature returns an object even for an empty feature string, so
                    // this property is non-null whenever the image exists.
                    foundMatchDataEventArgs.FarOffFaceFeature = CreateFaceFeature(matchData.FarOffFaceFeature);
                }

                // Manage far-on-face image
                if (matchData.FarOnFace != null && matchData.FarOnFace.Length > 0)
                {
                    foundMatchDataEventArgs.FarOnFace8bitBmpByteArray = Convert.FromBase64String(matchData.FarOnFace);
                    MemoryStream ms = new MemoryStream(Convert.FromBase64String(matchData.FarOnFace));
                    {
                        foundMatchDataEventArgs.FarOnFace = Image.FromStream(ms);
                    }

                    foundMatchDataEventArgs.FarOnFaceFeatureInfo = new FaceFeatureInfo(matchData.FarOnFaceEyeWidth, matchData.FarOnFaceFeatureSize, matchData.FarOnFaceFrontalFaceScore, matchData.FarOnFaceLeftEyeX, matchData.FarOnFaceRightEyeX, matchData.FarOnFaceRoll, matchData.FarOnFaceScore, matchData.FarOnFaceLEDState, matchData.FarOnFaceAlgoVersion);
                    foundMatchDataEventArgs.FarOnFaceFeature = CreateFaceFeature(matchData.FarOnFaceFeature);
                }
                
                // Manage near-off-face image
                if (matchData.NearOffFace != null && matchData.NearOffFace.Length > 0)
                {
                    foundMatchDataEventArgs.NearOffFace24bitBmpByteArray = Convert.FromBase64String(matchData.NearOffFace);
                    MemoryStream ms = new MemoryStream(Convert.FromBase64String(matchData.NearOffFace));
                    {
                        foundMatchDataEventArgs.NearOffFace = Image.FromStream(ms);
                    }

                    foundMatchDataEventArgs.NearOffFaceFeatureInfo = new FaceFeatureInfo(matchData.NearOffFaceEyeWidth, matchData.NearOffFaceFeatureSize, matchData.NearOffFaceFrontalFaceScore, matchData.NearOffFaceLeftEyeX, matchData.NearOffFaceRightEyeX, matchData.NearOffFaceRoll, matchData.NearOffFaceScore, matchData.NearOffFaceLEDState, matchData.NearOffFaceAlgoVersion);
                    foundMatchDataEventArgs.NearOffFaceFeature = CreateFaceFeature(matchData.NearOffFaceFeature);
                }

                // Manage near-on-face image
                if (matchData.NearOnFace != null && matchData.NearOnFace.Length > 0)
                {
                    foundMatchDataEventArgs.NearOnFace8bitBmpByteArray = Convert.FromBase64String(matchData.NearOnFace);
                    MemoryStream ms = new MemoryStream(Convert.FromBase64String(matchData.NearOnFace));
                    {
                        foundMatchDataEventArgs.NearOnFace = Image.FromStream(ms);
                    }

                    foundMatchDataEventArgs.NearOnFaceFeatureInfo = new FaceFeatureInfo(matchData.NearOnFaceEyeWidth, matchData.NearOnFaceFeatureSize, matchData.NearOnFaceFrontalFaceScore, matchData.NearOnFaceLeftEyeX, matchData.NearOnFaceRightEyeX, matchData.NearOnFaceRoll, matchData.NearOnFaceScore, matchData.NearOnFaceLEDState, matchData.NearOnFaceAlgoVersion);
                    foundMatchDataEventArgs.NearOnFaceFeature = CreateFaceFeature(matchData.NearOnFaceFeature);
                }

                // The handler runs before ClearMatchData. If the handler throws, the clear is
                // skipped for this cycle and the exception goes to the loop's catch.
                FoundAccessMatchData(foundMatchDataEventArgs);
                _matchOperations.ClearMatchData();
            }
        }


        private void ProcMatchLog()
        {
            List<Log> logs = new List<Log>();
            
            // Only 10 entries are requested per poll, and the code treats logs[0] as the newest.
            // When more than 10 new entries appear between polls, those outside the returned 10
            // are passed over once _lastID moves beyond them.
            logs = _logOperations.GetLatestLogs(10);

            // Early exit: if the newest entry is not above _lastID, nothing new has arrived and
            // the list is not walked.
            if (logs != null && logs.Count > 0 && logs[0].LogUID > _lastID)
            {
                // Reversing to oldest-first makes events fire in LogUID order and lets _lastID
                // rise steadily as each entry is handled.
                logs.Reverse();

                foreach (Log log in logs)
                {
                    // Checked per entry because a batch can mix old and new logs. For example,
                    // with _lastID 103 and fetched IDs 101 to 110, entries 101 to 103 are skipped
                    // and 104 to 110 are raised.
                    if (log.LogUID > _lastID)
                    {
                        // Recognition entries become access events, and every other EventType
                        // becomes a device event. In both cases a FoundMatchLog event follows for
                        // the same entry.
                        if (log.EventType == "Recognition")
                        {
                            AccessEventLogEventArgs accessEventLogEventArgs = new AccessEventLogEventArgs();

                            accessEventLogEventArgs.Type = LogEventType.Recognition;
                            accessEventLogEventArgs.SerialNumber = _serialNumber;
                            accessEventLogEventArgs.Timestamp = log.Timestamp;
                            accessEventLogEventArgs.Info = log.Info;
                            accessEventLogEventArgs.SubjectUID = log.SubjectUID;
                            accessEventLogEventArgs.ResultInfo = log.AdditionalData;
                            accessEventLogEventArgs.Image = log.MatchedFaceImage;

                            // The checks run in order on the whole AdditionalData string,
                            // case-sensitively. A string containing both Allowed and Denied counts
                            // as Allowed, and lowercase allowed gives Unknown. A null
                            // AdditionalData throws here and leaves _lastID unchanged for this
                            // entry.
                            if (log.AdditionalData.IndexOf("Allowed") >= 0)
                            {
                                accessEventLogEventArgs.Result = AccessEventResult.Allowed;
                            }
                            else if (log.AdditionalData.IndexOf("Denied") >= 0)
                            {
                                accessEventLogEventArgs.Result = AccessEventResult.Denied;
                            }
                            else if (log.AdditionalData.IndexOf("TimeOut") >= 0)
                            {
                                accessEventLogEventArgs.Result = AccessEventResult.Timeout;
                            }
                            else
                            {
                                accessEventLogEventArgs.Result = AccessEventResult.Unknown;
                            }

                            // Temperature is read from the text after the first slash, up to the
                            // next slash or parenthesis. For Allowed/36.5(C) the split gives
                            // Allowed, 36.5 and C), and element 1 parses as 36.5. A slash at index
                            // 0 is ignored, and a value that fails to parse leaves Temperature
                            // unset.
                            if (log.AdditionalData.IndexOf("/") > 0)
                            {
                                string[] resultInfoArray = log.AdditionalData.Split(new char[] { '/', '(' });
                                if (resultInfoArray.Length > 1)
                                {
                                    try
                                    {
                                        // InvariantCulture keeps the dot as the decimal separator
                                        // whatever the machine's culture is.
                                        accessEventLogEventArgs.Temperature = (float)Convert.ToDouble(resultInfoArray[1], System.Globalization.CultureInfo.InvariantCulture);
                                    }
                                    catch { }
                                }
                            }

                            if (FoundAccessEventLog != null)
                            {
                                FoundAccessEventLog(accessEventLogEventArgs);
                            }
                        }
                        else
                        {
                            DeviceEventLogEventArgs deviceEventLogEventArgs = new DeviceEventLogEventArgs();
                            deviceEventLogEventArgs.SerialNumber = _serialNumber;
                            deviceEventLogEventArgs.Timestamp = log.Timestamp;
                            deviceEventLogEventArgs.SubjectUID = log.SubjectUID;
                            deviceEventLogEventArgs.Info = log.Info;
                            deviceEventLogEventArgs.ResultInfo = log.AdditionalData;

                            // Type names are matched exactly, so any unlisted name, including one
                            // differing only in case, maps to LogEventType.Unknown.
                            switch(log.EventType)
                            {
                                case "General":
                                    deviceEventLogEventArgs.Type = LogEventType.General;
                                    break;
                                case "InitInfo":
                                    deviceEventLogEventArgs.Type = LogEventType.InitInfo;
                                    break;
                                case "AccessControl":
                                    deviceEventLogEventArgs.Type = LogEventType.AccessControl;
                                    break;
                                case "Network":
                                    deviceEventLogEventArgs.Type = LogEventType.Network;
                                    break;
                                case "CardsData":
                                    deviceEventLogEventArgs.Type = LogEventType.CardsData;
                                    break;
                                case "CardsDataByPC":
                                    deviceEventLogEventArgs.Type = LogEventType.CardsDataByPC;
                                    break;
                                case "PCEnrollTimeOut":
                                    deviceEventLogEventArgs.Type = LogEventType.PCEnrollTimeOut;
                                    break;
                                case "UserData":
                                    deviceEventLogEventArgs.Type = LogEventType.UserData;
                                    break;
                                case "UserDataByPC":
                                    deviceEventLogEventArgs.Type = LogEventType.UserDataByPC;
                                    break;
                                default:
                                    deviceEventLogEventArgs.Type = LogEventType.Unknown;
                                    break;
                            }

                            // Success is tested before Fail, so text containing both counts as
                            // Success.
                            if (log.AdditionalData.IndexOf("Success") >= 0)
                            {
                                deviceEventLogEventArgs.Result = DeviceEventResult.Success;
                            }
                            else if (log.AdditionalData.IndexOf("Fail") >= 0)
                            {
                                deviceEventLogEventArgs.Result = DeviceEventResult.Fail;
                            }
                            else
                            {
                                deviceEventLogEventArgs.Result = DeviceEventResult.Unknown;
                            }

                            if (FoundDeviceEventLog != null)
                            {
                                FoundDeviceEventLog(deviceEventLogEventArgs);
                            }
                        }

                        FoundMatchLogEventArgs foundMatchLogEventArgs = new FoundMatchLogEventArgs();
                        foundMatchLogEventArgs.SerialNumber = _serialNumber;
                        foundMatchLogEventArgs.Timestamp = log.Timestamp;
                        foundMatchLogEventArgs.Info = log.Info;
                        foundMatchLogEventArgs.SubjectUID = log.SubjectUID;
                        foundMatchLogEventArgs.ResultInfo = log.AdditionalData;

                        // Unlike the access result above, the match type looks only at the text
                        // before the first slash. Allowed/36.5 gives Allowed, a status word that
                        // appears only after the slash gives Unknown, and TimeOut is not told
                        // apart here.
                        string[] loginfoArray = log.AdditionalData.Split(new char[] { '/' });
                        if (loginfoArray[0].IndexOf("Allowed") >= 0)
                        {
                            foundMatchLogEventArgs.Type = MatchType.Allowed;
                        }
                        else if (loginfoArray[0].IndexOf("Denied") >= 0)
                        {
                            foundMatchLogEventArgs.Type = MatchType.Denied;
                        }
                        else
                        {
                            foundMatchLogEventArgs.Type = MatchType.Unknown;
                        }

                        if (FoundMatchLog != null)
                        {
                            FoundMatchLog(foundMatchLogEventArgs);
                        }

                        // Advanced only after every event for this entry is raised. An exception
                        // from parsing or from a handler leaves the entry to be handled again on
                        // the next cycle, and any events already raised for it are raised again.
                        _lastID = log.LogUID;
                    }
                }
            }
        }

        /// <summary>
        /// Decodes each side on its own. A null or empty string gives a null array for that eye, an
        /// IrisTemplate is returned even when both are missing, and invalid Base64 throws
        /// FormatException to the caller.
        /// </summary>
        internal IrisTemplate CreateIrisTemplate(string leftEyeTemplateAsBase64, string rightEyeTemplateAsBase64)
        {
            byte[] leftEyeByteArray = null;
            if (leftEyeTemplateAsBase64 != null && leftEyeTemplateAsBase64.Length > 0)
            {
                leftEyeByteArray = Convert.FromBase64String(leftEyeTemplateAsBase64);
            }

            byte[] rightEyeByteArray = null;
            if (rightEyeTemplateAsBase64 != null && rightEyeTemplateAsBase64.Length > 0)
            {
                rightEyeByteArray = Convert.FromBase64String(rightEyeTemplateAsBase64);
            }

            return new IrisTemplate(leftEyeByteArray, rightEyeByteArray);
        }


        /// <summary>
        /// Same rule for a single face feature: null or empty input yields a FaceFeature built with
        /// a null array, never a null result.
        /// </summary>
        internal FaceFeature CreateFaceFeature(string faceFeatureAsBase64)
        {
            byte[] byteArray = null;
            if (faceFeatureAsBase64 != null && faceFeatureAsBase64.Length > 0)
            {
                byteArray = Convert.FromBase64String(faceFeatureAsBase64);
            }

            return new FaceFeature(byteArray);
        }
        #endregion Methods
    }
}
