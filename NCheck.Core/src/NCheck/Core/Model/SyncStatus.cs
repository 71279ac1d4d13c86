
/*
 * Sync outcomes; the converter gets PENDING, which is 2, while the default is SUCCESS.
 */
namespace NCheck.Core.Model
{
    [Newtonsoft.Json.JsonConverter(typeof(NCheck.Core.Util.JsonEnumConverter<SyncStatus>), PENDING, "SyncStatus")]
    public enum SyncStatus
    {
        SUCCESS,
        FAILED,
        PENDING,
    }
}
