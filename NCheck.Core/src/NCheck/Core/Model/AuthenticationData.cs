/*
 * Holds one stored biometric sample for a person, mapped both as a database entity and as a JSON
 * payload. The key is generated by the database, Person is kept out of JSON so only PersonID
 * travels, and the image bytes use the JSON name rawData.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq.Expressions;

namespace NCheck.Core.Model
{
    public class AuthenticationData
    {
        #region properties
        [JsonProperty("dataId")]
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]

        public long AuthenticationDataID { get; set; }

        [JsonProperty("systemId")]
        public string SystemId { get; set; }        

        [JsonIgnore]
        public virtual Person Person { get; set; }

        [JsonProperty("personId")]
        public long PersonID { get; set; }

        [JsonProperty("strData")]
        public String StrData { get; set; }

        [JsonProperty("modality")]
        public BiometricType Modality { get; set; }

        /// <summary>
        /// Status has no JsonProperty attribute, so it serializes under its own property name.
        /// </summary>
        public AuthenticationDataStatus Status { get; set; }

        [JsonProperty("rawData")]
        public Byte[] Image { get; set; }

        [JsonProperty("templateData")]
        public Byte[] Template { get; set; }

        [JsonProperty("isDeleted")]
        public bool IsDeleted { get; set; }

        #endregion
    }
}
