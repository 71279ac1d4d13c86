/*
 * Defines three peripheral configuration modes, serialized through a custom JSON enum converter
 * given NONE and the type name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NCheck.Core.Model
{
    [JsonConverter(typeof(NCheck.Core.Util.JsonEnumConverter<PeripheralConfiMode>), PeripheralConfiMode.NONE, "PeripheralConfiMode")]
    public enum PeripheralConfiMode
    {
        IDENTIFICATION = 0, VERIFICATION = 1, NONE = 2
    }
}
