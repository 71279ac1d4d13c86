/*
 * Holds one check-in event and its matching check-out event, together with the person, task, shift
 * and overtime data for that pair, as a Newtonsoft.Json data object. Each property maps to a
 * camelCase JSON key. The four DateTime properties are read and written through
 * JsonDateTimeConverter instead of the default date handling. Nullable members let a pair leave
 * absent values as null.
 */
using Newtonsoft.Json;
using System;
using System.Management;

namespace NCheck.Core.Model
{
    public class EventLogPairView
    {
        [JsonProperty("checkinId")]
        public long? CheckinId { get; set; }

        /// <summary>
        /// The converter is applied per property, so any new DateTime member needs the same
        /// attribute to get matching handling.
        /// </summary>
        [JsonProperty("checkinTime"), JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
        public DateTime? CheckinTime { get; set; }

        [JsonProperty("checkinTimezone")]
        public long? CheckinTimezone { get; set; }
        
        /// <summary>
        /// Coordinates are kept as strings, so nothing in this type parses or range-checks them.
        /// </summary>
        [JsonProperty("checkinLatitude")]
        public string CheckinLatitude { get; set; }

        [JsonProperty("checkinLongitude")]
        public string CheckinLongitude { get; set; }

        [JsonProperty("checkinAddress")]
        public string CheckinAddress { get; set; }

        [JsonProperty("checkinDescription")]
        public string CheckinDescription { get; set; }

        [JsonProperty("checkinFaceMaskConfidence")]
        public int? CheckinFaceMaskConfidence { get; set; }

        /// <summary>
        /// The checkout members mirror the checkin ones one for one and are all nullable, so a pair
        /// with only a check-in can leave every checkout value null.
        /// </summary>
        [JsonProperty("checkoutId")]
        public long? CheckoutId { get; set; }

        [JsonProperty("checkoutTime"), JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
        public DateTime? CheckoutTime { get; set; }

        [JsonProperty("checkoutTimezone")]
        public long? CheckoutTimezone { get; set; }

        [JsonProperty("checkoutLatitude")]
        public string CheckoutLatitude { get; set; }

        [JsonProperty("checkoutLongitude")]
        public string CheckoutLongitude { get; set; }

        [JsonProperty("checkoutAddress")]
        public string CheckoutAddress { get; set; }

        [JsonProperty("checkoutDescription")]
        public string CheckoutDescription { get; set; }

        [JsonProperty("checkoutFaceMaskConfidence")]
        public int? CheckoutFaceMaskConfidence { get; set; }

        [JsonProperty("personSystemId")]
        public string PersonSystemId { get; set; }

        [JsonProperty("personEmployeeCode")]
        public string PersonEmployeeCode { get; set; }

        [JsonProperty("jobCode")]
        public string JobCode { get; set; }

        [JsonProperty("taskSystemId")]
        public string TaskSystemId { get; set; }

        [JsonProperty("shiftStart"), JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
        public DateTime? ShiftStart { get; set; }

        /// <summary>
        /// This is not nullable, so if the key is missing from the JSON it reads as 0.
        /// </summary>
        [JsonProperty("shiftSpanSeconds")]
        public long ShiftSpanSeconds { get; set; }

        [JsonProperty("workHours")]
        public long? WorkHours { get; set; }


        /// <summary>
        /// Both bool flags default to false when their keys are missing from the JSON.
        /// </summary>
        [JsonProperty("isOtEnabled")]
        public bool IsOtEnabled { get; set; }

        [JsonProperty("otStart"), JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
        public DateTime? OtStart { get; set; }
        
        [JsonProperty("otSpanSeconds")]
        public long? OtSpanSeconds { get; set; }

        [JsonProperty("isLimitOT")]
        public bool IsLimitOT { get; set; }

        [JsonProperty("maxOT")]
        public long? MaxOT { get; set; }
    }
}
