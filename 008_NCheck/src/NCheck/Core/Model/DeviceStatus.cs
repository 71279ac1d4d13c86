using NCheck.Core.Json;
using Newtonsoft.Json;
using Prism.Mvvm;

namespace NCheck.Core.Model
{
    [JsonConverter(typeof(TolerantEnumConverter<DeviceStatus>), NOTREGISTERED, "DeviceStatus")]
    public enum DeviceStatus
    {
        NOTREGISTERED,
        ENABLED,
        DISABLED,
    }
}
