/*
 * Biometric capture results; NotExtracted = 3 matches its implicit position, so Timeout is 8.
 */
namespace NCheck.Core.Model
{
    public enum BiometricResult
    {
        NotDetected=0,
        Detected,
        Extracted,
        NotExtracted=3,
        LicenseError,
        BadObject,
        Error,
        SpoofDetected,
        Timeout
    }
}
