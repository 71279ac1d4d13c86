using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using AlraTo.Client.Entities;
using AlraTo.Client.Exceptions;
using AlraTo.Client.Packets;
using AlraTo.Client.Packets.Schedule;
using LibUsbDotNet;
using LibUsbDotNet.Main;

namespace AlraTo.Client
{
    /// <summary>
    /// The terminal's REST calls carried over USB: each call is written to the bulk-out endpoint as
    /// an HTTP request and the reply is read back from the bulk-in endpoint. A reply status other
    /// than 2xx becomes a UsbConditionException whose message holds the status code.
    /// </summary>
    internal class UsbClient : IRestClient
    {
        private readonly string _address;
        private int _timeout = 10000;
        private UsbDevice _device;
        private UsbEndpointReader _reader;
        private UsbEndpointWriter _writer;
        private readonly object _syncLock = new object();

        public UsbClient(string address)
        {
            _address = address;
        }

        public bool Open(int timeout)
        {
            _timeout = timeout;
            Close();

            foreach (UsbRegistry registry in UsbDevice.AllDevices)
            {
                if (registry.SymbolicName != _address)
                    continue;

                if (registry.Open(out _device))
                {
                    _reader = _device.OpenEndpointReader(ReadEndpointID.Ep01);
                    _writer = _device.OpenEndpointWriter(WriteEndpointID.Ep01);
                    return true;
                }
            }
            return false;
        }

        public void Close()
        {
            if (_device != null && _device.IsOpen)
                _device.Close();

            _device = null;
            _reader = null;
            _writer = null;
        }

        public List<UsbDeviceProperties> GetUsbList(string name)
        {
            List<UsbDeviceProperties> list = new List<UsbDeviceProperties>();
            foreach (UsbRegistry registry in UsbDevice.AllDevices)
            {
                if (!string.IsNullOrEmpty(name) && (registry.FullName == null || registry.FullName.IndexOf(name, StringComparison.OrdinalIgnoreCase) < 0))
                    continue;

                list.Add(new UsbDeviceProperties
                {
                    Address = registry.SymbolicName,
                    DeviceDescription = registry.FullName,
                    manufacturer = GetProperty(registry, "Mfg"),
                    LocationInformation = GetProperty(registry, "LocationInformation"),
                    PhysicalDeviceObjectName = GetProperty(registry, "PhysicalDeviceObjectName"),
                });
            }
            return list;
        }

        private static string GetProperty(UsbRegistry registry, string key)
        {
            object value;
            if (registry.DeviceProperties != null && registry.DeviceProperties.TryGetValue(key, out value) && value != null)
                return value.ToString();
            return null;
        }

        public void StartUSBUpdateFW(bool force, long fileSize)
        {
            Request<object>(force ? "PUT" : "POST", "/1.0/update/start?file_size=" + Format(fileSize), null);
        }

        private static string Format(object value)
        {
            if (value is bool)
                return (bool)value ? "true" : "false";
            return Uri.EscapeDataString(Convert.ToString(value, CultureInfo.InvariantCulture) ?? "");
        }

        private T Request<T>(string method, string path, object body)
        {
            byte[] content = new byte[0];
            if (body is Stream)
            {
                using (MemoryStream buffer = new MemoryStream())
                {
                    ((Stream)body).CopyTo(buffer);
                    content = buffer.ToArray();
                }
            }
            else if (body != null)
            {
                using (MemoryStream buffer = new MemoryStream())
                {
                    new DataContractJsonSerializer(body.GetType()).WriteObject(buffer, body);
                    content = buffer.ToArray();
                }
            }

            byte[] header = Encoding.ASCII.GetBytes(string.Format("{0} {1} HTTP/1.1\r\nHost: usb\r\nContent-Type: application/json\r\nContent-Length: {2}\r\n\r\n", method, path, content.Length));
            byte[] request = new byte[header.Length + content.Length];
            Buffer.BlockCopy(header, 0, request, 0, header.Length);
            Buffer.BlockCopy(content, 0, request, header.Length, content.Length);

            int status;
            string reason;
            byte[] reply;
            lock (_syncLock)
            {
                if (_writer == null || _reader == null)
                    throw new UsbConditionException(_address, "The USB device is not open.");

                int written;
                ErrorCode writeResult = _writer.Write(request, _timeout, out written);
                if (writeResult != ErrorCode.Success)
                    throw new UsbConditionException(_address, writeResult.ToString());

                reply = ReadReply(out status, out reason);
            }

            if (status < 200 || status > 299)
                throw new UsbConditionException(_address, string.Format("{0} {1}", status, reason));

            if (typeof(T) == typeof(object) || reply.Length == 0)
                return default(T);

            using (MemoryStream stream = new MemoryStream(reply))
                return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(stream);
        }

        private byte[] ReadReply(out int status, out string reason)
        {
            MemoryStream received = new MemoryStream();
            byte[] buffer = new byte[64 * 1024];
            int headerEnd = -1;
            int contentLength = 0;
            status = 0;
            reason = "";

            while (true)
            {
                int read;
                ErrorCode readResult = _reader.Read(buffer, _timeout, out read);
                if (readResult != ErrorCode.Success)
                    throw new UsbConditionException(_address, readResult.ToString());
                received.Write(buffer, 0, read);

                byte[] data = received.ToArray();
                if (headerEnd < 0)
                {
                    string text = Encoding.ASCII.GetString(data);
                    int end = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                    if (end < 0)
                        continue;

                    headerEnd = end + 4;
                    string[] lines = text.Substring(0, end).Split(new[] { "\r\n" }, StringSplitOptions.None);
                    string[] statusLine = lines[0].Split(new[] { ' ' }, 3);
                    status = Convert.ToInt32(statusLine[1]);
                    reason = statusLine.Length > 2 ? statusLine[2] : "";
                    foreach (string line in lines)
                    {
                        if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                            contentLength = Convert.ToInt32(line.Substring("Content-Length:".Length).Trim());
                    }
                }

                if (data.Length - headerEnd >= contentLength)
                {
                    byte[] content = new byte[contentLength];
                    Buffer.BlockCopy(data, headerEnd, content, 0, contentLength);
                    return content;
                }
            }
        }

