/*
 * License states; RELEASED = 5 matches its position, and Expired is 6.
 */
namespace NCheck.Core.Model
{
    public enum LicenseStatus
    {
        ISSUED = 0,
        ACTIVATED,
        DEACTIVATED,
        ACTIVATION_FAILED,
        DEACTIVATION_FAILED,
        RELEASED=5,
        Expired,
    }
}
