/*
 * Links one roster item to an assigned user group, a person, or both, as a database row and as
 * JSON.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace NCheck.Core.Model
{
    [Serializable]
    public class RosterItemPersonGroup
    {

        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        [JsonProperty("rosterItemPersonGroupID")]
        public long RosterItemPersonGroupID { get; set; }

        [JsonProperty("rosterItemId")]
        public long RosterItemID { get; set; }

        /// <summary>
        /// JsonIgnore leaves the parent out of JSON output, so only rosterItemId refers back to it.
        /// </summary>
        [JsonIgnore]
        public RosterItem RosterItem { get; set; }

        [JsonProperty("assignedGroupId")]
        public long? UserGroupID { get; set; }

        [JsonProperty("assignedGroup")]
        public UserGroup UserGroup { get; set; }

        [JsonProperty("assignedUserId")]
        public long? PersonID { get; set; }

        [JsonProperty("assignedUser")]
        public Person Person { get; set; }
    }
}