        public VersionResponseData GetVersion()
        {
            return Request<VersionResponseData>("GET", "/1.0/version", null);
        }

        public LockResponseData TryLock(LockData data)
        {
            return Request<LockResponseData>("POST", "/1.0/lock", data);
        }

        public LockResponseData StealLock(LockData data)
        {
            return Request<LockResponseData>("PUT", "/1.0/lock", data);
        }

        public void Unlock(string lockUID)
        {
            Request<object>("DELETE", "/1.0/lock/" + Format(lockUID), null);
        }

        public void ChangeLockPassword(LockAccountData data)
        {
            Request<object>("PUT", "/1.0/lock/chpasswd", data);
        }

        public void HeartBeat()
        {
            Request<object>("POST", "/1.0/heartbeat", null);
        }

        public CurDoorStatusResponseData CurDoorStatus(string lockUID)
        {
            return Request<CurDoorStatusResponseData>("GET", "/1.0/config/curDoorStatus?lock_uid=" + Format(lockUID), null);
        }

        public DoorStatusResponseData GetDoorStatus(string lockUID)
        {
            return Request<DoorStatusResponseData>("GET", "/1.0/config/door-status?lock_uid=" + Format(lockUID), null);
        }

        public void Relay(string lockUID, bool forced, int duration)
        {
            Request<object>("PUT", "/1.0/config/relay?lock_uid=" + Format(lockUID) + "&forced=" + Format(forced) + "&duration=" + Format(duration), null);
        }

        public ConfigData GetConfig(string lockUID, string title, string type)
        {
            return Request<ConfigData>("GET", "/1.0/config/" + Format(title) + "/" + Format(type) + "?lock_uid=" + Format(lockUID), null);
        }

        public void SetConfig(string lockUID, string title, string type, ConfigData configData)
        {
            Request<object>("PUT", "/1.0/config/" + Format(title) + "/" + Format(type) + "?lock_uid=" + Format(lockUID), configData);
        }

        public CameraConfigurationData GetCameraConfig(string lockUID)
        {
            return Request<CameraConfigurationData>("GET", "/1.0/camera?lock_uid=" + Format(lockUID), null);
        }

        public CameraControlResponseData SetCameraConfig(string lockUID, CameraConfigurationData cameraConfiguration)
        {
            return Request<CameraControlResponseData>("POST", "/1.0/camera?lock_uid=" + Format(lockUID), cameraConfiguration);
        }

        public void StartReadCard(string lockUID)
        {
            Request<object>("POST", "/1.0/control/card/start?lock_uid=" + Format(lockUID), null);
        }

        public void StopReadCard(string lockUID)
        {
            Request<object>("POST", "/1.0/control/card/stop?lock_uid=" + Format(lockUID), null);
        }

        public void ClearAPBStatusAll(string lockUID)
        {
            Request<object>("POST", "/1.0/control/apb/clearall?lock_uid=" + Format(lockUID), null);
        }

        public void ClearAPBStatus(string lockUID, string id)
        {
            Request<object>("POST", "/1.0/control/apb/clear/" + Format(id) + "?lock_uid=" + Format(lockUID), null);
        }

        public CardData GetCardData(string lockUID)
        {
            return Request<CardData>("GET", "/1.0/control/card/data?lock_uid=" + Format(lockUID), null);
        }

        public CameraControlResponseData RequestSetControl(string lockUID, ControlData data)
        {
            return Request<CameraControlResponseData>("POST", "/1.0/control?lock_uid=" + Format(lockUID), data);
        }

        public void SetManualOperation(string lockUID, int operation)
        {
            Request<object>("POST", "/1.0/control/manual?lock_uid=" + Format(lockUID) + "&operation=" + Format(operation), null);
        }

        public ManualOperationData GetManualOperationStatus(string lockUID)
        {
            return Request<ManualOperationData>("GET", "/1.0/control/manual?lock_uid=" + Format(lockUID), null);
        }

        public void SetDeviceOperationMode(string lockUID, DeviceOperationMode operationModeData)
        {
            Request<object>("POST", "/1.0/control/operation?lock_uid=" + Format(lockUID), operationModeData);
        }

        public CameraControlResponseData StartCamera(string lockUID)
        {
            return Request<CameraControlResponseData>("POST", "/1.0/camera/control/start?lock_uid=" + Format(lockUID), null);
        }

        public CameraControlResponseData StartCamera(string lockUID, bool faceMode, bool glassesMode, bool bothEyeMode, bool eitherEyeMode, bool streamingMode, bool recogMode, bool yuvSub2, bool faceYuvSub2)
        {
            return Request<CameraControlResponseData>("POST", "/1.0/camera/control/start?lock_uid=" + Format(lockUID) + "&face_mode=" + Format(faceMode) + "&glasses_mode=" + Format(glassesMode) + "&both_eye_mode=" + Format(bothEyeMode) + "&either_eye_mode=" + Format(eitherEyeMode) + "&streaming_mode=" + Format(streamingMode) + "&recog_mode=" + Format(recogMode) + "&yuvsub2=" + Format(yuvSub2) + "&face_yuvsub2=" + Format(faceYuvSub2), null);
        }

        public CameraControlResponseData StopCamera(string lockUID)
        {
            return Request<CameraControlResponseData>("POST", "/1.0/camera/control/stop?lock_uid=" + Format(lockUID), null);
        }

        public CameraControlResponseData StartFaceCamera(string lockUID, FaceData bigOffFaceData)
        {
            return Request<CameraControlResponseData>("POST", "/1.0/camera/control/start_face?lock_uid=" + Format(lockUID), bigOffFaceData);
        }

        public CameraControlResponseData MatchTemplate(string lockUID, string seqUID, SubjectData subjectData)
        {
            return Request<CameraControlResponseData>("POST", "/1.0/camera/control/start/matchtemplate/" + Format(seqUID) + "?lock_uid=" + Format(lockUID), subjectData);
        }

        public void PowerOff(string lockUID)
        {
            Request<object>("POST", "/1.0/camera/control/poweroff?lock_uid=" + Format(lockUID), null);
        }

