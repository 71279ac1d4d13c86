/*
 * Holds one external-executable parameter read from JSON, mapping the type, parameterName,
 * displayName and path keys onto string properties.
 */
using Newtonsoft.Json;

namespace Common.UI.Domain
{
    public class CustomizedExternalExecutableParameter
    {

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("parameterName")]
        public string ParameterName { get; set; }

        [JsonProperty("displayName")]
        public string DisplayName { get; set; }

        [JsonProperty("path")]
        public string Path { get; set; }
    }
}
