/*
 * Records one leave or mission period for a person, stored as a database entity and exchanged as
 * JSON. The key is database generated, and Person is kept out of JSON so only PersonID travels;
 * LeaveDays is stored next to the dates, not derived from them here.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace NCheck.Core.Model
{
    public class LeaveAndMission
    {
        [JsonProperty("leaveId")]
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long LeaveAndMissionID { get; set; }
        [JsonProperty("personId")]
        public long PersonID { get; set; }
        [JsonIgnore]
        public Person Person { get; set; }

        [JsonProperty("startDate")]
        public DateTime StartDate { get; set; }

        [JsonProperty("endDate")]
        public DateTime EndDate { get; set; }

        [JsonProperty("leaveDays")]
        public long LeaveDays { get; set; }

        [JsonProperty("leavePolicy")]
        public LeavePolicy LeavePolicy { get; set; }
        

        [JsonProperty("approvalStatus")]
        public ApprovalStatus ApprovalStatus { get; set; }

        [JsonProperty("isDeleted")]
        public bool IsDeleted { get; set; }

        /// <summary>
        /// New records start at ApprovalStatus NONE; JSON holding an approvalStatus value replaces
        /// it after construction.
        /// </summary>
        public LeaveAndMission()
        {
            this.ApprovalStatus = ApprovalStatus.NONE;
        }

    }
}
