/*
 * Gathers the numeric result codes returned by the terminal library, its HTTP replies and its
 * matching algorithms. It maps dispatcher and iris codes to short English messages and fixes the
 * buffer and field lengths used when exchanging data with native code. It also declares two
 * fixed-size structs for marshalling a flag byte and a 128-byte text field. Everything is
 * constants or pure functions, so nothing here holds state or needs calls in a set order, and the
 * structs only convert bytes that native code has already filled in.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;

namespace AlraTo.Client
{
  public class UMXResult
  {
    /// <summary>
    /// UMXC_RET_SUCCESS and UMXC_SUCCESS both equal 1, while 0 means failure here yet also equals
    /// CMID_SUCCESS and UMXC_HTTP_RESP_NG, so a bare 0 or 1 can only be read once the caller knows
    /// which group it came from.
    /// </summary>
    public const int UMXC_RET_SUCCESS = 1;
    public const int UMXC_RET_FAIL = 0;

    // HTTP STATUS
    public const int UMXC_HTTP_RESP_OK = 200;
    public const int UMXC_HTTP_RESP_CREATED = 201;
    public const int UMXC_HTTP_RESP_NO_CONTENT = 204;
    public const int UMXC_HTTP_RESP_NG = 0;
    public const int UMXC_HTTP_BAD_REQUEST = 400;
    public const int UMXC_HTTP_NOT_FOUND = 404;
    public const int UMXC_HTTP_CONFLICT = 409;
    public const int UMXC_HTTP_NOT_IMPLEMENTED = 501;

    // DLL Error Code
    public const int UMXC_SUCCESS = 1;
    /// <summary>
    /// Library errors count down from -1 to -25 with no gaps; none of them appear in
    /// GetDispatcherResultMsg, so each yields "Unknown" there.
    /// </summary>
    public const int UMXC_ERROR_WAIT_TIMEOUT = -1;
    public const int UMXC_ERROR_READ_EVENT_CANCELLED = -2;
    public const int UMXC_ERROR_INVALID_HANDLE = -3;
    public const int UMXC_ERROR_INVALID_MODEL = -4;
    public const int UMXC_ERROR_FAIL_TO_SEND_COMMAND = -5;
    public const int UMXC_ERROR_INVALID_BUFFER = -6;
    public const int UMXC_ERROR_CALL_GET_BUFFER_SIZE_FIRST = -7;
    public const int UMXC_ERROR_BUFFER_SIZE_TOO_SMALL = -8;
    public const int UMXC_ERROR_CANNOT_FIND_DEVICE = -9;
    public const int UMXC_ERROR_DEVICE_OPENED = -10;
    public const int UMXC_ERROR_DEVICE_CLOSED = -11;
    public const int UMXC_ERROR_DEVICE_STARTED = -12;
    public const int UMXC_ERROR_DEVICE_STOPPED = -13;
    public const int UMXC_ERROR_DEVICE_UPSIDE_DOWN = -14;
    public const int UMXC_ERROR_IN_ARGUMENTS = -15;
    public const int UMXC_ERROR_FAIL_TO_OPEN_IMAGER_DEVICE = -16;
    public const int UMXC_ERROR_EEPROM_READ_TIMEOUT = -17;
    public const int UMXC_ERROR_FAIL_TO_OPEN_MOTOR_DEVICE = -18;
    public const int UMXC_ERROR_EEPROM_VERSION_INVALID = -19;
    public const int UMXC_ERROR_CANNOT_FIND_HAARCASCADE_FILES = -20;
    public const int UMXC_ERROR_CANNOT_ALLOC_MEMORY = -21;
    public const int UMXC_ERROR_INVALID_MODE = -22;
    public const int UMXC_ERROR_UDEV_FAILED = -23;
    public const int UMXC_ERROR_BEGINTHREAD_FAILED = -24;
    public const int UMXC_ERROR_FIRMWARE_VERSION_INVALID = -25;

    // CMisdkCommon
    public const int CMID_SUCCESS = 0;
    /// <summary>
    /// Dispatcher errors run from -1000 to -1017 and iris algorithm errors from -2000 to -2004,
    /// keeping both ranges apart from the library codes so one switch can tell them all apart.
    /// </summary>
    public const int CMID_ALGO_TYPE_ERR = -1000;
    public const int CMID_THREADS_COUNT_ERR = -1001;
    public const int CMID_INVALID_HANDLE_ERR = -1002;
    public const int CMID_SET_FEATURE_DATA_ERR = -1003;
    public const int CMID_SET_FEATURE_SIZE_ERR = -1004;
    public const int CMID_SET_FEATURE_UUID_ERR = -1005;
    public const int CMID_SET_CALLBACK_ERR = -1006;
    public const int CMID_SET_BUFFER_ERR = -1007;
    public const int CMID_USER_NOT_EXIST_ERR = -1008;
    public const int CMID_LICENSE_ERR = -1009;
    public const int CMID_SET_BUFFER_DATA_ERR = -1010;
    public const int CMID_SET_WHICHEYE_ERR = -1011;
    public const int CMID_NOT_SUPPORT_DATA = -1012;
    public const int CMID_THREADS_BUSY = -1013;
    public const int CMID_INVALID_TIMEOUT = -1014;
    public const int CMID_INVALID_ERROR = -1015;
    public const int CMID_ENCRYPT_ERR = -1016;
    public const int CMID_CREATE_TEMPLATE_ERR = -1017;

    // CMisdkIris
    public const int UMXALGO_IRIS_ERROR_WRONG_TEMPLATE_SIZE = -2000;
    public const int UMXALGO_IRIS_ERROR_NO_INPUT_IMAGE = -2001;
    public const int UMXALGO_IRIS_ERROR_FAIL_TO_GENERATE_TEMPLATE = -2002;
    public const int UMXALGO_IRIS_ERROR_COMPARE_RESULT = -2003;
    public const int UMXALGO_IRIS_ERROR_FAIL_TO_COMPARE_TEMPLATES = -2004;
    
    /// <summary>
    /// Turns a dispatcher or iris algorithm code into a fixed English message through a single
    /// switch with no side effects. Only the listed cases have text: -1015, -1016, -1017, every
    /// library code and every HTTP status fall to the default. For example, -1008 gives "User not
    /// exist", while -5 gives "Unknown".
    /// </summary>
    public static string GetDispatcherResultMsg(int code)
    {
        switch(code)
        {  
            case CMID_ALGO_TYPE_ERR:
                return "Algorithm type error";
            case CMID_THREADS_COUNT_ERR:
                return "Threads count error";
            case CMID_INVALID_HANDLE_ERR:
                return "Invalid handle error";
            case CMID_SET_FEATURE_DATA_ERR:
                return "Feature data error";
            case CMID_SET_FEATURE_SIZE_ERR:
                return "Feature size setting error";
            case CMID_SET_FEATURE_UUID_ERR:
                return "Feature uuid setting error";
            case CMID_SET_CALLBACK_ERR:
                return "Callback setting error";
            case CMID_SET_BUFFER_ERR:
                return "Buffer setting error";
            case CMID_USER_NOT_EXIST_ERR:
                return "User not exist";
            case CMID_LICENSE_ERR:
                return "License error";
            case CMID_SET_BUFFER_DATA_ERR:
                return "Buffer data setting error";
            case CMID_SET_WHICHEYE_ERR:
                return "Whicheye setting error";
            case CMID_NOT_SUPPORT_DATA:
                return "Not support";
            case CMID_THREADS_BUSY:
                return "Threads busy";
            case CMID_INVALID_TIMEOUT:
                return "Invalid timeout";
            case UMXALGO_IRIS_ERROR_WRONG_TEMPLATE_SIZE:
                return "Wrong template size";
            case UMXALGO_IRIS_ERROR_NO_INPUT_IMAGE:
                return "No input image";
            case UMXALGO_IRIS_ERROR_FAIL_TO_GENERATE_TEMPLATE:
                return "Fail to generate iris template";
            case UMXALGO_IRIS_ERROR_COMPARE_RESULT:
                return "Invalid compare result";
            case UMXALGO_IRIS_ERROR_FAIL_TO_COMPARE_TEMPLATES:
                return "Fail to compare templates";
            // Success is matched on 0, the dispatcher value, so passing UMXC_SUCCESS (1) returns
            // "Unknown" rather than "Success".
            case CMID_SUCCESS:
                return "Success";
            default:
                break;
        }
        // Reached from the empty default case; the break only leaves the switch, so every
        // unmatched code, including positive ones, ends here.
        return "Unknown";
    }
  }

  public class UMXSize
  {
    /// <summary>
    /// Holds upper bounds in bytes or entries for native buffers, text fields and list counts;
    /// several quantities appear twice under different spellings, and the pairs do not always
    /// agree.
    /// </summary>
    public const int UMXC_IP_ADDRESS_MAX_SIZE = 23;
    public const int UMXC_CONNECTION_UID_MAX_SIZE = 255;
    public const int UMXC_ENCOUNTER_ID_MAX_SIZE = 64;
    public const int UMXC_TIME_STAMP_MAX_SIZE = 32;
    public const int UMXC_SERIAL_NUMBER_MAX_SIZE = 16;
    /// <summary>
    /// UMXC_EYE_MAX_SIZE is 1000000 while UMXC_MAX_SIZE_EYE below is 500000, and
    /// UMXC_FACE_FEATURE_MAX_SIZE is 4096 against UMXC_MAX_SIZE_FACE_FEATURE at 8192, so the two
    /// spellings give different limits for the same kind of data.
    /// </summary>
    public const int UMXC_EYE_MAX_SIZE = 1000000;
    public const int UMXC_EYE_ENROL_TEMPLATE_MAX_SIZE = 4096;
    public const int UMXC_USER_UUID_MAX_SIZE = 255;
    public const int UMXC_FACE_OFF_MAX_SIZE = 5000000;
    public const int UMXC_FACE_FEATURE_MAX_SIZE = 4096;
    public const int UMXC_FACE_ON_MAX_SIZE = 2000000;
    public const int UMXC_ERROR_MESSAGE_MAX_SIZE = 255;
    public const int UMXC_CAMERA_MODE_MAX_SIZE = 5;
    public const int UMXC_STATUS_MAX_SIZE = 255;
    public const int UMXC_MAX_SIZE_CONFIG_STRING = 255;
    public const int UMXC_MAX_SIZE_CONFIG_TITLE = 255;
    public const int UMXC_MAX_SIZE_CONFIG_TYPE = 255;
    /// <summary>
    /// UMXC_MAX_SIZE_TIME_STAMP allows 40 bytes, more than the 32 of UMXC_TIME_STAMP_MAX_SIZE
    /// above.
    /// </summary>
    public const int UMXC_MAX_SIZE_TIME_STAMP = 40;
    public const int UMXC_MAX_SIZE_STATUS = 255;
    public const int UMXC_MAX_SIZE_LOG_COUNT = 50;
    public const int UMXC_MAX_SIZE_LOG_TYPE = 40;
    public const int UMXC_MAX_SIZE_UUID = 32;
    public const int UMXC_MAX_SIZE_LOG_INFO = 255;
    /// <summary>
    /// 200 * 1024 is evaluated at compile time to 204800 bytes for a log image.
    /// </summary>
    public const int UMXC_MAX_SIZE_LOG_IMG = 200 * 1024;
    public const int UMXC_MAX_SIZE_NAME = 40;
    public const int UMXC_MAX_SIZE_WIEGANDCUSTOM = 255;
    public const int UMXC_MAX_SIZE_PATH = 100;
    public const int UMXC_MAX_SIZE_SUBJECT_DATA_COUNT = 50;
    public const int UMXC_MAX_SIZE_FACE_DATA_COUNT = 5;
    public const int UMXC_MAX_SIZE_BIOMETRIC_DATA_COUNT = 5;
    public const int UMXC_MAX_SIZE_MATCH_DATA_COUNT = 5;
    public const int UMXC_MAX_SIZE_CARD_INFO_DATA_COUNT = 5;
    public const int UMXC_MAX_SIZE_CARD = 125;
    public const int UMXC_MAX_SIZE_PIN = 32;
    public const int UMXC_MAX_SIZE_EYE = 500000;
    public const int UMXC_MAX_SIZE_RAW_IMG = 500000;
    /// <summary>
    /// 480 * 1024 gives 491520 bytes, slightly below the 500000 allowed for eye and raw images just
    /// above.
    /// </summary>
    public const int UMXC_MAX_SIZE_FACE_IMG = 480 * 1024;
    public const int UMXC_MAX_SIZE_FACE_OFF = 5000000;
    public const int UMXC_MAX_SIZE_FACE_ON = 2000000;
    public const int UMXC_MAX_SIZE_FACE_FEATURE = 8192;
    public const int UMXC_MAX_SIZE_EYE_IMG = 40 * 1024;
    public const int UMXC_MAX_SIZE_REMARK = 255;
    public const int UMXC_MAX_DATABASE = 10000000;
    public const int UMXC_MACADDRESS_MAX = 32;
    public const int UMXC_IRIS_FEATURE_MAX = 2048;
    public const int UMXC_IMG_TYPE_BUFFER_MAX = 103;
    public const int UMXC_FET_TYPE_BUFFER_MAX = 4152;
    public const int UMXC_UNION_MAX = 103;
    public const int UMXC_SERVER_PUSH_FET_TYPE_REMARK = 4212;
    public const int UMXC_MAX_SIZE_SMKEY = 127;
    public const int UMXC_MAX_DATETIME = 14;
    public const int UMXC_MAX_LOCK_ID = 255;
    public const int UMXC_MAX_LOCK_PWD = 255;
    public const int UMXC_MAX_TEMPERATURE = 10;
    public const int UMXC_MAX_TEMP_ALARM = 128;
    public const int UMXC_MAX_MASK_ALARM = 128;
    public const int UMXC_MAX_WAV_PATH = 128;
    public const int UMXC_MAX_CUSTOM_TEXT = 128;
  }

  /// <summary>
  /// Mirrors a native one-byte flag laid out in sequence; the array is marshalled inline, so the
  /// unmanaged side sees exactly one byte and no pointer.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct BOOL_DATA
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public byte[] value;

        public bool Value
        {
            // Only the exact byte 0x01 reads as true: 0x00, any other nonzero byte such as 0x02,
            // and a null array in a default-constructed struct all give false.
            get { if (value != null && value[0] == 0x01) return true; return false; }
        }
    }

    /// <summary>
    /// Holds a native text field as 128 raw bytes copied inline, with the ANSI charset set on the
    /// struct; the bytes stay undecoded until Value is read.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct STRING_DATA
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] value;

        public string Value
        {
            // Decoding is left entirely to CALTANORConverter.GetString, so the result for a null array
            // or a buffer with no terminator depends on that helper.
            get { return CALTANORConverter.GetString(value); }
        }
    }
}
