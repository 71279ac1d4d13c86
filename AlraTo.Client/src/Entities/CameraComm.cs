/*
 * Data holders for face and iris capture results. EnrolFaceFeature and EnrolTemplate each keep
 * data as raw bytes and Base64 text. EnrolTemplate's getters convert from one form to the other on
 * demand, and only its text form goes into JSON. Face, FaceFeatureInfo and Preview are plain
 * property bags with no behaviour beyond storage.
 */
using System;


using System.Drawing;
using System.ServiceModel;

namespace AlraTo.Client.Entities
{
    /// <summary>
    /// Face
    /// </summary>
    public class Face
    {
        public string UserID { get; set; }
        public int SubId { get; set; }
        public int FaceEyeWidth { get; set; }
        public int FaceFeatureSize { get; set; }
        public float FaceFrontalScore { get; set; }
        public int FaceLeftEyeX { get; set; }
        public int FaceRightEyeX { get; set; }
        public float FaceRoll { get; set; }
        public float FaceScore { get; set; }
        /// <summary>
        /// Face LED状態(0:赤外線LED 1:可視光LED可視光LEDのみ有効)
        /// <para>0:Infrared, 1:Visible</para>
        /// </summary>
        public int FaceLEDState { get; set; }
        /// <summary>
        /// Face Feature
        /// </summary>
        public AlraTo.Client.Entities.EnrolFaceFeature EnrolFaceFeature { get; set; }


        /// <summary>
        /// Version of algorithm used in creation of the feature.
        /// </summary>
        public string FaceAlgoVersion { get; set; }

    }

    /// <summary>
    /// Each constructor fills both forms from one input. The setters are independent, so assigning
    /// one property later leaves the other unchanged.
    /// </summary>
    public class EnrolFaceFeature
    {
        public EnrolFaceFeature(string faceFeatureAsBase64)
        {
            // Null or empty text leaves both properties null. Malformed Base64 makes
            // FromBase64String throw FormatException.
            if (faceFeatureAsBase64 != null && faceFeatureAsBase64.Length > 0)
            {
                this.FaceFeature = System.Convert.FromBase64String(faceFeatureAsBase64);
                this.FaceFeatureBase64 = faceFeatureAsBase64;
            }
        }

        public EnrolFaceFeature(byte[] faceFeature)
        {
            this.FaceFeature = faceFeature;
            // An empty array is still stored, but gets no Base64 form, so FaceFeature is empty and
            // FaceFeatureBase64 is null.
            if (faceFeature != null && faceFeature.Length > 0)
            {
                this.FaceFeatureBase64 = System.Convert.ToBase64String(faceFeature);
            }
        }

        public byte[] FaceFeature { get; set; }
        public string FaceFeatureBase64 { get; set; }
    }

    /// <summary>
    /// Each getter returns its own stored form when it is non-empty and otherwise converts from the
    /// other form. So a template built from bytes {1, 2, 3} reads back through
    /// LeftEyeTemplateAsBase64 as "AQID".
    /// </summary>
    public class EnrolTemplate
    {
        private byte[] _leftEyeTemplate = null;
        private byte[] _rightEyeTemplate = null;
        private string _leftEyeTemplateAsBase64 = null;
        private string _rightEyeTemplateAsBase64 = null;

        public EnrolTemplate() { }
        public EnrolTemplate(string leftEyeTemplateAsBase64, string rightEyeTemplateAsBase64)
        {
            this._leftEyeTemplateAsBase64 = leftEyeTemplateAsBase64;
            this._rightEyeTemplateAsBase64 = rightEyeTemplateAsBase64;
        }

        public EnrolTemplate(byte[] leftEyeTemplate, byte[] rightEyeTemplate)
        {
            this._leftEyeTemplate = leftEyeTemplate;
            this._rightEyeTemplate = rightEyeTemplate;
        }

        /// <summary>
        /// Only the text properties are serialized. A deserialized template therefore holds
        /// strings, and its byte getters decode them.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("LeftEyeTemplateAsBase64")]
        public string LeftEyeTemplateAsBase64
        {
            get
            {
                if (_leftEyeTemplateAsBase64 != null && string.IsNullOrEmpty(_leftEyeTemplateAsBase64) == false)
                {
                    return _leftEyeTemplateAsBase64;
                }
                else if (_leftEyeTemplate != null && _leftEyeTemplate.Length > 0)
                {
                    return System.Convert.ToBase64String(_leftEyeTemplate);
                }
                else
                {
                    return null;
                }
            }
            // Writes only the text field. A non-empty byte array already held is not cleared, and
            // LeftEyeTemplate keeps returning it.
            set
            {
                this._leftEyeTemplateAsBase64 = value;
            }
        }

