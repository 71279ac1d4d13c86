/*
 * Packed push payload with native pointers to the left, right and face images, followed by 32-bit
 * image dimensions, iris centers and radii, pupil radii, and the face image size.
 */
using System;
using System.Runtime.InteropServices;

namespace AlraTo.Client
{
	[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
	struct SERVER_PUSH_IMG_TYPE
	{
		/// <summary>
		/// These fields carry only native addresses; the image pixels are not marshaled into the
		/// struct, so reading them needs the height and width fields below.
		/// </summary>
		public IntPtr leftImgData;
		public IntPtr rightImgData;
		public IntPtr capturedFaceImgData;
		public Int32 leftImgHeight;
		public Int32 leftImgWidth;
		public Int32 rightImgHeight;
		public Int32 rightImgWidth;
		public Int32 leftIrisCenterX;
		public Int32 rightIrisCenterX;
		public Int32 leftIrisCenterY;
		public Int32 rightIrisCenterY;
		public Int32 leftIrisRadius;
		public Int32 rightIrisRadius;
		public Int32 leftPupilRadius;
		public Int32 rightPupilRadius;
		public Int32 irisCapturedFaceImgHeight;
		public Int32 irisCapturedFaceImgWidth;
		public Int32 irisCapturedFaceImgSize;
	}
}
