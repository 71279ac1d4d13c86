using System;
using System.Drawing;

namespace AlraTo.Client.Events
{
    /// <summary>
    /// Match log entry: who was matched, when, and whether access was allowed.
    /// </summary>
    public class MatchLogEventArgs : Entities.ClientInfo
    {
        public MatchType Type { get; set; }
        public string SubjectUID { get; set; }
        public string Info { get; set; }
        public DateTime Timestamp { get; set; }
        public Image Image { get; set; }
    }
}
