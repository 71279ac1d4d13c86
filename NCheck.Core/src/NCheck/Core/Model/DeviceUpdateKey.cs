
/*
 * Device update kinds; JsonEnumConverter is constructed with UNKNOWN and the type name. UNKNOWN is
 * 0, which makes it the default value, and LICENSE is 14.
 */
namespace NCheck.Core.Model
{
    [Newtonsoft.Json.JsonConverter(typeof(NCheck.Core.Util.JsonEnumConverter<DeviceUpdateKey>), UNKNOWN, "DeviceUpdateKey")]
    public enum DeviceUpdateKey
    {
        UNKNOWN,
        PERSON,
        EVENTLOGS,
        SHIFT,
        ROSTER,
        ROSTER_ITEM,
        DEFAULT_PERIPHERAL_CONFIG,
        SETTINGS,
        RESTRICTED_LOCATIONS,
        DEVICE,
        GROUPS,
        GROUP_MEMBERSHIPS,
        RE_SYNC,
        PASS,
        LICENSE
    }
}
