
/*
 * Leave policies; the converter gets NONE, which is also the default, 0.
 */
namespace NCheck.Core.Model
{
    [Newtonsoft.Json.JsonConverter(typeof(NCheck.Core.Util.JsonEnumConverter<LeavePolicy>), NONE, "LeavePolicy")]
    public enum LeavePolicy
    {
        NONE,
        RESTRICTED
    }
}
