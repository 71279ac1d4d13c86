/*
 * Holds a project's booking and access settings as a JSON model, with each property mapped to a
 * camelCase key by Newtonsoft attributes. Newtonsoft builds the object with the parameterless
 * constructor and then sets only the keys present, so the defaults set there survive any key the
 * JSON leaves out.
 */
using Newtonsoft.Json;

namespace NCheck.Core.Model
{
    public class Project
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("service")]
        public string Service { get; set; }

        [JsonProperty("publicAccessible")]
        public bool PublicAccessible { get; set; }

        [JsonProperty("kioskAccessible")]
        public bool KioskAccessible { get; set; }

        [JsonProperty("autoSchedule")]
        public bool AutoSchedule { get; set; }

        [JsonProperty("slotTime")]
        public int SlotTime { get; set; }

        /// <summary>
        /// With NullValueHandling.Ignore, a JSON null for this key is skipped rather than converted
        /// into the non-nullable int, so the value stays 0. The same holds for the other keys
        /// marked this way.
        /// </summary>
        [JsonProperty("slotOccupancy", NullValueHandling = NullValueHandling.Ignore)]
        public int SlotOccupancy { get; set; }

        [JsonProperty("visitRequestHoldTimeout", NullValueHandling = NullValueHandling.Ignore)]
        public int VisitRequestHoldTimeout { get; set; }

        [JsonProperty("feedbackViewTemplate")]
        public string FeedbackViewTemplate { get; set; }

        [JsonProperty("bookingPeriod")]
        public RosterType BookingPeriod { get; set; }

        [JsonProperty("bookingPeriodValue", NullValueHandling = NullValueHandling.Ignore)]
        public int BookingPeriodValue { get; set; }

        [JsonProperty("bookingStartBefore", NullValueHandling = NullValueHandling.Ignore)]
        public long BookingStartBefore { get; set; }

        [JsonProperty("bookingCloseAfter", NullValueHandling = NullValueHandling.Ignore)]
        public long BookingCloseAfter { get; set; }

        /// <summary>
        /// Public access, auto-scheduling and a weekly booking period are on by default, while
        /// kiosk access stays false.
        /// </summary>
        public Project()
        {
            PublicAccessible = true;
            AutoSchedule = true;
            BookingPeriod = RosterType.WEEKLY;
        }
    }
}
