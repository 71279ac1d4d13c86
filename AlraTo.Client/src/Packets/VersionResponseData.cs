using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    /// <summary>
    /// Version response data
    /// </summary>
    [DataContract]
    internal class VersionResponseData
    {
        /// <summary>
        /// Gets or sets version string
        /// </summary>
        [DataMember(Name = "version")]
        internal string Version { get; set; }
    }
}
