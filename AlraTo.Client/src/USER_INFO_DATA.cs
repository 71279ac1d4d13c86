using System;
using System.Runtime.InteropServices;

namespace AlraTo.Client
{
	/// <summary>
	/// Packed ANSI layout; _card is 126 characters and _pin is 33, both counting the terminator.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
	struct USER_INFO_DATA
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
		public String _userUUID;                     // PK
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 126)]
		public String _card;                         // PII 카드
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
		public String _pin;                          // PII 핀넘버

		public Int32 _admin;                        // PIV 어드민 유무

		public Int32 _groupIndex;                   // PIV 그룹 인덱스

		public Int32 _byPassCard;                   // PIV 강제 통과 카드(?)

		public Int32 _indivisual;                   // PIV 강제 통과 카드(?)

		public Int32 _threeOutStatus;               // PIV 3회 체크

		public Int32 _threeOutAccessAllowed;        // PIV 3회 접근 허용 여부

		public Int32 _jobCode;                      // PIV 업무번호
		public Int32 _timeScheduleCode;             // PIV 시간 체크
		public Int32 _apbStatus;                    // PIV APB 상태

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
		public String _message;                     // PPI 유저에게 보여줄 메시지

		/// <summary>
		/// Paging parameters are carried inside each record.
		/// </summary>
		public Int32 _page;
		public Int32 _pageSize;
	}

	/// <summary>
	/// The count and more-pages flag without the records themselves.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
	struct USER_INFO_DATA_INFO
	{
		public int Count;
		[MarshalAs(UnmanagedType.U1)]
		public Boolean HasMore; //다음 페이지 존재 여부
	}
}
