/*
 * Packed simple user record: a UUID of up to 32 characters, a name of up to 40, and page and
 * page-size integers.
 */
using System;
using System.Runtime.InteropServices;

namespace AlraTo.Client
{
	[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
	struct USER_SIMPLE_DATA
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
		public String _userUUID;                     // PK
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 41)]
		public String _userName;

		public Int32 _page;
		public Int32 _pageSize;
	}
}
