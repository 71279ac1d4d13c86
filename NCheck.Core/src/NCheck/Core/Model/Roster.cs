/*
 * Describes a roster as both a database entity and a JSON object: data annotations set its key and
 * what gets stored, and each JsonProperty gives the camelCase name used in JSON. All date fields
 * go through the shared JsonDateTimeConverter, and a roster is tied to its customer through
 * CustomerID.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NCheck.Core.Model
{
    public class Roster
    {

        [Newtonsoft.Json.JsonProperty("rosterId")]
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long RosterID { get; set; }

        [Newtonsoft.Json.JsonProperty("rosterName")]
        public string RosterName { get; set; }

        [Newtonsoft.Json.JsonProperty("rosterCreator")]
        public string RosterCreator { get; set; }

        [Newtonsoft.Json.JsonProperty("startDate")]
        [JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
        public DateTime StartDate { get; set; }

        [Newtonsoft.Json.JsonProperty("endDate")]
        [JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
        public Nullable<DateTime> EndDate { get; set; }

        /// <summary>
        /// This has no JsonProperty, so JSON uses the property's own name here, unlike the
        /// camelCase names around it.
        /// </summary>
        public Customer Customer { get; set; }

        [Newtonsoft.Json.JsonProperty("project")]
        [NotMapped]
        public Project Project { get; set; }

        [Newtonsoft.Json.JsonProperty("customerId")]
        public long CustomerID { get; set; }

        [Newtonsoft.Json.JsonProperty("rosterType")]
        public RosterType RosterType { get; set; }

        [Newtonsoft.Json.JsonProperty("repetition")]
        public int Repetition { get; set; }

        [Newtonsoft.Json.JsonProperty("createdAt")]
        [JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
        public DateTime CreatedAt { get; set; }

        [Newtonsoft.Json.JsonProperty("modifiedAt")]
        [JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
        public DateTime ModifiedAt { get; set; }

        [Newtonsoft.Json.JsonProperty("deletedDate")]
        [JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
        public Nullable<DateTime> DeletedDate { get; set; }

        [Newtonsoft.Json.JsonProperty("systemId")]
        public string SystemId { get; set; }

        public Roster()
        {
            // New rosters start as WEEKLY. JSON deserialization runs this constructor first, so
            // input without rosterType keeps this value.
            this.RosterType = RosterType.WEEKLY;
        }
    }
}
