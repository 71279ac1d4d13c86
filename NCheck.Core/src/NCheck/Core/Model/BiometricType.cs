/*
 * Biometric modality codes, implicitly FACE 0 through VOICE 3.
 */
namespace NCheck.Core.Model
{
    public enum BiometricType
    {
        FACE,
        FINGER,
        IRIS,
        VOICE
    }
}
