using Newtonsoft.Json;

namespace NCheck.Core.Model
{
    public class MatchingDetails
    {
        [JsonProperty("employeeCode")]
        public string EmployeeCode { get; set; }

        /// <summary>
        /// How strongly this biometric sample matched
        /// </summary>
        [JsonProperty("score")]
        public int Score { get; set; }

        /// <summary>
        /// Threshold to determine if this is a positive match or a 'near-match'
        /// </summary>
        [JsonProperty("threshold")]
        public int Threshold { get; set; }

        /// <summary>
        /// The personID of this Person
        /// </summary>
        [JsonIgnore]
        public long PersonID { get; set; }

        /// <summary>
        /// The authenticationdataID that matched. This could be used for downloading the image that matched against.
        /// </summary>
        [JsonIgnore]
        public long AuthentionDataId { get; set; }

        [JsonIgnore]
        public PassIdData PassIdData { get; set; }

        [JsonIgnore]
        public long CloseMatchDataId { get; set; } = -1;
    }
}
