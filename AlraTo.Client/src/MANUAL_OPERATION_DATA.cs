/*
 * Wraps one 32-bit operation status in a packed native-layout struct.
 */
using System;
using System.Runtime.InteropServices;

namespace AlraTo.Client
{
	[StructLayout(LayoutKind.Sequential,Pack=1)]
	struct MANUAL_OPERATION_DATA
	{
		public Int32 operationStatus;
	}
}
