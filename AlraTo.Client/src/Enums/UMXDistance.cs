/*
 * Integer bands for the capture circle size; green and blue each step down from a MAX to a MIN
 * value.
 */
namespace AlraTo.Client.Enums
{
    /// <summary>
    /// 획득 과정에서 보여지는 원형 UI 크기에 대한 구간 설정
    /// </summary>
    public enum UMXDistance
    {
        /// <summary>
        /// Same value as GREEN_MAX (0x01C2 = 450), so Enum.ToString may return either name.
        /// </summary>
        CAMERA_ENROLL_GREEN = 0x01C2, 
        CAMERA_ENROLL_GREEN_MAX = 0x01C2,
        CAMERA_ENROLL_GREEN_2 = 0x01A4,
        CAMERA_ENROLL_GREEN_3 = 0x017C, 
        CAMERA_ENROLL_GREEN_MIN = 0x015E, // 350,
        CAMERA_ENROLL_BLUE = 0x028A, 
        CAMERA_ENROLL_BLUE_MAX = 0x028A,
        CAMERA_ENROLL_BLUE_2 = 0x0258, 
        CAMERA_ENROLL_BLUE_3 = 0x0226, 
        CAMERA_ENROLL_BLUE_4 = 0x01F4, 
        CAMERA_ENROLL_BLUE_MIN = 0x01F4, // 500,
        CAMERA_ENROLL_RED = 0x015E,  
        CAMERA_ENROLL_NONE = 0
    }
}
