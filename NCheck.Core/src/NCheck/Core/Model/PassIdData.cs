/*
 * Links one piece of identity data, typed by PassIdType, to a pass. It maps to both JSON and a
 * database table whose key is generated.
 */
using Newtonsoft.Json;
using Prism.Mvvm;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Windows;

namespace NCheck.Core.Model
{
    public class PassIdData : BindableBase
    {

        /// <summary>
        /// The database assigns this key when the row is inserted.
        /// </summary>
        [JsonProperty("id")]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Key]
        public Int64 DataId { get; set; }

        [JsonProperty("data")]
        public string Data { get; set; }

        [JsonProperty("passIdType")]
        public PeripheralType PassIdType { get; set; }

        /// <summary>
        /// Only this key links the record to its pass in JSON. The Pass object itself is never
        /// serialized.
        /// </summary>
        [JsonProperty("passId")]
        public Int64 PassId { get; set; }

        /// <summary>
        /// 仅内存使用
        /// </summary>
        [JsonIgnore]
        [JsonProperty("pass")]
        public Pass Pass { get; set; }

    }
}
