/*
 * Records one license status change, serialized to and from JSON.
 */
using Newtonsoft.Json;
using System;

namespace NCheck.Core.Model
{
    public class LicenseStatusLog
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        /// <summary>
        /// The status is written as the enum member's name, not its number.
        /// </summary>
        [JsonProperty("status")]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public LicenseStatus Status { get; set; }

        /// <summary>
        /// The time goes through the project's own date converter, not Newtonsoft's default format.
        /// </summary>
        [JsonProperty("statusTime")]
        [JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
        public DateTime StatusTime { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("licenseCode")]
        public string LicenseCode { get; set; }

    }
}
