using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    /// <summary>
    /// Camera configuration response data
    /// </summary>
    [DataContract]
    internal class CameraConfigurationResponseData
    {
        /// <summary>
        /// Gets or sets camera configuration
        /// </summary>
        [DataMember(Name = "camera_data")]
        internal CameraConfigurationData[] CameraConfigurations { get; set; }
    }
}
