/*
 * Serializable description of the server's service, with each property bound to a JSON key through
 * Newtonsoft attributes. It derives from BindableBase, but its setters write the fields directly,
 * so changing a property raises no change notification.
 */
using Newtonsoft.Json;
using Prism.Mvvm;
using System;

namespace NCheck.Core.Model
{
    [Serializable]
    public class ServiceInfo : BindableBase
    {
        private string databaseID;
        private ServiceType serviceType;
        private string serverVersion;
        private string serverOS;
        private string minClientVersion;
        private long userCount;
        private DateTime clockTime;

        [JsonProperty("databaseID")]
        public string DatabaseID { get => databaseID; set => databaseID = value; }
        [JsonProperty("serviceType")]
        public ServiceType ServiceType { get => serviceType; set => serviceType = value; }
        [JsonProperty("serverVersion")]
        public string ServerVersion { get => serverVersion; set => serverVersion = value; }
        [JsonProperty("serverOS")]
        public string ServerOS { get => serverOS; set => serverOS = value; }
        [JsonProperty("minClientVersion")]
        public string MinClientVersion { get => minClientVersion; set => minClientVersion = value; }
        [JsonProperty("userCount")]
        public long UserCount { get => userCount; set => userCount = value; }
        /// <summary>
        /// The JSON key "resyncTime" maps to a lowercase property whose value is stored in the
        /// field clockTime.
        /// </summary>
        [JsonProperty("resyncTime")]
        public DateTime resyncTime { get => clockTime; set => clockTime = value; }
    }
}
