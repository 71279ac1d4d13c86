using NCheck.Core.Json;

namespace NCheck.Core.Model
{
    [Newtonsoft.Json.JsonConverter(typeof(TolerantEnumConverter<PeripheralType>), UNKNOWN, "PeripheralType")]
    public enum PeripheralType
    {
        USER_ID,
        BARCODE,
        RFID,
        FACE,
        FINGER,
        IRIS,
        SECRET,
        LICENSE_PLATE,//ANPR
        UNKNOWN=99
    }
}
