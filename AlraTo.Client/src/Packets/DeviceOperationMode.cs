/*
 * Holds a device's operating settings: a numeric mode, a host, port and request URI, a network
 * error mode, a network timeout, and whether the door sensor is used. The DataMember names give
 * each setting's snake_case key, and the door-sensor flag is kept as text.
 */
using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    // Device Method Info
    [DataContract]
    public class DeviceOperationMode
    {
        [DataMember( Name = "op_mode" )]
        public int Mode { get; set; }

        [DataMember(Name = "host")]
        public string Host { get; set; }

        [DataMember(Name = "port")]
        public int Port { get; set; }

        [DataMember(Name = "request_uri")]
        public string RequestUri { get; set; }

        [DataMember(Name = "net_error_mode")]
        public int NetErrorMode { get; set; }

        [DataMember(Name = "net_timeout")]
        public int NetTimeout { get; set; }

        [DataMember(Name = "use_door_sensor")]
        public string UseDoorSensor { get; set; }
    }
}
