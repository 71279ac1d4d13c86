/*
 * Carries a typed block of custom data over JSON with lowercase wire names; json and datajson
 * travel as plain strings, not nested objects.
 */
using Newtonsoft.Json;

namespace NCheck.Core.Model
{
    public class CustomData
    {
        [JsonProperty("customdatatype")]
        public string customDataType;

        [JsonProperty("json")]
        public string json;

        [JsonProperty("datajson")]
        public string dataJson;

        [JsonProperty("customdataid")]
        public long CustomDataId { get; set; }
    }
}
