/*
 * Represents one entry of a roster, linking it to an optional shift, user group, person and job
 * location, plus a day number. Each link has an object property that is sent in JSON and an ID
 * property that holds the key. All IDs are nullable except RosterID, so the roster is the only
 * required link.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NCheck.Core.Model
{
    public class RosterItem
    {
        [Key]
        [Newtonsoft.Json.JsonProperty("rosterItemId")]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long RosterItemID { get; set; }

        [Newtonsoft.Json.JsonProperty("roster")]
        public Roster Roster { get; set; }

        /// <summary>
        /// This is not nullable, so every item must belong to a roster. It has no JsonProperty, so
        /// it is serialized under its own name.
        /// </summary>
        public long RosterID { get; set; }

        [Newtonsoft.Json.JsonProperty("task")]
        public Shift Task { get; set; }

        public Nullable<long> ShiftID { get; set; }

        [Newtonsoft.Json.JsonProperty("assignedGroup")]
        public UserGroup UserGroup { get; set; }

        public Nullable<long> UserGroupID { get; set; }

        [Newtonsoft.Json.JsonProperty("assignedUser")]
        public Person Person { get; set; }

        public Nullable<long> PersonID { get; set; }

        [Newtonsoft.Json.JsonProperty("dayNumber")]
        public int DayNumber { get; set; }

        [Newtonsoft.Json.JsonProperty("createdAt", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
        public DateTime CreatedAt { get; set; }

        [Newtonsoft.Json.JsonProperty("modifiedAt", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
        public DateTime ModifiedAt { get; set; }

        [Newtonsoft.Json.JsonProperty("deletedDate", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
        public Nullable<DateTime> DeletedDate { get; set; }

        [Newtonsoft.Json.JsonProperty("systemId")]
        public string SystemId { get; set; }

        [Newtonsoft.Json.JsonProperty("peopleGroups")]
        public List<RosterItemPersonGroup> RosterItemPersonGroups { get; set; }

        [Newtonsoft.Json.JsonProperty("jobLocation")]
        public PhysicalLocation JobLocation { get; set; }

        [JsonIgnore]
        public Nullable<long> JobLocationID { get; set; }

        public RosterItem()
        {
        }
    }
}
