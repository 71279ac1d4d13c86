using System;
using System.Runtime.InteropServices;

namespace AlraTo.Client
{
	/// <summary>
	/// Very large struct: three 5,000,001-byte face buffers, two 2,000,001-byte ones and two
	/// 500,001-byte eye buffers, about 20 MB in total.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
	struct MATCH_DATA
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 65)]
		public String encounterId;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
		public String timestamp;            // 인식 이벤트 발생시간

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
		public String serialNumber;         // 장치 S/N

		/* 좌안 정보 */
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = (500 * 1000 + 1))]
		public byte[] leftEye;                // Left Eye Raw Data

		public double leftEyeUsableIrisArea; //좌안 홍채정보
		public double leftEyeQualityScore;   //좌안 홍채 품질점수
		[MarshalAs(UnmanagedType.U1)]
		public Boolean leftEyeQualityOk;   //좌안 홍채 품질 판정
		/// <summary>
		/// 2048*2+1 = 4097 bytes, the same size as the templates in SUBJECT_DATA.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = (2048 * 2 + 1))]
		public byte[] leftEyeEnrollIrisTemplate;


		/* 우안 정보 */
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = (500 * 1000 + 1))]
		public byte[] rightEye;               // Right Eye Raw Data

		public double rightEyeUsableIrisArea; // 우안 홍채정보
		public double rightEyeQualityScore;   // 우안 홍채 품질점수
		[MarshalAs(UnmanagedType.U1)]
		public Boolean rightEyeQualityOk;   // 우안 홍채 품질 판정
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = (2048 * 2 + 1))]
		public byte[] rightEyeEnrollIrisTemplate;

		// 눈+얼굴
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = (1000 * 1000 * 5 + 1))]
		public byte[] irisOffFace;

		public Int32 irisOffFaceEyeWidth;
		
		/// <summary>
		/// 2048*4+1 = 8193 bytes; the Int64 size field that follows gives how much of it is used.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048 * 4 + 1)]
		public byte[] irisOffFaceFeature;
		public Int64 irisOffFaceFeatureSize;

		public float irisOffFaceFrontalScore;   // 이마 정면 판정 여부, 30
		public Int32 irisOffFaceLEDState;       // LED 상태, 31
		public Int32 irisOffFaceLeftEyeX;       // 왼쪽 눈 x좌표, 32
		public Int32 irisOffFaceRightEyeX;      // 오른쪽 눈 x좌표, 33
		public float irisOffFaceRoll;           // 눈의 Roll 값 34							
		public float irisOffFaceScore;          // 얼굴 품질 점수, 35
		
		/// <summary>
		/// This string has no MarshalAs attribute, so it follows the default string marshalling for
		/// a struct field.
		/// </summary>
		public string irisOffFaceAlgoVersion;            // Algo Version, 36

		// 눈X+얼굴
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = (1000 * 1000 * 5 + 1))]
		public byte[] farOffFace;

		public Int32 farOffFaceEyeWidth;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048 * 4 + 1)]
		public byte[] farOffFaceFeature;
		public Int64 farOffFaceFeatureSize;

		public float farOffFaceFrontalScore;   // 이마 정면 판정 여부, 30
		public Int32 farOffFaceLEDState;       // LED 상태, 31
		public Int32 farOffFaceLeftEyeX;       // 왼쪽 눈 x좌표, 32
		public Int32 farOffFaceRightEyeX;      // 오른쪽 눈 x좌표, 33
		public float farOffFaceRoll;           // 눈의 Roll 값 34							
		public float farOffFaceScore;          // 얼굴 품질 점수, 35

		public string farOffFaceAlgoVersion;            // Algo Version, 36

		// 눈on+얼굴
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = (1000 * 1000 * 2 + 1))]
		public byte[] farOnFace;

		public Int32 farOnFaceEyeWidth;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048 * 4 + 1)]
		public byte[] farOnFaceFeature;
		public Int64 farOnFaceFeatureSize;

		public float farOnFaceFrontalScore;   // 이마 정면 판정 여부, 30
		public Int32 farOnFaceLEDState;       // LED 상태, 31
		public Int32 farOnFaceLeftEyeX;       // 왼쪽 눈 x좌표, 32
		public Int32 farOnFaceRightEyeX;      // 오른쪽 눈 x좌표, 33
		public float farOnFaceRoll;           // 눈의 Roll 값 34							
		public float farOnFaceScore;          // 얼굴 품질 점수, 35

		public string farOnFaceAlgoVersion;            // Algo Version, 36

		// 눈Off 얼굴
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = (1000 * 1000 * 5 + 1))]
		public byte[] nearOffFace;

		public Int32 nearOffFaceEyeWidth;
		
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048 * 4 + 1)]
		public byte[] nearOffFaceFeature;
		public Int64 nearOffFaceFeatureSize;

		public float nearOffFaceFrontalScore;   // 이마 정면 판정 여부, 30
		public Int32 nearOffFaceLEDState;       // LED 상태, 31
		public Int32 nearOffFaceLeftEyeX;       // 왼쪽 눈 x좌표, 32
		public Int32 nearOffFaceRightEyeX;      // 오른쪽 눈 x좌표, 33
		public float nearOffFaceRoll;           // 눈의 Roll 값 34							
		public float nearOffFaceScore;          // 얼굴 품질 점수, 35

		public string nearOffFaceAlgoVersion;            // Algo Version, 36

		//눈on 얼굴
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = (1000 * 1000 * 2 + 1))]
		public byte[] nearOnFace;

		public Int32 nearOnFaceEyeWidth;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048 * 4 + 1)]
		public byte[] nearOnFaceFeature;
		public Int64 nearOnFaceFeatureSize;

		public float nearOnFaceFrontalScore;   // 이마 정면 판정 여부, 30
		public Int32 nearOnFaceLEDState;       // LED 상태, 31
		public Int32 nearOnFaceLeftEyeX;       // 왼쪽 눈 x좌표, 32
		public Int32 nearOnFaceRightEyeX;      // 오른쪽 눈 x좌표, 33
		public float nearOnFaceRoll;           // 눈의 Roll 값 34							
		public float nearOnFaceScore;          // 얼굴 품질 점수, 35

		public string nearOnFaceAlgoVersion;            // Algo Version, 36

		/// <summary>
		/// 33 characters including the terminator, the same width as the other UUID fields.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
		public string uuid;						// 네트워크 이벤트의 경우 login uuid, 로컬 매칭의 경우 대상자 uuid

		/// <summary>
		/// Matches the id in LOG_DATA.
		/// </summary>
		public Int32 logId;						// 로그 고유 ID
	}

	/// <summary>
	/// Only 5 entries per page because each MATCH_DATA is about 20 MB.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
	struct MATCH_DATA_COLLECTION
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public MATCH_DATA[] match_datas;
		public int count;
		[MarshalAs(UnmanagedType.U1)]
		public Boolean HasMore; //다음 페이지 존재 여부
		public int statusCode;
	}

}
