/*
 * Names a customer-specific job type by code; jobConfiguration bytes travel as a base64 string in
 * JSON.
 */
using Newtonsoft.Json;

namespace NCheck.Core.Model
{
    public class VisitJobTypeEntity
    {
        [JsonProperty("id")]
        public long id;

        [JsonProperty("customer")]
        public Customer customer;

        [JsonProperty("code")]
        public string code;

        [JsonProperty("jobconfiguration")]
        public byte[] jobConfiguration;
    }
}
