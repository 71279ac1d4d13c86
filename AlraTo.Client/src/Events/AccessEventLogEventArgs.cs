/*
 * Access log event data that extends ClientInfo with type, subject UID, info, timestamp, image,
 * result, result text and a float temperature.
 */
using System;
using System.Drawing;

namespace AlraTo.Client.Events
{
    public class AccessEventLogEventArgs : Entities.ClientInfo
    {

        public Enums.LogEventType Type { get; set; }
        public string SubjectUID { get; set; }
        public string Info { get; set; }
        public DateTime Timestamp { get; set; }
        public Image Image { get; set; }
        public Enums.AccessEventResult Result { get; set; }
        public string ResultInfo { get; set; }
        public float Temperature { get; set; }
    }
}
