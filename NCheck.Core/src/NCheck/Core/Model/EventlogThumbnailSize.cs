
/*
 * Defines three size choices, implicitly numbered 0, 1 and 2 in declaration order.
 */
namespace NCheck.Core.Model
{
    public enum EventlogThumbnailSize
    {
        SMALL,
        MEDIUM,
        ORIGINAL
    }
}
