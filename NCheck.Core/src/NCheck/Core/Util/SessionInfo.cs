/*
 * Serializable session data holding the current role and the role list, mapped to camel-case JSON
 * keys.
 */
namespace NCheck.Core.Util
{
    using System;
    using System.Collections.Generic;

    using Newtonsoft.Json;
    [Serializable]
    public class SessionInfo
    {
        [JsonProperty("currentRole")]
        public string CurrentRole { get; set; }
        [JsonProperty("roles")]
        public List<string> Roles { get; set; }
    }
}
