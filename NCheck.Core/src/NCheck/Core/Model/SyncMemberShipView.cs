/*
 * Carries one group membership in a JSON shape, binding each property to a camel-case name through
 * Newtonsoft attributes so it can be written out or read back.
 */
using log4net;
using Newtonsoft.Json;
using System;

namespace NCheck.Core.Model
{
    public class SyncMembershipView
    {
        public SyncMembershipView()
        {
        }

        [JsonProperty("membershipId")]
        public long MembershipId { get; set; }

        [JsonProperty("groupCode")]
        public string GroupCode { get; set; }

        [JsonProperty("personSystemId")]
        public string PersonSystemId { get; set; }

        [JsonProperty("endDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime EndDate { get; set; }
    }
}
