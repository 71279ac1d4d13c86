/*
 * Carries a single 32-bit progress value in sequential native layout.
 */
using System;
using System.Runtime.InteropServices;

namespace AlraTo.Client
{
	[StructLayout(LayoutKind.Sequential)]
	struct PROGRESS_DATA
	{
		public Int32 value;
	}
}
