/*
 * Packed push payload: two 2048-byte feature buffers, a native face image pointer with its height,
 * width and size, and a remark buffer of 4096 + 116 = 4212 bytes.
 */
using System;
using System.Runtime.InteropServices;

namespace AlraTo.Client
{
	[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
	struct SERVER_PUSH_FET_TYPE
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024 * 2)]
		public Byte[] leftFeature;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024 * 2)]
		public Byte[] rightFeature;

		public IntPtr capturedFaceImgData;
		public Int32 irisCapturedFaceImgHeight;
		public Int32 irisCapturedFaceImgWidth;
		public Int32 irisCapturedFaceImgSize;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096 + 116)]
		public Byte[] remark;
	}
}
