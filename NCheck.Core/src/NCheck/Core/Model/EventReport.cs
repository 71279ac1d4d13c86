/*
 * Gathers what is known about one event, such as its event log, unidentified-event view, work-hour
 * summary, check-in limit, visit data and locations, for JSON exchange. Images, track ID and
 * appearance time live only in memory. UpdateSurveillanceEventReport copies this report onto
 * another instance.
 */
namespace NCheck.Core.Model
{
    using System.Collections.Generic;
    using System.Drawing;

    using Newtonsoft.Json;

    public class EventReport : Prism.Mvvm.BindableBase
    {
        #region Properties

        /// <summary>
        /// Omitted from the JSON entirely when null, rather than written out as null.
        /// </summary>
        [JsonProperty("errorEventId", NullValueHandling = NullValueHandling.Ignore)]
        public long? ErrorEventId { get; set; }

        [JsonProperty("eventLog")]
        public EventLog EventLog { get; set; }

        [JsonProperty("workHourSummary")]
        public WorkHourSummary WorkHourSummary { get; set; }

        [JsonProperty("unidentifiedEventLogView")]
        public UnidentifiedEventLogView UnidentifiedEventLogView { get; set; }

        [JsonProperty("checkInLimitView")]
        public CheckInLimitView CheckInLimitView { get; set; }

        /// <summary>
        /// This and the next three properties are skipped by JSON, so they are lost whenever a
        /// report is serialized and read back.
        /// </summary>
        [JsonIgnore]
        public Bitmap UserImage { get; set; }

        [JsonIgnore]
        public byte[] EventImage { get; set; }

        [JsonIgnore]
        public int TrackID { get; set; }

        [JsonIgnore]
        public System.DateTime AppearedTimestamp { get; set; }

        [JsonProperty("visit")]
        public Visit Visit { get; set; }

        [JsonProperty("visitAppointment")]
        public VisitAppointment VisitAppointment { get; set; }

        [JsonProperty("visitorPass")]
        public VisitorPass VisitorPass { get; set; }

        [JsonProperty("currentLocation")]
        public PhysicalLocation CurrentLocation { get; set; }

        [JsonProperty("visitLocations")]
        public List<RestrictedLocation> VisitLocations { get; set; }

        [JsonProperty("visitSchedule")]
        public Roster VisitSchedule { get; set; }
        #endregion 

        #region Methods
        /// <summary>
        /// Overwrites the target's properties with this report's values but leaves its TrackID and
        /// AppearedTimestamp untouched. Lists, images and nested objects become shared by both
        /// reports, so a change to one is seen through the other. No change notification is raised
        /// for these assignments.
        /// </summary>
        public void UpdateSurveillanceEventReport(EventReport er)
        {
            er.ErrorEventId = this.ErrorEventId;
            er.EventLog = this.EventLog;
            er.WorkHourSummary = this.WorkHourSummary;
            er.UnidentifiedEventLogView = this.UnidentifiedEventLogView;
            er.CheckInLimitView = this.CheckInLimitView;
            er.UserImage = this.UserImage;
            er.EventImage = this.EventImage;
            er.Visit = this.Visit;
            er.VisitAppointment = this.VisitAppointment;
            er.VisitorPass = this.VisitorPass;
            er.CurrentLocation = this.CurrentLocation;
            er.VisitLocations = this.VisitLocations;
            er.VisitSchedule = this.VisitSchedule;
        }
        #endregion
    }
}
