/*
 * Packed ANSI struct holding a version string of up to nine characters plus a terminator.
 */
using System;
using System.Runtime.InteropServices;

namespace AlraTo.Client
{
	[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
	struct VERSION_CONVERTER
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
		public String version;
	}
}
