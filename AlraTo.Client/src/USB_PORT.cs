/*
 * One USB port name of up to four characters plus a terminator.
 */
using System;
using System.Runtime.InteropServices;

namespace AlraTo.Client
{
	[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
	struct USB_PORT
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
		public String usb;
	}
}
