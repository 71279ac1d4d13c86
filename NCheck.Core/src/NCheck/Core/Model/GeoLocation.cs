/*
 * Describes a named point for a customer by latitude, longitude and address, shaped for Newtonsoft
 * JSON with camelCase wire names.
 */
using Newtonsoft.Json;

namespace NCheck.Core.Model
{
    public class GeoLocation
    {
        /// <summary>
        /// With NullValueHandling.Ignore, a JSON null for this value-type property is skipped on
        /// read, leaving 0 rather than failing.
        /// </summary>
        [JsonProperty("locationId", NullValueHandling = NullValueHandling.Ignore)]
        public long LocationId { get; set; }

        [JsonProperty("customer")]
        public Customer Customer { get; set; }

        [JsonProperty("latitude", NullValueHandling = NullValueHandling.Ignore)]
        public double Latitude { get; set; }

        [JsonProperty("longitude", NullValueHandling = NullValueHandling.Ignore)]
        public double Longitude { get; set; }

        [JsonProperty("address")]
        public string Address { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }
    }
}
