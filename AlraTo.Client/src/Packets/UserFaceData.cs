using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    /// <summary>
    /// One face of a user.
    /// </summary>
    [DataContract]
    internal class UserFaceData
    {
        [DataMember(Name = "sub_id")]
        public int SubID { get; set; }

        [DataMember(Name = "face_eye_width")]
        public int FaceEyeWidth { get; set; }

        [DataMember(Name = "face_feature_size")]
        public long FaceFeatureSize { get; set; }

        [DataMember(Name = "face_frontal_score")]
        public double FaceFrontalScore { get; set; }

        [DataMember(Name = "face_left_eye_x")]
        public int FaceLeftEyeX { get; set; }

        [DataMember(Name = "face_right_eye_x")]
        public int FaceRightEyeX { get; set; }

        [DataMember(Name = "face_roll")]
        public double FaceRoll { get; set; }

        [DataMember(Name = "face_score")]
        public double FaceScore { get; set; }

        [DataMember(Name = "face_LED_state")]
        public int FaceLEDState { get; set; }

        [DataMember(Name = "face_feature")]
        public string FaceFeature { get; set; }

        [DataMember(Name = "face_algo_version")]
        public string FaceAlgoVersion { get; set; }
    }
}
