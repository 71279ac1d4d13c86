/*
 * Three biometric kinds with no explicit numbers, so they take 0, 1 and 2.
 */
namespace NCheck.Core.Model
{
    public enum EnrollBiometricType
    {
        FACE,
        FINGER,
        IRIS
    }
}
