/*
 * JSON-facing copy of AuthenticationData, with camelCase wire names set on each property. The copy
 * constructor takes a snapshot of the source, and the empty one lets Json.NET create an instance
 * and fill it from JSON.
 */
namespace NCheck.Core.Model
{
    using Newtonsoft.Json;

    public class AuthenticationDataMap
    {
        [JsonProperty(PropertyName = "systemId")]
        public string SystemId { get; set; }

        [JsonProperty(PropertyName = "person")]
        public virtual Person Person { get; set; }

        [JsonProperty(PropertyName = "strData")]
        public string StrData { get; set; }

        [JsonProperty(PropertyName = "modality")]
        public BiometricType Modality { get; set; }

        /// <summary>
        /// On the wire this field is named rawData, not image.
        /// </summary>
        [JsonProperty(PropertyName = "rawData")]
        public byte[] Image { get; set; }

        [JsonProperty(PropertyName = "templateData")]
        public byte[] Template { get; set; }

        [JsonProperty(PropertyName = "isDeleted")]
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Assignment copies each value, but the two byte arrays and Person are shared with
        /// authData, so later changes to their contents show in both. A null authData throws.
        /// </summary>
        public AuthenticationDataMap(AuthenticationData authData)
        {
            this.SystemId = authData.SystemId;
            this.Person = authData.Person;
            this.StrData = authData.StrData;
            this.Modality = authData.Modality;
            this.Image = authData.Image;
            this.Template = authData.Template;
            this.IsDeleted = authData.IsDeleted;
        }

        public AuthenticationDataMap()
        {
        }
    }
}
