/*
 * Packed aggregate for one user: a subject record, five face slots, user info and five card slots,
 * with faceCount and cardCount placed after the arrays.
 */
using System.Runtime.InteropServices;

namespace AlraTo.Client
{
	[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
	struct USER_DATA
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
		public string userUUID;

		public SUBJECT_DATA subjectData;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public FACE_DATA[] facesData;

		public USER_INFO_DATA userInfoData;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public CARD_INFO_DATA[] cardInfoData;

		public int faceCount;
		public int cardCount;
	}
}
