using NCheck.Core.Json;

namespace NCheck.Core.Model
{
    public enum EventlogThumbnailSize
    {
        SMALL,
        MEDIUM,
        ORIGINAL
    }
}