        public void Reboot(string lockUID)
        {
            Request<object>("POST", "/1.0/camera/control/reboot?lock_uid=" + Format(lockUID), null);
        }

        public void SetDeviceTime(string lockUID, string date)
        {
            Request<object>("POST", "/1.0/camera/control/setDeviceTime/" + Format(date) + "?lock_uid=" + Format(lockUID), null);
        }

        public CameraControlResponseData CaptureWideViewImage(string lockUID)
        {
            return Request<CameraControlResponseData>("POST", "/1.0/camera/control/wide?lock_uid=" + Format(lockUID), null);
        }

        public CameraControlResponseData GetCameraControlStatus(string lockUID)
        {
            return Request<CameraControlResponseData>("GET", "/1.0/camera/control?lock_uid=" + Format(lockUID), null);
        }

        public CommonCollectionResponseData<BiometricData> GetBiometricData(string lockUID)
        {
            return Request<CommonCollectionResponseData<BiometricData>>("GET", "/1.0/biometric-data?lock_uid=" + Format(lockUID), null);
        }

        public CommonCollectionResponseData<BiometricData> GetBiometricDataVer1(string lockUID)
        {
            return Request<CommonCollectionResponseData<BiometricData>>("GET", "/1.0/biometric-data/ver1?lock_uid=" + Format(lockUID), null);
        }

        public CommonCollectionResponseData<BiometricData> GetBiometricDataVer2(string lockUID)
        {
            return Request<CommonCollectionResponseData<BiometricData>>("GET", "/1.0/biometric-data/ver2?lock_uid=" + Format(lockUID), null);
        }

        public void DeleteBiometricData(string lockUID, string id)
        {
            Request<object>("DELETE", "/1.0/biometric-data/" + Format(id) + "?lock_uid=" + Format(lockUID), null);
        }

        public PreviewResponseData GetPreviewData(string lockUID)
        {
            return Request<PreviewResponseData>("GET", "/1.0/preview?lock_uid=" + Format(lockUID), null);
        }

        public SelectedFacePreviewResponseData GetSelectedFacePreviewData(string lockUID)
        {
            return Request<SelectedFacePreviewResponseData>("GET", "/1.0/preview/selected-face?lock_uid=" + Format(lockUID), null);
        }

        public void DeleteAllSelectedFacePreviewData(string lockUID)
        {
            Request<object>("DELETE", "/1.0/preview/selected-face?lock_uid=" + Format(lockUID), null);
        }

        public PhotoEnrollResponseData<BiometricData> ExtractFaceTemplate(string lockUID, FaceImageData faceData)
        {
            return Request<PhotoEnrollResponseData<BiometricData>>("POST", "/1.0/biometric-data/photo-enroll?lock_uid=" + Format(lockUID), faceData);
        }

        public void SaveBMP8ImageToDevice(string lockUID, ImageToSaveData imageToSaveData)
        {
            Request<object>("PUT", "/1.0/biometric-data/save-8bmp?lock_uid=" + Format(lockUID), imageToSaveData);
        }

        public void SaveBMP24ImageToDevice(string lockUID, ImageToSaveData imageToSaveData)
        {
            Request<object>("PUT", "/1.0/biometric-data/save-24bmp?lock_uid=" + Format(lockUID), imageToSaveData);
        }

        public void SaveFileToDevice(string lockUID, string filename, FileData file)
        {
            Request<object>("PUT", "/1.0/biometric-data/save-file?lock_uid=" + Format(lockUID) + "&filename=" + Format(filename), file);
        }

        public FileData LoadFileFromDevice(string lockUID, string filename)
        {
            return Request<FileData>("GET", "/1.0/biometric-data/load-file?lock_uid=" + Format(lockUID) + "&filename=" + Format(filename), null);
        }

        public CommonCollectionResponseData<MatchData> GetMatchData(string lockUID)
        {
            return Request<CommonCollectionResponseData<MatchData>>("GET", "/1.0/match-data?lock_uid=" + Format(lockUID), null);
        }

        public void DeleteMatchData(string lockUID, string id)
        {
            Request<object>("DELETE", "/1.0/match-data/" + Format(id) + "?lock_uid=" + Format(lockUID), null);
        }

        public void AddUserInfo(string lockUID, UserInfoData userInfoData)
        {
            Request<object>("POST", "/1.0/user-info?lock_uid=" + Format(lockUID), userInfoData);
        }

        public CommonCollectionResponseData<UserInfoData> GetAllUserInfo(string lockUID, int page)
        {
            return Request<CommonCollectionResponseData<UserInfoData>>("GET", "/1.0/user-info?lock_uid=" + Format(lockUID) + "&page=" + Format(page), null);
        }

        public CommonCollectionResponseData<UserInfoData> GetAllUserInfo(string lockUID, int page, int pageSize)
        {
            return Request<CommonCollectionResponseData<UserInfoData>>("GET", "/1.0/user-info?lock_uid=" + Format(lockUID) + "&page=" + Format(page) + "&page_size=" + Format(pageSize), null);
        }

        public UserInfoData GetUserInfoByUUID(string lockUID, string uuid)
        {
            return Request<UserInfoData>("GET", "/1.0/user-info/uuid/" + Format(uuid) + "?lock_uid=" + Format(lockUID), null);
        }

        public UserInfoData GetUserInfoByCard(string lockUID, string card)
        {
            return Request<UserInfoData>("GET", "/1.0/user-info/card/" + Format(card) + "?lock_uid=" + Format(lockUID), null);
        }

        public void DeleteUserInfoByUUID(string lockUID, string uuid)
        {
            Request<object>("DELETE", "/1.0/user-info/uuid/" + Format(uuid) + "?lock_uid=" + Format(lockUID), null);
        }

        public void UpdateUserInfoByUUID(string lockUID, string uuid, UserInfoData userInfo)
        {
            Request<object>("PUT", "/1.0/user-info/uuid/" + Format(uuid) + "?lock_uid=" + Format(lockUID), userInfo);
        }

