using NCheck.Core.Json;

namespace NCheck.Core.Model
{
    [Newtonsoft.Json.JsonConverter(typeof(TolerantEnumConverter<EventOrigin>), ONLINE, "EventOrigin")]
    public enum EventOrigin
    {
        ONLINE,
        OFFLINE,
        ADMIN,
        GUARD
    }
}
