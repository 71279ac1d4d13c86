/*
 * Describes a shift that is both an Entity Framework entity and a JSON object. It holds a customer
 * link, start and end times in seconds, optional check-in, check-out and overtime bounds each
 * paired with a bool, a red line, a deletion flag and timestamps. The defaults give a new shift a
 * start of 28800 seconds, an end of 61200 (9*3600 + 8*3600) and 28800 of work.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace NCheck.Core.Model
{
    [JsonObject("task")]
    public class Shift
    {
        /// <summary>
        /// The database generates this key as an identity; in memory it starts at -1 until a value
        /// is loaded or assigned.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [JsonProperty("taskId")]
        public long TaskID { get; set; } = -1;
        /// <summary>
        /// CustomerID and Customer have no JsonProperty, so JSON uses their property names as they
        /// stand.
        /// </summary>
        public long CustomerID { get; set; }
        public Customer Customer { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("startTimeSeconds")]
        public long StartTimeSeconds { get; set; } = (8 * 60 * 60);

        [JsonProperty("restrictCheckin")]
        public bool RestrictCheckin { get; set; }
        [JsonProperty("checkinStart")]
        public long? CheckinStart { get; set; }
        [JsonProperty("checkinEnd")]
        public long? CheckinEnd { get; set; }
        [JsonProperty("endTimeSeconds")]
        public long EndTimeSeconds { get; set; } = (9 * 60 * 60) + (8 * 60 * 60);

        [JsonProperty("restrictCheckout")]
        public bool RestrictCheckout { get; set; }
        /// <summary>
        /// The JSON names checkoutStart and checkoutEnd come from the attributes, so the spelling
        /// of these property names does not change the wire format.
        /// </summary>
        [JsonProperty("checkoutStart")]
        public long? СheckoutStart { get; set; }
        [JsonProperty("checkoutEnd")]
        public long? СheckoutEnd { get; set; }

        /// <summary>
        /// The default 28800 is the same 8*60*60 product used for StartTimeSeconds, not the number
        /// 8.
        /// </summary>
        [JsonProperty("workHours")]
        public long WorkHours { get; set; } = (8 * 60 * 60);

        [JsonProperty("restrictOT")]
        public bool RestrictOT { get; set; } = false;

        [JsonProperty("otStart")]
        public long? OTStart { get; set; }
        [JsonProperty("otEnd")]
        public long? OTEnd { get; set; }
        [JsonProperty("limitOT")]
        public bool LimitOT { get; set; } = false;
        [JsonProperty("maxOT")]
        public long? MaxOT { get; set; }

        [JsonProperty("redlineEnabled")]
        public bool RedlineEnabled { get; set; } = false;
        /// <summary>
        /// Unlike the nullable bounds, redLine is a plain long and reads 0 when never set.
        /// </summary>
        [JsonProperty("redLine")]
        public long redLine { get; set; }

        [JsonProperty("isDeleted")]
        public bool IsDeleted { get; set; } = false;
        [JsonProperty("createdAt")]
        public DateTime CreatedAt { get; set; }
        [JsonProperty("modifiedAt")]
        public DateTime ModifiedAt { get; set; }
        [JsonProperty("systemId")]
        public string SystemId { get; set; }
    }
}
