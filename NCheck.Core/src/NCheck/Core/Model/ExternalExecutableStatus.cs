/*
 * Two states: ENABLED is 0 and the default, and DISABLED is 1.
 */
namespace NCheck.Core.Model
{
    public enum ExternalExecutableStatus
    {
        ENABLED, DISABLED
    }
}
