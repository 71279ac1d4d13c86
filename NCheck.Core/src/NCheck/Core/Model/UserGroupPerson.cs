/*
 * Links a person to a user group as a stored row, exposing both the ids and the related objects
 * under JSON names. Start and end dates are nullable, so either bound may be left open.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;



namespace NCheck.Core.Model
{
    [Serializable]
    public class UserGroupPerson
    {
        public UserGroupPerson()
        {
        }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [JsonProperty("userGroupMembershipId")]
        public long UserGroupPersonID { get; set; }

        [JsonProperty("groupId")]
        public long UserGroupID { get; set; }

        [JsonProperty("group")]
        public UserGroup UserGroup { get; set; }

        [JsonProperty("personId")]
        public long PersonID { get; set; }

        [JsonProperty("person")]
        public Person Person { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }


    }
}
