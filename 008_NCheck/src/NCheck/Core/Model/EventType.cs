using NCheck.Core.Json;

namespace NCheck.Core.Model
{
    [Newtonsoft.Json.JsonConverter(typeof(TolerantEnumConverter<EventType>), NOTKNOWN, "EventType")]
    public enum EventType
    {
         CHECKIN=0, 
         CHECKOUT ,
         ACCESS, 
         UNIDENTIFIED, 
         NOTKNOWN

    }
}
