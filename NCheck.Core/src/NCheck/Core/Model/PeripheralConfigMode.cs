
/*
 * Peripheral modes; the converter gets NONE, which is 2, while the default is IDENTIFICATION.
 */
namespace NCheck.Core.Model
{
    [Newtonsoft.Json.JsonConverter(typeof(NCheck.Core.Util.JsonEnumConverter<PeripheralConfigMode>), NONE, "PeripheralConfigMode")]
    public enum PeripheralConfigMode
    {
        IDENTIFICATION,
        VERIFICATION,
        NONE,
        BIOMETRIC_OR_ID
    }
}
