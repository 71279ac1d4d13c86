
/*
 * Event sources; the converter gets ONLINE, value 0, and the type name.
 */
namespace NCheck.Core.Model
{
    [Newtonsoft.Json.JsonConverter(typeof(NCheck.Core.Util.JsonEnumConverter<EventOrigin>), ONLINE, "EventOrigin")]
    public enum EventOrigin
    {
        ONLINE,
        OFFLINE,
        ADMIN,
        GUARD,
        CARD
    }
}
