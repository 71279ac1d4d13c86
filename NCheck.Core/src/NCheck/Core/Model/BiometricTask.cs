/*
 * Biometric task kinds with fixed explicit codes 0 through 4.
 */
namespace NCheck.Core.Model
{
    public enum BiometricTask
    {
        FaceExtract = 0,
        FaceExtractUponLivenessCheck = 1,
        FingerExtract = 2,
        IrisExtract = 3,
        ExtractMultiple = 4
    }
}
