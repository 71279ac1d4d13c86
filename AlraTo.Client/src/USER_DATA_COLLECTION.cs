/*
 * Packed page of up to 50 simple user records with a count, plus a separate pair holding a count
 * and a more-pages flag.
 */
using System;
using System.Runtime.InteropServices;

namespace AlraTo.Client
{
	[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
	struct USER_DATA_COLLECTION
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
		public USER_SIMPLE_DATA[] users;
		public int count;
	}


	[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
	struct USER_DATA_INFO
	{
		public int count;
		/// <summary>
		/// Lacking U1, this Boolean marshals as four bytes.
		/// </summary>
		public Boolean hasMore; //다음 페이지 존재 여부
	}
}
