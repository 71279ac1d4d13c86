/*
 * Models a customer's visit by a person, with a code and optional start and end times, for JSON
 * exchange.
 */
using System;
using Newtonsoft.Json;

namespace NCheck.Core.Model
{
    public class Visit
    {
        [JsonProperty("id")]
        public Int64 Id { get; set; }

        [JsonProperty("customer")]
        public Customer Customer { get; set; }

        [JsonProperty("visitor")]
        public Person Visitor { get; set; }

        /// <summary>
        /// No NullValueHandling is set, so an unset time is written as JSON null.
        /// </summary>
        [JsonProperty("visitStart")]
        public Nullable<DateTime> VisitStart { get; set; }

        [JsonProperty("visitEnd")]
        public Nullable<DateTime> VisitEnd { get; set; }

        [JsonProperty("visitCode")]
        public string VisitCode { get; set; }
    }
}
