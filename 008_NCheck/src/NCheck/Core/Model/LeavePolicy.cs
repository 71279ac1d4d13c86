using NCheck.Core.Json;

namespace NCheck.Core.Model
{
    [Newtonsoft.Json.JsonConverter(typeof(TolerantEnumConverter<LeavePolicy>), NONE, "LeavePolicy")]
    public enum LeavePolicy
    {
        NONE,
        RESTRICTED
    }
}
