/*
 * Describes a named area, a latitude and longitude point with a radius, that belongs to one
 * customer and may be assigned to a person or a user group. Attributes shape it both as a JSON
 * object and as a database table.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace NCheck.Core.Model
{
    [Serializable]
    public class RestrictedLocation
    {
        /// <summary>
        /// This is the table key and is generated by the database, while JSON reads and writes it
        /// as locationId.
        /// </summary>
        [JsonProperty("locationId")]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        public long RestrictedLocationID { get; set; }

        //Foreign Keys
        //Nav Properties Foreign Keys
        [JsonProperty("customer")]
        public Customer Customer { get; set; }
        public long CustomerID { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("latitude")]
        public double Latitude { get; set; }

        [JsonProperty("longitude")]
        public double Longitude { get; set; }

        [JsonProperty("address")]
        public string Address { get; set; }

        /// <summary>
        /// Stored as a whole number, so fractional radii can't be represented.
        /// </summary>
        [JsonProperty("radius")]
        public long Radius { get; set; }

        [JsonProperty("allowBypass")]
        public bool AllowBypass { get; set; }



        [JsonProperty("assignedUser")]
        public Person Person { get; set; }
        /// <summary>
        /// Nullable, unlike CustomerID, so an area may have no assigned person. UserGroupID is
        /// nullable in the same way.
        /// </summary>
        public long? PersonID { get; set; }

        [JsonProperty("assignedGroup")]
        public UserGroup UserGroup { get; set; }
        public long? UserGroupID { get; set; }

        /// <summary>
        /// Both timestamps go through the project's JsonDateTimeConverter in place of Newtonsoft's
        /// default date handling.
        /// </summary>
        [JsonProperty("createdAt")]
        [JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
        public DateTime CreatedAt { get; set; }
        [JsonProperty("modifiedAt")]
        [JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
        public DateTime ModifiedAt { get; set; }
        /// <summary>
        /// NotMapped keeps this value and the location type out of the table, so they exist only in
        /// JSON and are lost after a database round trip.
        /// </summary>
        [JsonProperty("physicalLocation")]
        [NotMapped]
        public PhysicalLocation PhysicalLocation { get; set; }

        [JsonProperty("restrictedLocationType")]
        [NotMapped]
        public RestrictedLocationType RestrictedLocationType { get; set; }
    }
}
