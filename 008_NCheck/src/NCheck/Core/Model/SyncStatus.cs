using NCheck.Core.Json;

namespace NCheck.Core.Model
{
    [Newtonsoft.Json.JsonConverter(typeof(TolerantEnumConverter<SyncStatus>), PENDING, "SyncStatus")]
    public enum SyncStatus
    {
        SUCCESS,
        FAILED,
        PENDING,
    }
}
