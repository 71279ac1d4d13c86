/*
 * Declares the HTTP interface a client uses to drive a device. It covers version and heartbeat,
 * locking, configuration and relay, camera and card control, biometric and face templates, users
 * and subjects, logs, firmware and database uploads, and schedules. Each attributed method becomes
 * one request through WCF's web programming model: WebGet means GET, WebInvoke names its verb,
 * UriTemplate variables bind to parameters by name, and a parameter left out of the template is
 * sent as the JSON or stream body. Most operations carry the device's lock UID as the lock_uid
 * query value. Firmware and database uploads are split over start, continuos and done routes, and
 * the interface itself enforces no call order between them.
 */
using AlraTo.Client.Packets;
using AlraTo.Client.Packets.Schedule;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace AlraTo.Client {
    /// <summary>
    /// ServiceContract lets WCF build a contract description from this interface. Only methods that
    /// carry OperationContract become operations, and every operation name in the contract must be
    /// unique, so the overloads below set Name to tell them apart.
    /// </summary>
    [ServiceContract]
    interface IRestClient {
        /// <summary>
        /// Sends a GET with no lock UID, no parameters and no body, and reads the JSON reply into
        /// VersionResponseData.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "/1.0/version", ResponseFormat = WebMessageFormat.Json)]
        VersionResponseData GetVersion();

        /// <summary>
        /// TryLock and StealLock share the /1.0/lock URI and the LockData body, so only the verb
        /// separates the two requests: POST here and PUT for StealLock. Name repeats the method
        /// name, so the operation name is unchanged.
        /// </summary>
        [OperationContract(Name = "TryLock"), WebInvoke(Method = "POST", UriTemplate = "/1.0/lock", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        LockResponseData TryLock(LockData data);

        /// <summary>
        /// Sends the same route and the same LockData body as TryLock, but with PUT, and reads the
        /// same LockResponseData type back.
        /// </summary>
        [OperationContract, WebInvoke(Method = "PUT", UriTemplate = "/1.0/lock", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        LockResponseData StealLock(LockData data);

        /// <summary>
        /// Unlike most operations, the lock UID travels here as a path segment rather than as
        /// lock_uid. WCF accepts only string parameters for path-segment variables.
        /// </summary>
        [OperationContract, WebInvoke(Method = "DELETE", UriTemplate = "/1.0/lock/{lockUID}", ResponseFormat = WebMessageFormat.Json)]
        void Unlock(string lockUID);

        /// <summary>
        /// Sends a LockAccountData body with PUT and reads nothing back. The chpasswd segment is a
        /// literal, so no caller value fills it.
        /// </summary>
        [OperationContract, WebInvoke(Method = "PUT", UriTemplate = "/1.0/lock/chpasswd", RequestFormat = WebMessageFormat.Json)]
        void ChangeLockPassword(LockAccountData data);

        /// <summary>
        /// Posts with no parameters, so the request is just the path with an empty body, and no
        /// lock UID is attached.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/heartbeat")]
        void HeartBeat();

        /// <summary>
        /// curDoorStatus and door-status are separate routes, each with its own response type; both
        /// pass the lock UID only as a query value.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "/1.0/config/curDoorStatus?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        CurDoorStatusResponseData CurDoorStatus(string lockUID);

        [OperationContract, WebGet(UriTemplate = "/1.0/config/door-status?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        DoorStatusResponseData GetDoorStatus(string lockUID);

        /// <summary>
        /// All three arguments are placed in the query string and no body is sent. The bool and int
        /// are converted to text by WCF's query conversion, so a duration of 5 puts duration=5 in
        /// the URI.
        /// </summary>
        [OperationContract, WebInvoke(Method = "PUT", UriTemplate = "/1.0/config/relay?lock_uid={lockUID}&forced={forced}&duration={duration}")]
        void Relay(string lockUID, bool forced, int duration);

        /// <summary>
        /// title and type fill two path segments, hence string parameters. The signature order
        /// (lockUID, title, type) differs from the template order without effect, because binding
        /// is by name.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "/1.0/config/{title}/{type}?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        ConfigData GetConfig(string lockUID, string title, string type);

        /// <summary>
        /// Uses the same template as GetConfig but with PUT. configData is the one parameter not
        /// named in the template, so it becomes the JSON body.
        /// </summary>
        [OperationContract(Name = "SetConfig"), WebInvoke(Method = "PUT", UriTemplate = "/1.0/config/{title}/{type}?lock_uid={lockUID}", RequestFormat = WebMessageFormat.Json)]
        void SetConfig(string lockUID, string title, string type, ConfigData configData);

        /// <summary>
        /// GETs the camera configuration from the same /1.0/camera URI that SetCameraConfig posts
        /// to.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "/1.0/camera?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        CameraConfigurationData GetCameraConfig(string lockUID);

        /// <summary>
        /// POSTs the CameraConfigurationData as the JSON body and reads a CameraControlResponseData
        /// reply rather than the configuration back.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/camera?lock_uid={lockUID}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CameraControlResponseData SetCameraConfig(string lockUID, CameraConfigurationData cameraConfiguration);

        /// <summary>
        /// Start and stop of card reading are plain POSTs with only lock_uid in the query and no
        /// body; both return void, so nothing is read back.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/control/card/start?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        void StartReadCard(string lockUID);

        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/control/card/stop?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        void StopReadCard(string lockUID);

        /// <summary>
        /// clearall posts for every entry, whereas ClearAPBStatus below names one id in a path
        /// segment.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/control/apb/clearall?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        void ClearAPBStatusAll(string lockUID);

        /// <summary>
        /// id is a path segment and so must be a string; no body is sent.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/control/apb/clear/{id}?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        void ClearAPBStatus(string lockUID, string id);

        /// <summary>
        /// WebInvoke with Method GET behaves like WebGet: no body is sent, and the JSON reply is
        /// read into CardData.
        /// </summary>
        [OperationContract, WebInvoke(Method = "GET", UriTemplate = "/1.0/control/card/data?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        CardData GetCardData(string lockUID);

        /// <summary>
        /// The ControlData argument is the only parameter outside the template, so it is posted as
        /// the JSON body.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/control?lock_uid={lockUID}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CameraControlResponseData RequestSetControl(string lockUID, ControlData data);

        /// <summary>
        /// operation is an int placed in the query next to lock_uid, so the request has no body.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/control/manual?lock_uid={lockUID}&operation={operation}", ResponseFormat = WebMessageFormat.Json)]
        void SetManualOperation(string lockUID, int operation);

        /// <summary>
        /// Reads the manual operation state with GET through WebInvoke, using the same path that
        /// SetManualOperation posts to.
        /// </summary>
        [OperationContract, WebInvoke(Method = "GET", UriTemplate = "/1.0/control/manual?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        ManualOperationData GetManualOperationStatus(string lockUID);

        /// <summary>
        /// Posts a DeviceOperationMode object as the JSON body and reads nothing back.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/control/operation?lock_uid={lockUID}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        void SetDeviceOperationMode(string lockUID, DeviceOperationMode operationModeData);

        /// <summary>
        /// Posts to camera/control/start with only lock_uid in the query, the same path the flagged
        /// overload below uses.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/camera/control/start?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        CameraControlResponseData StartCamera(string lockUID);

        /// <summary>
        /// This overload of StartCamera needs its own Name to stay unique in the contract. Its
        /// eight bool flags and lock_uid all go in the query, bound by name, so the POST carries no
        /// body.
        /// </summary>
        [OperationContract(Name = "StartCameraWithModes"), WebInvoke(Method = "POST", UriTemplate = "/1.0/camera/control/start?lock_uid={lockUID}&face_mode={faceMode}&glasses_mode={glassesMode}&both_eye_mode={bothEyeMode}&either_eye_mode={eitherEyeMode}&streaming_mode={streamingMode}&recog_mode={recogMode}&yuvsub2={yuvSub2}&face_yuvsub2={faceYuvSub2}", ResponseFormat = WebMessageFormat.Json)]
        CameraControlResponseData StartCamera(string lockUID, bool faceMode, bool glassesMode, bool bothEyeMode, bool eitherEyeMode, bool streamingMode, bool recogMode, bool yuvSub2, bool faceYuvSub2);

        /// <summary>
        /// Posts to camera/control/stop with no body and reads the JSON reply into
        /// CameraControlResponseData.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/camera/control/stop?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        CameraControlResponseData StopCamera(string lockUID);

        /// <summary>
        /// The FaceData argument is posted as the JSON body to start_face.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/camera/control/start_face?lock_uid={lockUID}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CameraControlResponseData StartFaceCamera(string lockUID, FaceData bigOffFaceData);

        /// <summary>
        /// seqUID fills a path segment, so it is a string. subjectData is the only unbound
        /// parameter, so it becomes the JSON body.
        /// </summary>
        [OperationContract(Name = "MatchTemplate"), WebInvoke(Method = "POST", UriTemplate = "/1.0/camera/control/start/matchtemplate/{seqUID}?lock_uid={lockUID}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CameraControlResponseData MatchTemplate(string lockUID, string seqUID, SubjectData subjectData);

        /// <summary>
        /// PowerOff and Reboot are bodiless POSTs that differ only in their final path segment.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/camera/control/poweroff?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        void PowerOff(string lockUID);

        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/camera/control/reboot?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        void Reboot(string lockUID);

        /// <summary>
        /// date occupies a path segment, so it is passed as a caller-formatted string rather than a
        /// DateTime.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/camera/control/setDeviceTime/{date}?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        void SetDeviceTime(string lockUID, string date);

        /// <summary>
        /// Posts to the wide route with no body and reads a CameraControlResponseData reply.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/camera/control/wide?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        CameraControlResponseData CaptureWideViewImage(string lockUID);

        /// <summary>
        /// Uses GET via WebInvoke on camera/control, the parent path of the start and stop routes.
        /// </summary>
        [OperationContract, WebInvoke(Method = "GET", UriTemplate = "/1.0/camera/control?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        CameraControlResponseData GetCameraControlStatus(string lockUID);

        /// <summary>
        /// The base, ver1 and ver2 routes all return CommonCollectionResponseData of BiometricData;
        /// the caller chooses the route by calling the matching method.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "/1.0/biometric-data?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<BiometricData> GetBiometricData(string lockUID);

        [OperationContract, WebGet(UriTemplate = "/1.0/biometric-data/ver1?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<BiometricData> GetBiometricDataVer1(string lockUID);

        [OperationContract, WebGet(UriTemplate = "/1.0/biometric-data/ver2?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<BiometricData> GetBiometricDataVer2(string lockUID);

        /// <summary>
        /// Deletes one biometric entry by id, which is carried in a path segment; no body is sent.
        /// </summary>
        [OperationContract, WebInvoke(Method = "DELETE", UriTemplate = "/1.0/biometric-data/{id}?lock_uid={lockUID}")]
        void DeleteBiometricData(string lockUID, string id);

        [OperationContract, WebGet(UriTemplate = "/1.0/preview?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        PreviewResponseData GetPreviewData(string lockUID);

        /// <summary>
        /// GET and DELETE share the preview/selected-face URI, so the verb alone picks reading or
        /// clearing.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "/1.0/preview/selected-face?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        SelectedFacePreviewResponseData GetSelectedFacePreviewData(string lockUID);

        [OperationContract, WebInvoke(Method = "DELETE", UriTemplate = "/1.0/preview/selected-face?lock_uid={lockUID}")]
        void DeleteAllSelectedFacePreviewData(string lockUID);

        /// <summary>
        /// The FaceImageData argument is posted as the JSON body, and the reply is read into a
        /// PhotoEnrollResponseData of BiometricData.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/biometric-data/photo-enroll?lock_uid={lockUID}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        PhotoEnrollResponseData<BiometricData> ExtractFaceTemplate(string lockUID, FaceImageData faceData);

        /// <summary>
        /// The 8-bit and 24-bit save operations differ only in their path; both PUT an
        /// ImageToSaveData body and read nothing back.
        /// </summary>
        [OperationContract, WebInvoke(Method = "PUT", UriTemplate = "/1.0/biometric-data/save-8bmp?lock_uid={lockUID}", RequestFormat = WebMessageFormat.Json)]
        void SaveBMP8ImageToDevice(string lockUID, ImageToSaveData imageToSaveData);

        [OperationContract, WebInvoke(Method = "PUT", UriTemplate = "/1.0/biometric-data/save-24bmp?lock_uid={lockUID}", RequestFormat = WebMessageFormat.Json)]
        void SaveBMP24ImageToDevice(string lockUID, ImageToSaveData imageToSaveData);

        /// <summary>
        /// filename travels in the query while the FileData content is the JSON body.
        /// LoadFileFromDevice uses the same filename query to read a file back.
        /// </summary>
        [OperationContract, WebInvoke(Method = "PUT", UriTemplate = "/1.0/biometric-data/save-file?lock_uid={lockUID}&filename={filename}", RequestFormat = WebMessageFormat.Json)]
        void SaveFileToDevice(string lockUID, string filename, FileData file);

        /// <summary>
        /// Uses GET via WebInvoke, so only lock_uid and filename are sent, and the reply is read
        /// into FileData.
        /// </summary>
        [OperationContract, WebInvoke(Method = "GET", UriTemplate = "/1.0/biometric-data/load-file?lock_uid={lockUID}&filename={filename}", ResponseFormat = WebMessageFormat.Json)]
        FileData LoadFileFromDevice(string lockUID, string filename);

        [OperationContract, WebGet(UriTemplate = "/1.0/match-data?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<MatchData> GetMatchData(string lockUID);

        /// <summary>
        /// The DELETE carries the match-data id in a path segment.
        /// </summary>
        [OperationContract, WebInvoke(Method = "DELETE", UriTemplate = "/1.0/match-data/{id}?lock_uid={lockUID}")]
        void DeleteMatchData(string lockUID, string id);

        /// <summary>
        /// Posts a UserInfoData body to the same user-info route that the paged GETs below read
        /// from.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/user-info?lock_uid={lockUID}", RequestFormat = WebMessageFormat.Json)]
        void AddUserInfo(string lockUID, UserInfoData userInfoData);

        /// <summary>
        /// Sends only page; the overload below also sends page_size.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "/1.0/user-info?lock_uid={lockUID}&page={page}", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<UserInfoData> GetAllUserInfo(string lockUID, int page);

        /// <summary>
        /// This overload of GetAllUserInfo sets Name because two operations cannot share the
        /// default name GetAllUserInfo.
        /// </summary>
        [OperationContract(Name = "GetAllUserInfoWithPageSize"), WebGet(UriTemplate = "/1.0/user-info?lock_uid={lockUID}&page={page}&page_size={pageSize}", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<UserInfoData> GetAllUserInfo(string lockUID, int page, int pageSize);

        /// <summary>
        /// The method names already differ from GetUserInfoByCard, so Name here only renames the
        /// contract operation; uuid is carried in a path segment.
        /// </summary>
        [OperationContract(Name = "GetUserInfoWithUUID"), WebGet(UriTemplate = "/1.0/user-info/uuid/{uuid}?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        UserInfoData GetUserInfoByUUID(string lockUID, string uuid);

        /// <summary>
        /// card fills a path segment under user-info/card, so it must be a string.
        /// </summary>
        [OperationContract(Name = "GetUserInfoWithCard"), WebGet(UriTemplate = "/1.0/user-info/card/{card}?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        UserInfoData GetUserInfoByCard(string lockUID, string card);

        /// <summary>
        /// DELETE and PUT share the user-info/uuid/{uuid} template; only the PUT carries a
        /// UserInfoData body.
        /// </summary>
        [OperationContract, WebInvoke(Method = "DELETE", UriTemplate = "/1.0/user-info/uuid/{uuid}?lock_uid={lockUID}")]
        void DeleteUserInfoByUUID(string lockUID, string uuid);

        [OperationContract, WebInvoke(Method = "PUT", UriTemplate = "/1.0/user-info/uuid/{uuid}?lock_uid={lockUID}", RequestFormat = WebMessageFormat.Json)]
        void UpdateUserInfoByUUID(string lockUID, string uuid, UserInfoData userInfo);

        /// <summary>
        /// The UserScheduleDataEx argument is the PUT body; no uuid appears in the template.
        /// </summary>
        [OperationContract, WebInvoke(Method = "PUT", UriTemplate = "/1.0/user-info/schedule?lock_uid={lockUID}", RequestFormat = WebMessageFormat.Json)]
        void UpdateUserSchedule(string lockUID, UserScheduleDataEx userInfo);

        /// <summary>
        /// The uuid is carried in a path segment, and the JSON reply is read into AuthPeriodData.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "/1.0/user-auth-period/uuid/{uuid}?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        AuthPeriodData GetUserAuthPeriod(string lockUID, string uuid);

        /// <summary>
        /// SetUserAuthPeriod (POST) and UpdateUserAuthPeriod (PUT) share a URI and a body type. The
        /// template carries no uuid, so only the AuthPeriodData body differs between calls for
        /// different users.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/user-auth-period?lock_uid={lockUID}", RequestFormat = WebMessageFormat.Json)]
        void SetUserAuthPeriod(string lockUID, AuthPeriodData data);

        [OperationContract, WebInvoke(Method = "PUT", UriTemplate = "/1.0/user-auth-period?lock_uid={lockUID}", RequestFormat = WebMessageFormat.Json)]
        void UpdateUserAuthPeriod(string lockUID, AuthPeriodData data);

        /// <summary>
        /// Removes the auth period by uuid in the path; no body is sent.
        /// </summary>
        [OperationContract, WebInvoke(Method = "DELETE", UriTemplate = "/1.0/user-auth-period/uuid/{uuid}?lock_uid={lockUID}")]
        void DeleteUserAuthPeriod(string lockUID, string uuid);

        /// <summary>
        /// GetFaces has three overloads. Only the page-only one at the faces route keeps the
        /// default operation name; this one and the id overload set Name so that each operation
        /// name stays unique.
        /// </summary>
        [OperationContract(Name = "GetFacesWithPageSize"), WebGet(UriTemplate = "/1.0/faces?lock_uid={lockUID}&page={page}&page_size={pageSize}", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<FaceData> GetFaces(string lockUID, int page, int pageSize);

        /// <summary>
        /// The id fills a path segment and the reply is a collection of FaceData for that id.
        /// </summary>
        [OperationContract(Name = "GetFacesWithUUID"), WebGet(UriTemplate = "/1.0/faces/{id}?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<FaceData> GetFaces(string lockUID, string id);

        /// <summary>
        /// Uses the same path as GetFacesWithUUID plus subId in the query, but reads a single
        /// FaceData back.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "/1.0/faces/{id}?lock_uid={lockUID}&subId={subId}", ResponseFormat = WebMessageFormat.Json)]
        FaceData GetFace(string lockUID, string id, int subId);

        [OperationContract, WebGet(UriTemplate = "/1.0/faces?lock_uid={lockUID}&page={page}", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<FaceData> GetFaces(string lockUID, int page);

        /// <summary>
        /// The FaceData argument is posted as the JSON body.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/faces?lock_uid={lockUID}", RequestFormat = WebMessageFormat.Json)]
        void AddFace(string lockUID, FaceData faceData);

        /// <summary>
        /// id in the path and subId in the query together address one face entry; the PUT body
        /// replaces it with faceData.
        /// </summary>
        [OperationContract, WebInvoke(Method = "PUT", UriTemplate = "/1.0/faces/{id}?lock_uid={lockUID}&subId={subId}", RequestFormat = WebMessageFormat.Json)]
        void UpdateFace(string lockUID, string id, int subId, FaceData faceData);

        /// <summary>
        /// Uses the same address pair as UpdateFace, with DELETE and no body.
        /// </summary>
        [OperationContract, WebInvoke(Method = "DELETE", UriTemplate = "/1.0/faces/{id}?lock_uid={lockUID}&subId={subId}")]
        void DeleteFace(string lockUID, string id, int subId);

        /// <summary>
        /// A check sent as a PUT so that the FaceData can travel as a body. The reply is read into
        /// DupUUIDResponseData.
        /// </summary>
        [OperationContract, WebInvoke(Method = "PUT", UriTemplate = "/1.0/faces/is-exist/template?lock_uid={lockUID}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        DupUUIDResponseData IsExistFaceTemplate(string lockUID, FaceData subjectData);

        /// <summary>
        /// GET and DELETE use cards/{uuid}, while adding posts a UserCardDatas body to cards with
        /// no uuid in the URI.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "/1.0/cards/{uuid}?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        UserCardDatas GetUserCards(string lockUID, string uuid);

        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/cards?lock_uid={lockUID}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        void AddUserCards(string lockUID, UserCardDatas data);

        [OperationContract, WebInvoke(Method = "DELETE", UriTemplate = "/1.0/cards/{uuid}?lock_uid={lockUID}")]
        void DeleteUserCards(string lockUID, string uuid);

        /// <summary>
        /// GET requests carry no body, so the RequestFormat set here has no request to shape; only
        /// the JSON response format applies.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "/1.0/subjects/record-version?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        SubjectRecordVersionData GetSubjectRecordVersion(string lockUID);

        /// <summary>
        /// page and pageSize are both sent as query values.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "/1.0/subjects/user/list?lock_uid={lockUID}&page={page}&page_size={pageSize}", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<UserSimpleData> GetUserList(string lockUID, int page, int pageSize);

        /// <summary>
        /// The subject counterpart of IsExistFaceTemplate: a PUT with a SubjectData body and a
        /// DupUUIDResponseData reply.
        /// </summary>
        [OperationContract, WebInvoke(Method = "PUT", UriTemplate = "/1.0/subjects/is-exist/template?lock_uid={lockUID}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        DupUUIDResponseData IsExistIrisTemplate(string lockUID, SubjectData subjectData);

        /// <summary>
        /// Posts to subjects/vacuum with only lock_uid and no body.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/subjects/vacuum?lock_uid={lockUID}")]
        void VacuumService(string lockUID);

        /// <summary>
        /// Posts the SubjectData argument as the JSON body.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/subjects?lock_uid={lockUID}", RequestFormat = WebMessageFormat.Json)]
        void AddSubject(string lockUID, SubjectData subjectData);

        /// <summary>
        /// Sends page only; the next overload adds page_size and therefore needs its own Name.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "/1.0/subjects?lock_uid={lockUID}&page={page}", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<SubjectData> GetSubjects(string lockUID, int page);

        [OperationContract(Name = "GetSubjectsWithPageSize"), WebGet(UriTemplate = "/1.0/subjects?lock_uid={lockUID}&page={page}&page_size={pageSize}", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<SubjectData> GetSubjects(string lockUID, int page, int pageSize);

        /// <summary>
        /// GET, DELETE and PUT share subjects/{id}; only the PUT carries a SubjectData body.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "/1.0/subjects/{id}?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        SubjectData GetSubject(string lockUID, string id);

        [OperationContract, WebInvoke(Method = "DELETE", UriTemplate = "/1.0/subjects/{id}?lock_uid={lockUID}")]
        void DeleteSubject(string lockUID, string id);

        [OperationContract, WebInvoke(Method = "PUT", UriTemplate = "/1.0/subjects/{id}?lock_uid={lockUID}", RequestFormat = WebMessageFormat.Json)]
        void UpdateSubject(string lockUID, string id, SubjectData subjectData);

        /// <summary>
        /// Like GetSubjectRecordVersion, this GET declares a RequestFormat that no body uses.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "/1.0/subjects/count?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        UserCountData GetSubjectCount(string lockUID);
        
        /// <summary>
        /// uuid is carried in a path segment, and the JSON reply is read into UserData.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "/1.0/user/{uuid}?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        UserData GetUser(string lockUID, string uuid);
        
        /// <summary>
        /// This GetUsers overload sets Name; the POST overload below keeps the default name
        /// GetUsers.
        /// </summary>
        [OperationContract(Name = "GetUsersWithPagePageSize"),WebGet(UriTemplate = "/1.0/user?lock_uid={lockUID}&page={page}&page_size={pageSize}", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<UserData> GetUsers(string lockUID, int page, int pageSize);

        /// <summary>
        /// The user IDs travel in a UserIDsData JSON body, which is why this read is a POST rather
        /// than a GET.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/user/get-users?lock_uid={lockUID}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        UsersData GetUsers(string lockUID, UserIDsData data);

        /// <summary>
        /// AddUser posts one UserData, and AddUsers posts a UsersData batch to the add-users path.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/user?lock_uid={lockUID}", RequestFormat = WebMessageFormat.Json)]
        void AddUser(string lockUID, UserData data);

        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/user/add-users?lock_uid={lockUID}", RequestFormat = WebMessageFormat.Json)]
        void AddUsers(string lockUID, UsersData data);

        /// <summary>
        /// Single deletion puts the uuid in the path. DeleteUsers below sends a UserIDsData body
        /// instead, using PUT.
        /// </summary>
        [OperationContract, WebInvoke(Method = "DELETE", UriTemplate = "/1.0/user/{uuid}?lock_uid={lockUID}")]
        void DeleteUser(string lockUID, string uuid);

        [OperationContract, WebInvoke(Method = "PUT", UriTemplate = "/1.0/user/delete-users?lock_uid={lockUID}", RequestFormat = WebMessageFormat.Json)]
        void DeleteUsers(string lockUID, UserIDsData data);

        /// <summary>
        /// Sends page only, with no size or order.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "/1.0/logs?lock_uid={lockUID}&page={page}", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<LogEntryData> GetLogsByPage(string lockUID, int page);

        /// <summary>
        /// The order default applies only to C# callers that omit it. GetLogsByPage(uid, 2, 50)
        /// therefore requests logs?lock_uid=uid&amp;page=2&amp;page_size=50&amp;order=desc.
        /// </summary>
        [OperationContract(Name = "GetLogsByPagePagesizeOrder"), WebGet(UriTemplate = "/1.0/logs?lock_uid={lockUID}&page={page}&page_size={pageSize}&order={order}", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<LogEntryData> GetLogsByPage(string lockUID, int page, int pageSize, string order = "desc");

        /// <summary>
        /// page=1 and order=desc are literals in the template, so only pageSize varies. A pageSize
        /// of 20 asks for the first page of 20 in desc order.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "/1.0/logs?lock_uid={lockUID}&page=1&page_size={pageSize}&order=desc", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<LogEntryData> GetLatestLogs(string lockUID, int pageSize);

        /// <summary>
        /// The log id is a string path segment, and a single LogEntryData is read back.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "/1.0/logs/{id}?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        LogEntryData GetLogByID(string lockUID, string id);

        /// <summary>
        /// The query keys min and max are filled from fromId and toId; binding follows the braces,
        /// not the key names.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "/1.0/logs/from/to?lock_uid={lockUID}&page={page}&min={fromId}&max={toId}", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<LogEntryData> GetLogsFromToID(string lockUID, int page, int fromId, int toId);

        /// <summary>
        /// Sends the start id as from and the number wanted as count, all in the query.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "/1.0/logs/from/count?from={fromID}&count={count}&lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<LogEntryData> GetLogsByCountFromID(string lockUID, int fromID, int count);

        /// <summary>
        /// The operations from here through GetLogsByTypeFromToID share the path logs/from/to/type.
        /// They differ only in which of min, max and type they add beside lock_uid and page.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "/1.0/logs/from/to/type?lock_uid={lockUID}&page={page}&min={from_id}", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<LogEntryData> GetLogsFromID(string lockUID, int page, int from_id);

        /// <summary>
        /// Sends only max, filled from to_id.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "/1.0/logs/from/to/type?lock_uid={lockUID}&page={page}&max={to_id}", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<LogEntryData> GetLogsToID(string lockUID, int page, int to_id);

        /// <summary>
        /// Sends only type, filled from dataType.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "/1.0/logs/from/to/type?lock_uid={lockUID}&page={page}&type={dataType}", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<LogEntryData> GetLogsByType(string lockUID, int page, string dataType);

        /// <summary>
        /// Sends min and type.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "/1.0/logs/from/to/type?lock_uid={lockUID}&page={page}&min={from_id}&type={dataType}", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<LogEntryData> GetLogsByTypeFromID(string lockUID, int page, int from_id, string dataType);

        /// <summary>
        /// Sends max and type.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "/1.0/logs/from/to/type?lock_uid={lockUID}&page={page}&max={to_id}&type={dataType}", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<LogEntryData> GetLogsByTypeToID(string lockUID, int page, int to_id, string dataType);

        /// <summary>
        /// Sends min, max and type together, the fullest form on this path.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "/1.0/logs/from/to/type?lock_uid={lockUID}&page={page}&min={from_id}&max={to_id}&type={dataType}", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<LogEntryData> GetLogsByTypeFromToID(string lockUID, int page, int from_id, int to_id, string dataType);

        /// <summary>
        /// date fills a path segment as a string. The overload below adds page and page_size and
        /// sets Name.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "/1.0/logs/from/date/{date}?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<LogEntryData> GetLogsFromDate(string lockUID, string date);

        [OperationContract(Name = "GetLogsByFromDateForPage"), WebGet(UriTemplate = "/1.0/logs/from/date/{date}?lock_uid={lockUID}&page={page}&page_size={pageSize}", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<LogEntryData> GetLogsFromDate(string lockUID, string date, int page, int pageSize);

        /// <summary>
        /// fromDate and toDate occupy consecutive path segments; the paged overload below needs its
        /// own Name.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "/1.0/logs/fromto/{fromDate}/{toDate}?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<LogEntryData> GetLogsFromToDate(string lockUID, string fromDate, string toDate);

        [OperationContract(Name = "GetLogsByFromToDateForPage"), WebGet(UriTemplate = "/1.0/logs/fromto/{fromDate}/{toDate}?lock_uid={lockUID}&page={page}&page_size={pageSize}", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<LogEntryData> GetLogsFromToDate(string lockUID, string fromDate, string toDate, int page, int pageSize);

        /// <summary>
        /// The type segment comes before both dates in the URI and the signature; the paged
        /// overload sets Name.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "/1.0/logs/fromto/{dataType}/{fromDate}/{toDate}?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<LogEntryData> GetLogsByTypeFromToDate(string lockUID, string dataType, string fromDate, string toDate);

        [OperationContract(Name = "GetLogsByFromToDateTypeForPage"), WebGet(UriTemplate = "/1.0/logs/fromto/{dataType}/{fromDate}/{toDate}?lock_uid={lockUID}&page={page}&page_size={pageSize}", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<LogEntryData> GetLogsByTypeFromToDate(string lockUID, string dataType, string fromDate, string toDate, int page, int pageSize);

        /// <summary>
        /// The three count routes narrow from all logs, to a date range, to a type within a date
        /// range.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "/1.0/logs/count?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        LogCountData GetLogCount(string lockUID);

        [OperationContract, WebGet(UriTemplate = "/1.0/logs/count/{fromDate}/{toDate}?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        LogCountData GetLogCountFromToDate(string lockUID, string fromDate, string toDate);

        [OperationContract, WebGet(UriTemplate = "/1.0/logs/count/{dataType}/{fromDate}/{toDate}?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        LogCountData GetLogCountByTypeFromToDate(string lockUID, string dataType, string fromDate, string toDate);
        
        /// <summary>
        /// Posts to logs/vacuum with no body.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/logs/vacuum?lock_uid={lockUID}")]
        void VacuumServiceLog(string lockUID);

        /// <summary>
        /// Deletes a log id range, passing min and max in the query with no body.
        /// </summary>
        [OperationContract, WebInvoke(Method = "DELETE", UriTemplate = "/1.0/logs?lock_uid={lockUID}&min={fromId}&max={toId}")]
        void DeleteLogFromToID(string lockUID, int fromId, int toId);

        /// <summary>
        /// Deletes one log by its id in a path segment.
        /// </summary>
        [OperationContract, WebInvoke(Method = "DELETE", UriTemplate = "/1.0/logs/{id}?lock_uid={lockUID}")]
        void DeleteLogByID(string lockUID, string id);

        /// <summary>
        /// fromDate and toDate fill logs/fromto/{fromDate}/{toDate}; this is the same template as
        /// the GetLogsFromToDate read, but with DELETE.
        /// </summary>
        [OperationContract, WebInvoke(Method = "DELETE", UriTemplate = "/1.0/logs/fromto/{fromDate}/{toDate}?lock_uid={lockUID}")]
        void DeleteLogFromToDate(string lockUID, string fromDate, string toDate);

        /// <summary>
        /// The signature order is fromDate, toDate, type while the URI puts type first. Because
        /// binding is by name, DeleteLogFromToDateType(uid, "a", "b", "t") targets
        /// logs/fromto/t/a/b.
        /// </summary>
        [OperationContract, WebInvoke(Method = "DELETE", UriTemplate = "/1.0/logs/fromto/{type}/{fromDate}/{toDate}?lock_uid={lockUID}")]
        void DeleteLogFromToDateType(string lockUID, string fromDate, string toDate, string type);

        /// <summary>
        /// Uses a single segment after fromto, so it deletes by type alone.
        /// </summary>
        [OperationContract, WebInvoke(Method = "DELETE", UriTemplate = "/1.0/logs/fromto/{type}?lock_uid={lockUID}")]
        void DeleteLogType(string lockUID, string type);

        /// <summary>
        /// Sends a DELETE on logs/db with only lock_uid.
        /// </summary>
        [OperationContract, WebInvoke(Method = "DELETE", UriTemplate = "/1.0/logs/db?lock_uid={lockUID}")]
        void DeleteServiceLogDB(string lockUID);

        /// <summary>
        /// Start Updating Firmware
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/update/start?lock_uid={lockUID}&file_name={fileName}")]
        void StartUpdateFW(string lockUID, string fileName);

        /// <summary>
        /// Uses the same path and verb as StartUpdateFW but adds file_size. The long is converted
        /// to text in the query.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/update/start?lock_uid={lockUID}&file_size={fileSize}&file_name={fileName}")]
        void StartUpdateNovaFW(string lockUID, long fileSize, string fileName);


        /// <summary>
        /// buffSize sits in a path segment, so it is a string. data is the only parameter outside
        /// the template and is sent as the raw request body.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/update/continuos/{buffSize}?lock_uid={lockUID}&file_name={fileName}")]
        void SendDataForUpdateFW(string lockUID, string buffSize, string fileName, Stream data);

        /// <summary>
        /// On the done route, the final chunk goes in the body, buffSize and totalSize fill two
        /// path segments, and the reply is read into FileData.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/update/done/{buffSize}/{totalSize}?lock_uid={lockUID}&file_name={fileName}", ResponseFormat = WebMessageFormat.Json)]
        FileData SendLastDataForUpdateFW(string lockUID, string buffSize, string totalSize, string fileName, Stream data);

        /// <summary>
        /// Start Force Updating Firmware
        /// </summary>
        [OperationContract, WebInvoke(Method = "PUT", UriTemplate = "/1.0/update/start?lock_uid={lockUID}&file_name={fileName}")]
        void StartForceUpdateFW(string lockUID, string fileName);

        /// <summary>
        /// The force variants reuse the start, continuos and done paths of the normal upload but
        /// use PUT instead of POST, which is all that separates them.
        /// </summary>
        [OperationContract, WebInvoke(Method = "PUT", UriTemplate = "/1.0/update/start?lock_uid={lockUID}&file_size={fileSize}&file_name={fileName}")]
        void StartForceUpdateNovaFW(string lockUID, long fileSize, string fileName);

        /// <summary>
        /// As with SendDataForUpdateFW, the stream is the only body parameter and buffSize is a
        /// string path segment.
        /// </summary>
        [OperationContract, WebInvoke(Method = "PUT", UriTemplate = "/1.0/update/continuos/{buffSize}?lock_uid={lockUID}&file_name={fileName}")]
        void SendDataForForceUpdateFW(string lockUID, string buffSize, string fileName, Stream data);

        /// <summary>
        /// Mirrors SendLastDataForUpdateFW with PUT and the same FileData reply.
        /// </summary>
        [OperationContract, WebInvoke(Method = "PUT", UriTemplate = "/1.0/update/done/{buffSize}/{totalSize}?lock_uid={lockUID}&file_name={fileName}", ResponseFormat = WebMessageFormat.Json)]
        FileData SendLastDataForForceUpdateFW(string lockUID, string buffSize, string totalSize, string fileName, Stream data);

        /// <summary>
        /// Carries no OperationContract, so WCF leaves it out of the contract description and maps
        /// it to no HTTP route.
        /// </summary>
        void StartUSBUpdateFW(bool force, long fileSize);

        /// <summary>
        /// The three type-info reads narrow from all entries, to st_idx, to st_idx with sti_idx,
        /// all passed as int query values.
        /// </summary>
        [OperationContract, WebInvoke(Method = "GET", UriTemplate = "/1.0/schedule/type-info?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<ScheduleTypeData> GetScheduleTypes(string lockUID);
        
        [OperationContract, WebInvoke(Method = "GET", UriTemplate = "/1.0/schedule/type-info?lock_uid={lockUID}&st_idx={st_idx}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<ScheduleTypeData> GetScheduleTypeByID(string lockUID, int st_idx);

        [OperationContract, WebInvoke(Method = "GET", UriTemplate = "/1.0/schedule/type-info?lock_uid={lockUID}&st_idx={st_idx}&sti_idx={sti_idx}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<ScheduleTypeData> GetScheduleTypeByIdx(string lockUID, int st_idx, int sti_idx);

        /// <summary>
        /// Posts a ScheduleTypeDataEx body and reads a collection of ScheduleTypeData back.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/schedule/type-info?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<ScheduleTypeData> AddScheduleTypes(string lockUID, ScheduleTypeDataEx data);

        /// <summary>
        /// Sends the ScheduleTypeData as a PUT body with only lock_uid in the URI.
        /// </summary>
        [OperationContract, WebInvoke(Method = "PUT", UriTemplate = "/1.0/schedule/type-info?lock_uid={lockUID}", RequestFormat = WebMessageFormat.Json)]
        void UpdateScheduleType(string lockUID, ScheduleTypeData data);

        /// <summary>
        /// The three deletes mirror the three reads: none, st_idx, or st_idx with sti_idx in the
        /// query.
        /// </summary>
        [OperationContract, WebInvoke(Method = "DELETE", UriTemplate = "/1.0/schedule/type-info?lock_uid={lockUID}")]
        void DeleteScheduleTypes(string lockUID);

        [OperationContract, WebInvoke(Method = "DELETE", UriTemplate = "/1.0/schedule/type-info?lock_uid={lockUID}&st_idx={st_idx}")]
        void DeleteScheduleTypeByID(string lockUID, int st_idx);

        [OperationContract, WebInvoke(Method = "DELETE", UriTemplate = "/1.0/schedule/type-info?lock_uid={lockUID}&st_idx={st_idx}&sti_idx={sti_idx}")]
        void DeleteScheduleTypeByIdx(string lockUID, int st_idx, int sti_idx);

        /// <summary>
        /// The schedule-info reads follow the same pattern as type-info, using sc_idx and si_idx.
        /// </summary>
        [OperationContract, WebInvoke(Method = "GET", UriTemplate = "/1.0/schedule/schedule-info?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<ScheduleInfoData> GetScheduleInfos(string lockUID);
        
        [OperationContract, WebInvoke(Method = "GET", UriTemplate = "/1.0/schedule/schedule-info?lock_uid={lockUID}&sc_idx={sc_idx}", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<ScheduleInfoData> GetScheduleInfoByID(string lockUID, int sc_idx);

        [OperationContract, WebInvoke(Method = "GET", UriTemplate = "/1.0/schedule/schedule-info?lock_uid={lockUID}&sc_idx={sc_idx}&si_idx={si_idx}", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<ScheduleInfoData> GetScheduleInfoByIdx(string lockUID, int sc_idx, int si_idx);

        /// <summary>
        /// Posts a ScheduleInfoDataEx body and reads back a collection of ScheduleInfoData.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/schedule/schedule-info?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<ScheduleInfoData> AddScheduleInfos(string lockUID, ScheduleInfoDataEx data);

        /// <summary>
        /// Sends a ScheduleInfoData PUT body with only lock_uid in the URI.
        /// </summary>
        [OperationContract, WebInvoke(Method = "PUT", UriTemplate = "/1.0/schedule/schedule-info?lock_uid={lockUID}", RequestFormat = WebMessageFormat.Json)]
        void UpdateScheduleInfo(string lockUID, ScheduleInfoData data);

        /// <summary>
        /// The schedule-info deletes mirror the reads: none, sc_idx, or sc_idx with si_idx.
        /// </summary>
        [OperationContract, WebInvoke(Method = "DELETE", UriTemplate = "/1.0/schedule/schedule-info?lock_uid={lockUID}")]
        void DeleteScheduleInfos(string lockUID);

        [OperationContract, WebInvoke(Method = "DELETE", UriTemplate = "/1.0/schedule/schedule-info?lock_uid={lockUID}&sc_idx={sc_idx}")]
        void DeleteScheduleInfoByID(string lockUID, int sc_idx);

        [OperationContract, WebInvoke(Method = "DELETE", UriTemplate = "/1.0/schedule/schedule-info?lock_uid={lockUID}&sc_idx={sc_idx}&si_idx={si_idx}")]
        void DeleteScheduleInfoByIdx(string lockUID, int sc_idx, int si_idx);

        /// <summary>
        /// Without sd_type or uuid, the request covers every special day.
        /// </summary>
        [OperationContract, WebInvoke(Method = "GET", UriTemplate = "/1.0/schedule/specialday-info?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<SpecialDayData> GetSpecialDays(string lockUID);

        /// <summary>
        /// The query key sd_type is filled from the parameter named type, and uuid is passed as
        /// well.
        /// </summary>
        [OperationContract, WebInvoke(Method = "GET", UriTemplate = "/1.0/schedule/specialday-info?lock_uid={lockUID}&sd_type={type}&uuid={uuid}", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<SpecialDayData> GetSpecialDay(string lockUID, string type, string uuid);

        /// <summary>
        /// Adds sd_date, filled from date, to the type and uuid filter.
        /// </summary>
        [OperationContract, WebInvoke(Method = "GET", UriTemplate = "/1.0/schedule/specialday-info?lock_uid={lockUID}&sd_type={type}&uuid={uuid}&sd_date={date}", ResponseFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<SpecialDayData> GetSpecialDayByDate(string lockUID, string type, string uuid, string date);

        /// <summary>
        /// Posts a SpecialDayDataEx body and reads a collection of SpecialDayData back.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/schedule/specialday-info?lock_uid={lockUID}", RequestFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<SpecialDayData> AddSpecialDays(string lockUID, SpecialDayDataEx data);

        /// <summary>
        /// Sends a SpecialDayData PUT body with only lock_uid in the URI.
        /// </summary>
        [OperationContract, WebInvoke(Method = "PUT", UriTemplate = "/1.0/schedule/specialday-info?lock_uid={lockUID}", RequestFormat = WebMessageFormat.Json)]
        void UpdateSpecialDay(string lockUID, SpecialDayData data);
        
        /// <summary>
        /// Here the parameter names match the query keys sd_type and uuid directly.
        /// </summary>
        [OperationContract, WebInvoke(Method = "DELETE", UriTemplate = "/1.0/schedule/specialday-info?lock_uid={lockUID}&sd_type={sd_type}&uuid={uuid}")]
        void DeleteSpecialDay(string lockUID, string sd_type, string uuid);

        /// <summary>
        /// Adds sd_date to narrow the deletion to one date.
        /// </summary>
        [OperationContract, WebInvoke(Method = "DELETE", UriTemplate = "/1.0/schedule/specialday-info?lock_uid={lockUID}&sd_type={sd_type}&uuid={uuid}&sd_date={sd_date}")]
        void DeleteSpecialDayByDate(string lockUID, string sd_type, string uuid, string sd_date);

        /// <summary>
        /// sc_idx is an int query value, and the POST carries no body.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/schedule/device-schedule?lock_uid={lockUID}&sc_idx={sc_idx}")]
        void UpdateDeviceSchedule(string lockUID, int sc_idx);

        /// <summary>
        /// Sends a DELETE on schedule/all with only lock_uid.
        /// </summary>
        [OperationContract, WebInvoke(Method = "DELETE", UriTemplate = "/1.0/schedule/all?lock_uid={lockUID}")]
        void DeleteAllSchedule(string lockUID);

        /// <summary>
        /// Sends sti_idx without st_idx, a query combination no other type-info read uses.
        /// </summary>
        [OperationContract, WebInvoke(Method = "GET", UriTemplate = "/1.0/schedule/type-info?lock_uid={lockUID}&sti_idx={sti_idx}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json)]
        CommonCollectionResponseData<ScheduleTypeData> GetScheduleType_Demo(string lockUID, int sti_idx);

        /// <summary>
        /// Deletes by sti_idx alone.
        /// </summary>
        [OperationContract, WebInvoke(Method = "DELETE", UriTemplate = "/1.0/schedule/type-info?lock_uid={lockUID}&sti_idx={sti_idx}")]
        void DeleteScheduleType_Demo(string lockUID, int sti_idx);

        /// <summary>
        /// Uses the same verb and template as DeleteScheduleInfoByID, so both methods produce an
        /// identical request.
        /// </summary>
        [OperationContract, WebInvoke(Method = "DELETE", UriTemplate = "/1.0/schedule/schedule-info?lock_uid={lockUID}&sc_idx={sc_idx}")]
        void DeleteScheduleInfo_Demo(string lockUID, int sc_idx);

        /// <summary>
        /// Produces the same request as DeleteScheduleInfoByIdx.
        /// </summary>
        [OperationContract, WebInvoke(Method = "DELETE", UriTemplate = "/1.0/schedule/schedule-info?lock_uid={lockUID}&sc_idx={sc_idx}&si_idx={si_idx}")]
        void DeleteScheduleInfoByIdx_Demo(string lockUID, int sc_idx, int si_idx);

        /// <summary>
        /// Reads the database size, with only lock_uid in the query.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "/1.0/database/size?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        DatabaseResponseData GetDataBaseSize(string lockUID);

        /// <summary>
        /// Reads the whole database, with only lock_uid in the query.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "/1.0/database?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        DatabaseResponseData GetDataBase(string lockUID);

        /// <summary>
        /// index comes first in the signature but fills the partial/{index} segment by name. Being
        /// a path segment, it is a string.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "/1.0/database/partial/{index}?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        DatabaseResponseData GetDataBaseByIndex(string index, string lockUID);

        /// <summary>
        /// The plain database upload posts start, then continuos/{size} chunks, then
        /// done/{size}/{totalSize}; each chunk is the only body parameter.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/database/start?lock_uid={lockUID}")]
        void StartUpdateDB(string lockUID);

        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/database/continuos/{size}?lock_uid={lockUID}")]
        void SendDataForUpdateDB(string lockUID, string size, Stream data);

        /// <summary>
        /// The closing request carries the last chunk in the body, size and totalSize in the path,
        /// and reads a FileData reply.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/database/done/{size}/{totalSize}?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        FileData SendLastDataForUpdateDB(string lockUID, string size, string totalSize, Stream data);

        /// <summary>
        /// The EyeLockFull series repeats the upload routes with an extra trailing EyeLockFull
        /// literal segment.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/database/start/EyeLockFull?lock_uid={lockUID}")]
        void StartUpdateEyeLockFullDB(string lockUID);

        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/database/continuos/{size}/EyeLockFull?lock_uid={lockUID}")]
        void SendDataForUpdateEyeLockFullDB(string lockUID, string size, Stream data);

        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/database/done/{size}/{totalSize}/EyeLockFull?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        FileData SendLastDataForUpdateEyeLockFullDB(string lockUID, string size, string totalSize, Stream data);

        /// <summary>
        /// The EyeLockPart series does the same with an EyeLockPart literal, so only that final
        /// literal segment separates the three database uploads.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/database/start/EyeLockPart?lock_uid={lockUID}")]
        void StartUpdateEyeLockPartDB(string lockUID);

        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/database/continuos/{size}/EyeLockPart?lock_uid={lockUID}")]
        void SendDataForUpdateEyeLockPartDB(string lockUID, string size, Stream data);

        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "/1.0/database/done/{size}/{totalSize}/EyeLockPart?lock_uid={lockUID}", ResponseFormat = WebMessageFormat.Json)]
        FileData SendLastDataForUpdateEyeLockPartDB(string lockUID, string size, string totalSize, Stream data);

        /// <summary>
        /// Sends a GET with no parameters to /1.0/test and expects no result.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "/1.0/test", ResponseFormat = WebMessageFormat.Json)]
        void Test();
    }
}