        public void UpdateUserSchedule(string lockUID, UserScheduleDataEx userInfo)
        {
            Request<object>("PUT", "/1.0/user-info/schedule?lock_uid=" + Format(lockUID), userInfo);
        }

        public AuthPeriodData GetUserAuthPeriod(string lockUID, string uuid)
        {
            return Request<AuthPeriodData>("GET", "/1.0/user-auth-period/uuid/" + Format(uuid) + "?lock_uid=" + Format(lockUID), null);
        }

        public void SetUserAuthPeriod(string lockUID, AuthPeriodData data)
        {
            Request<object>("POST", "/1.0/user-auth-period?lock_uid=" + Format(lockUID), data);
        }

        public void UpdateUserAuthPeriod(string lockUID, AuthPeriodData data)
        {
            Request<object>("PUT", "/1.0/user-auth-period?lock_uid=" + Format(lockUID), data);
        }

        public void DeleteUserAuthPeriod(string lockUID, string uuid)
        {
            Request<object>("DELETE", "/1.0/user-auth-period/uuid/" + Format(uuid) + "?lock_uid=" + Format(lockUID), null);
        }

        public CommonCollectionResponseData<FaceData> GetFaces(string lockUID, int page, int pageSize)
        {
            return Request<CommonCollectionResponseData<FaceData>>("GET", "/1.0/faces?lock_uid=" + Format(lockUID) + "&page=" + Format(page) + "&page_size=" + Format(pageSize), null);
        }

        public CommonCollectionResponseData<FaceData> GetFaces(string lockUID, string id)
        {
            return Request<CommonCollectionResponseData<FaceData>>("GET", "/1.0/faces/" + Format(id) + "?lock_uid=" + Format(lockUID), null);
        }

        public FaceData GetFace(string lockUID, string id, int subId)
        {
            return Request<FaceData>("GET", "/1.0/faces/" + Format(id) + "?lock_uid=" + Format(lockUID) + "&subId=" + Format(subId), null);
        }

        public CommonCollectionResponseData<FaceData> GetFaces(string lockUID, int page)
        {
            return Request<CommonCollectionResponseData<FaceData>>("GET", "/1.0/faces?lock_uid=" + Format(lockUID) + "&page=" + Format(page), null);
        }

        public void AddFace(string lockUID, FaceData faceData)
        {
            Request<object>("POST", "/1.0/faces?lock_uid=" + Format(lockUID), faceData);
        }

        public void UpdateFace(string lockUID, string id, int subId, FaceData faceData)
        {
            Request<object>("PUT", "/1.0/faces/" + Format(id) + "?lock_uid=" + Format(lockUID) + "&subId=" + Format(subId), faceData);
        }

        public void DeleteFace(string lockUID, string id, int subId)
        {
            Request<object>("DELETE", "/1.0/faces/" + Format(id) + "?lock_uid=" + Format(lockUID) + "&subId=" + Format(subId), null);
        }

        public DupUUIDResponseData IsExistFaceTemplate(string lockUID, FaceData subjectData)
        {
            return Request<DupUUIDResponseData>("PUT", "/1.0/faces/is-exist/template?lock_uid=" + Format(lockUID), subjectData);
        }

        public UserCardDatas GetUserCards(string lockUID, string uuid)
        {
            return Request<UserCardDatas>("GET", "/1.0/cards/" + Format(uuid) + "?lock_uid=" + Format(lockUID), null);
        }

        public void AddUserCards(string lockUID, UserCardDatas data)
        {
            Request<object>("POST", "/1.0/cards?lock_uid=" + Format(lockUID), data);
        }

        public void DeleteUserCards(string lockUID, string uuid)
        {
            Request<object>("DELETE", "/1.0/cards/" + Format(uuid) + "?lock_uid=" + Format(lockUID), null);
        }

        public SubjectRecordVersionData GetSubjectRecordVersion(string lockUID)
        {
            return Request<SubjectRecordVersionData>("GET", "/1.0/subjects/record-version?lock_uid=" + Format(lockUID), null);
        }

        public CommonCollectionResponseData<UserSimpleData> GetUserList(string lockUID, int page, int pageSize)
        {
            return Request<CommonCollectionResponseData<UserSimpleData>>("GET", "/1.0/subjects/user/list?lock_uid=" + Format(lockUID) + "&page=" + Format(page) + "&page_size=" + Format(pageSize), null);
        }

        public DupUUIDResponseData IsExistIrisTemplate(string lockUID, SubjectData subjectData)
        {
            return Request<DupUUIDResponseData>("PUT", "/1.0/subjects/is-exist/template?lock_uid=" + Format(lockUID), subjectData);
        }

        public void VacuumService(string lockUID)
        {
            Request<object>("POST", "/1.0/subjects/vacuum?lock_uid=" + Format(lockUID), null);
        }

        public void AddSubject(string lockUID, SubjectData subjectData)
        {
            Request<object>("POST", "/1.0/subjects?lock_uid=" + Format(lockUID), subjectData);
        }

        public CommonCollectionResponseData<SubjectData> GetSubjects(string lockUID, int page)
        {
            return Request<CommonCollectionResponseData<SubjectData>>("GET", "/1.0/subjects?lock_uid=" + Format(lockUID) + "&page=" + Format(page), null);
        }

        public CommonCollectionResponseData<SubjectData> GetSubjects(string lockUID, int page, int pageSize)
        {
            return Request<CommonCollectionResponseData<SubjectData>>("GET", "/1.0/subjects?lock_uid=" + Format(lockUID) + "&page=" + Format(page) + "&page_size=" + Format(pageSize), null);
        }

        public SubjectData GetSubject(string lockUID, string id)
        {
            return Request<SubjectData>("GET", "/1.0/subjects/" + Format(id) + "?lock_uid=" + Format(lockUID), null);
        }

        public void DeleteSubject(string lockUID, string id)
        {
            Request<object>("DELETE", "/1.0/subjects/" + Format(id) + "?lock_uid=" + Format(lockUID), null);
        }

        public void UpdateSubject(string lockUID, string id, SubjectData subjectData)
        {
            Request<object>("PUT", "/1.0/subjects/" + Format(id) + "?lock_uid=" + Format(lockUID), subjectData);
        }

