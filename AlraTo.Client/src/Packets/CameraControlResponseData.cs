using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    /// <summary>
    /// Camera control response
    /// </summary>
    [DataContract]
    internal class CameraControlResponseData
    {
        /// <summary>
        /// Reports whether the device accepted the control command; a missing key reads as false.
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
