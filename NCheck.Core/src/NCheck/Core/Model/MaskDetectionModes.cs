/*
 * Three mask modes numbered 0 to 2, so REQUIRED is the enum's default value.
 */
namespace NCheck.Core.Model
{
    public enum MaskDetectionModes
    {
        REQUIRED,
        DETECT,
        DO_NOT_DETECT
    }
}