        public UserCountData GetSubjectCount(string lockUID)
        {
            return Request<UserCountData>("GET", "/1.0/subjects/count?lock_uid=" + Format(lockUID), null);
        }

        public UserData GetUser(string lockUID, string uuid)
        {
            return Request<UserData>("GET", "/1.0/user/" + Format(uuid) + "?lock_uid=" + Format(lockUID), null);
        }

        public CommonCollectionResponseData<UserData> GetUsers(string lockUID, int page, int pageSize)
        {
            return Request<CommonCollectionResponseData<UserData>>("GET", "/1.0/user?lock_uid=" + Format(lockUID) + "&page=" + Format(page) + "&page_size=" + Format(pageSize), null);
        }

        public UsersData GetUsers(string lockUID, UserIDsData data)
        {
            return Request<UsersData>("POST", "/1.0/user/get-users?lock_uid=" + Format(lockUID), data);
        }

        public void AddUser(string lockUID, UserData data)
        {
            Request<object>("POST", "/1.0/user?lock_uid=" + Format(lockUID), data);
        }

        public void AddUsers(string lockUID, UsersData data)
        {
            Request<object>("POST", "/1.0/user/add-users?lock_uid=" + Format(lockUID), data);
        }

        public void DeleteUser(string lockUID, string uuid)
        {
            Request<object>("DELETE", "/1.0/user/" + Format(uuid) + "?lock_uid=" + Format(lockUID), null);
        }

        public void DeleteUsers(string lockUID, UserIDsData data)
        {
            Request<object>("PUT", "/1.0/user/delete-users?lock_uid=" + Format(lockUID), data);
        }

        public CommonCollectionResponseData<LogEntryData> GetLogsByPage(string lockUID, int page)
        {
            return Request<CommonCollectionResponseData<LogEntryData>>("GET", "/1.0/logs?lock_uid=" + Format(lockUID) + "&page=" + Format(page), null);
        }

        public CommonCollectionResponseData<LogEntryData> GetLogsByPage(string lockUID, int page, int pageSize, string order)
        {
            return Request<CommonCollectionResponseData<LogEntryData>>("GET", "/1.0/logs?lock_uid=" + Format(lockUID) + "&page=" + Format(page) + "&page_size=" + Format(pageSize) + "&order=" + Format(order), null);
        }

        public CommonCollectionResponseData<LogEntryData> GetLatestLogs(string lockUID, int pageSize)
        {
            return Request<CommonCollectionResponseData<LogEntryData>>("GET", "/1.0/logs?lock_uid=" + Format(lockUID) + "&page=1&page_size=" + Format(pageSize) + "&order=desc", null);
        }

        public LogEntryData GetLogByID(string lockUID, string id)
        {
            return Request<LogEntryData>("GET", "/1.0/logs/" + Format(id) + "?lock_uid=" + Format(lockUID), null);
        }

        public CommonCollectionResponseData<LogEntryData> GetLogsFromToID(string lockUID, int page, int fromId, int toId)
        {
            return Request<CommonCollectionResponseData<LogEntryData>>("GET", "/1.0/logs/from/to?lock_uid=" + Format(lockUID) + "&page=" + Format(page) + "&min=" + Format(fromId) + "&max=" + Format(toId), null);
        }

        public CommonCollectionResponseData<LogEntryData> GetLogsByCountFromID(string lockUID, int fromID, int count)
        {
            return Request<CommonCollectionResponseData<LogEntryData>>("GET", "/1.0/logs/from/count?from=" + Format(fromID) + "&count=" + Format(count) + "&lock_uid=" + Format(lockUID), null);
        }

        public CommonCollectionResponseData<LogEntryData> GetLogsFromID(string lockUID, int page, int from_id)
        {
            return Request<CommonCollectionResponseData<LogEntryData>>("GET", "/1.0/logs/from/to/type?lock_uid=" + Format(lockUID) + "&page=" + Format(page) + "&min=" + Format(from_id), null);
        }

        public CommonCollectionResponseData<LogEntryData> GetLogsToID(string lockUID, int page, int to_id)
        {
            return Request<CommonCollectionResponseData<LogEntryData>>("GET", "/1.0/logs/from/to/type?lock_uid=" + Format(lockUID) + "&page=" + Format(page) + "&max=" + Format(to_id), null);
        }

        public CommonCollectionResponseData<LogEntryData> GetLogsByType(string lockUID, int page, string dataType)
        {
            return Request<CommonCollectionResponseData<LogEntryData>>("GET", "/1.0/logs/from/to/type?lock_uid=" + Format(lockUID) + "&page=" + Format(page) + "&type=" + Format(dataType), null);
        }

        public CommonCollectionResponseData<LogEntryData> GetLogsByTypeFromID(string lockUID, int page, int from_id, string dataType)
        {
            return Request<CommonCollectionResponseData<LogEntryData>>("GET", "/1.0/logs/from/to/type?lock_uid=" + Format(lockUID) + "&page=" + Format(page) + "&min=" + Format(from_id) + "&type=" + Format(dataType), null);
        }

        public CommonCollectionResponseData<LogEntryData> GetLogsByTypeToID(string lockUID, int page, int to_id, string dataType)
        {
            return Request<CommonCollectionResponseData<LogEntryData>>("GET", "/1.0/logs/from/to/type?lock_uid=" + Format(lockUID) + "&page=" + Format(page) + "&max=" + Format(to_id) + "&type=" + Format(dataType), null);
        }

        public CommonCollectionResponseData<LogEntryData> GetLogsByTypeFromToID(string lockUID, int page, int from_id, int to_id, string dataType)
        {
            return Request<CommonCollectionResponseData<LogEntryData>>("GET", "/1.0/logs/from/to/type?lock_uid=" + Format(lockUID) + "&page=" + Format(page) + "&min=" + Format(from_id) + "&max=" + Format(to_id) + "&type=" + Format(dataType), null);
        }

        public CommonCollectionResponseData<LogEntryData> GetLogsFromDate(string lockUID, string date)
        {
            return Request<CommonCollectionResponseData<LogEntryData>>("GET", "/1.0/logs/from/date/" + Format(date) + "?lock_uid=" + Format(lockUID), null);
        }

