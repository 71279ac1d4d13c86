/*
 * License states; saved as numbers in the license JSON file, so keep their order.
 */
namespace NCheck.Licensing.Service;

public enum LicenseStatus
{
    Inactive,
    Active,
    DeactivationPending
}
