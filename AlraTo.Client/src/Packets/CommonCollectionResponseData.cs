/*
 * Defines the data contract packets that the service client deserializes. Each DataMember Name is
 * the key used on the wire, so the C# property names can change freely but the Name values must
 * match the service. CommonCollectionResponseData wraps every paged list result, and the operator
 * loops use its HasMore flag to decide whether to ask for the next page.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace AlraTo.Client.Packets
{
    /// <summary>
    /// Generic envelope for list responses. Items holds one page of TItem, and the paging fields
    /// describe where that page lies in the whole set.
    /// </summary>
    [DataContract]
    internal class CommonCollectionResponseData<TItem>
    {
        [DataMember(Name = "status_code")]
        public int StatusCode { get; set; }

        [DataMember(Name = "reason_phrase")]
        public string ReasonPhrase { get; set; }

        [DataMember(Name = "items")]
        public TItem[] Items { get; set; }

        [DataMember(Name = "page")]
        public int Page { get; set; }

        [DataMember(Name = "page_size")]
        public int PageSize { get; set; }

        [DataMember(Name = "total")]
        public int Total { get; set; }

        /// <summary>
        /// The paging loops in the operator classes stop when this flag is false.
        /// </summary>
        [DataMember(Name = "has_more")]
        public Boolean HasMore { get; set; }
    }

    /// <summary>
    /// Carries one titled setting with a separate field for each value type, keyed on the wire as
    /// "string", "int", "float" and "bool".
    /// </summary>
    [DataContract]
    internal class ConfigData
    {
        [DataMember(Name = "title")]
        public string title { get; set; }

        [DataMember(Name = "string")]
        public string valString { get; set; }

        [DataMember(Name = "int")]
        public int valInt { get; set; }

        [DataMember(Name = "float")]
        public float valFloat { get; set; }

        [DataMember(Name = "bool")]
        public Boolean valBool { get; set; }
    }

    /// <summary>
    /// Holds one face record for a user, keyed by user_uuid and sub_id, with the face feature and
    /// the algorithm version both carried as strings.
    /// </summary>
    [DataContract]
    internal class FaceData
    {
        [DataMember(Name = "user_uuid")]
        public string UserUUID { get; set; }

        [DataMember(Name = "sub_id")]
        public int SubId { get; set; }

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