        public CommonCollectionResponseData<LogEntryData> GetLogsFromDate(string lockUID, string date, int page, int pageSize)
        {
            return Request<CommonCollectionResponseData<LogEntryData>>("GET", "/1.0/logs/from/date/" + Format(date) + "?lock_uid=" + Format(lockUID) + "&page=" + Format(page) + "&page_size=" + Format(pageSize), null);
        }

        public CommonCollectionResponseData<LogEntryData> GetLogsFromToDate(string lockUID, string fromDate, string toDate)
        {
            return Request<CommonCollectionResponseData<LogEntryData>>("GET", "/1.0/logs/fromto/" + Format(fromDate) + "/" + Format(toDate) + "?lock_uid=" + Format(lockUID), null);
        }

        public CommonCollectionResponseData<LogEntryData> GetLogsFromToDate(string lockUID, string fromDate, string toDate, int page, int pageSize)
        {
            return Request<CommonCollectionResponseData<LogEntryData>>("GET", "/1.0/logs/fromto/" + Format(fromDate) + "/" + Format(toDate) + "?lock_uid=" + Format(lockUID) + "&page=" + Format(page) + "&page_size=" + Format(pageSize), null);
        }

        public CommonCollectionResponseData<LogEntryData> GetLogsByTypeFromToDate(string lockUID, string dataType, string fromDate, string toDate)
        {
            return Request<CommonCollectionResponseData<LogEntryData>>("GET", "/1.0/logs/fromto/" + Format(dataType) + "/" + Format(fromDate) + "/" + Format(toDate) + "?lock_uid=" + Format(lockUID), null);
        }

        public CommonCollectionResponseData<LogEntryData> GetLogsByTypeFromToDate(string lockUID, string dataType, string fromDate, string toDate, int page, int pageSize)
        {
            return Request<CommonCollectionResponseData<LogEntryData>>("GET", "/1.0/logs/fromto/" + Format(dataType) + "/" + Format(fromDate) + "/" + Format(toDate) + "?lock_uid=" + Format(lockUID) + "&page=" + Format(page) + "&page_size=" + Format(pageSize), null);
        }

        public LogCountData GetLogCount(string lockUID)
        {
            return Request<LogCountData>("GET", "/1.0/logs/count?lock_uid=" + Format(lockUID), null);
        }

        public LogCountData GetLogCountFromToDate(string lockUID, string fromDate, string toDate)
        {
            return Request<LogCountData>("GET", "/1.0/logs/count/" + Format(fromDate) + "/" + Format(toDate) + "?lock_uid=" + Format(lockUID), null);
        }

        public LogCountData GetLogCountByTypeFromToDate(string lockUID, string dataType, string fromDate, string toDate)
        {
            return Request<LogCountData>("GET", "/1.0/logs/count/" + Format(dataType) + "/" + Format(fromDate) + "/" + Format(toDate) + "?lock_uid=" + Format(lockUID), null);
        }

        public void VacuumServiceLog(string lockUID)
        {
            Request<object>("POST", "/1.0/logs/vacuum?lock_uid=" + Format(lockUID), null);
        }

        public void DeleteLogFromToID(string lockUID, int fromId, int toId)
        {
            Request<object>("DELETE", "/1.0/logs?lock_uid=" + Format(lockUID) + "&min=" + Format(fromId) + "&max=" + Format(toId), null);
        }

        public void DeleteLogByID(string lockUID, string id)
        {
            Request<object>("DELETE", "/1.0/logs/" + Format(id) + "?lock_uid=" + Format(lockUID), null);
        }

        public void DeleteLogFromToDate(string lockUID, string fromDate, string toDate)
        {
            Request<object>("DELETE", "/1.0/logs/fromto/" + Format(fromDate) + "/" + Format(toDate) + "?lock_uid=" + Format(lockUID), null);
        }

        public void DeleteLogFromToDateType(string lockUID, string fromDate, string toDate, string type)
        {
            Request<object>("DELETE", "/1.0/logs/fromto/" + Format(type) + "/" + Format(fromDate) + "/" + Format(toDate) + "?lock_uid=" + Format(lockUID), null);
        }

        public void DeleteLogType(string lockUID, string type)
        {
            Request<object>("DELETE", "/1.0/logs/fromto/" + Format(type) + "?lock_uid=" + Format(lockUID), null);
        }

        public void DeleteServiceLogDB(string lockUID)
        {
            Request<object>("DELETE", "/1.0/logs/db?lock_uid=" + Format(lockUID), null);
        }

        public void StartUpdateFW(string lockUID, string fileName)
        {
            Request<object>("POST", "/1.0/update/start?lock_uid=" + Format(lockUID) + "&file_name=" + Format(fileName), null);
        }

        public void StartUpdateNovaFW(string lockUID, long fileSize, string fileName)
        {
            Request<object>("POST", "/1.0/update/start?lock_uid=" + Format(lockUID) + "&file_size=" + Format(fileSize) + "&file_name=" + Format(fileName), null);
        }

        public void SendDataForUpdateFW(string lockUID, string buffSize, string fileName, Stream data)
        {
            Request<object>("POST", "/1.0/update/continuos/" + Format(buffSize) + "?lock_uid=" + Format(lockUID) + "&file_name=" + Format(fileName), data);
        }

        public FileData SendLastDataForUpdateFW(string lockUID, string buffSize, string totalSize, string fileName, Stream data)
        {
            return Request<FileData>("POST", "/1.0/update/done/" + Format(buffSize) + "/" + Format(totalSize) + "?lock_uid=" + Format(lockUID) + "&file_name=" + Format(fileName), data);
        }

        public void StartForceUpdateFW(string lockUID, string fileName)
        {
            Request<object>("PUT", "/1.0/update/start?lock_uid=" + Format(lockUID) + "&file_name=" + Format(fileName), null);
        }

        public void StartForceUpdateNovaFW(string lockUID, long fileSize, string fileName)
        {
            Request<object>("PUT", "/1.0/update/start?lock_uid=" + Format(lockUID) + "&file_size=" + Format(fileSize) + "&file_name=" + Format(fileName), null);
        }

