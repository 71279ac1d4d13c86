using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace NCheck.Core.Model
{
    [Serializable]
    public class PeripheralConfiguration
    {
        /// <summary>
        /// Peripheral configuration unique identification code.
        /// </summary>
        [JsonProperty(PropertyName = "peripheralConfigurationId")]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [System.ComponentModel.DataAnnotations.Key]
        public long peripheralConfigurationID { get; set; }

        /// <summary>
        /// Type of authentication for a subject.
        /// </summary>
        [JsonProperty(PropertyName = "authenticationMode")]
        public PeripheralConfigMode Mode { get; set; }
        /// <summary>
        /// Device allowed events, e.g. Enter event.
        /// </summary>
        [JsonProperty(PropertyName = "allowedEvents")]
        public PeripheralConfigEvent Events { get; set; }
        /// <summary>
        /// Indicates external executables to be executed once subject is identified.
        /// </summary>
        [JsonProperty(PropertyName = "externalExecutables")]
        public List<ExternalExecutable> ExternalExecutableList { get; set; }
        /// <summary>
        /// Subject configuration name.
        /// </summary>
        [JsonProperty(PropertyName = "configurationName")]
        public string ConfigurationName { get; set; }
        /// <summary>
        /// Subject Configuration description.
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }
        /// <summary>
        /// Capture Id before subject.
        /// </summary>
        [JsonProperty(PropertyName = "captureIdFirst")]
        public bool? CaptureIdFirst { get; set; } = true;
        [JsonProperty(PropertyName = "verifyOnDuplicate")]
        public bool VerifyOnDuplicate { get; set; }
    }
}
