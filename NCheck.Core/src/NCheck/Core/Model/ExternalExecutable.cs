namespace NCheck.Core.Model
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Xml.Serialization;

    using Newtonsoft.Json;

    [Serializable]
    public class ExternalExecutable
    {
        /// <summary>
        /// Gets or sets the external executable ID.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [JsonProperty("externalExecutableId")]
        public string ExternalExecutableID { get; set; }

        /// <summary>
        /// Gets or sets the peripheral configuration.
        /// </summary>
        /// <value>
        /// The peripheral configuration.
        /// </value>
        [JsonIgnore]
        [XmlIgnore]
        public virtual PeripheralConfiguration PeripheralConfiguration { get; set; }

        /// <summary>
        /// Gets or sets the name of the executable.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("triggerOnEvents")]
        public TriggerOnEvent TriggerOn { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        [JsonProperty("blocked")]
        public ExternalExecutableStatus Status { get; set; }

        /// <summary>
        /// Gets or sets the path of the executable.
        /// </summary>
        [JsonProperty("path")]
        public string ExecutablePath { get; set; }

        [JsonProperty("parameters")]
        public string Parameters { get; set; }

        [NotMapped]
        [JsonProperty("customParameters")]
        public string CustomParameters { get; set; }
    }
}
