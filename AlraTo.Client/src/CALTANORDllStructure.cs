/*
 * Declares the event delegate signatures and the fixed-layout structs used to move data between
 * managed code and native memory through marshaling. Every struct uses sequential layout with Ansi
 * strings, so field order and each SizeConst fix the byte offset of every later field, and
 * resizing or reordering one field shifts all that follow. Fixed strings and arrays are copied by
 * value into inline buffers, while IntPtr fields carry only an address whose bytes stay in native
 * memory. The collection structs embed five full records inline, so reading one always copies all
 * five records whole.
 */
using AlraTo.Client.Events;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using AlraTo.Client;

namespace AlraTo.Client
{
    /* Delegate Using events */
    public delegate void CALTANORExceptionEventHandler(CALTANORExceptionEventArgs exceptionEventArgs);
    /// <summary>
    /// Like most handlers here, it takes a single event-argument object and returns nothing, so a
    /// subscriber gets all its data through that argument.
    /// </summary>
    public delegate void DeviceStatusEventHandler(DeviceStatusEventArgs deviceStatusEventArgs);
    
    
    /// <summary>
    /// The completed, timed-out and error capture delegates share the CaptureCompletedEventArgs
    /// parameter, so one method with that signature can be bound to any of the three delegate
    /// types.
    /// </summary>
    public delegate void CaptureCompletedEventHandler(CaptureCompletedEventArgs captureCompletedEventArgs);
    public delegate void CaptureTimedOutEventHandler(CaptureCompletedEventArgs eventArgs);
    public delegate void CaptureErrorEventHandler(CaptureCompletedEventArgs eventArgs);

    /// <summary>
    /// The three upload delegates share DatabaseUploadEventArgs, so the delegate a handler is
    /// attached to, not the argument type, tells completion, error and status apart.
    /// </summary>
    public delegate void DbUploadCompletedEventHandler(DatabaseUploadEventArgs eventArgs);
    public delegate void DbUploadErrorEventHandler(DatabaseUploadEventArgs eventArgs);
    public delegate void DbUploadStatusEventHandler(DatabaseUploadEventArgs eventArgs);

    /// <summary>
    /// Card reads follow the same pattern: one CardReadEventArgs type for completion, error and
    /// timeout, told apart only by the delegate the handler is attached to.
    /// </summary>
    public delegate void CardReadCompletedEventHandler(CardReadEventArgs eventArgs);
    public delegate void CardReadErrorEventHandler(CardReadEventArgs eventArgs);
    public delegate void CardReadTimedOutEventHandler(CardReadEventArgs eventArgs);

    public delegate void DeviceEventLogEventHandler(DeviceEventLogEventArgs eventLogEventArgs);
    public delegate void DoorStatusEventHandler(DoorStatusEventArgs doorStatusEventArgs);
    public delegate void DisconnectedEventHandler(DisconnectedEventArgs disconnectedEventArgs);
    /// <summary>
    /// Unlike the handlers above, connect and disconnect pass the ClientInfo entity directly
    /// instead of an event-args object, and the two delegates have identical signatures.
    /// </summary>
    public delegate void DeviceConnectedEventHandler(AlraTo.Client.Entities.ClientInfo client_info);
    public delegate void DeviceDisconnectedEventHandler(AlraTo.Client.Entities.ClientInfo client_info);

