/*
 * Defines a customer's user group as both an Entity Framework entity and a JSON shape, with both
 * timestamps and DeletedDate written through JsonDateTimeConverter. Member and restricted-location
 * lists stay on the entity side only.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using Newtonsoft.Json;


namespace NCheck.Core.Model
{
    [Serializable]
    public class UserGroup
    {
        [JsonProperty("groupId")]
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long UserGroupID { get; set; }

        /// <summary>
        /// CustomerID is the foreign key value; JSON carries the whole Customer object instead.
        /// </summary>
        [JsonIgnore]
        public long CustomerID { get; set; }

        [JsonProperty("customer")]
        public Customer Customer { get; set; }

        [JsonProperty("description")]
        public String Description { get; set; }
        [JsonProperty("groupCode")]
        public string GroupCode { get; set; }
        [JsonProperty("createdAt")]
        [JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
        public DateTime CreatedAt { get; set; }

        [JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
        [JsonProperty("modifiedAt")]
        public DateTime ModifiedAt { get; set; }

        /// <summary>
        /// DeletedDate is not stored in the table and is left out of JSON when null, so it appears
        /// only when code sets it.
        /// </summary>
        [JsonProperty("deletedDate", NullValueHandling =  NullValueHandling.Ignore)]
        [JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
        [NotMapped]
        public DateTime? DeletedDate { get; set; }

        /// <summary>
        /// Both lists are hidden from JSON, so a serialized group never includes its people or
        /// restricted locations.
        /// </summary>
        [JsonIgnore]
        public List<UserGroupPerson> UserGroupPeople { get; set; }

        [JsonIgnore]
        public List<RestrictedLocation> RestrictedLocations { get; set; }

    }
}
