using System;
using System.Runtime.InteropServices;

namespace AlraTo.Client
{
	/// <summary>
	/// Packed layout; the 7-byte reserved field aligns the offsets that follow.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
	struct SUBJECT_DATA
	{
		/// <summary>
		/// Incremented by 1 on every change to the repository.
		/// </summary>
		public Int32 recordVersion ;       // 템플릿 profile repository 버전. 바뀔 때마다 1씩 증가
		public Int32 wiegandFacility ;     // MIFARE 카드의 facility 넘버
		public Int32 wiegandSite;          // MIFARE 카드의 site
		public Int32 wiegandCode;          // Wiegand Code
		[MarshalAs(UnmanagedType.U1)]
		public Boolean accessAllowed;      // true : 접근허용, false : 접근불가
		/// <summary>
		/// The bool takes one byte and reserved adds seven, so userUUID starts 8 bytes after
		/// wiegandCode.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
		public Byte[] reserved;            // C#에서 Padding한 넘버

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
		public String userUUID;            // user PK

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 41)]		// PII
		public String firstName;           // 이름

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 41)]		// PII
		public String lastName;            // 성

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
		public String matchUntil;          // 열흘의로 포맷됨 Expire 넘버 String. EXy~~, ATy~~, TCz~~ y= year, E=expire, A=Approve, T=Temporary, z=min, ~는 min의 계속된 카운트

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
		public String wiegandCustom;       // Wiegand : aLL LED.. 카드로그 파싱 

		/// <summary>
		/// 4097 bytes each, the same size as the enroll templates in MATCH_DATA.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = (2048 * 2+1))]
		public Byte[] leftTemplate;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = (2048 * 2+1))]
		public Byte[] rightTemplate;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100 + 1)]
		public String leftImagePath;       // 이미지 경로. 사용안함 (난수값으로 공백처리)

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100 + 1)]
		public String rightImagePath;      // 이미지 경로. 사용안함 (난수값으로 공백처리)

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 41)]
		public String insertTime;          // 클라이언트→서버→duid입력시간

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 41)]
		public String updateTime;          // 클라이언트→서버→duid수정시간

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
		public String seqUID;              // 정렬키

		/// <summary>
		/// page and pageSize are request parameters and travel inside every record.
		/// </summary>
		public Int32 page;
		public Int32 pageSize;
	}

	/// <summary>
	/// Always 50 slots; only count of them are valid.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
	struct SUBJECT_DATA_COLLECTION
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]	//50
		public SUBJECT_DATA[] subjects;

		public int count;

		[MarshalAs(UnmanagedType.U1)]
		public Boolean HasMore; //다음 페이지 존재 여부
	}

	/// <summary>
	/// Counterpart without the array, used to read the count before fetching pages.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
	struct SUBJECT_DATA_INFO
	{
		public int count;

		[MarshalAs(UnmanagedType.U1)]
		public Boolean HasMore; //다음 페이지 존재 여부
	}
}
