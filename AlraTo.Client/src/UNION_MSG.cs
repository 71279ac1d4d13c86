/*
 * Packed struct wrapping one fixed 8384-byte buffer marshaled by value.
 */
using System.Runtime.InteropServices;

namespace AlraTo.Client
{
	[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
	struct UNION_MSG
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8384)]
		public byte[] tmplate;
	}
}
