using NCheck.Core.Json;

namespace NCheck.Core.Model
{
    [Newtonsoft.Json.JsonConverter(typeof(TolerantEnumConverter<RosterType>), WEEKLY, "RosterType")]

    public enum RosterType
    {
        DAILY,
        WEEKLY,
        MONTHLY
    }
}
