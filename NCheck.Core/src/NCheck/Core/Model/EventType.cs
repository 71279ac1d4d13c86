
/*
 * Event kinds 0 to 4; the converter gets NOTKNOWN, which is 4, and the type name.
 */
namespace NCheck.Core.Model
{
    [Newtonsoft.Json.JsonConverter(typeof(NCheck.Core.Util.JsonEnumConverter<EventType>), NOTKNOWN, "EventType")]
    public enum EventType
    {
         CHECKIN=0, 
         CHECKOUT ,
         ACCESS, 
         UNIDENTIFIED, 
         NOTKNOWN

    }
}
