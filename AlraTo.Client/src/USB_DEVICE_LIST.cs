/*
 * Packed list of up to 10 USB port entries followed by a 32-bit count.
 */
using System;
using System.Runtime.InteropServices;

namespace AlraTo.Client
{
	[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
	struct USB_DEVICE_LIST
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
		public USB_PORT[] usb_list;
		public Int32 count;
	}

}
