/*
 * Device log entry that extends ClientInfo with type, subject UID, info, timestamp, result and
 * result text, but has no image or temperature.
 */
using System;

namespace AlraTo.Client.Events
{
    public class DeviceEventLogEventArgs : Entities.ClientInfo
    {
        public Enums.LogEventType Type { get; set; }
        public string SubjectUID { get; set; }
        public string Info { get; set; }
        public DateTime Timestamp { get; set; }
        public Enums.DeviceEventResult Result { get; set; }
        public string ResultInfo { get; set; }
    }
}
