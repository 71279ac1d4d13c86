using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    /// <summary>
    /// Match result kept on the terminal: eye and face images as Base64, quality and face feature values.
    /// </summary>
    [DataContract]
    internal class MatchData
    {
        [DataMember(Name = "encounter_id")]
        public string EncounterId { get; set; }

        [DataMember(Name = "timestamp")]
        public string Timestamp { get; set; }

        [DataMember(Name = "serial_number")]
        public string SerialNumber { get; set; }

        [DataMember(Name = "uuid")]
        public string UUID { get; set; }

        [DataMember(Name = "log_id")]
        public int LogId { get; set; }

        [DataMember(Name = "left_eye")]
        public string LeftEye { get; set; }

        [DataMember(Name = "left_eye_usable_iris_area")]
        public double LeftEyeUsableIrisArea { get; set; }

        [DataMember(Name = "left_eye_quality_score")]
        public double LeftEyeQualityScore { get; set; }

        [DataMember(Name = "left_eye_quality_ok")]
        public bool LeftEyeQualityOk { get; set; }

        [DataMember(Name = "left_eye_iris_template")]
        public string LeftEyeIrisTemplate { get; set; }

        [DataMember(Name = "right_eye")]
        public string RightEye { get; set; }

        [DataMember(Name = "right_eye_usable_iris_area")]
        public double RightEyeUsableIrisArea { get; set; }

        [DataMember(Name = "right_eye_quality_score")]
        public double RightEyeQualityScore { get; set; }

        [DataMember(Name = "right_eye_quality_ok")]
        public bool RightEyeQualityOk { get; set; }

        [DataMember(Name = "right_eye_iris_template")]
        public string RightEyeIrisTemplate { get; set; }

        [DataMember(Name = "iris_off_face")]
        public string IrisOffFace { get; set; }

        [DataMember(Name = "far_off_face")]
        public string FarOffFace { get; set; }

        [DataMember(Name = "far_off_face_eye_width")]
        public int FarOffFaceEyeWidth { get; set; }

        [DataMember(Name = "far_off_face_feature_size")]
        public long FarOffFaceFeatureSize { get; set; }

        [DataMember(Name = "far_off_face_frontal_score")]
        public float FarOffFaceFrontalFaceScore { get; set; }

        [DataMember(Name = "far_off_face_left_eye_x")]
        public int FarOffFaceLeftEyeX { get; set; }

        [DataMember(Name = "far_off_face_right_eye_x")]
        public int FarOffFaceRightEyeX { get; set; }

        [DataMember(Name = "far_off_face_roll")]
        public float FarOffFaceRoll { get; set; }

        [DataMember(Name = "far_off_face_score")]
        public float FarOffFaceScore { get; set; }

        [DataMember(Name = "far_off_face_LED_state")]
        public int FarOffFaceLEDState { get; set; }

        [DataMember(Name = "far_off_face_algo_version")]
        public string FarOffFaceAlgoVersion { get; set; }

        [DataMember(Name = "far_off_face_feature")]
        public string FarOffFaceFeature { get; set; }

        [DataMember(Name = "far_on_face")]
        public string FarOnFace { get; set; }

        [DataMember(Name = "far_on_face_eye_width")]
        public int FarOnFaceEyeWidth { get; set; }

        [DataMember(Name = "far_on_face_feature_size")]
        public long FarOnFaceFeatureSize { get; set; }

        [DataMember(Name = "far_on_face_frontal_score")]
        public float FarOnFaceFrontalFaceScore { get; set; }

        [DataMember(Name = "far_on_face_left_eye_x")]
        public int FarOnFaceLeftEyeX { get; set; }

        [DataMember(Name = "far_on_face_right_eye_x")]
        public int FarOnFaceRightEyeX { get; set; }

        [DataMember(Name = "far_on_face_roll")]
        public float FarOnFaceRoll { get; set; }

        [DataMember(Name = "far_on_face_score")]
        public float FarOnFaceScore { get; set; }

        [DataMember(Name = "far_on_face_LED_state")]
        public int FarOnFaceLEDState { get; set; }

        [DataMember(Name = "far_on_face_algo_version")]
        public string FarOnFaceAlgoVersion { get; set; }

        [DataMember(Name = "far_on_face_feature")]
        public string FarOnFaceFeature { get; set; }

        [DataMember(Name = "near_off_face")]
        public string NearOffFace { get; set; }

        [DataMember(Name = "near_off_face_eye_width")]
        public int NearOffFaceEyeWidth { get; set; }

        [DataMember(Name = "near_off_face_feature_size")]
        public long NearOffFaceFeatureSize { get; set; }

        [DataMember(Name = "near_off_face_frontal_score")]
        public float NearOffFaceFrontalFaceScore { get; set; }

        [DataMember(Name = "near_off_face_left_eye_x")]
        public int NearOffFaceLeftEyeX { get; set; }

        [DataMember(Name = "near_off_face_right_eye_x")]
        public int NearOffFaceRightEyeX { get; set; }

        [DataMember(Name = "near_off_face_roll")]
        public float NearOffFaceRoll { get; set; }

        [DataMember(Name = "near_off_face_score")]
        public float NearOffFaceScore { get; set; }

        [DataMember(Name = "near_off_face_LED_state")]
        public int NearOffFaceLEDState { get; set; }

        [DataMember(Name = "near_off_face_algo_version")]
        public string NearOffFaceAlgoVersion { get; set; }

        [DataMember(Name = "near_off_face_feature")]
        public string NearOffFaceFeature { get; set; }

        [DataMember(Name = "near_on_face")]
        public string NearOnFace { get; set; }

        [DataMember(Name = "near_on_face_eye_width")]
        public int NearOnFaceEyeWidth { get; set; }

        [DataMember(Name = "near_on_face_feature_size")]
        public long NearOnFaceFeatureSize { get; set; }

        [DataMember(Name = "near_on_face_frontal_score")]
        public float NearOnFaceFrontalFaceScore { get; set; }

        [DataMember(Name = "near_on_face_left_eye_x")]
        public int NearOnFaceLeftEyeX { get; set; }

        [DataMember(Name = "near_on_face_right_eye_x")]
        public int NearOnFaceRightEyeX { get; set; }

        [DataMember(Name = "near_on_face_roll")]
        public float NearOnFaceRoll { get; set; }

        [DataMember(Name = "near_on_face_score")]
        public float NearOnFaceScore { get; set; }

        [DataMember(Name = "near_on_face_LED_state")]
        public int NearOnFaceLEDState { get; set; }

        [DataMember(Name = "near_on_face_algo_version")]
        public string NearOnFaceAlgoVersion { get; set; }

        [DataMember(Name = "near_on_face_feature")]
        public string NearOnFaceFeature { get; set; }
    }
}
