using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    /// <summary>
    /// Preview frame: images as Base64 and the eye positions found.
    /// </summary>
    [DataContract]
    internal class PreviewResponseData
    {
        [DataMember(Name = "left_eye")]
        public string LeftEye { get; set; }

        [DataMember(Name = "right_eye")]
        public string RightEye { get; set; }

        [DataMember(Name = "face_image")]
        public string FaceImage { get; set; }

        [DataMember(Name = "avg_distance")]
        public int AvgDistance { get; set; }

        [DataMember(Name = "left_boundary")]
        public int LeftBoundary { get; set; }

        [DataMember(Name = "right_boundary")]
        public int RightBoundary { get; set; }

        [DataMember(Name = "left_iris_center_x")]
        public int LeftIrisCenterX { get; set; }

        [DataMember(Name = "right_iris_center_x")]
        public int RightIrisCenterX { get; set; }

        [DataMember(Name = "left_iris_center_y")]
        public int LeftIrisCenterY { get; set; }

        [DataMember(Name = "right_iris_center_y")]
        public int RightIrisCenterY { get; set; }

        [DataMember(Name = "left_eye_center_x")]
        public int LeftEyeCenterX { get; set; }

        [DataMember(Name = "right_eye_center_x")]
        public int RightEyeCenterX { get; set; }

        [DataMember(Name = "left_eye_center_y")]
        public int LeftEyeCenterY { get; set; }

        [DataMember(Name = "right_eye_center_y")]
        public int RightEyeCenterY { get; set; }

        [DataMember(Name = "left_iris_radius")]
        public int LeftIrisRadius { get; set; }

        [DataMember(Name = "right_iris_radius")]
        public int RightIrisRadius { get; set; }

        [DataMember(Name = "left_distance")]
        public int LeftDistance { get; set; }

        [DataMember(Name = "right_distance")]
        public int RightDistance { get; set; }

        [DataMember(Name = "message")]
        public int Message { get; set; }

        [DataMember(Name = "switch_flag")]
        public bool SwitchFlag { get; set; }

        [DataMember(Name = "indicator_color")]
        public int IndicatorColor { get; set; }
    }
}
