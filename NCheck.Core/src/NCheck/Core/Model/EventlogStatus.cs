namespace NCheck.Core.Model
{
    /// <summary>
    /// Event status based on event occurrence 
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(NCheck.Core.Util.JsonEnumConverter<EventlogStatus>), VALID, "EventlogStatus")]
    public enum EventlogStatus
    {
        VALID = 0,
        MISSING_CHECKOUT,
        MISSING_CHECKIN
    }
}
