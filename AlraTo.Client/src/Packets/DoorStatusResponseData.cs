using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    /// <summary>
    /// Door sensor, relay, request-to-exit and tamper states.
    /// </summary>
    [DataContract]
    internal class DoorStatusResponseData
    {
        [DataMember(Name = "door_sensor")]
        public Enums.DoorSensorStatus DoorSensor { get; set; }

        [DataMember(Name = "relay")]
        public Enums.RelayStatus Relay { get; set; }

        [DataMember(Name = "rte")]
        public int RTE { get; set; }

        [DataMember(Name = "tamper")]
        public int Tamper { get; set; }
    }
}