    /// <summary>
    /// Discovery passes the responding address as a plain string next to the DiscoveryMessage
    /// entity rather than inside an args object.
    /// </summary>
    public delegate void DiscoveryEventHandler(string ip, AlraTo.Client.Entities.DiscoveryMessage searchData);

    
    /// <summary>
    /// The only public struct here; with Pack = 1 and only byte-wide fields its sizes add to
    /// exactly 1024 bytes, 1 for cmd and 1023 across the strings and tmplate (for example ip 32,
    /// ota_ver 64, tmplate 578), so any buffer mapped onto it must span 1024 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct DISCOVERY_MSG
    {
        /* Command */
        public byte cmd;

        /* MAC Address*/
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string mac;

        /// <summary>
        /// ByValTStr with Ansi reserves SizeConst bytes including the terminating null, so this
        /// field carries at most 5 characters; a longer managed string is cut when written to
        /// native memory.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 6)]
        public string dhcp; /* DHCP: 0, Static: 1 */

        /// <summary>
        /// if_name gets 16 bytes, so at most 15 characters; the same limit applies to every 16-byte
        /// version field below.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string if_name;

        /* IP Address */
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string ip;

        /* GW Address */
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string gw;

        /* SUBNET Address */
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string subnet;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string model;

        /* Firmware Version */
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string fw_ver;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string device_id;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string kernel_ver;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string hw_ver;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string boot_ver;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string root_ver;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string recovery_ver;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string app_ver;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string site;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string ota_ver;

        /// <summary>
        /// fpga_fps fits 3 characters and verify only 2, the tightest strings in the message; both
        /// sit after ota_ver, so resizing ota_ver moves them.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
        public string fpga_fps;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3)]
        public string verify;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string facedetectalgo;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string irismatchalgo;

        /// <summary>
        /// (16 * 36) + 2 evaluates to 578 bytes copied verbatim with no character conversion;
        /// reading always yields a 578-element array, which closes the 1024-byte message.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (16 * 36) + 2)]
        public byte[] tmplate;
    }

    /// <summary>
    /// Under Pack = 1 the three Int32 fields take offsets 0 to 11, address 12 to 35, connectionUid
    /// 36 to 291, and data starts at 292; because data and retData are IntPtr, the struct is 304
    /// bytes in a 32-bit process and 312 in a 64-bit one.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    internal struct EVENT_MSG
    {
        public Int32 cbSize;
        public Int32 type;
        public Int32 httpMethod;

        /// <summary>
        /// Kept as raw bytes, so the marshaler does no character conversion and any text in it must
        /// be decoded by whoever reads it.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
        public byte[] address;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] connectionUid;

        /// <summary>
        /// Only the addresses are copied with the struct; the memory behind data and retData is not
        /// marshaled along with it.
        /// </summary>
        public IntPtr data;
        public IntPtr retData;
        public Int32 ret;
    }

    //BiometricDataTypeAsynReadError
    //BioDataTypeEventResultCallback
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    unsafe internal struct BIOMTRIC_DATA
    {
        /// <summary>
        /// With Pack = 1, encounterId, timestamp and serialNumber take 65 + 33 + 17 = 115 bytes,
        /// leftEye runs from 115 to 500116, and leftEye_raw starts there with no padding; the six
        /// large image arrays alone total 20,000,007 bytes, so each record exceeds 20 MB and every
        /// marshal copies all of it.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 65)]
        public byte[] encounterId;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
        public byte[] timestamp;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
        public byte[] serialNumber;


        /// <summary>
        /// (250000 * 2) + 1 is 500,001 bytes, the same as rightEye; reading the struct always
        /// allocates both arrays at full length.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (250000 * 2) + 1)]
        public byte[] leftEye;

        /// <summary>
        /// A native pointer to the raw image bytes, so this slot is pointer-sized and the struct
        /// layout differs between 32-bit and 64-bit processes.
        /// </summary>
        public IntPtr leftEye_raw;

        /// <summary>
        /// leftEye_raw_size is a plain int that the marshaler never pairs with leftEye_raw, so any
        /// copy from that pointer has to use this value explicitly.
        /// </summary>
        public int leftEye_raw_size;

        [MarshalAs(UnmanagedType.R8)]
        public double leftEyeUsableIrisArea;

        [MarshalAs(UnmanagedType.R8)]
        public double leftEyeQualityScore;

        /// <summary>
        /// U1 makes this bool one byte; without it the default Boolean marshaling would use four
        /// bytes and push every later field three bytes further.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool leftEyeQualityOk;

        /// <summary>
        /// (2048 * 2) + 1 is 4,097 bytes; the right-eye template has the same size.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (2048 * 2) + 1)]
        public byte[] leftEyeEnrolTemplate;

        /// <summary>
        /// 128 * 2 gives 256 bytes with no extra byte added, unlike the image and template arrays
        /// around it.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128 * 2)]
        public byte[] leftEyeDuplicateUUID;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (250000 * 2) + 1)]
        public byte[] rightEye;

        public IntPtr rightEye_raw;

        public int rightEye_raw_size;
        [MarshalAs(UnmanagedType.R8)]
        public double rightEyeUsableIrisArea;

        [MarshalAs(UnmanagedType.R8)]
        public double rightEyeQualityScore;

        [MarshalAs(UnmanagedType.U1)]
        public bool rightEyeQualityOk;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (2048 * 2) + 1)]
        public byte[] rightEyeEnrolTemplate;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128 * 2)]
        public byte[] rightEyeDuplicateUUID;


        /// <summary>
        /// (1000000 * 5) + 1 is 5,000,001 bytes, the largest buffer in the record; farOffFace and
        /// nearOffFace match it, while farOnFace and nearOnFace use 2,000,001.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)(1000000 * 5) + 1)]
        public byte[] irisOffFace;


        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128 * 2)]
        public byte[] irisOffFaceDuplicateUUID;

        public IntPtr irisOffFace_raw;

        public int irisOffFace_raw_size;

        public int irisOffFaceEyeWidth;

        /// <summary>
        /// 4096 * 2 + 1 is 8,193 bytes; the irisOffFaceFeatureSize below is an Int64, unlike the
        /// int raw sizes, so it takes 8 bytes in every process.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096 * 2 + 1)]
        public byte[] irisOffFaceFeature;

        public Int64 irisOffFaceFeatureSize;

        /// <summary>
        /// The frontal score through score fields recur with the same order and types in each later
        /// face block, keeping the blocks parallel; changing one block shifts only its own and
        /// later offsets.
        /// </summary>
        [MarshalAs(UnmanagedType.R4)]
        public float irisOffFaceFrontalScore;

        [MarshalAs(UnmanagedType.I4)]
        public int irisOffFaceLEDState;

        [MarshalAs(UnmanagedType.I4)]
        public int irisOffFaceLeftEyeX;

        [MarshalAs(UnmanagedType.I4)]
        public int irisOffFaceRightEyeX;

        [MarshalAs(UnmanagedType.R4)]
        public float irisOffFaceRoll;
        [MarshalAs(UnmanagedType.R4)]
        public float irisOffFaceScore;


        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)(1000000 * 5) + 1)]
        public byte[] farOffFace;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128 * 2)]
        public byte[] farOffFaceDuplicateUUID;

        public IntPtr farOffFace_raw;

        public int farOffFace_raw_size;

        public int farOffFaceEyeWidth;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096 * 2 + 1)]
        public byte[] farOffFaceFeature;

        public Int64 farOffFaceFeatureSize;

        [MarshalAs(UnmanagedType.R4)]
        public float farOffFaceFrontalScore;

        [MarshalAs(UnmanagedType.I4)]
        public int farOffFaceLEDState;

        [MarshalAs(UnmanagedType.I4)]
        public int farOffFaceLeftEyeX;

        [MarshalAs(UnmanagedType.I4)]
        public int farOffFaceRightEyeX;

        [MarshalAs(UnmanagedType.R4)]
        public float farOffFaceRoll;

        [MarshalAs(UnmanagedType.R4)]
        public float farOffFaceScore;


        /// <summary>
        /// farOnFace and nearOnFace use (1000000 * 2) + 1 = 2,000,001 bytes, less than half of the
        /// off-face buffers.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)(1000000 * 2) + 1)]
        public byte[] farOnFace;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128 * 2)]
        public byte[] farOnFaceDuplicateUUID;

        public IntPtr farOnFace_raw;

        public int farOnFace_raw_size;

        public int farOnFaceEyeWidth;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096 * 2 + 1)]
        public byte[] farOnFaceFeature;

        public Int64 farOnFaceFeatureSize;

        [MarshalAs(UnmanagedType.R4)]
        public float farOnFaceFrontalScore;

        [MarshalAs(UnmanagedType.I4)]
        public int farOnFaceLEDState;

        [MarshalAs(UnmanagedType.I4)]
        public int farOnFaceLeftEyeX;

        [MarshalAs(UnmanagedType.I4)]
        public int farOnFaceRightEyeX;

        [MarshalAs(UnmanagedType.R4)]
        public float farOnFaceRoll;
        [MarshalAs(UnmanagedType.R4)]
        public float farOnFaceScore;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)(1000000 * 5) + 1)]
        public byte[] nearOffFace;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128 * 2)]
        public byte[] nearOffFaceDuplicateUUID;

        public IntPtr nearOffFace_raw;

        public int nearOffFace_raw_size;

        public int nearOffFaceEyeWidth;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096 * 2 + 1)]
        public byte[] nearOffFaceFeature;

        public Int64 nearOffFaceFeatureSize;

        [MarshalAs(UnmanagedType.R4)]
        public float nearOffFaceFrontalScore;

        [MarshalAs(UnmanagedType.I4)]
        public int nearOffFaceLEDState;

        [MarshalAs(UnmanagedType.I4)]
        public int nearOffFaceLeftEyeX;

        [MarshalAs(UnmanagedType.I4)]
        public int nearOffFaceRightEyeX;

        [MarshalAs(UnmanagedType.R4)]
        public float nearOffFaceRoll;

        [MarshalAs(UnmanagedType.R4)]
        public float nearOffFaceScore;


        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)(1000000 * 2) + 1)]
        public byte[] nearOnFace;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128 * 2)]
        public byte[] nearOnFaceDuplicateUUID;

        public IntPtr nearOnFace_raw;

        public int nearOnFace_raw_size;

        public int nearOnFaceEyeWidth;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096 * 2 + 1)]
        public byte[] nearOnFaceFeature;

        public Int64 nearOnFaceFeatureSize;

        [MarshalAs(UnmanagedType.R4)]
        public float nearOnFaceFrontalScore;

        [MarshalAs(UnmanagedType.I4)]
        public int nearOnFaceLEDState;

        [MarshalAs(UnmanagedType.I4)]
        public int nearOnFaceLeftEyeX;

        [MarshalAs(UnmanagedType.I4)]
        public int nearOnFaceRightEyeX;

        [MarshalAs(UnmanagedType.R4)]
        public float nearOnFaceRoll;
        [MarshalAs(UnmanagedType.R4)]
        public float nearOnFaceScore;


        /// <summary>
        /// errorMessage comes last, more than 20 million bytes into the record, so reaching it
        /// means marshaling the whole struct.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128 * 2)]
        public byte[] errorMessage;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    unsafe internal struct BIOMTRIC_DATA_COLLECTION
    {
        /// <summary>
        /// Five whole BIOMTRIC_DATA records are embedded inline, so this struct spans more than 100
        /// million bytes (5 × 20,000,007 for the images alone), and reading it always allocates
        /// five elements with full-size arrays regardless of Count.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public BIOMTRIC_DATA[] bio_datas;

        public int Count;

        /// <summary>
        /// HasMore is a 4-byte int here, whereas the version-3 collection marshals it as a one-byte
        /// bool, so the two collections differ in size and in where StatusCode sits.
        /// </summary>
        public int HasMore;

        public Int32 StatusCode;
    }

    /// <summary>
    /// Pack = 2 caps field alignment at two bytes, so a multi-byte field after an odd-sized run
    /// gets one padding byte, which the Pack = 1 structs never insert; tracing the start, 115 bytes
    /// of ids, leftEye to 500116, leftEyeEnrolTemplate to 504213 and leftEyeDuplicateUUID to
    /// 504472, an even sum, so leftEye_raw starts at 504472 with no padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2, CharSet = CharSet.Ansi)]
    internal struct BIOMETRIC_DATA_VER3
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 65)]
        public byte[] encounterId;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
        public byte[] timestamp;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
        public byte[] serialNumber;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (250000 * 2) + 1)]
        public byte[] leftEye;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (2048 * 2) + 1)]
        public byte[] leftEyeEnrolTemplate;

        /// <summary>
        /// (129 * 2) + 1 is 259 bytes here, while rightEyeDuplicateUUID uses (129 * 2) + 2 + 1 =
        /// 261, so the two eye blocks are not byte-for-byte mirrors.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (129 * 2) + 1)]
        public byte[] leftEyeDuplicateUUID;

        /// <summary>
        /// SysInt sizes the field as a native integer, 4 bytes in a 32-bit process and 8 in a
        /// 64-bit one, so every offset after it depends on bitness.
        /// </summary>
        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr leftEye_raw;

        public Int32 leftEye_raw_size;

        /// <summary>
        /// In a 64-bit process leftEye_raw runs from 504472 to 504480, leftEye_raw_size to 504484,
        /// and these 4 reserved bytes to 504488, where leftEyeUsableIrisArea starts.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] leftReserved1;

        [MarshalAs(UnmanagedType.R8)]
        public double leftEyeUsableIrisArea;

        [MarshalAs(UnmanagedType.R8)]
        public double leftEyeQualityScore;

        /// <summary>
        /// BOOL_DATA's own layout decides how many bytes this flag takes and therefore where
        /// rightEye begins.
        /// </summary>
        public BOOL_DATA leftEyeQualityOk;


        /// <summary>
        /// Unlike BIOMTRIC_DATA, this version keeps image arrays only for the two eyes; the face
        /// blocks below carry features and metrics but no image buffer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (250000 * 2) + 1)]
        public byte[] rightEye;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (2048 * 2) + 1)]
        public byte[] rightEyeEnrolTemplate;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (129 * 2) + 2 + 1)]
        public byte[] rightEyeDuplicateUUID;

        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr rightEye_raw;

        public Int32 rightEye_raw_size;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] rightReserved;

        [MarshalAs(UnmanagedType.R8)]
        public double rightEyeUsableIrisArea;

        [MarshalAs(UnmanagedType.R8)]
        public double rightEyeQualityScore;

        public BOOL_DATA rightEyeQualityOk;


        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128 * 2)]
        public byte[] irisOffFaceDuplicateUUID;

        /// <summary>
        /// (4098 * 2) + 2 is 8,198 bytes here, while the far and near feature arrays add one more
        /// for 8,199; under Pack = 2 an odd-sized array that ends on an odd offset gets one padding
        /// byte before the next pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (4098 *2) + 2)]
        public byte[] irisOffFaceFeature;

        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr irisOffFace_raw;

        public int irisOffFace_raw_size;

        public int irisOffFaceEyeWidth;

        /// <summary>
        /// An Int64 under Pack = 2 aligns only to two bytes, so it can start at an offset that is
        /// not a multiple of eight.
        /// </summary>
        public Int64 irisOffFaceFeatureSize;

        [MarshalAs(UnmanagedType.R4)]
        public float irisOffFaceFrontalScore;

        [MarshalAs(UnmanagedType.I4)]
        public int irisOffFaceLEDState;

        [MarshalAs(UnmanagedType.I4)]
        public int irisOffFaceLeftEyeX;
                
        [MarshalAs(UnmanagedType.I4)]
        public int irisOffFaceRightEyeX;

        [MarshalAs(UnmanagedType.R4)]
        public float irisOffFaceRoll;

        [MarshalAs(UnmanagedType.R4)]
        public float irisOffFaceScore;



        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128 * 2)]
        public byte[] farOffFaceDuplicateUUID;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (4098 * 2) + 2 + 1)]
        public byte[] farOffFaceFeature;

        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr farOffFace_raw;

        public int farOffFace_raw_size;

        public int farOffFaceEyeWidth;

        public Int64 farOffFaceFeatureSize;

        [MarshalAs(UnmanagedType.R4)]
        public float farOffFaceFrontalScore;

        [MarshalAs(UnmanagedType.I4)]
        public int farOffFaceLEDState;

        [MarshalAs(UnmanagedType.I4)]
        public int farOffFaceLeftEyeX;

        [MarshalAs(UnmanagedType.I4)]
        public int farOffFaceRightEyeX;

        [MarshalAs(UnmanagedType.R4)]
        public float farOffFaceRoll;

        [MarshalAs(UnmanagedType.R4)]
        public float farOffFaceScore;


        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128 * 2)]
        public byte[] farOnFaceDuplicateUUID;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (4098 * 2) + 2 + 1)]
        public byte[] farOnFaceFeature;

        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr farOnFace_raw;

        public int farOnFace_raw_size;

        public int farOnFaceEyeWidth;

        public Int64 farOnFaceFeatureSize;

        [MarshalAs(UnmanagedType.R4)]
        public float farOnFaceFrontalScore;

        [MarshalAs(UnmanagedType.I4)]
        public int farOnFaceLEDState;

        [MarshalAs(UnmanagedType.I4)]
        public int farOnFaceLeftEyeX;

        [MarshalAs(UnmanagedType.I4)]
        public int farOnFaceRightEyeX;

        [MarshalAs(UnmanagedType.R4)]
        public float farOnFaceRoll;

        [MarshalAs(UnmanagedType.R4)]
        public float farOnFaceScore;


        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128 * 2)]
        public byte[] nearOffFaceDuplicateUUID;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (4098 * 2) + 2 + 1)]
        public byte[] nearOffFaceFeature;

        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr nearOffFace_raw;

        public int nearOffFace_raw_size;

        public int nearOffFaceEyeWidth;

        public Int64 nearOffFaceFeatureSize;

        [MarshalAs(UnmanagedType.R4)]
        public float nearOffFaceFrontalScore;

        [MarshalAs(UnmanagedType.I4)]
        public int nearOffFaceLEDState;

        [MarshalAs(UnmanagedType.I4)]
        public int nearOffFaceLeftEyeX;

        [MarshalAs(UnmanagedType.I4)]
        public int nearOffFaceRightEyeX;

        [MarshalAs(UnmanagedType.R4)]
        public float nearOffFaceRoll;

        [MarshalAs(UnmanagedType.R4)]
        public float nearOffFaceScore;


        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128 * 2)]
        public byte[] nearOnFaceDuplicateUUID;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (4098 * 2) + 2 + 1)]
        public byte[] nearOnFaceFeature;

        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr nearOnFace_raw;

        public int nearOnFace_raw_size;

        public int nearOnFaceEyeWidth;

        public Int64 nearOnFaceFeatureSize;

        [MarshalAs(UnmanagedType.R4)]
        public float nearOnFaceFrontalScore;

        [MarshalAs(UnmanagedType.I4)]
        public int nearOnFaceLEDState;

        [MarshalAs(UnmanagedType.I4)]
        public int nearOnFaceLeftEyeX;

        [MarshalAs(UnmanagedType.I4)]
        public int nearOnFaceRightEyeX;

        [MarshalAs(UnmanagedType.R4)]
        public float nearOnFaceRoll;

        [MarshalAs(UnmanagedType.R4)]
        public float nearOnFaceScore;


        /// <summary>
        /// errorMessage is 256 bytes, as in BIOMTRIC_DATA, but the fields after it exist only in
        /// this version.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128 * 2)]
        public byte[] errorMessage;


        /// <summary>
        /// 10 + 1 gives 11 bytes and each 0x80 + 1 alarm field gives 129, 269 bytes together;
        /// starting from an even offset, that odd total puts one padding byte before recordVersion
        /// under Pack = 2.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10 + 1)]
        public byte[] temperature;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 0x80 + 1)]
        public byte[] temperature_alarm;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 0x80 + 1)]
        public byte[] mask_alarm;

        [MarshalAs(UnmanagedType.I4)]
        public int recordVersion;

        /// <summary>
        /// smKey is exactly 128 bytes with no extra byte, unlike the alarm arrays before it.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] smKey;


        /// <summary>
        /// The four diameters are plain Int32 values at the very end, so adding fields after them
        /// moves nothing earlier.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int leftIrisDiameter;

        [MarshalAs(UnmanagedType.I4)]
        public int leftPupilDiameter;

        [MarshalAs(UnmanagedType.I4)]
        public int rightIrisDiameter;

        [MarshalAs(UnmanagedType.I4)]
        public int rightPupilDiameter;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 2, CharSet = CharSet.Ansi)]
    internal struct BIOMETRIC_DATA_VER3_COLLECTION
    {
        /// <summary>
        /// Five whole version-3 records are embedded inline, each over 1,000,002 bytes from the two
        /// eye images alone, so reading the collection always copies five full records.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public BIOMETRIC_DATA_VER3[] bio_datas;

        [MarshalAs(UnmanagedType.I4)]
        public int Count;

        /// <summary>
        /// HasMore is a one-byte bool here; Count ends on an even offset, so under Pack = 2
        /// StatusCode starts after one padding byte.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool HasMore;

        [MarshalAs(UnmanagedType.I4)]
        public int StatusCode;
    }


    //SetOpCameraConfigAsyn
    //OptionCameraConfiguration
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    internal struct CAMERA_CONFIGURATION
    {
        /// <summary>
        /// Pack = 1 offsets: id 0 to 3, serialNum 4 to 20, cameraMode 21 to 26, audioEnabled 27,
        /// success 28 and status 29 to 284, 285 bytes in total.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int id;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
        public byte[] serialNum;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] cameraMode;

        [MarshalAs(UnmanagedType.U1)]
        public bool audioEnabled;


        /// <summary>
        /// success and status sit in the same struct as the settings, so one block carries the
        /// settings alongside an outcome flag and a 256-byte status.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool success;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] status;
    }

    //SetOpCameraControlAsyn
    //OptionCameraControl
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    internal struct CAMERA_CONTROL_DATA
    {
        /// <summary>
        /// Nine one-byte mode flags, then success and a 256-byte status, make 266 bytes under Pack
        /// = 1, with U1 keeping every bool at one byte.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool faceMode;

        [MarshalAs(UnmanagedType.U1)]
        public bool glassesMode;

        [MarshalAs(UnmanagedType.U1)]
        public bool bothEyeMode;

        [MarshalAs(UnmanagedType.U1)]
        public bool eitherEyeMode;


        [MarshalAs(UnmanagedType.U1)]
        public bool faceFullResolution;

        [MarshalAs(UnmanagedType.U1)]
        public bool recogMode;

        [MarshalAs(UnmanagedType.U1)]
        public bool yuvSub2;

        [MarshalAs(UnmanagedType.U1)]
        public bool faceYuvSub2;

        [MarshalAs(UnmanagedType.U1)]
        public bool tcpPreviewMode;


        [MarshalAs(UnmanagedType.U1)]
        public bool success;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] status;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    internal struct CAMERA_CONTROL_RESPONSE_DATA
    {
        /// <summary>
        /// Repeats only the trailing success and status pair of the two camera structs above, 257
        /// bytes in all.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool success;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] status;
    }

    //GetOpCameraControlAsyn
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    internal struct CALTANOR_RESULT_INFO
    {
        /// <summary>
        /// Five arrays of exactly 64 entries each, indexed in parallel; seqNo alone is 64 × 8 = 512
        /// bytes and echo 64 × 256 = 16,384 bytes, and reading always allocates all 64 entries of
        /// each.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public Int64[] seqNo;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public Int32[] whichEye;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public UUID_DATA[] uuid;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public float[] score;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public ECHO_DATA[] echo;
    }

    //공용 Echo
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    internal struct ECHO_DATA
    {
        /// <summary>
        /// Wrapping the 256-byte array in a struct lets ECHO_DATA be the element type of a
        /// ByValArray, as in the echo field above, since the marshaler cannot inline an array of
        /// arrays directly.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] value;
    }
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    internal struct FEATURE_DATA
    {
        /// <summary>
        /// FEATURE_DATA wraps a 4,096-byte block the same way, with no extra byte added.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
        public byte[] value;
    }

    //BioDataTypeEventResultCallback
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    internal struct CONTROL_DATA
    {
        /* 서버 타입별로 쓰는 값이 다름 */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
        public byte[] uuid;

        /// <summary>
        /// uuid takes 33 bytes and result and recogStart one byte each via U1, so wavPath starts at
        /// 35; with Pack = 1 the Int32 wiegandFacility then lands at the unaligned offset 331 (35 +
        /// 129 + 41 + 126).
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool result;

        [MarshalAs(UnmanagedType.U1)]
        public bool recogStart;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 129)]
        public byte[] wavPath;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 41)]
        public byte[] lastName;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 126)]
        public byte[] card;

        [MarshalAs(UnmanagedType.I4)]
        public Int32 wiegandFacility;

        [MarshalAs(UnmanagedType.I4)]
        public Int32 wiegandCode;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] wiegandCustom;

        [MarshalAs(UnmanagedType.I4)]
        public Int32 touchEnableStart;

        [MarshalAs(UnmanagedType.I4)]
        public Int32 cameraInitPos;

        [MarshalAs(UnmanagedType.I4)]
        public Int32 launcherShow;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 129)]
        public byte[] customText;

        [MarshalAs(UnmanagedType.I4)]
        public Int32 resultViewImgWidth;

        [MarshalAs(UnmanagedType.I4)]
        public Int32 resultViewImgHeight;

        /// <summary>
        /// resultViewImgData starts at offset 744; only the address is copied, and
        /// resultViewImgDataSize follows at 748 in a 32-bit process or 752 in a 64-bit one.
        /// </summary>
        public IntPtr resultViewImgData;

        [MarshalAs(UnmanagedType.I4)]
        public Int32 resultViewImgDataSize;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    internal struct CONFIG_DATA
    {
        /* T/F */
        [MarshalAs(UnmanagedType.U1)]
        public bool inBool;

        /// <summary>
        /// One record carries a bool, a float, an int and three strings side by side; each string
        /// holds at most 255 characters in its 256-byte slot.
        /// </summary>
        [MarshalAs(UnmanagedType.R4)]
        public float inFloat;

        /* Index */
        [MarshalAs(UnmanagedType.I4)]
        public int inInt;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string inString;

        /* Title */
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string inTitle;

        /* Type */
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string inType;
    }

    /* BioDataTypeDeviceEventLogCallback */
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    internal struct FACE_DATA
    {


        /// <summary>
        /// userUUID holds at most 32 characters in 33 bytes, and with Pack = 1 subId follows at
        /// offset 33 with no alignment.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
        public string userUUID;

        [MarshalAs(UnmanagedType.I4)]
        public int subId;

        [MarshalAs(UnmanagedType.I4)]
        public int faceEyeWidth;

        [MarshalAs(UnmanagedType.I4)]
        public int faceFeatureSize;

        [MarshalAs(UnmanagedType.R4)]
        public float faceFrontalScore;

        [MarshalAs(UnmanagedType.I4)]
        public int faceLeftEyeX;

        [MarshalAs(UnmanagedType.I4)]
        public int faceRightEyeX;

        [MarshalAs(UnmanagedType.R4)]
        public float faceRoll;

        [MarshalAs(UnmanagedType.R4)]
        public float faceScore;

        [MarshalAs(UnmanagedType.I4)]
        public int faceLEDState;

        /// <summary>
        /// (4096 * 2) + 1 is 8,193 bytes, the same as the feature arrays in BIOMTRIC_DATA, but
        /// faceFeatureSize above is an int here rather than an Int64.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (4096 * 2) + 1)]
        public byte[] faceFeature;

        /// <summary>
        /// 50 + 1 + 50 gives a 101-byte slot for at most 100 characters; insertTime and updateTime
        /// each get 41 bytes for at most 40.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50 + 1 + 50)]
        public string imagePath;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20 + 1 + 20)]
        public string insertTime;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20 + 1 + 20)]
        public string updateTime;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] reserved;

        /// <summary>
        /// page and pageSize are carried on every face record rather than on the collection.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int page;

        [MarshalAs(UnmanagedType.I4)]
        public int pageSize;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    internal struct FACE_DATA_COLLECTION
    {
        /// <summary>
        /// Five FACE_DATA records inline plus a count and a one-byte HasMore; reading it always
        /// yields a five-element array regardless of count.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public FACE_DATA[] faces;

        [MarshalAs(UnmanagedType.I4)]
        public int count;

        [MarshalAs(UnmanagedType.U1)]
        public bool HasMore;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    internal struct CARD_DATA
    {
        /// <summary>
        /// 126 bytes hold at most 125 characters; CARD_INFO_DATA uses the same size for its
        /// cardData.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 63 * 2)]
        public string cardData;
    }

    /* GET_CARD_INFO_DATA */
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    internal struct CARD_INFO_DATA
    {
        /// <summary>
        /// Pack = 1 offsets: userUUID 0 to 32, subId 33 to 36, cardData 37 to 162 and remark 163 to
        /// 418, 419 bytes total.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32 + 1)]
        public string userUUID;

        [MarshalAs(UnmanagedType.I4)]
        public int subId;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 63 * 2)]
        public string cardData;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255 + 1)]
        public string remark;
    }

    /* BioDataTypeDoorStatusCallback */
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    internal struct DOOR_STATUS_DATA
    {
        /// <summary>
        /// Four Int32 values, 16 bytes with no padding.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int tamper;

        [MarshalAs(UnmanagedType.I4)]
        public int relay;

        [MarshalAs(UnmanagedType.I4)]
        public int rte;

        [MarshalAs(UnmanagedType.I4)]
        public int doorstatus;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    internal struct DUPLICATE_UUID_DATA
    {
        /* inBioData 입력 후 중복으로 발견된 데이터 uuid */
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
        public string _dupUUID;
    }

    /* DbBuffer Using Database Struct */
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    internal struct DATABASE_DATA
    {
        /* File Data Size */
        [MarshalAs(UnmanagedType.I4)]
        public int Size;

        /* File/Buffer Status */
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string Status;

        /* Status ok -> File/Buffer Data Pointer */
        [MarshalAs(UnmanagedType.SysInt)]
        public IntPtr File;
    }

    /* BioDataTypeDeviceStatusCallback */
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    internal struct CUR_DOOR_STATUS_DATA
    {
        /// <summary>
        /// Holds a single Int32, 4 bytes; unlike DOOR_STATUS_DATA it has no tamper, relay or rte
        /// fields.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int doorStatus;
    }
}
