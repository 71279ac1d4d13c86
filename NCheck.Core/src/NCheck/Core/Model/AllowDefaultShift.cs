/*
 * Three settings for when a default shift may be used, stored as 0, 1 and 2.
 */
namespace NCheck.Core.Model
{
    public enum AllowDefaultShift
    {
        DONT_ALLOW = 0,
        ALLOW_WHEN_NO_SHIFT = 1,
        ALLOW_WHEN_SHIFT = 2
    }
}
