/*
 * Sequential layout of seven 32-bit values: iris center and diameter, pupil center and diameter,
 * and an occlusion percentage.
 */
using System;
using System.Runtime.InteropServices;

namespace AlraTo.Client
{
	[StructLayout(LayoutKind.Sequential)]
	struct RESULT_EVE_INFO {
		public Int32 iris_center_x;
		public Int32 iris_center_y;
		public Int32 iris_diameter;
		public Int32 pupil_center_x;
		public Int32 pupil_center_y;
		public Int32 pupil_diameter;
		public Int32 percent_occlusion;
	};
}
