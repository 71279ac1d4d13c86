/*
 * Enroll distance thresholds in millimeters, grouped by feedback color; several names share a
 * value, such as GREEN and GREEN_MAX at 450.
 */
namespace AlraTo.Client
{
	public enum UMX_Distance
	{
		// Distance, unit in millimeter
		/* 500 ~ 420 */
		CAMERA_ENROLL_GREEN					= 450,
		CAMERA_ENROLL_GREEN_MAX				= 450,
		CAMERA_ENROLL_GREEN_2				= 420,

		/* 380 ~ 350 */
		CAMERA_ENROLL_GREEN_3				= 380,
		CAMERA_ENROLL_GREEN_MIN				= 350,

		/* 650 ~ 700 ~ 540 */
		CAMERA_ENROLL_BLUE					= 650,
		CAMERA_ENROLL_BLUE_MAX				= 650,

		CAMERA_ENROLL_BLUE_2				= 600,
		CAMERA_ENROLL_BLUE_3				= 550,
		CAMERA_ENROLL_BLUE_4				= 500,
		/// <summary>
		/// BLUE_4 and BLUE_MIN are both 500, so converting 500 back to a name can give either one.
		/// </summary>
		CAMERA_ENROLL_BLUE_MIN				= 500,

		/* 350 ~ 290 */
		CAMERA_ENROLL_RED					= 350,

		/* NONE */
		CAMERA_ENROLL_NONE					= 0,
	}
}
