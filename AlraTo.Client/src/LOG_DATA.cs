/*
 * Packed ANSI structs for exchanging log records with native code. LOG_DATA is one entry with
 * fixed-size text fields, a Base64 image, and id-range and paging integers. LOG_DATAS and
 * LOG_DATA_COLLECTION each embed exactly 50 entries, and the collection adds count, HasMore and
 * statusCode. LOG_DATA_INFO carries those three trailer fields on their own.
 */
using System;
using System.Runtime.InteropServices;

namespace AlraTo.Client
{
	[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
	struct LOG_DATA
	{
		public Int32 id;                                   // 로그의 고유 ID

		/// <summary>
		/// ByValTStr sizes count the terminating null, so eventType holds up to 40 characters and
		/// userUUID up to 32.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 41)]
		public String eventType;                           // 이벤트 종류

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 41)]
		public String timestamp;                           // 이벤트 발생시간

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
		public String userUUID;                            // 사용자 UUID

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
		public String info;                                // 일반 정보

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
		public String additionalData;                      // 추가 정보

		/// <summary>
		/// 1024 * 200 + 1 leaves room for 204800 Base64 characters plus the terminator.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024 * 200 + 1)]
		public String imageData;                           // Base64 형식 인코딩 이미지,

		public Int32 fromId;
		public Int32 toId;
		public Int32 page;
		public Int32 pageSize;
	}


	[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
	struct LOG_DATAS
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]	//50
		public LOG_DATA[] bio_datas;   
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
	struct LOG_DATA_COLLECTION
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]	//50
		public LOG_DATA[] logs;
		public int count;	// 로그 개수
		[MarshalAs(UnmanagedType.U1)]
		public Boolean HasMore; //다음 페이지 존재 여부
		public int statusCode;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
	struct LOG_DATA_INFO
	{
		public int count;	// 로그 개수
		[MarshalAs(UnmanagedType.U1)]
		public Boolean HasMore; //다음 페이지 존재 여부
		public int statusCode;
	}
}
