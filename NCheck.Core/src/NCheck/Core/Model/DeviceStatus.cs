/*
 * Device registration states; JsonEnumConverter is constructed with NOTREGISTERED, which is also
 * the zero default, and the type name.
 */
using Newtonsoft.Json;
using Prism.Mvvm;

namespace NCheck.Core.Model
{
    [JsonConverter(typeof(NCheck.Core.Util.JsonEnumConverter<DeviceStatus>), NOTREGISTERED, "DeviceStatus")]
    public enum DeviceStatus
    {
        NOTREGISTERED,
        ENABLED,
        DISABLED,
    }
}
