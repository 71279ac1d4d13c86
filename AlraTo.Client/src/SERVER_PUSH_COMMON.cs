/*
 * Packed push header: 16 serial-number bytes, 32 MAC bytes, then operation mode and identify kind
 * as 32-bit integers.
 */
using System;
using System.Runtime.InteropServices;

namespace AlraTo.Client
{
	[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
	struct SERVER_PUSH_COMMON
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public Byte[] serialNo;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public Byte[] mac;

		public int operationMode;

		public int identifyKind;
	}
}
