/*
 * Setting keys numbered 0 to 5 by position; reordering them changes their numeric values.
 */
namespace NCheck.Core.Model
{
    public enum DeviceSettingKey
    {
        RESULT_DIALOG_TIMEOUT,
        LICENSE_ENABLED,
        FACE_LIVENESS_MODE,
        FACE_LIVENESS_THRESHOLD,
MANUAL_FACE_SELECTION,
    ALLOW_WITHOUT_BIOMETRIC
    }
}
