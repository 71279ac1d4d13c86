/*
 * Packed card list for one user: a UUID, a card count, and a fixed array of five card records.
 */
using System.Runtime.InteropServices;

namespace AlraTo.Client
{
	[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
	struct USER_CARDS_DATA
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
		public string userUUID;
		public int cardCount;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public CARD_INFO_DATA[] cards;
	}
}