        [Newtonsoft.Json.JsonProperty("RightEyeTemplateAsBase64")]
        public string RightEyeTemplateAsBase64
        {
            get
            {
                if (_rightEyeTemplateAsBase64 != null && string.IsNullOrEmpty(_rightEyeTemplateAsBase64) == false)
                {
                    return _rightEyeTemplateAsBase64;
                }
                else if (_rightEyeTemplate != null && _rightEyeTemplate.Length > 0)
                {
                    return System.Convert.ToBase64String(_rightEyeTemplate);
                }
                else
                {
                    return null;
                }
            }
            set
            {
                this._rightEyeTemplateAsBase64 = value;
            }
        }

        [Newtonsoft.Json.JsonIgnoreAttribute]
        public byte[] LeftEyeTemplate
        {
            get
            {
                // When only text is held, each read decodes a new array, so edits to the returned
                // array are not kept.
                if (_leftEyeTemplate != null && _leftEyeTemplate.Length > 0)
                {
                    return _leftEyeTemplate;
                }
                else if (_leftEyeTemplateAsBase64 != null && string.IsNullOrEmpty(_leftEyeTemplateAsBase64) == false)
                {
                    return System.Convert.FromBase64String(_leftEyeTemplateAsBase64);
                }
                else
                {
                    return null;
                }
            }
            set
            {
                this._leftEyeTemplate = value;
            }
        }

        [Newtonsoft.Json.JsonIgnoreAttribute]
        public byte[] RightEyeTemplate
        {
            get
            {
                if (_rightEyeTemplate != null && _rightEyeTemplate.Length > 0)
                {
                    return _rightEyeTemplate;
                }
                else if (_rightEyeTemplateAsBase64 != null && string.IsNullOrEmpty(_rightEyeTemplateAsBase64) == false)
                {
                    return System.Convert.FromBase64String(_rightEyeTemplateAsBase64);
                }
                else
                {
                    return null;
                }
            }
            set
            {
                this._rightEyeTemplate = value;
            }
        }
    }

    public class FaceFeatureInfo
    {
        /// <summary>
        /// Copies the nine arguments into the properties without checks. FeatureSize is a long
        /// here, while Face.FaceFeatureSize is an int.
        /// </summary>
        public FaceFeatureInfo(int eyeWidth, long featureSize, float frontalFaceScore, int leftEyeX, int rightEyeX, float roll, float score, int ledState, string algoVersion)
        {
            this.EyeWidth = eyeWidth;
            this.FeatureSize = featureSize;
            this.FrontalFaceScore = frontalFaceScore;
            this.LeftEyeX = leftEyeX;
            this.RightEyeX = rightEyeX;
            this.Roll = roll;
            this.Score = score;
            this.LEDState = ledState;
            this.AlgoVersion = algoVersion;
        }

        public int EyeWidth { get; set; }
        public long FeatureSize { get; set; }
        public float FrontalFaceScore { get; set; }
        public int LeftEyeX { get; set; }
        public int RightEyeX { get; set; }
        public float Roll { get; set; }
        public float Score { get; set; }
        public int LEDState { get; set; }
        public string AlgoVersion { get; set; }
    }

    


    /// <summary>
    /// Per-frame preview data. Message and IndicatorColor are plain ints with no mapping in this
    /// code.
    /// </summary>
    public class Preview
    {
        public string DataType { get; set; }
        public Image LeftEye { get; set; }
        public Image RightEye { get; set; }
        public Image FaceImage { get; set; }
        public string FaceImageBase64 { get; set; }
        public int AvgDistance { get; set; }
        public int LeftBoundary { get; set; }
        public int RightBoundary { get; set; }
        public int LeftIrisCenterX { get; set; }
        public int RightIrisCenterX { get; set; }
        public int LeftIrisCenterY { get; set; }
        public int RightIrisCenterY { get; set; }
        public int LeftEyeCenterX { get; set; }
        public int RightEyeCenterX { get; set; }
        public int LeftEyeCenterY { get; set; }
        public int RightEyeCenterY { get; set; }
        public int LeftIrisRadius { get; set; }
        public int RightIrisRadius { get; set; }
        public int LeftDistance { get; set; }
        public int RightDistance { get; set; }
        public int Message { get; set; }
        public bool SwitchFlag { get; set; }
        public int IndicatorColor { get; set; }
    }
}
