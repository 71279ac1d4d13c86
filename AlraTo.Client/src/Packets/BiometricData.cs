using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    [DataContract]
    internal class BiometricData
    {
        /// <summary>
        /// Get or set encounter id
        /// </summary>
        [DataMember(Name = "encounter_id")]
        public string EncounterId { get; set; }

        /// <summary>
        /// Get or set timestamp
        /// </summary>
        [DataMember(Name = "timestamp")]
        public string Timestamp { get; set; }

        /// <summary>
        /// Get or set camera serial number
        /// </summary>
        [DataMember(Name = "serial_number")]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Get or set left eye image buffer
        /// </summary>
        [DataMember(Name = "left_eye")]
        public string LeftEye { get; set; }

        /// <summary>
        /// Get or set left eye usable iris area
        /// </summary>
        [DataMember(Name = "left_eye_usable_iris_area")]
        public double LeftEyeUsableIrisArea { get; set; }

        /// <summary>
        /// Get or set left eye quality score
        /// </summary>
        [DataMember(Name = "left_eye_quality_score")]
        public double LeftEyeQualityScore { get; set; }

        /// <summary>
        /// Get or set left eye quality ok flag
        /// </summary>
        [DataMember(Name = "left_eye_quality_ok")]
        public bool LeftEyeQualityOk { get; set; }

        /// <summary>
        /// Get left eye enrollment template
        /// </summary>
        [DataMember(Name = "left_eye_enrol_template")]
        public string LeftEyeEnrolTemplate { get; set; }

        /// <summary>
        /// Get or set left eye duplicate image UUID
        /// </summary>
        [DataMember(Name = "left_eye_duplicate_uuid")]
        public string LeftEyeDuplicateUUID { get; set; }

        /// <summary>
        /// Get or set right eye image buffer
        /// </summary>
        [DataMember(Name = "right_eye")]
        public string RightEye { get; set; }

        /// <summary>
        /// Get or set right eye usable iris area
        /// </summary>
        [DataMember(Name = "right_eye_usable_iris_area")]
        public double RightEyeUsableIrisArea { get; set; }

        /// <summary>
        /// Get or set right eye quality score
        /// </summary>
        [DataMember(Name = "right_eye_quality_score")]
        public double RightEyeQualityScore { get; set; }

        /// <summary>
        /// Get or set right eye quality oK flag
        /// </summary>
        [DataMember(Name = "right_eye_quality_ok")]
        public bool RightEyeQualityOk { get; set; }

        /// <summary>
        /// Get right eye enrollment template
        /// </summary>
        [DataMember(Name = "right_eye_enrol_template")]
        public string RightEyeEnrolTemplate { get; set; }

        /// <summary>
        /// Get or set right eye duplicate image UUID
        /// </summary>
        [DataMember(Name = "right_eye_duplicate_uuid")]
        public string RightEyeDuplicateUUID { get; set; }

        /// <summary>
        /// Get or set iris off face image buffer
        /// </summary>
        [DataMember(Name = "iris_off_face")]
        public string IrisOffFace { get; set; }

        /// <summary>
        /// Get or set iris off face eyewidth
        /// </summary>
        [DataMember(Name = "iris_off_face_eye_width")]
        public int IrisOffFaceEyeWidth { get; set; }

        /// <summary>
        /// Get or set iris off face feature size
        /// </summary>
        [DataMember(Name = "iris_off_face_feature_size")]
        public long IrisOffFaceFeatureSize { get; set; }

        /// <summary>
        /// Get or set iris off face frontal face score
        /// </summary>
        [DataMember(Name = "iris_off_face_frontal_score")]
        public float IrisOffFaceFrontalFaceScore { get; set; }

        /// <summary>
        /// Get or set iris off face left eyex
        /// </summary>
        [DataMember(Name = "iris_off_face_left_eye_x")]
        public int IrisOffFaceLeftEyeX { get; set; }

        /// <summary>
        /// Get or set iris off face right eyex
        /// </summary>
        [DataMember(Name = "iris_off_face_right_eye_x")]
        public int IrisOffFaceRightEyeX { get; set; }

        /// <summary>
        /// Get or set iris off face roll
        /// </summary>
        [DataMember(Name = "iris_off_face_roll")]
        public float IrisOffFaceRoll { get; set; }

        /// <summary>
        /// Get or set iris off face score
        /// </summary>
        [DataMember(Name = "iris_off_face_score")]
        public float IrisOffFaceScore { get; set; }

        /// <summary>
        /// Get or set iris off face LED state
        /// </summary>
        [DataMember(Name = "iris_off_face_LED_state")]
        public int IrisOffFaceLEDState { get; set; }

        /// <summary>
        /// Get or set iris off face feature
        /// </summary>
        [DataMember(Name = "iris_off_face_feature")]
        public string IrisOffFaceFeature { get; set; }

        /// <summary>
        /// Get or set iris off face duplicate image UUID
        /// </summary>
        [DataMember(Name = "iris_off_face_duplicate_uuid")]
        public string IrisOffFaceDuplicateUUID { get; set; }

        /// <summary>
        /// Get or set iris off face algorithm version
        /// </summary>
        [DataMember(Name = "iris_off_face_algo_version")]
        public string IrisOffFaceAlgoVersion { get; set; }

        /// <summary>
        /// Get or set far off face image buffer
        /// </summary>
        [DataMember(Name = "far_off_face")]
        public string FarOffFace { get; set; }

        /// <summary>
        /// Get or set far off face eye width
        /// </summary>
        [DataMember(Name = "far_off_face_eye_width")]
        public int FarOffFaceEyeWidth { get; set; }

        /// <summary>
        /// Get or set far off face feature size
        /// </summary>
        [DataMember(Name = "far_off_face_feature_size")]
        public long FarOffFaceFeatureSize { get; set; }

        /// <summary>
        /// Get or set far off face frontal face score
        /// </summary>
        [DataMember(Name = "far_off_face_frontal_score")]
        public float FarOffFaceFrontalFaceScore { get; set; }

        /// <summary>
        /// Get or set far off face left eye x
        /// </summary>
        [DataMember(Name = "far_off_face_left_eye_x")]
        public int FarOffFaceLeftEyeX { get; set; }

        /// <summary>
        /// Get or set far off face right eye x
        /// </summary>
        [DataMember(Name = "far_off_face_right_eye_x")]
        public int FarOffFaceRightEyeX { get; set; }

        /// <summary>
        /// Get or set far off face roll
        /// </summary>
        [DataMember(Name = "far_off_face_roll")]
        public float FarOffFaceRoll { get; set; }

        /// <summary>
        /// Get or set far off face score
        /// </summary>
        [DataMember(Name = "far_off_face_score")]
        public float FarOffFaceScore { get; set; }

        /// <summary>
        /// Get of set far off face LED state
        /// </summary>
        [DataMember(Name = "far_off_face_LED_state")]
        public int FarOffFaceLEDState { get; set; }

        /// <summary>
        /// Get or set far off face feature
        /// </summary>
        [DataMember(Name = "far_off_face_feature")]
        public string FarOffFaceFeature { get; set; }

        /// <summary>
        /// Get or set far off face duplicate image UUID
        /// </summary>
        [DataMember(Name = "far_off_face_duplicate_uuid")]
        public string FarOffFaceDuplicateUUID { get; set; }

        /// <summary>
        /// Get or set far off face algorithm version
        /// </summary>
        [DataMember(Name = "far_off_face_algo_version")]
        public string FarOffFaceAlgoVersion { get; set; }

        /// <summary>
        /// Get or set far on face image buffer
        /// </summary>
        [DataMember(Name = "far_on_face")]
        public string FarOnFace { get; set; }

        /// <summary>
        /// Get or set far on face eye width
        /// </summary>
        [DataMember(Name = "far_on_face_eye_width")]
        public int FarOnFaceEyeWidth { get; set; }

        /// <summary>
        /// Get or set far on face feature size
        /// </summary>
        [DataMember(Name = "far_on_face_feature_size")]
        public long FarOnFaceFeatureSize { get; set; }

        /// <summary>
        /// Get or set far on face frontal face score
        /// </summary>
        [DataMember(Name = "far_on_face_frontal_score")]
        public float FarOnFaceFrontalFaceScore { get; set; }

        /// <summary>
        /// Get or set far on face left eye x
        /// </summary>
        [DataMember(Name = "far_on_face_left_eye_x")]
        public int FarOnFaceLeftEyeX { get; set; }

        /// <summary>
        /// Get or set far on face right eye x
        /// </summary>
        [DataMember(Name = "far_on_face_right_eye_x")]
        public int FarOnFaceRightEyeX { get; set; }

        /// <summary>
        /// Get or set far on face roll
        /// </summary>
        [DataMember(Name = "far_on_face_roll")]
        public float FarOnFaceRoll { get; set; }

        /// <summary>
        /// Get or set far on face score
        /// </summary>
        [DataMember(Name = "far_on_face_score")]
        public float FarOnFaceScore { get; set; }

        /// <summary>
        /// Get or set far on face LED state
        /// </summary>
        [DataMember(Name = "far_on_face_LED_state")]
        public int FarOnFaceLEDState { get; set; }

        /// <summary>
        /// Get or set far on face feature
        /// </summary>
        [DataMember(Name = "far_on_face_feature")]
        public string FarOnFaceFeature { get; set; }

        /// <summary>
        /// Get or set far on face duplicate image UUID
        /// </summary>
        [DataMember(Name = "far_on_face_duplicate_uuid")]
        public string FarOnFaceDuplicateUUID { get; set; }

        /// <summary>
        /// Get or set far on face algorithm version
        /// </summary>
        [DataMember(Name = "far_on_face_algo_version")]
        public string FarOnFaceAlgoVersion { get; set; }

        /// <summary>
        /// Get or set near off face image buffer
        /// </summary>
        [DataMember(Name = "near_off_face")]
        public string NearOffFace { get; set; }

        /// <summary>
        /// Get or set near off face eye width
        /// </summary>
        [DataMember(Name = "near_off_face_eye_width")]
        public int NearOffFaceEyeWidth { get; set; }

        /// <summary>
        /// Get or set near off face feature size
        /// </summary>
        [DataMember(Name = "near_off_face_feature_size")]
        public long NearOffFaceFeatureSize { get; set; }

        /// <summary>
        /// Get or set near off face frontal face score
        /// </summary>
        [DataMember(Name = "near_off_face_frontal_score")]
        public float NearOffFaceFrontalFaceScore { get; set; }

        /// <summary>
        /// Get or set near off face left eye x
        /// </summary>
        [DataMember(Name = "near_off_face_left_eye_x")]
        public int NearOffFaceLeftEyeX { get; set; }

        /// <summary>
        /// Get or set near off face right eye x
        /// </summary>
        [DataMember(Name = "near_off_face_right_eye_x")]
        public int NearOffFaceRightEyeX { get; set; }

        /// <summary>
        /// Get or set near off face roll
        /// </summary>
        [DataMember(Name = "near_off_face_roll")]
        public float NearOffFaceRoll { get; set; }

        /// <summary>
        /// Get or set near off face score
        /// </summary>
        [DataMember(Name = "near_off_face_score")]
        public float NearOffFaceScore { get; set; }

        /// <summary>
        /// Get or set near off face LED state
        /// </summary>
        [DataMember(Name = "near_off_face_LED_state")]
        public int NearOffFaceLEDState { get; set; }

        /// <summary>
        /// Get or set near off face feature
        /// </summary>
        [DataMember(Name = "near_off_face_feature")]
        public string NearOffFaceFeature { get; set; }

        /// <summary>
        /// Get or set near off face duplicate image UUID
        /// </summary>
        [DataMember(Name = "near_off_face_duplicate_uuid")]
        public string NearOffFaceDuplicateUUID { get; set; }

        /// <summary>
        /// Get or set near off face algorithm version
        /// </summary>
        [DataMember(Name = "near_off_face_algo_version")]
        public string NearOffFaceAlgoVersion { get; set; }

        /// <summary>
        /// Get or set near on face image buffer
        /// </summary>
        [DataMember(Name = "near_on_face")]
        public string NearOnFace { get; set; }

        /// <summary>
        /// Get or set near on face eye width
        /// </summary>
        [DataMember(Name = "near_on_face_eye_width")]
        public int NearOnFaceEyeWidth { get; set; }

        /// <summary>
        /// Get or set near on face feature size
        /// </summary>
        [DataMember(Name = "near_on_face_feature_size")]
        public long NearOnFaceFeatureSize { get; set; }

        /// <summary>
        /// Get or set near on face frontal face score
        /// </summary>
        [DataMember(Name = "near_on_face_frontal_score")]
        public float NearOnFaceFrontalFaceScore { get; set; }

        /// <summary>
        /// Get or set near on face left eye x
        /// </summary>
        [DataMember(Name = "near_on_face_left_eye_x")]
        public int NearOnFaceLeftEyeX { get; set; }

        /// <summary>
        /// Get or set near on face right eye x
        /// </summary>
        [DataMember(Name = "near_on_face_right_eye_x")]
        public int NearOnFaceRightEyeX { get; set; }

        /// <summary>
        /// Get or set near on face roll
        /// </summary>
        [DataMember(Name = "near_on_face_roll")]
        public float NearOnFaceRoll { get; set; }

        /// <summary>
        /// Get or set near on face score
        /// </summary>
        [DataMember(Name = "near_on_face_score")]
        public float NearOnFaceScore { get; set; }

        /// <summary>
        /// Get or set near on face LED state
        /// </summary>
        [DataMember(Name = "near_on_face_LED_state")]
        public int NearOnFaceLEDState { get; set; }

        /// <summary>
        /// Get or set near on face feature
        /// </summary>
        [DataMember(Name = "near_on_face_feature")]
        public string NearOnFaceFeature { get; set; }

        /// <summary>
        /// Get or set near on face duplicate image UUID
        /// </summary>
        [DataMember(Name = "near_on_face_duplicate_uuid")]
        public string NearOnFaceDuplicateUUID { get; set; }

        /// <summary>
        /// Get or set near on face algorithm version
        /// </summary>
        [DataMember(Name = "near_on_face_algo_version")]
        public string NearOnFaceAlgoVersion { get; set; }

        /// <summary>
        /// Get or set error message
        /// </summary>
        [DataMember(Name = "error_message")]
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Get or set temperature
        /// </summary>
        [DataMember(Name = "bodyTemperature")]
        public string Temperature { get; set; }

        /// <summary>
        /// Get or set temperature alarm
        /// </summary>
        [DataMember(Name = "alarm")]
        public string TemperatureAlarm { get; set; }

        /// <summary>
        /// Get or set mask detection status
        /// </summary>
        [DataMember(Name = "mask")]
        public string MaskDetection { get; set; }

        /// <summary> 
        /// Get or set record version 
        /// </summary>
        [DataMember(Name = "record_version")]
        public int RecordVersion { get; set; }

        /// <summary> 
        /// Get or set leftEye Iris Diameter 
        /// </summary>
        [DataMember(Name = "leftIrisDiameter")]
        public int LeftIrisDiameter { get; set; }

        /// <summary> 
        /// Get or set leftEye Pupil Diameter 
        /// </summary>
        [DataMember(Name = "leftPupilDiameter")]
        public int LeftPupilDiameter { get; set; }

        /// <summary> 
        /// Get or set rightEye Iris Diameter 
        /// </summary>
        [DataMember(Name = "rightIrisDiameter")]
        public int RightIrisDiameter { get; set; }

        /// <summary> 
        /// Get or set rightEye Pupil Diameter 
        /// </summary>
        [DataMember(Name = "rightPupilDiameter")]
        public int RightPupilDiameter { get; set; }

        /// <summary> 
        /// Get or set lastOffExposure 
        /// </summary>
        [DataMember(Name = "lastOffExposure")]
        public int LastOffExposure { get; set; }

        /// <summary> 
        /// Get or set wide12Image 
        /// </summary>
        [DataMember(Name = "wide12Image")]
        public string Wide12Image { get; set; }

        /// <summary>
        /// Get or set iris crop image x1
        /// </summary>
        [DataMember(Name = "face_jpg_image_x1")]
        public int IrisFaceJpgImageX { get; set; }

        /// <summary>
        /// Get or set iris crop image y1
        /// </summary>
        [DataMember(Name = "face_jpg_image_y1")]
        public int IrisFaceJpgImageY { get; set; }

        /// <summary>
        /// Get or set iris crop image width
        /// </summary>
        [DataMember(Name = "face_jpg_image_width")]
        public int IrisFaceJpgImageWidth { get; set; }

        /// <summary>
        /// Get or set iris crop image height
        /// </summary>
        [DataMember(Name = "face_jpg_image_height")]
        public int IrisFaceJpgImageHeight { get; set; }

        /// <summary>
        /// Get or set roi x1
        /// </summary>
        [DataMember(Name = "face_jpg_x1")]
        public int IrisFaceJpgRoiX1 { get; set; }

        /// <summary>
        /// Get or set roi x2
        /// </summary>
        [DataMember(Name = "face_jpg_x2")]
        public int IrisFaceJpgRoiX2 { get; set; }
        /// <summary>
        /// Get or set roi y1
        /// </summary>
        [DataMember(Name = "face_jpg_y1")]
        public int IrisFaceJpgRoiY1 { get; set; }
        /// <summary>
        /// Get or set roi y2
        /// </summary>
        [DataMember(Name = "face_jpg_y2")]
        public int IrisFaceJpgRoiY2 { get; set; }
        /// <summary>
        /// Get or set width
        /// </summary>
        [DataMember(Name = "face_jpg_width")]
        public int IrisFaceJpgRoiWidth { get; set; }
        /// <summary>
        /// Get or set height
        /// </summary>
        [DataMember(Name = "face_jpg_height")]
        public int IrisFaceJpgRoiHeight { get; set; }

        /// <summary>
        /// Get or set far off crop image x1
        /// </summary>
        [DataMember(Name = "face_far_off_jpg_image_x1")]
        public int FaceFarOffJpgImageX { get; set; }

        /// <summary>
        /// Get or set far off crop image y1
        /// </summary>
        [DataMember(Name = "face_far_off_jpg_image_y1")]
        public int FaceFarOffJpgImageY { get; set; }

        /// <summary>
        /// Get or set far off crop image width
        /// </summary>
        [DataMember(Name = "face_far_off_jpg_image_width")]
        public int FaceFarOffJpgImageWidth { get; set; }

        /// <summary>
        /// Get or set far off crop image height
        /// </summary>
        [DataMember(Name = "face_far_off_jpg_image_height")]
        public int FaceFarOffJpgImageHeight { get; set; }
    }
}
