/*
 * Plain data holders for a device log entry and an enrolled subject, with no logic of their own;
 * other code fills and reads them.
 */
using System;

namespace AlraTo.Client.Entities
{
    public class Log
    {
        /// <summary>
        /// MatchMonitorThread compares LogUID numerically to skip entries it has already reported,
        /// and matches EventType and AdditionalData as text.
        /// </summary>
        public int LogUID { get; set; }
        public string EventType { get; set; }
        public DateTime Timestamp { get; set; }
        public string SubjectUID { get; set; }
        public string Info { get; set; }
        public string AdditionalData { get; set; }
        public System.Drawing.Image MatchedFaceImage { get; set; }
    }

    public class Subject
    {
        public string SubjectUID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public int RecordVersion { get; set; }
        public int WiegandFacility { get; set; }
        public int WiegandSite { get; set; }
        public int WiegandCode { get; set; }
        public string WiegandCustom { get; set; }
        public EnrolTemplate EnrolTemplate { get; set; }
        public Boolean AccessAllowed { get; set; }
        public string MatchUntil { get; set; }
    }
}
