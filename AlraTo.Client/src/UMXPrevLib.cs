/*
 * Declares the managed entry points into the native umxPrevLib64.dll: one class of static extern
 * functions plus three callback delegate types. A caller has umxc_createUMXCPrev write a native
 * handle into an IntPtr, or umxc_initializeDiscovery for discovery. That handle goes first to the
 * functions that follow, most of which address a unit by an ipaddr and lock_uid string pair, and
 * is given back to umxc_destroyUMXCPrev at the end. Results come back as an int or bool return, as
 * structs and ints filled through ref or out, or in caller-sized arrays the marshaller copies back
 * after the call. Event data reaches managed code through delegates passed to
 * umxc_callbackRegistry, umxc_startServerPush and umxc_initializeDiscovery.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace AlraTo.Client
{
  /// <summary>
  /// Holds no state: every member is a constant, a static extern declaration or a nested delegate
  /// type, so each call goes straight to the native export named in its EntryPoint.
  /// </summary>
  class UMXPrevLib
  {
    // Methods
    internal const string UMXC_ENROL_MODE = "Slave";
    /// <summary>
    /// Go by each mode constant's value, not its name: UMXC_ENROL_MODE holds "Slave",
    /// UMXC_RECOG_MODE holds "Recog" and UMXC_USE_MODE holds "Enrol", so pick the constant by the
    /// string you need.
    /// </summary>
    internal const string UMXC_RECOG_MODE = "Recog";
    internal const string UMXC_USE_MODE = "Enrol";
    /// <summary>
    /// Every DllImport below spells the library name as its own literal instead of using this
    /// constant, so changing this value alone does not change which DLL is loaded.
    /// </summary>
    internal const string _strlib = "umxPrevLib64.dll";
    /// <summary>
    /// Takes no handle argument and returns void, so there is no status to check; the version is
    /// written into the caller's VERSION_CONVERTER through the ref. No DllImport in this class sets
    /// a CharSet, so every C# string parameter marshals as a null-terminated ANSI string and every
    /// bool parameter as a 4-byte Win32 BOOL.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="umxc_getUMXPrevVersion")]
    internal static extern void umxc_getUMXPrevVersion(ref VERSION_CONVERTER version);
    /// <summary>
    /// The ref IntPtr lets native code write the new handle into the caller's variable; that value
    /// becomes the first argument to the handle-taking functions below and is finally passed to
    /// umxc_destroyUMXCPrev. The int result comes back unchecked, so callers must test it
    /// themselves before relying on the handle.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_createUMXCPrev")]
    internal static extern int umxc_createUMXCPrev(ref IntPtr handle);
    /// <summary>
    /// The handle is passed by value, so the caller's IntPtr variable keeps its old value after
    /// this call; reset it to IntPtr.Zero yourself so the destroyed handle isn't passed to later
    /// calls.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_destroyUMXCPrev")]
    internal static extern int umxc_destroyUMXCPrev(IntPtr handle);
    /// <summary>
    /// Reports the mode as a plain int through out, while umxc_setMode takes UMX_COMM_MODE, so
    /// convert between the two when reading a mode and writing it back. Because the parameter is
    /// out, the caller's variable need not be assigned beforehand.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getMode")]
    internal static extern int umxc_getMode(IntPtr handle, out int mode);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_setMode")]
    internal static extern int umxc_setMode(IntPtr handle, UMX_COMM_MODE mode);
    /// <summary>
    /// The marshaller turns callbackFunc into a native function pointer that stays valid only while
    /// the delegate object is reachable. Keep a reference to the delegate, for example in a field,
    /// for as long as the library may invoke it, or the garbage collector can reclaim it. The three
    /// flags pass as BOOLs in declared order: flip vertical, raw data, base64.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_callbackRegistry")]
    internal static extern int umxc_callbackRegistry(IntPtr handle, UMXC_Callback_Func callbackFunc, bool flipImageVertical, bool useRawData, bool base64);
    /// <summary>
    /// LOCK_DATA is passed by ref, so native code can read it and the caller sees any fields it
    /// writes; umxc_forceLock below has the identical signature and differs only in entry point.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_lock")]
    internal static extern int umxc_lock(IntPtr handle, string ipaddr, string id, string pwd, ref LOCK_DATA data);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_forceLock")]
    internal static extern int umxc_forceLock(IntPtr handle, string ipaddr, string id, string pwd, ref LOCK_DATA data);
    /// <summary>
    /// Like most per-device calls from here on, this takes the ipaddr and lock_uid strings right
    /// after the handle, in that order; both are positional strings, so a swap still compiles.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_unLock")]
    internal static extern int umxc_unLock(IntPtr handle, string ipaddr, string lock_uid);
    /// <summary>
    /// Unlike umxc_lock and umxc_forceLock, LOCK_DATA is passed here without ref, so it only
    /// supplies data and nothing is reported back through it.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_changeLockPwd")]
    internal static extern int umxc_changeLockPwd(IntPtr handle, string ipaddr, string lock_uid, LOCK_DATA data);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getVersion")]
    internal static extern int umxc_getVersion(IntPtr handle, string ipaddr, string lock_uid, ref VERSION_CONVERTER data);
    /// <summary>
    /// The auto* calls and umxc_setPreviewMode act on the handle alone, taking an on/off BOOL and
    /// an int interval but no ipaddr or lock_uid, unlike the one-shot umxc_heartBeat below, which
    /// addresses one device.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_autoHeartBeat")]
    internal static extern int umxc_autoHeartBeat(IntPtr handle, bool on, int interval);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_heartBeat")]
    internal static extern int umxc_heartBeat(IntPtr handle, string ipaddr, string lock_uid);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_autoMatchMonitor")]
    internal static extern int umxc_autoMatchMonitor(IntPtr handle, bool on, int interval);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_autoDoorStatusMonitor")]
    internal static extern int umxc_autoDoorStatusMonitor(IntPtr handle, bool on, int interval);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_setSSL")]
    internal static extern int umxc_setSSL(IntPtr handle, bool on);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_setPreviewMode")]
    internal static extern int umxc_setPreviewMode(IntPtr handle, bool on, int interval);
    /// <summary>
    /// Outputs an int through ref rather than out, so C# requires the caller to assign the variable
    /// before the call; umxc_getSubjectCount follows the same pattern.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getSubjectRecordVersion")]
    internal static extern int umxc_getSubjectRecordVersion(IntPtr handle, string ipaddr, string lock_uid, ref int data);
    /// <summary>
    /// Two door status calls fill different struct types through ref: CUR_DOOR_STATUS_DATA here and
    /// DOOR_STATUS_DATA in umxc_getDoorStatus, so the result variable's type selects which one
    /// compiles.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_curDoorStatus")]
    internal static extern int umxc_curDoorStatus(IntPtr handle, string ipaddr, string lock_uid, ref CUR_DOOR_STATUS_DATA retData);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getDoorStatus")]
    internal static extern int umxc_getDoorStatus(IntPtr handle, string ipaddr, string lock_uid, ref DOOR_STATUS_DATA retData);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_setRelay")]
    internal static extern int umxc_setRelay(IntPtr handle, string ipaddr, string lock_uid, bool force, int duration);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getCameraConfig")]
    internal static extern int umxc_getCameraConfig(IntPtr handle, string ipaddr, string lock_uid, ref CAMERA_CONFIGURATION data);
    /// <summary>
    /// data is the configuration sent in and retData is a separate ref argument for what comes
    /// back; read results from retData, not from data, after the call.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_setCameraConfig")]
    internal static extern int umxc_setCameraConfig(IntPtr handle, string ipaddr, string lock_uid, CAMERA_CONFIGURATION data, ref CAMERA_CONFIGURATION retData);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_setDeviceTime")]
    internal static extern int umxc_setDeviceTime(IntPtr handle, string ipaddr, string lock_uid, string time);
    /// <summary>
    /// Same input/output split as umxc_setCameraConfig: CAMERA_CONTROL_DATA goes in without ref and
    /// the reply lands in a distinct CAMERA_CONTROL_RESPONSE_DATA through ref.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_startCamera")]
    internal static extern int umxc_startCamera(IntPtr handle, string ipaddr, string lock_uid, CAMERA_CONTROL_DATA data, ref CAMERA_CONTROL_RESPONSE_DATA retData);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_stopCamera")]
    internal static extern int umxc_stopCamera(IntPtr handle, string ipaddr, string lock_uid);
    /// <summary>
    /// Sends a SUBJECT_DATA without ref and receives the result in a CAMERA_CONTROL_DATA through
    /// ref, the same struct type that umxc_startCamera takes as input.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_matchTemplate")]
    internal static extern int umxc_matchTemplate(IntPtr handle, string ipaddr, string lock_uid, SUBJECT_DATA setData, ref CAMERA_CONTROL_DATA retData);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_startCard")]
    internal static extern int umxc_startCard(IntPtr handle, string ipaddr, string lock_uid);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_stopCard")]
    internal static extern int umxc_stopCard(IntPtr handle, string ipaddr, string lock_uid);
    /// <summary>
    /// Card reading is split over three calls sharing the device pair: umxc_startCard,
    /// umxc_stopCard, and this one, which fills CARD_DATA through ref.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getCardData")]
    internal static extern int umxc_getCardData(IntPtr handle, string ipaddr, string lock_uid, ref CARD_DATA retData);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_clearAPBStatusAll")]
    internal static extern int umxc_clearAPBStatusAll(IntPtr handle, string ipaddr, string lock_uid);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_clearAPBStatus")]
    internal static extern int umxc_clearAPBStatus(IntPtr handle, string ipaddr, string lock_uid, string uuid);
    /// <summary>
    /// The operation is a bare int here, while umxc_getManualOperation below reports it inside a
    /// MANUAL_OPERATION_DATA struct rather than as an int.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_setManualOperation")]
    internal static extern int umxc_setManualOperation(IntPtr handle, string ipaddr, string lock_uid, int operation);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getManualOperation")]
    internal static extern int umxc_getManualOperation(IntPtr handle, string ipaddr, string lock_uid, ref MANUAL_OPERATION_DATA operationStatus);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_setControl")]
    internal static extern int umxc_setControl(IntPtr handle, string ipaddr, string lock_uid, CONTROL_DATA data);
    /// <summary>
    /// The image travels as an ANSI string, not a byte array, with explicit w and h. The 8-bit and
    /// 24-bit variants share one signature and differ only in entry point, so calling the wrong one
    /// compiles and sends the data under the other format.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention=CallingConvention.StdCall, EntryPoint="umxc_saveBMP8ImageToDevice")]
    internal static extern int umxc_saveBMP8ImageToDevice(IntPtr handle, string ipaddr, string lock_uid, int index, string image, int w, int h);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_saveBMP24ImageToDevice")]
    internal static extern int umxc_saveBMP24ImageToDevice(IntPtr handle, string ipaddr, string lock_uid, int index, string image, int w, int h);
    /// <summary>
    /// SUBJECT_DATA goes in without ref and any duplicate is reported through the
    /// DUPLICATE_UUID_DATA ref argument.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_isExistIrisTemplate")]
    internal static extern int umxc_isExistIrisTemplate(IntPtr handle, string ipaddr, string lock_uid, SUBJECT_DATA data, ref DUPLICATE_UUID_DATA retData);
    /// <summary>
    /// LPArray marshalling passes only a pointer to the managed array's first element, so the
    /// native side sees no length and the caller must allocate retData large enough for whatever
    /// the library writes. [Out] makes the marshaller copy elements back into the managed array
    /// after the call; without it, elements of a non-blittable type would not reflect native
    /// writes. Every array-returning log, subject and user call below uses this pattern.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getLog")]
    internal static extern int umxc_getLog(IntPtr handle, string ipaddr, string lock_uid, int id, [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 0)] LOG_DATA[] retData);
    /// <summary>
    /// retInfo comes before the array here, and page, fromId and toId are adjacent int arguments,
    /// so their order must match exactly; the compiler cannot catch a swap.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getLogsFromTo")]
    internal static extern int umxc_getLogsFromTo(IntPtr handle, string ipaddr, string lock_uid, int page, int fromId, int toId, ref LOG_DATA_INFO retInfo, [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 0)] LOG_DATA[] retData);
    /// <summary>
    /// The type string follows the ID range here, while umxc_getLogCountFromToDateForType and
    /// umxc_getLogsFromToDateForType put type before the dates and umxc_deleteLogsFromToDateType
    /// puts it after them. All of these are strings, so a wrong order still compiles.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getLogsFromToIDForType")]
    internal static extern int umxc_getLogsFromToIDForType(IntPtr handle, string ipaddr, string lock_uid, int page, int fromId, int toId, string type, ref LOG_DATA_INFO retInfo, [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 0)] LOG_DATA[] retData);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getLatestLog")]
    internal static extern int umxc_getLatestLog(IntPtr handle, string ipaddr, string lock_uid, [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 0)] LOG_DATA[] retData);
    /// <summary>
    /// num is the only sizing input passed in; as with the other array calls, retData's length is
    /// whatever the caller allocated.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getLatestLogs")]
    internal static extern int umxc_getLatestLogs(IntPtr handle, string ipaddr, string lock_uid, int num, ref LOG_DATA_INFO retInfo, [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 0)] LOG_DATA[] retData);
    /// <summary>
    /// Unlike the array-based page calls, this one fills a single LOG_DATA_COLLECTION through ref,
    /// so no caller-sized array is involved.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getLogs")]
    internal static extern int umxc_getLogs(IntPtr handle, string ipaddr, string lock_uid, int page, ref LOG_DATA_COLLECTION retData);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getLogsPageSection")]
    internal static extern int umxc_getLogsPageSection(IntPtr handle, string ipaddr, string lock_uid, int page, ref LOG_DATA_INFO retInfo, [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 0)] LOG_DATA[] retData);
    /// <summary>
    /// Deletes by integer ID; umxc_deleteLogsFromTo takes an int range and
    /// umxc_deleteLogsFromToDate takes its bounds as strings, and in each pair from comes before
    /// to.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_deleteLogByID")]
    internal static extern int umxc_deleteLogByID(IntPtr handle, string ipaddr, string lock_uid, int id);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_deleteLogsFromTo")]
    internal static extern int umxc_deleteLogsFromTo(IntPtr handle, string ipaddr, string lock_uid, int from, int to);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_deleteLogsFromToDate")]
    internal static extern int umxc_deleteLogsFromToDate(IntPtr handle, string ipaddr, string lock_uid, string from, string to);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_deleteLogsFromToDateType")]
    internal static extern int umxc_deleteLogsFromToDateType(IntPtr handle, string ipaddr, string lock_uid, string from, string to, string type);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_deleteLogsType")]
    internal static extern int umxc_deleteLogsType(IntPtr handle, string ipaddr, string lock_uid, string type);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_deleteLogs")]
    internal static extern int umxc_deleteLogs(IntPtr handle, string ipaddr, string lock_uid);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_setVacuumService")]
    internal static extern int umxc_setVacuumService(IntPtr handle, string ipaddr, string lock_uid);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_setVacuumServiceLog")]
    internal static extern int umxc_setVacuumServiceLog(IntPtr handle, string ipaddr, string lock_uid);
    /// <summary>
    /// Fills the same LOG_DATA_INFO type that the array-returning log calls take as retInfo; the
    /// date-filtered count variants below differ only in their extra string arguments.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getLogCount")]
    internal static extern int umxc_getLogCount(IntPtr handle, string ipaddr, string lock_uid, ref LOG_DATA_INFO retInfo);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getLogCountFromToDate")]
    internal static extern int umxc_getLogCountFromToDate(IntPtr handle, string ipaddr, string lock_uid, string from_date, string to_date, ref LOG_DATA_INFO retInfo);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getLogCountFromToDateForType")]
    internal static extern int umxc_getLogCountFromToDateForType(IntPtr handle, string ipaddr, string lock_uid, string type, string from_date, string to_date, ref LOG_DATA_INFO retInfo);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getLogCountFromDate")]
    internal static extern int umxc_getLogCountFromDate(IntPtr handle, string ipaddr, string lock_uid, string date, ref LOG_DATA_INFO retInfo);
    /// <summary>
    /// The single-date count and fetch calls take one date string where the FromToDate variants
    /// take a from_date and to_date pair.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getLogsFromDate")]
    internal static extern int umxc_getLogsFromDate(IntPtr handle, string ipaddr, string lock_uid, string date, ref LOG_DATA_INFO retInfo, [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 0)] LOG_DATA[] retData);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getLogsFromToDate")]
    internal static extern int umxc_getLogsFromToDate(IntPtr handle, string ipaddr, string lock_uid, string from_date, string to_date, ref LOG_DATA_INFO retInfo, [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 0)] LOG_DATA[] retData);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getLogsFromToDateForType")]
    internal static extern int umxc_getLogsFromToDateForType(IntPtr handle, string ipaddr, string lock_uid, string type, string from_date, string to_date, ref LOG_DATA_INFO retInfo, [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 0)] LOG_DATA[] retData);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getSubjectCount")]
    internal static extern int umxc_getSubjectCount(IntPtr handle, string ipaddr, string lock_uid, ref int retData);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getSubject")]
    internal static extern int umxc_getSubject(IntPtr handle, string ipaddr, string lock_uid, string uuid, ref SUBJECT_DATA retData);
    /// <summary>
    /// Fills a SUBJECT_DATA_COLLECTION through ref with no page argument, whereas
    /// umxc_getSubjectList fills the same type for one given page.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getSubjects")]
    internal static extern int umxc_getSubjects(IntPtr handle, string ipaddr, string lock_uid, ref SUBJECT_DATA_COLLECTION retData);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getSubjectList")]
    internal static extern int umxc_getSubjectList(IntPtr handle, string ipaddr, string lock_uid, int page, ref SUBJECT_DATA_COLLECTION retData);
    /// <summary>
    /// The SUBJECT_DATA array comes before ref retInfo, the reverse of the log page calls;
    /// umxc_getUsersPageSection and umxc_getUserInfosPageSection below follow this subjects order.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getSubjectsPageSection")]
    internal static extern int umxc_getSubjectsPageSection(IntPtr handle, string ipaddr, string lock_uid, int page, [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 0)] SUBJECT_DATA[] retData, ref SUBJECT_DATA_INFO retInfo);
    /// <summary>
    /// umxc_updateSubject and umxc_addSubject have identical signatures and differ only in entry
    /// point, so calling the wrong one compiles silently; deletion takes just the uuid string.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_updateSubject")]
    internal static extern int umxc_updateSubject(IntPtr handle, string ipaddr, string lock_uid, SUBJECT_DATA data);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_addSubject")]
    internal static extern int umxc_addSubject(IntPtr handle, string ipaddr, string lock_uid, SUBJECT_DATA data);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_deleteSubject")]
    internal static extern int umxc_deleteSubject(IntPtr handle, string ipaddr, string lock_uid, string uuid);
    /// <summary>
    /// Faces can be fetched for one uuid or all at once; both calls fill a FACE_DATA_COLLECTION
    /// through ref.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getFacesByUUID")]
    internal static extern int umxc_getFacesByUUID(IntPtr handle, string ipaddr, string lock_uid, string uuid, ref FACE_DATA_COLLECTION retData);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getFaces")]
    internal static extern int umxc_getFaces(IntPtr handle, string ipaddr, string lock_uid, ref FACE_DATA_COLLECTION retData);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_addFace")]
    internal static extern int umxc_addFace(IntPtr handle, string ipaddr, string lock_uid, FACE_DATA data);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_updateFace")]
    internal static extern int umxc_updateFace(IntPtr handle, string ipaddr, string lock_uid, FACE_DATA data);
    /// <summary>
    /// A face is deleted by uuid plus an int subId, while umxc_deleteSubject takes the uuid alone.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_deleteFace")]
    internal static extern int umxc_deleteFace(IntPtr handle, string ipaddr, string lock_uid, string uuid, int subId);
    /// <summary>
    /// page and pageSize come after the ref output here, unlike every other paged call in this
    /// class, which puts page before its outputs and takes no page size.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getUserList")]
    internal static extern int umxc_getUserList(IntPtr handle, string ipaddr, string lock_uid, string uuid, ref USER_DATA_COLLECTION retData, int page, int pageSize);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getUsersPageSection")]
    internal static extern int umxc_getUsersPageSection(IntPtr handle, string ipaddr, string lock_uid, int page, [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 0)] USER_SIMPLE_DATA[] retData, ref USER_DATA_INFO retInfo);
    /// <summary>
    /// Adds a USER_DATA, a different struct from the USER_INFO_DATA that umxc_addUserInfo and the
    /// user info calls below take.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_addUser")]
    internal static extern int umxc_addUser(IntPtr handle, string ipaddr, string lock_uid, USER_DATA setData);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_addUserInfo")]
    internal static extern int umxc_addUserInfo(IntPtr handle, string ipaddr, string lock_uid, USER_INFO_DATA data);
    /// <summary>
    /// User info can be looked up either by uuid or by card string; both calls take the key as the
    /// fourth argument and fill USER_INFO_DATA through ref.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getUserInfoByUUID")]
    internal static extern int umxc_getUserInfoByUUID(IntPtr handle, string ipaddr, string lock_uid, string uuid, ref USER_INFO_DATA retData);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getUserInfoByCard")]
    internal static extern int umxc_getUserInfoByCard(IntPtr handle, string ipaddr, string lock_uid, string card, ref USER_INFO_DATA retData);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getUserInfosPageSection")]
    internal static extern int umxc_getUserInfosPageSection(IntPtr handle, string ipaddr, string lock_uid, int page, [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 0)] USER_INFO_DATA[] retData, ref USER_INFO_DATA_INFO retInfo);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_updateUserInfo")]
    internal static extern int umxc_updateUserInfo(IntPtr handle, string ipaddr, string lock_uid, USER_INFO_DATA setData);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_deleteUserInfo")]
    internal static extern int umxc_deleteUserInfo(IntPtr handle, string ipaddr, string lock_uid, string uuid);
    /// <summary>
    /// Cards are read into USER_CARDS_DATA through ref, added by passing the struct without ref,
    /// and deleted by uuid alone.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getUserCards")]
    internal static extern int umxc_getUserCards(IntPtr handle, string ipaddr, string lock_uid, string uuid, ref USER_CARDS_DATA retData);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_addUserCards")]
    internal static extern int umxc_addUserCards(IntPtr handle, string ipaddr, string lock_uid, USER_CARDS_DATA setData);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_deleteUserCards")]
    internal static extern int umxc_deleteUserCards(IntPtr handle, string ipaddr, string lock_uid, string uuid);
    /// <summary>
    /// Reads the auth period into a ref struct keyed by uuid; the set and update calls below share
    /// one signature taking USER_AUTH_PERIOD_DATA without ref, so picking the wrong entry point
    /// still compiles.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getUserAuthPeriod")]
    internal static extern int umxc_getUserAuthPeriod(IntPtr handle, string ipaddr, string lock_uid, string uuid, ref USER_AUTH_PERIOD_DATA retInfo);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_setUserAuthPeriod")]
    internal static extern int umxc_setUserAuthPeriod(IntPtr handle, string ipaddr, string lock_uid, USER_AUTH_PERIOD_DATA setData);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_updateUserAuthPeriod")]
    internal static extern int umxc_updateUserAuthPeriod(IntPtr handle, string ipaddr, string lock_uid, USER_AUTH_PERIOD_DATA setData);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_deleteUserAuthPeriod")]
    internal static extern int umxc_deleteUserAuthPeriod(IntPtr handle, string ipaddr, string lock_uid, string uuid);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_setTCPPreviewMode")]
    internal static extern int umxc_setTCPPreviewMode(IntPtr handle, bool on);
    /// <summary>
    /// force is a BOOL passed before the FIRMWARE_UPLOAD_DATA, which goes in without ref.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_uploadFW")]
    internal static extern int umxc_uploadFW(IntPtr handle, string ipaddr, string lock_uid, bool force, FIRMWARE_UPLOAD_DATA data);
    /// <summary>
    /// Because retFile is a ref string, the marshaller passes a pointer to an ANSI string pointer
    /// and builds a new managed string from the pointer found there after the call; umxc_uploadFile
    /// below sends the file as a plain string with uuid last.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_downloadFile")]
    internal static extern int umxc_downloadFile(IntPtr handle, string ipaddr, string lock_uid, int index, string uuid, ref string retFile);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_uploadFile")]
    internal static extern int umxc_uploadFile(IntPtr handle, string ipaddr, string lock_uid, int index, string file, string uuid);
    /// <summary>
    /// Takes a port and a delegate but no device pair; as with umxc_callbackRegistry, keep the
    /// delegate referenced for as long as the library can call it.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_startServerPush")]
    internal static extern int umxc_startServerPush(IntPtr handle, int port, UMXC_PushServer_Callback_Func callbackFunc);
    /// <summary>
    /// No ref or out parameter exists, so the int return is the only thing this call gives back;
    /// umxc_setConfigInt sends the value as a third argument.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getConfigInt")]
    internal static extern int umxc_getConfigInt(IntPtr handle, string strTitle);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_setConfigInt")]
    internal static extern int umxc_setConfigInt(IntPtr handle, string strTitle, int value);
    /// <summary>
    /// String config values come back through a ref STRING_DATA rather than as a returned string.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getConfigString")]
    internal static extern int umxc_getConfigString(IntPtr handle, string strTitle, ref STRING_DATA retValue);
    /// <summary>
    /// reqdata is sent without ref and the values come back only in retData; umxc_setConfig sends
    /// CONFIG_DATA and returns only its int result.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getConfig")]
    internal static extern int umxc_getConfig(IntPtr handle, string ipaddr, string lock_uid, CONFIG_DATA reqdata, ref CONFIG_DATA retData);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_setConfig")]
    internal static extern int umxc_setConfig(IntPtr handle, string ipaddr, string lock_uid, CONFIG_DATA data);
    /// <summary>
    /// The USB functions return bool, which the marshaller reads as a 4-byte Win32 BOOL by default;
    /// umxc_getUsbDeviceList needs no handle and fills USB_DEVICE_LIST through ref.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_isUsbConnected")]
    internal static extern bool umxc_isUsbConnected(IntPtr handle);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_connectUsbDevice")]
    internal static extern bool umxc_connectUsbDevice(IntPtr handle, string device);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_reconnectUsbDevice")]
    internal static extern bool umxc_reconnectUsbDevice(IntPtr handle);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getUsbDeviceList")]
    internal static extern bool umxc_getUsbDeviceList(ref USB_DEVICE_LIST list);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_free")]
    internal static extern void umxc_free(IntPtr data);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_reboot")]
    internal static extern int umxc_reboot(IntPtr handle, string ipaddr, string lock_uid);
    /// <summary>
    /// Writes a separate handle through ref, and the delegate must stay referenced while discovery
    /// can call it; umxc_searchDevice and umxc_stopDiscoveryCmd take a handle but no device pair.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_initializeDiscovery")]
    internal static extern int umxc_initializeDiscovery(ref IntPtr handle, UMXC_Discovery_Callback_Func callbackFunc);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_searchDevice")]
    internal static extern int umxc_searchDevice(IntPtr handle, string address);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_stopDiscoveryCmd")]
    internal static extern int umxc_stopDiscoveryCmd(IntPtr handle);
    /// <summary>
    /// umxc_getDBSize and umxc_downloadDB fill DATABASE_DATA through ref, downloadDB also taking an
    /// int index, while umxc_uploadDB sends one without ref.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_getDBSize")]
    internal static extern int umxc_getDBSize(IntPtr handle, string ipaddr, string lock_uid, ref DATABASE_DATA retData);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_downloadDB")]
    internal static extern int umxc_downloadDB(IntPtr handle, string ipaddr, string lock_uid, int index, ref DATABASE_DATA retData);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_uploadDB")]
    internal static extern int umxc_uploadDB(IntPtr handle, string ipaddr, string lock_uid, DATABASE_DATA setData);
    /// <summary>
    /// Start and stop share the device-pair signature and differ only in entry point.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_manualRecogNCaptureStart")]
    internal static extern int umxc_manualRecogNCaptureStart(IntPtr handle, string ipaddr, string lock_uid);
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_manualRecogNCaptureStop")]
    internal static extern int umxc_manualRecogNCaptureStop(IntPtr handle, string ipaddr, string lock_uid);
    /// <summary>
    /// Acts on the handle alone with an int level and no device pair.
    /// </summary>
    [DllImport("umxPrevLib64.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "umxc_setDebugLevel")]
    internal static extern int umxc_setDebugLevel(IntPtr handle, int level);

    // Nested Types
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void UMXC_Callback_Func(EVENT_MSG data);

    /// <summary>
    /// Like the other two callback types, this delegate is marked Cdecl, so native code must call
    /// it with the cdecl convention even though the exports above are declared StdCall; it receives
    /// one DISCOVERY_MSG per call.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void UMXC_Discovery_Callback_Func(DISCOVERY_MSG data);

    /// <summary>
    /// Invoked with one UNION_MSG per call for the push server started by umxc_startServerPush,
    /// under the same cdecl rule.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void UMXC_PushServer_Callback_Func(UNION_MSG data);
  }
}
