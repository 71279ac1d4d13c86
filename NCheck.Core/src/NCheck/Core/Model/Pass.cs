/*
 * Describes a pass record that is mapped both to JSON, through camelCase property names, and to a
 * database table. PassId is the primary key, the collections hold its assignments and identity
 * data, and the three timestamps are read and written through a custom date converter.
 */
using Newtonsoft.Json;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace NCheck.Core.Model
{
    public class Pass : BindableBase
    {
        /// <summary>
        /// Key with Identity means the database assigns PassId when a row is inserted.
        /// </summary>
        [JsonProperty("passId")]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        public Int64 PassId { get; set; }

        [JsonProperty("systemId")]
        public string SystemId { get; set; }

        [JsonProperty("passCode")]
        public string PassCode { get; set; }

        [JsonProperty("passAssignments")]
        public List<PassAssignment> PassAssignments { get; set; }
     
        [JsonProperty("passIdData")]
        public List<PassIdData> PassIdData { get; set; }

        [JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
        [JsonProperty("deletedAt",NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? DeletedAt { get; set; }

        /// <summary>
        /// CreatedAt cannot be null, so NullValueHandling.Ignore never drops it when writing; if
        /// the JSON lacks it, it keeps DateTime.MinValue.
        /// </summary>
        [JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
        [JsonProperty("createdAt",NullValueHandling = NullValueHandling.Ignore)]
        public DateTime CreatedAt { get; set; }

        [JsonConverter(typeof(NCheck.Core.Util.JsonDateTimeConverter))]
        [JsonProperty("modifiedAt", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? ModifiedAt { get; set; }

        public Pass()
        {

        }
    }

   
}
