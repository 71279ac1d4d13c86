using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    /// <summary>
    /// UMX control response
    /// </summary>
    [DataContract]
    internal class UMXControlResponseData
    {
        /// <summary>
        /// Gets or sets result
        /// </summary>
        [DataMember(Name = "success")]
        internal bool Success { get; set; }

        /// <summary>
        /// Gets or set status
        /// </summary>
        [DataMember(Name = "status")]
        internal string Status { get; set; }


    }
}
