/*
 * Declares the public contract of a device client as two interfaces, plus three firmware-upload
 * delegate types. IClient groups the events through which results and status reach the caller,
 * settable connection and image-format flags, and methods for connection, users, faces, cards,
 * logs, configuration, schedules, files, a push server and device discovery. IFMXClient inherits
 * all of it and adds face capture, face template extraction, firmware upload and two richer
 * connect overloads. Nothing here has behaviour, so call order, failures and threading are left to
 * the implementing class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Drawing;
using AlraTo.Client.Entities;
using AlraTo.Client.Events;
using AlraTo.Client.Enums;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace AlraTo.Client
{
    /// <summary>
    /// The three firmware-upload delegates share one signature taking FirmwareUploadEventArgs, so
    /// one handler method can be subscribed to status, completion and error alike. The onFwUpload
    /// events below are typed with them.
    /// </summary>
    public delegate void FwUploadStatusEventHandler(FirmwareUploadEventArgs eventArgs);
    public delegate void FwUploadCompletedEventHandler(FirmwareUploadEventArgs eventArgs);
    public delegate void FwUploadErrorEventHandler(FirmwareUploadEventArgs eventArgs);

    /// <summary>
    /// An implementer must supply every event, both accessors of every property and every method
    /// below. Callers holding only this interface see nothing else of the client object.
    /// </summary>
    public interface IClient
    {
        #region Device Callbacks

        /// <summary>
        /// Capture and card-read outcomes arrive through these events, split into completed,
        /// timed-out and error handlers. They cannot come back as return values, because
        /// StartReadCard and StartCapture return void.
        /// </summary>
        event PreviewImageEventHandler onPreviewImage;
        event CaptureCompletedEventHandler onCaptureCompleted;
        event CaptureTimedOutEventHandler onCaptureTimedOut;
        event CaptureErrorEventHandler onCaptureError;

        event CardReadCompletedEventHandler onCardReadCompleted;
        event CardReadTimedOutEventHandler onCardReadTimedOut;
        event CardReadErrorEventHandler onCardReadError;

        event MatchLogEventHandler onMatchLog;
        event AccessEventLogEventHandler onAccessEventLog;
        event AccessMatchDataEventHandler onAccessMatchData;
        event DeviceEventLogEventHandler onDeviceEventLog;

        event DoorStatusEventHandler onDoorStatus;
        event DeviceStatusEventHandler onDeviceStatus;

        event FwUploadStatusEventHandler onFwUploadStatus;
        event FwUploadCompletedEventHandler onFwUploadCompleted;
        event FwUploadErrorEventHandler onFwUploadError;

        event DbUploadStatusEventHandler onDbUploadStatus;
        event DbUploadCompletedEventHandler onDbUploadCompleted;
        event DbUploadErrorEventHandler onDbUploadError;

        event DisconnectedEventHandler onDisconnected;
        event CALTANORExceptionEventHandler onCALTANORException;
        event DiscoveryEventHandler onDiscoveryResult;

        event PushCaptureDataEventHandler onPushCaptureData;
        #endregion

        #region Properties

        string IPAddress { get; set; }
        string SerialNumber { get; set; }
        string DeviceVersion { get; set; }

        Boolean RawData { get; set; }
        Boolean ImageData { get; set; }
        Boolean VerticalFlip { get; set; }
        Boolean YUVSub2Mode { get; set; }
        Boolean FaceYUVSub2Mode { get; set; }
        Boolean TCPPreviewMode { get; set; }
        Boolean PreviewData { get; set; }
        #endregion

        #region Control
        void SetDoorStatusMonitor(bool enable, int interval);
        void SetDeviceStatusMonitor(bool enable, int interval);
        void SetEventLogMonitor(bool enable, int interval);

        void SetHeartBeat(bool enable, int slaveModeTimeout, int interval);
        /// <summary>
        /// Defaults declared on an interface method are compiled into each call made through
        /// IClient. So SetLockingConnection(a, true, id) through this interface passes isNetwork
        /// true and timeout 10000, whatever defaults the implementing class declares.
        /// </summary>
        void SetLockingConnection(string address, bool ssl, string lock_uid, bool isNetwork = true, int timeout = 10000);

        /// <summary>
        /// Success comes back as a bool. With the defaults, Connect(ip, false) passes ssl false, an
        /// empty id and pwd, and timeout -1.
        /// </summary>
        bool Connect(string ipAddress, bool force, bool ssl = false, string id = "", string pwd = "", int timeout = -1);
        bool IsConnected();
        void Disconnect();
        void Close();

        void ChangeLoginPassword(string id, string pwd, string new_pwd);
        #endregion

        #region User Management
        User GetUser(string uuid);
        /// <summary>
        /// GetUsers is overloaded on argument shape: a List&lt;string&gt; selects users by the
        /// listed strings, while two ints select a page. GetAllUsers takes no filter at all.
        /// </summary>
        List<User> GetUsers(List<string> data);
        List<User> GetUsers(int page, int pageSize);

        List<User> GetAllUsers();

        void AddUser(User usr);
        void AddUsers(List<User> usrs);

        void DeleteUser(string uuid);
        void DeleteUsers(List<string> users);

        void AddFace(Face face);
        void AddSubject(Subject subject);

        void AddUserInfo(UserInfo userinfo);

        void DeleteSubject(string subjectUID);
        void DeleteUserInfo(string userUID);

        void DeleteAllUsers();
        void DeleteFace(string faceUID, int subId);

        List<UserInfo> GetAllUserInfo();
        List<Face> GetAllFaces();
        List<Face> GetFaces(string userUID);
        Face GetFace(string userUID, int subId);
        int GetSubjectCount();
        Subject GetSubject(string userUID);
        List<Subject> GetAllSubjects();
        UserInfo GetUserInfoByUUID(string uuid);
        List<UserSimple> GetAllUserList();

        UserInfo GetUserInfoByCard(string card);

        void UpdateFace(Face face);
        void UpdateSubject(Subject subject);
        void UpdateUserInfoByUUID(UserInfo userInfo);
        void UpdateUserSchedule(UserInfo userInfo);

        List<UserCard> GetUserCards(String uuid);
        void AddUserCards(String uuid, List<UserCard> data);
        void DeleteUserCards(String uuid);

        UserAuthPeriod GetUserAuthPeriod(string uuid);
        void SetUserAuthPeriod(string uuid, string from, string to, Boolean used);
        /// <summary>
        /// Set and Update take identical parameters, so only the method name tells an
        /// implementation which of the two was requested.
        /// </summary>
        void UpdateUserAuthPeriod(string uuid, string from, string to, Boolean used); 
        void DeleteUserAuthPeriod(string uuid);

        #endregion

        #region Device Control


        DoorSensor CurDoorStatus();

        /// <summary>
        /// Relay() with no arguments passes forced false and duration 0.
        /// </summary>
        void Relay(Boolean forced = false, int duration = 0);
        void SetCameraMode(CameraMode mode);

        void SetTCPPreviewMode(bool on);

        bool IsCaptureStarted();
        bool IsCardReadStarted();
        /// <summary>
        /// The timeout here is a double, while StartCapture on IFMXClient takes an int.
        /// </summary>
        void StartReadCard(double timeout = -1d);
        void StopCapture();
        void StopReadCard();
        void SetDeviceTime(string time);

        CameraMode GetCameraMode();

        int GetAntiPassbackEnable();
        void SetAntiPassbackEnable(int type);
        void ClearAPBStatus(string uuid);
        void ClearAPBStatusAll();


        /// <summary>
        /// The load and save methods pair on the same UploadFile selector and an optional uuid,
        /// which defaults to the empty string rather than null.
        /// </summary>
        byte[] LoadFileFromDevice(UploadFile index, string uuid = "");
        void SaveBMP24ImageToDevice(UMXImage index, byte[] image, int width, int height);
        void SaveBMP8ImageToDevice(UMXImage index, byte[] image, int width, int height);
        void SaveFileToDevice(UploadFile index, byte[] file, string uuid = "");

        void PowerOff();
        void Reboot();

        void RequestManualOperation(DeviceOperationStatus operation);
        DeviceOperationStatus GetManualOperationStatus();
        #endregion

        #region Template Control
        String IsExistTemplate(Subject subject);
        void MatchTemplate(EnrolTemplate irisTemplate, String uuid, String name, String seqUid);
        #endregion

        #region Log Management
        List<Log> GetAllLogs();
        /// <summary>
        /// Overload resolution prefers a candidate that needs no defaulted arguments. So GetLogs(5)
        /// binds to GetLogs(int fromID), and GetLogs(5, 10) binds to GetLogs(int fromID, int toID).
        /// This paged form is reached only with three arguments or with named arguments such as
        /// pageSize:.
        /// </summary>
        List<Log> GetLogs(int page, int pageSize = 50, string order = "desc");
        Log GetLog(int logUID);
        List<Log> GetLogs(int fromID);
        List<Log> GetLogs(int fromID, int toID);

        List<Log> GetLogs(AlraTo.Client.Enums.LogEventType type);
        List<Log> GetLogs(int fromID, AlraTo.Client.Enums.LogEventType type);
        List<Log> GetLogs(int fromID, int toID, AlraTo.Client.Enums.LogEventType type);

        List<Log> GetLogsFromIDToCount(int fromID, int count);

        List<Log> GetLogs(string fromDate);
        List<Log> GetLogs(string fromDate, string toDate);

        /// <summary>
        /// These two overloads take the same parameter types in different order, so the position of
        /// the LogEventType argument alone decides which one is called.
        /// </summary>
        List<Log> GetLogs(AlraTo.Client.Enums.LogEventType type, string fromDate, string toDate);
        List<Log> GetLogs(string fromDate, string toDate, AlraTo.Client.Enums.LogEventType type);

        Log GetLatestLog();
        List<Log> GetLatestLogs(int count);

        int GetLogCount();
        int GetLogCount(string fromDate, string toDate);
        int GetLogCount(AlraTo.Client.Enums.LogEventType type, string fromDate, string toDate);

        void DeleteLog(int logID);
        void DeleteLogs(int fromID, int toID);
        void DeleteLogs(string fromDate, string toDate);
        void DeleteLogs(string fromDate, string toDate, AlraTo.Client.Enums.LogEventType type);
        void DeleteLogs(AlraTo.Client.Enums.LogEventType type);

        void DeleteAllLogs();
        #endregion

        #region Setup Control
        /// <summary>
        /// Every config getter and setter has a string-keyed form. The int and string kinds also
        /// accept a DeviceProperties key, while bool and float accept only strings.
        /// </summary>
        Boolean GetConfigBool(string title);
        float GetConfigFloat(string title);
        int GetConfigInt(string title);
        int GetConfigInt(DeviceProperties title);
        string GetConfigString(string title);
        string GetConfigString(DeviceProperties title);

        void SetConfigBool(string title, Boolean value);
        void SetConfigFloat(string title, float value);
        void SetConfigInt(string title, int value);
        void SetConfigInt(DeviceProperties title, int value);
        void SetConfigString(string title, string value);
        void SetConfigString(DeviceProperties title, string value);
        string GetVersion();
        string GetPrevVersion();
        int GetRecordVersion();
        void VacuumSerivce();
        void VacuumSerivceLog();
        int GetDBSize();
        byte[] DownloadDB();
        void UploadDB(string filename);
        /// <summary>
        /// These helpers take raw pixel buffers with their width and height, the same shape
        /// accepted by SaveBMP24ImageToDevice and SaveBMP8ImageToDevice.
        /// </summary>
        Bitmap CreateBitmapFrom24bppBmpImage(int Width, int Height, byte[] baryArr24bppBmp);
        Bitmap CreateBitmapFrom8bppBmpImage(int Width, int Height, byte[] baryArr8bppBmp);
        #endregion

        #region Filter Control
        /// <summary>
        /// GetAccessScheduleTime() with no arguments passes id -1 and idx -1. The matching delete
        /// method requires id and defaults only idx.
        /// </summary>
        List<Entities.ScheduleTime> GetAccessScheduleTime(int id = -1, int idx = -1);
        void AddAccessScheduleTime(List<Entities.ScheduleTime> data);
        void UpdateAccessScheduleTime(Entities.ScheduleTime data);
        void DeleteAccessScheduleTime(int id, int idx = -1);
        List<Entities.Schedule> GetAccessSchedule(int id = -1, int idx = -1);
        void AddAccessSchedule(List<Entities.Schedule> data);
        void UpdateAccessSchedule(Entities.Schedule data);
        void DeleteAccessSchedule(int id, int idx = -1);
        List<Entities.SpecialDay> GetAccessSpecialdays();
        /// <summary>
        /// The date defaults to the empty string, and DeleteAccessSpecialday uses the same type,
        /// uuid and date triple.
        /// </summary>
        List<Entities.SpecialDay> GetAccessSpecialday(Schedule_Type type, string uuid, string date = "");
        void AddAccessSpecialday(List<Entities.SpecialDay> data);
        void UpdateAccessSpecialday(Entities.SpecialDay data);
        void DeleteAccessSpecialday(Schedule_Type type, string uuid, string date = "");
        void UpdateDeviceSchedule(int schedule);
        void ClearAccessSchedule();

        #endregion

        List<Entities.ScheduleTime> GetAccessScheduleTime_Demo(int idx);

        void DeleteAccessScheduleTime_Demo(int idx);
        void DeleteAccessSchedule_Demo(int id, int idx);

        /// <summary>
        /// StartPushServer takes only a port. SetServerPushMode takes an on/off flag together with
        /// a server address and port.
        /// </summary>
        void StartPushServer(int port);
        void StopPushServer();
        void SetServerPushMode(bool used, string server_ip, int port);

        void SendAuthResult(string uuid, string name, bool result, string wavPath = "", string msg = "");

        /// <summary>
        /// Both search methods return void, so any devices found can only be reported through the
        /// onDiscoveryResult event. The band defaults to the empty string.
        /// </summary>
        void StartSearchDevice(string band = "");
        void StopSearchDevice();
    }

    /// <summary>
    /// The Connect overload here coexists with the inherited one. Connect(ip, sn, true) binds here
    /// because its second argument is a string, while Connect(ip, false) still binds to
    /// IClient.Connect.
    /// </summary>
    public interface IFMXClient : IClient
    {
        bool Connect(string ipAddress, string serialNumber, bool checkSNEnabled, bool matchMonitor = true, bool doorMonitor = true, bool heartBeat = false, int timeout = -1, string id = "", string pwd = "");
        /// <summary>
        /// StealConnect has exactly the same parameters and defaults as the Connect overload above;
        /// only the name separates the two requests.
        /// </summary>
        bool StealConnect(string ipAddress, string serialNumber, bool checkSNEnabled, bool matchMonitor = true, bool doorMonitor = true, bool heartBeat = false, int timeout = -1, string id = "", string pwd = "");
        /// <summary>
        /// StartCapture exists only on IFMXClient, while StopCapture and IsCaptureStarted are on
        /// IClient. Code holding only an IClient can therefore stop or query a capture but cannot
        /// start one.
        /// </summary>
        void StartCapture(int timeout = -1);

        /// <summary>
        /// Unlike StartCapture, extraction returns its CaptureCompleted result directly instead of
        /// through an event. One overload reads from a path and the other from a FaceImage.
        /// </summary>
        CaptureCompleted ExtractFaceTemplate(String path);
        CaptureCompleted ExtractFaceTemplate(FaceImage faceData);
        String IsExistFaceTemplate(Face face);

        /// <summary>
        /// The file path and its size are passed as separate arguments, with the size as a long.
        /// </summary>
        void UploadFW(string filePath, Boolean forceUpdate, long fileSize);
    }
}
