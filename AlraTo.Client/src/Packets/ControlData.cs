/*
 * Defines a data contract whose members are written and read under the key names in each
 * DataMember attribute. It carries a result flag, a recognition start flag, an audio path, user
 * identity and Wiegand values, touch, camera and launcher settings, and a message.
 */
using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    [DataContract]
    internal class ControlData
    {
        [DataMember(Name = "result")]
        public bool Result { get; set; }

        [DataMember(Name = "recog_start")]
        public bool RecogStart { get; set; }

        [DataMember(Name = "wav_path")]
        public string WavPath { get; set; }

        [DataMember(Name = "uuid")]
        public string UUID { get; set; }

        [DataMember(Name = "last_name")]
        public string LastName { get; set; }

        [DataMember(Name = "card")]
        public string Card { get; set; } 

        [DataMember(Name = "wiegand_facility")]
        public int WiegandFacility { get; set; }

        [DataMember(Name = "wiegand_code")]
        public int WiegandCode { get; set; }

        [DataMember(Name = "wiegand_custom")]
        public string WiegandCustom { get; set; } 

        [DataMember(Name = "touch_enable_start")]
        public int TouchEnableStart { get; set; }

        [DataMember(Name = "camera_init_position")]
        public int CameraInitPosition { get; set; }

        [DataMember(Name = "launcher_show")]
        public int LauncherShow { get; set; } 

        /// <summary>
        /// Serialized under the key customText, the only camelCase key, which also differs from the
        /// property name.
        /// </summary>
        [DataMember(Name = "customText")]
        public string Message { get; set; }   
    }
}
