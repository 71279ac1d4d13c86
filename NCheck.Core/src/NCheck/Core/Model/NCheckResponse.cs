using Newtonsoft.Json;

namespace NCheck.Core.Model
{
    /// <summary>
    /// Standard nCheck response object
    /// <typeparam name="T">The object type returned from the API</typeparam>
    /// </summary>
    public class NCheckResponse<T>
    {
        [JsonProperty("returnValue")]
        public T ReturnValue { get; set; }

        [JsonProperty]
        public string StatusDescription { get; set; }

        /// <summary>
        /// <b>Success</b> - The action was successfull. <br />
        /// <b>Failure</b> - The action was unsuccessfull. <br />
        /// </summary>
        [JsonProperty("statusCode")]
        public NCheckResponseStatus StatusCode { get; set; }
    }
}
