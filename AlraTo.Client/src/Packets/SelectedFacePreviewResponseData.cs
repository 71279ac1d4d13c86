using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    /// <summary>
    /// Selected face images as Base64.
    /// </summary>
    [DataContract]
    internal class SelectedFacePreviewResponseData
    {
        [DataMember(Name = "face_off")]
        public string FaceOff { get; set; }

        [DataMember(Name = "face_on")]
        public string FaceOn { get; set; }
    }
}
