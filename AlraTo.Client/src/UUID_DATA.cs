/*
 * Holds a 256-byte raw value buffer in sequential native layout.
 */
using System;
using System.Runtime.InteropServices;

namespace AlraTo.Client
{
	[StructLayout(LayoutKind.Sequential)]
	struct UUID_DATA
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
		public Byte[] value;
	}
}
