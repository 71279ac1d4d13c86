/*
 * Managed mirror of one native biometric record, marshaled field by field in declaration order:
 * header byte buffers, a left and a right iris block, five capture blocks each with an inline
 * image buffer, feature bytes, a raw pointer and scalar metrics, then trailing status buffers and
 * a version number. The struct has no StructLayout attribute, so C# gives it sequential layout,
 * and the field order here is the native layout and must not be changed. The inline arrays make
 * each marshaled copy large: the image buffers alone total 2 × 500,001 + 3 × 5,000,001 + 2 ×
 * 2,000,001 = 20,000,007 bytes, about 20 MB.
 */
using System.Runtime.InteropServices;

namespace AlraTo.Client
{
    /// <summary>
    /// Its array and string fields make the struct non-blittable, so every transfer to or from
    /// native memory goes through the marshaler and copies all the inline arrays.
    /// </summary>
    internal struct BIOMETRIC_DATA_VER1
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
        /// Each ByValArray field is embedded inline at exactly its SizeConst length; when
        /// marshaling to native, a managed array shorter than SizeConst makes the marshaler throw
        /// ArgumentException, so allocate these buffers at their declared size.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4097)]
        public byte[] leftEyeEnrolTemplate;

        /// <summary>
        /// The left and right duplicate-UUID buffers differ in length, 259 against 261 bytes, so
        /// each side's size has to be taken from its own field.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 259)]        
        public byte[] leftEyeDuplicateUUID;

        /// <summary>
        /// Only the address is marshaled here, not the bytes behind it. The field is pointer-sized,
        /// 4 bytes in a 32-bit process and 8 in a 64-bit one, so the offset of every later field
        /// depends on process bitness and has to match the native build.
        /// </summary>
        public System.IntPtr leftEye_raw;
        public int leftEye_raw_size;

        /// <summary>
        /// Four inline bytes between the size and the doubles; they hold the native offsets of the
        /// fields that follow, so removing them shifts everything below.
        /// </summary>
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
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5000001)]
        public byte[] irisOffFace;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]        
        public byte[] irisOffFaceDuplicateUUID;

        /// <summary>
        /// This feature buffer is 8198 bytes, while the other four capture blocks use 8199, so the
        /// block offsets cannot be computed from one shared block size.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8198)]
        public byte[] irisOffFaceFeature;
        

        public System.IntPtr irisOffFace_raw;
        public int irisOffFace_raw_size;

        public int irisOffFaceEyeWidth;
        /// <summary>
        /// long is always 8 bytes in .NET, unlike the pointer fields, whose size varies with the
        /// process.
        /// </summary>
        public long irisOffFaceFeatureSize;
        public float irisOffFaceFrontalScore;
        public int irisOffFaceLEDState;
        public int irisOffFaceLeftEyeX;
        public int irisOffFaceRightEyeX;
        public float irisOffFaceRoll;
        public float irisOffFaceScore;
        /// <summary>
        /// A string field with no MarshalAs is marshaled as a pointer to a native character string,
        /// not as inline bytes like the buffers above, and takes pointer size in the layout.
        /// </summary>
        public string irisOffFaceAlgoVersion;

        //
        // FAR off Face CUS Image
        //
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5000001)]
        public byte[] farOffFace;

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
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2000001)]
        public byte[] farOnFace;

        /// <summary>
        /// The on-face blocks carry 2,000,001-byte image buffers, smaller than the 5,000,001 bytes
        /// of the off-face blocks; the rest of each block matches field for field.
        /// </summary>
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
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5000001)]
        public byte[] nearOffFace;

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
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2000001)]
        public byte[] nearOnFace;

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
        /// Last field. Its offset is the sum of every field above, so a size change in any earlier
        /// buffer or pointer moves it.
        /// </summary>
        public int recordVersion;
    }
}
