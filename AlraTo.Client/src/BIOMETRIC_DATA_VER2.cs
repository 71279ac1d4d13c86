/*
 * Managed mirror of a second native record layout. It keeps the same header and left and right
 * iris blocks as the first layout, but its five capture blocks hold only duplicate-UUID bytes,
 * feature bytes, a raw pointer and scalar metrics, with no inline image buffers. A 128-byte buffer
 * follows the version number at the end. Sequential layout applies by default, so field order is
 * the native order. Dropping the image buffers brings the inline arrays to about 1,051,774 bytes
 * per record, against roughly 20 MB for the first layout.
 */
using System.Runtime.InteropServices;

namespace AlraTo.Client
{
    /// <summary>
    /// Still non-blittable because of its arrays, strings and pointers, so each transfer goes
    /// through the marshaler; a batch of five of these copies about 5 MB.
    /// </summary>
    internal struct BIOMETRIC_DATA_VER2
    {
        //Encounter ID           
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 65)]
        public byte[] encounterId;

        //Capture timestamp       
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
        public byte[] timestamp;

        //Device serial number        
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
        public byte[] serialNumber;

        //
        //Left Iris
        //
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 500001)]
        public byte[] leftEye;

        /// <summary>
        /// As in the first layout, each inline buffer must be allocated at its full SizeConst
        /// length before it is marshaled to native.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4097)]
        public byte[] leftEyeEnrolTemplate;

        /// <summary>
        /// The left buffer is 259 bytes and the right one (below) is 261, so the two sides cannot
        /// share one size constant.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 259)]        
        public byte[] leftEyeDuplicateUUID;

        /// <summary>
        /// Pointer-sized, so the offsets of all later fields differ between 32-bit and 64-bit
        /// processes; only the address crosses the boundary.
        /// </summary>
        public System.IntPtr  leftEye_raw;
        public int leftEye_raw_size;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] leftReserved1;

        public double leftEyeUsableIrisArea;
        public double leftEyeQualityScore;
        public BOOL_DATA leftEyeQualityOk;

        //
        //Right Iris
        //
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 500001)]
        public byte[] rightEye;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4097)]
        public byte[] rightEyeEnrolTemplate;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 261)]        
        public byte[] rightEyeDuplicateUUID;

        public System.IntPtr rightEye_raw;
        public int rightEye_raw_size;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] rightReserved;

        public double rightEyeUsableIrisArea;
        public double rightEyeQualityScore;
        public BOOL_DATA rightEyeQualityOk;

        //
        // IRIS off Face CUS Image
        //

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]        
        public byte[] irisOffFaceDuplicateUUID;

        /// <summary>
        /// The iris capture block uses an 8198-byte feature buffer, while the four other blocks use
        /// 8199.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8198)]
        public byte[] irisOffFaceFeature;
        

        public System.IntPtr irisOffFace_raw;
        public int irisOffFace_raw_size;

        public int irisOffFaceEyeWidth;
        /// <summary>
        /// Always 8 bytes in .NET, whatever the process bitness.
        /// </summary>
        public long irisOffFaceFeatureSize;
        public float irisOffFaceFrontalScore;
        public int irisOffFaceLEDState;
        public int irisOffFaceLeftEyeX;
        public int irisOffFaceRightEyeX;
        public float irisOffFaceRoll;
        public float irisOffFaceScore;
        /// <summary>
        /// No MarshalAs, so the string is marshaled as a pointer to native text rather than as
        /// inline bytes.
        /// </summary>
        public string irisOffFaceAlgoVersion;

        //
        // FAR off Face CUS Image
        //

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]        
        public byte[] farOffFaceDuplicateUUID;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8199)]
        public byte[] farOffFaceFeature;
        

        public System.IntPtr farOffFace_raw;
        public int farOffFace_raw_size;

        public int farOffFaceEyeWidth;
        public long farOffFaceFeatureSize;
        public float farOffFaceFrontalScore;
        public int farOffFaceLEDState;
        public int farOffFaceLeftEyeX;
        public int farOffFaceRightEyeX;
        public float farOffFaceRoll;
        public float farOffFaceScore;
        public string farOffFaceAlgoVersion;

        //
        // FAR on Face CUS image
        //


        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]        
        public byte[] farOnFaceDuplicateUUID;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8199)]
        public byte[] farOnFaceFeature;
        

        public System.IntPtr farOnFace_raw;
        public int farOnFace_raw_size;


        public int farOnFaceEyeWidth;
        public long farOnFaceFeatureSize;
        public float farOnFaceFrontalScore;
        public int farOnFaceLEDState;
        public int farOnFaceLeftEyeX;
        public int farOnFaceRightEyeX;
        public float farOnFaceRoll;
        public float farOnFaceScore;
        public string farOnFaceAlgoVersion;

        //
        // NEAR off Face CUS Image
        //

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]        
        public byte[] nearOffFaceDuplicateUUID;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8199)]
        public byte[] nearOffFaceFeature;
        

        public System.IntPtr nearOffFace_raw;
        public int nearOffFace_raw_size;

        public int nearOffFaceEyeWidth;
        public long nearOffFaceFeatureSize;
        public float nearOffFaceFrontalScore;
        public int nearOffFaceLEDState;
        public int nearOffFaceLeftEyeX;
        public int nearOffFaceRightEyeX;
        public float nearOffFaceRoll;
        public float nearOffFaceScore;
        public string nearOffFaceAlgoVersion;

        //
        // NEAR on Face CUS image
        //

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]        
        public byte[] nearOnFaceDuplicateUUID;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8199)]
        public byte[] nearOnFaceFeature;
        

        public System.IntPtr nearOnFace_raw;
        public int nearOnFace_raw_size;

        public int nearOnFaceEyeWidth;
        public long nearOnFaceFeatureSize;
        public float nearOnFaceFrontalScore;
        public int nearOnFaceLEDState;
        public int nearOnFaceLeftEyeX;
        public int nearOnFaceRightEyeX;
        public float nearOnFaceRoll;
        public float nearOnFaceScore;
        public string nearOnFaceAlgoVersion;

        

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] errorMessage;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
        public byte[] temperature;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 129)]
        public byte[] temperature_alarm;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 129)]
        public byte[] mask_alarm;

        /// <summary>
        /// The fields up to here carry the same names as in the first layout, but their offsets
        /// differ because the image buffers are gone, so the two structs cannot be read through
        /// each other.
        /// </summary>
        public int recordVersion;

        /// <summary>
        /// Appended after recordVersion; it is the only field with no counterpart in the first
        /// layout.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] smKey;
        
    }

}