        public void SendDataForForceUpdateFW(string lockUID, string buffSize, string fileName, Stream data)
        {
            Request<object>("PUT", "/1.0/update/continuos/" + Format(buffSize) + "?lock_uid=" + Format(lockUID) + "&file_name=" + Format(fileName), data);
        }

        public FileData SendLastDataForForceUpdateFW(string lockUID, string buffSize, string totalSize, string fileName, Stream data)
        {
            return Request<FileData>("PUT", "/1.0/update/done/" + Format(buffSize) + "/" + Format(totalSize) + "?lock_uid=" + Format(lockUID) + "&file_name=" + Format(fileName), data);
        }

        public CommonCollectionResponseData<ScheduleTypeData> GetScheduleTypes(string lockUID)
        {
            return Request<CommonCollectionResponseData<ScheduleTypeData>>("GET", "/1.0/schedule/type-info?lock_uid=" + Format(lockUID), null);
        }

        public CommonCollectionResponseData<ScheduleTypeData> GetScheduleTypeByID(string lockUID, int st_idx)
        {
            return Request<CommonCollectionResponseData<ScheduleTypeData>>("GET", "/1.0/schedule/type-info?lock_uid=" + Format(lockUID) + "&st_idx=" + Format(st_idx), null);
        }

        public CommonCollectionResponseData<ScheduleTypeData> GetScheduleTypeByIdx(string lockUID, int st_idx, int sti_idx)
        {
            return Request<CommonCollectionResponseData<ScheduleTypeData>>("GET", "/1.0/schedule/type-info?lock_uid=" + Format(lockUID) + "&st_idx=" + Format(st_idx) + "&sti_idx=" + Format(sti_idx), null);
        }

        public CommonCollectionResponseData<ScheduleTypeData> AddScheduleTypes(string lockUID, ScheduleTypeDataEx data)
        {
            return Request<CommonCollectionResponseData<ScheduleTypeData>>("POST", "/1.0/schedule/type-info?lock_uid=" + Format(lockUID), data);
        }

        public void UpdateScheduleType(string lockUID, ScheduleTypeData data)
        {
            Request<object>("PUT", "/1.0/schedule/type-info?lock_uid=" + Format(lockUID), data);
        }

        public void DeleteScheduleTypes(string lockUID)
        {
            Request<object>("DELETE", "/1.0/schedule/type-info?lock_uid=" + Format(lockUID), null);
        }

        public void DeleteScheduleTypeByID(string lockUID, int st_idx)
        {
            Request<object>("DELETE", "/1.0/schedule/type-info?lock_uid=" + Format(lockUID) + "&st_idx=" + Format(st_idx), null);
        }

        public void DeleteScheduleTypeByIdx(string lockUID, int st_idx, int sti_idx)
        {
            Request<object>("DELETE", "/1.0/schedule/type-info?lock_uid=" + Format(lockUID) + "&st_idx=" + Format(st_idx) + "&sti_idx=" + Format(sti_idx), null);
        }

        public CommonCollectionResponseData<ScheduleInfoData> GetScheduleInfos(string lockUID)
        {
            return Request<CommonCollectionResponseData<ScheduleInfoData>>("GET", "/1.0/schedule/schedule-info?lock_uid=" + Format(lockUID), null);
        }

        public CommonCollectionResponseData<ScheduleInfoData> GetScheduleInfoByID(string lockUID, int sc_idx)
        {
            return Request<CommonCollectionResponseData<ScheduleInfoData>>("GET", "/1.0/schedule/schedule-info?lock_uid=" + Format(lockUID) + "&sc_idx=" + Format(sc_idx), null);
        }

        public CommonCollectionResponseData<ScheduleInfoData> GetScheduleInfoByIdx(string lockUID, int sc_idx, int si_idx)
        {
            return Request<CommonCollectionResponseData<ScheduleInfoData>>("GET", "/1.0/schedule/schedule-info?lock_uid=" + Format(lockUID) + "&sc_idx=" + Format(sc_idx) + "&si_idx=" + Format(si_idx), null);
        }

        public CommonCollectionResponseData<ScheduleInfoData> AddScheduleInfos(string lockUID, ScheduleInfoDataEx data)
        {
            return Request<CommonCollectionResponseData<ScheduleInfoData>>("POST", "/1.0/schedule/schedule-info?lock_uid=" + Format(lockUID), data);
        }

        public void UpdateScheduleInfo(string lockUID, ScheduleInfoData data)
        {
            Request<object>("PUT", "/1.0/schedule/schedule-info?lock_uid=" + Format(lockUID), data);
        }

        public void DeleteScheduleInfos(string lockUID)
        {
            Request<object>("DELETE", "/1.0/schedule/schedule-info?lock_uid=" + Format(lockUID), null);
        }

        public void DeleteScheduleInfoByID(string lockUID, int sc_idx)
        {
            Request<object>("DELETE", "/1.0/schedule/schedule-info?lock_uid=" + Format(lockUID) + "&sc_idx=" + Format(sc_idx), null);
        }

        public void DeleteScheduleInfoByIdx(string lockUID, int sc_idx, int si_idx)
        {
            Request<object>("DELETE", "/1.0/schedule/schedule-info?lock_uid=" + Format(lockUID) + "&sc_idx=" + Format(sc_idx) + "&si_idx=" + Format(si_idx), null);
        }

        public CommonCollectionResponseData<SpecialDayData> GetSpecialDays(string lockUID)
        {
            return Request<CommonCollectionResponseData<SpecialDayData>>("GET", "/1.0/schedule/specialday-info?lock_uid=" + Format(lockUID), null);
        }

        public CommonCollectionResponseData<SpecialDayData> GetSpecialDay(string lockUID, string type, string uuid)
        {
            return Request<CommonCollectionResponseData<SpecialDayData>>("GET", "/1.0/schedule/specialday-info?lock_uid=" + Format(lockUID) + "&sd_type=" + Format(type) + "&uuid=" + Format(uuid), null);
        }

