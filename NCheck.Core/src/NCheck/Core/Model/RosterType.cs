
/*
 * Roster periods; the converter gets WEEKLY, which is 1, though the default is DAILY.
 */
namespace NCheck.Core.Model
{
    [Newtonsoft.Json.JsonConverter(typeof(NCheck.Core.Util.JsonEnumConverter<RosterType>), WEEKLY, "RosterType")]

    public enum RosterType
    {
        DAILY,
        WEEKLY,
        MONTHLY
    }
}
