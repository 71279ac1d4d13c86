
/*
 * Peripheral kinds USER_ID 0 to DriverLicenseCapture 13; the converter is constructed with UNKNOWN
 * and the type name.
 */
namespace NCheck.Core.Model
{
    [Newtonsoft.Json.JsonConverter(typeof(NCheck.Core.Util.JsonEnumConverter<PeripheralType>), UNKNOWN, "PeripheralType")]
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
        VOICE,
        External,
        MobileApp,
        IDCardCapture,
        PassportCapture,
        DriverLicenseCapture,
        /// <summary>
        /// Set to 99, so the zero default is USER_ID.
        /// </summary>
        UNKNOWN=99
    }
}