        public CommonCollectionResponseData<SpecialDayData> GetSpecialDayByDate(string lockUID, string type, string uuid, string date)
        {
            return Request<CommonCollectionResponseData<SpecialDayData>>("GET", "/1.0/schedule/specialday-info?lock_uid=" + Format(lockUID) + "&sd_type=" + Format(type) + "&uuid=" + Format(uuid) + "&sd_date=" + Format(date), null);
        }

        public CommonCollectionResponseData<SpecialDayData> AddSpecialDays(string lockUID, SpecialDayDataEx data)
        {
            return Request<CommonCollectionResponseData<SpecialDayData>>("POST", "/1.0/schedule/specialday-info?lock_uid=" + Format(lockUID), data);
        }

        public void UpdateSpecialDay(string lockUID, SpecialDayData data)
        {
            Request<object>("PUT", "/1.0/schedule/specialday-info?lock_uid=" + Format(lockUID), data);
        }

        public void DeleteSpecialDay(string lockUID, string sd_type, string uuid)
        {
            Request<object>("DELETE", "/1.0/schedule/specialday-info?lock_uid=" + Format(lockUID) + "&sd_type=" + Format(sd_type) + "&uuid=" + Format(uuid), null);
        }

        public void DeleteSpecialDayByDate(string lockUID, string sd_type, string uuid, string sd_date)
        {
            Request<object>("DELETE", "/1.0/schedule/specialday-info?lock_uid=" + Format(lockUID) + "&sd_type=" + Format(sd_type) + "&uuid=" + Format(uuid) + "&sd_date=" + Format(sd_date), null);
        }

        public void UpdateDeviceSchedule(string lockUID, int sc_idx)
        {
            Request<object>("POST", "/1.0/schedule/device-schedule?lock_uid=" + Format(lockUID) + "&sc_idx=" + Format(sc_idx), null);
        }

        public void DeleteAllSchedule(string lockUID)
        {
            Request<object>("DELETE", "/1.0/schedule/all?lock_uid=" + Format(lockUID), null);
        }

        public CommonCollectionResponseData<ScheduleTypeData> GetScheduleType_Demo(string lockUID, int sti_idx)
        {
            return Request<CommonCollectionResponseData<ScheduleTypeData>>("GET", "/1.0/schedule/type-info?lock_uid=" + Format(lockUID) + "&sti_idx=" + Format(sti_idx), null);
        }

        public void DeleteScheduleType_Demo(string lockUID, int sti_idx)
        {
            Request<object>("DELETE", "/1.0/schedule/type-info?lock_uid=" + Format(lockUID) + "&sti_idx=" + Format(sti_idx), null);
        }

        public void DeleteScheduleInfo_Demo(string lockUID, int sc_idx)
        {
            Request<object>("DELETE", "/1.0/schedule/schedule-info?lock_uid=" + Format(lockUID) + "&sc_idx=" + Format(sc_idx), null);
        }

        public void DeleteScheduleInfoByIdx_Demo(string lockUID, int sc_idx, int si_idx)
        {
            Request<object>("DELETE", "/1.0/schedule/schedule-info?lock_uid=" + Format(lockUID) + "&sc_idx=" + Format(sc_idx) + "&si_idx=" + Format(si_idx), null);
        }

        public DatabaseResponseData GetDataBaseSize(string lockUID)
        {
            return Request<DatabaseResponseData>("GET", "/1.0/database/size?lock_uid=" + Format(lockUID), null);
        }

        public DatabaseResponseData GetDataBase(string lockUID)
        {
            return Request<DatabaseResponseData>("GET", "/1.0/database?lock_uid=" + Format(lockUID), null);
        }

        public DatabaseResponseData GetDataBaseByIndex(string index, string lockUID)
        {
            return Request<DatabaseResponseData>("GET", "/1.0/database/partial/" + Format(index) + "?lock_uid=" + Format(lockUID), null);
        }

        public void StartUpdateDB(string lockUID)
        {
            Request<object>("POST", "/1.0/database/start?lock_uid=" + Format(lockUID), null);
        }

        public void SendDataForUpdateDB(string lockUID, string size, Stream data)
        {
            Request<object>("POST", "/1.0/database/continuos/" + Format(size) + "?lock_uid=" + Format(lockUID), data);
        }

        public FileData SendLastDataForUpdateDB(string lockUID, string size, string totalSize, Stream data)
        {
            return Request<FileData>("POST", "/1.0/database/done/" + Format(size) + "/" + Format(totalSize) + "?lock_uid=" + Format(lockUID), data);
        }

        public void StartUpdateEyeLockFullDB(string lockUID)
        {
            Request<object>("POST", "/1.0/database/start/EyeLockFull?lock_uid=" + Format(lockUID), null);
        }

        public void SendDataForUpdateEyeLockFullDB(string lockUID, string size, Stream data)
        {
            Request<object>("POST", "/1.0/database/continuos/" + Format(size) + "/EyeLockFull?lock_uid=" + Format(lockUID), data);
        }

        public FileData SendLastDataForUpdateEyeLockFullDB(string lockUID, string size, string totalSize, Stream data)
        {
            return Request<FileData>("POST", "/1.0/database/done/" + Format(size) + "/" + Format(totalSize) + "/EyeLockFull?lock_uid=" + Format(lockUID), data);
        }

        public void StartUpdateEyeLockPartDB(string lockUID)
        {
            Request<object>("POST", "/1.0/database/start/EyeLockPart?lock_uid=" + Format(lockUID), null);
        }

        public void SendDataForUpdateEyeLockPartDB(string lockUID, string size, Stream data)
        {
            Request<object>("POST", "/1.0/database/continuos/" + Format(size) + "/EyeLockPart?lock_uid=" + Format(lockUID), data);
        }

        public FileData SendLastDataForUpdateEyeLockPartDB(string lockUID, string size, string totalSize, Stream data)
        {
            return Request<FileData>("POST", "/1.0/database/done/" + Format(size) + "/" + Format(totalSize) + "/EyeLockPart?lock_uid=" + Format(lockUID), data);
        }

        public void Test()
        {
            Request<object>("GET", "/1.0/test", null);
        }
    }
}
