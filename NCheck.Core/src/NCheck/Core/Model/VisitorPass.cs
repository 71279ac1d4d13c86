/*
 * Ties a pass id and code to a visitor; Visitor is a public field, still serialized like the
 * properties.
 */
using System;
using Newtonsoft.Json;

namespace NCheck.Core.Model
{
    public class VisitorPass
    {
        [JsonProperty("visitor")]
        public Person Visitor;

        [JsonProperty("passId")]
        public Int64 PassId { get; set; }

        [JsonProperty("passCode")]
        public string PassCode { get; set; }
    }
}
