using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    /// <summary>
    /// Analysis Server Camera configuration Packet
    /// </summary>
    [DataContract]
    internal class CameraConfigurationData
    {
        /// <summary>
        /// Get or set serial number
        /// </summary>
        [DataMember(Name = "serial_number")]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Get or set camera mode
        /// </summary>
        [DataMember(Name = "camera_mode")]
        public string CameraMode { get; set; }

        /// <summary>
        /// Get or set audio enabled
        /// </summary>
        [DataMember(Name = "audio_enabled")]
        public bool AudioEnabled { get; set; }
    }
}
