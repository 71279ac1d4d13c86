using NCheck.Core.Json;

namespace NCheck.Core.Model
{
    [Newtonsoft.Json.JsonConverter(typeof(TolerantEnumConverter<PeripheralConfigMode>), NONE, "PeripheralConfigMode")]
    public enum PeripheralConfigMode
    {
        IDENTIFICATION,
        VERIFICATION,
        NONE,
        BIOMETRIC_OR_ID
    }
}
