using System;
using System.Runtime.InteropServices;

namespace AlraTo.Client
{
	/// <summary>
	/// Eye buffers are 500001 bytes and the face buffer 1024*480+1 = 491521 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential,Pack=1, CharSet=CharSet.Ansi)]
	struct PREVIEW_DATA
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = (1000 * 500 + 1))]
		public Byte[] LeftEye;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = (1000 * 500 + 1))]
		public Byte[] RightEye;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = (1024 * 480 + 1))]
		public Byte[] FaceImage;

		/// <summary>
		/// Distances are in millimetres; compare them with the UMX_Distance thresholds.
		/// </summary>
		public Int32 AvgDistance; /* in mm */

		/* IRIS_INFO */
		public Int32 LeftBoundary;
		public Int32 RightBoundary;

		public Int32 LeftIrisCenterX; /* in pixel */
		public Int32 RightIrisCenterX;/* in pixel */

		public Int32 LeftIrisCenterY; /* in pixel */
		public Int32 RightIrisCenterY;/* in pixel */

		public Int32 LeftEyeCenterX; /* in pixel */
		public Int32 RightEyeCenterX;/* in pixel */

		public Int32 LeftEyeCenterY; /* in pixel */
		public Int32 RightEyeCenterY;/* in pixel */

		public Int32 LeftIrisRadius;      /* in pixel */
		public Int32 RightIrisRadius;     /* in pixel */

		public Int32 LeftDistance;  /* in millimeter */
		public Int32 RightDistance; /* in millimeter */                                                   

		public Int32 Message;
		[MarshalAs(UnmanagedType.U1)]
		public Boolean SwitchFlag;

		/// <summary>
		/// Native pointer; FaceRawSize gives the number of bytes that can be read from it.
		/// </summary>
		public IntPtr FaceRaw;
		public Int32 FaceRawSize;
	}
}
