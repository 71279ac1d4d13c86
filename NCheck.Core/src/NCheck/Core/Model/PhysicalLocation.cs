/*
 * Defines a customer's location as both an Entity Framework entity and a JSON shape, keyed by a
 * database-generated Id.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using Newtonsoft.Json;

namespace NCheck.Core.Model
{
    public class PhysicalLocation
    {
        /// <summary>
        /// The database assigns Id on insert, so a new location sent with 0 gets its real key only
        /// after saving.
        /// </summary>
        [JsonProperty("id")]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        public long Id { get; set; }

        [JsonProperty("customer")]
        public Customer Customer { get; set; }

        [JsonProperty("locationCode")]
        public string LocationCode { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("latitude", NullValueHandling = NullValueHandling.Ignore)]
        public double Latitude { get; set; }

        [JsonProperty("longitude", NullValueHandling = NullValueHandling.Ignore)]
        public double Longitude { get; set; }

        /// <summary>
        /// NotMapped keeps Address out of the table, yet it is still read and written in JSON, so a
        /// value set here does not survive a database round trip.
        /// </summary>
        [JsonProperty("address")]
        [NotMapped]
        public string Address { get; set; }
    }
}
