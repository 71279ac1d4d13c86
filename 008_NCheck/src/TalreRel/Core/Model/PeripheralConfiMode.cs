using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TalreRel.Core.Model
{
    [JsonConverter(typeof(GenericEnumConverter<PeripheralConfiMode>), PeripheralConfiMode.NONE, "PeripheralConfiMode")]
    public enum PeripheralConfiMode
    {
        IDENTIFICATION = 0, VERIFICATION = 1, NONE = 2
    }
}
