/*
 * Packed user authorization period: a user UUID of up to 32 characters, start and end strings of
 * up to 14 characters each, and two integers.
 */
using System.Runtime.InteropServices;

namespace AlraTo.Client
{
	[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
	struct USER_AUTH_PERIOD_DATA
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
		public string userUUID;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
		public string startDT;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
		public string endDT;
		public int used;
		public int scIdx;
	}
}
