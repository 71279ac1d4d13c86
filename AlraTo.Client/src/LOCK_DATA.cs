/*
 * Sequential native layout for lock data: a 32-bit size, a 256-byte uid, a locked flag, and three
 * fixed 256-character strings.
 */
using System;
using System.Runtime.InteropServices;

namespace AlraTo.Client
{
	[StructLayout(LayoutKind.Sequential)]
	struct LOCK_DATA
	{
		public Int32 cbSize;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
		public Byte[] lockUid;

		/// <summary>
		/// U1 marshals the flag as one byte instead of the four-byte default for Boolean.
		/// </summary>
		[MarshalAs(UnmanagedType.U1)]
		public Boolean locked;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
		public String loginID;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
		public String loginPwd;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
		public String loginNewPwd; // reserved
	}
}
