/*
 * Carries the data of one match event on top of the ClientInfo fields. There are encoding data for
 * each eye: an image, an 8-bit BMP byte copy and quality metrics, plus one iris template. There
 * are also detection data for five face captures, each with an image, a BMP byte array, feature
 * info and a feature. All setters are public and unchecked, so any property may be null.
 */
using System;
using System.Drawing;
using AlraTo.Client.Entities;
using AlraTo.Client.Enums;

namespace AlraTo.Client.Events
{
    public class MatchDataEventArgs : ClientInfo
    {
        public bool Completed { get; set; }
        public string EncounterId { get; set; }
        public DateTime Timestamp { get; set; }
        public string SerialNumber { get; set; }

        //이벤트 데이터에 서버에서 바인딩한 UUID가 필요해서..
        public string UUID { get; set; }
        public Int32 LogId { get; set; }

        //Encoding Data
        public Image LeftEye { get; set; }
        /// <summary>
        /// The property names mark the bit depth of each byte copy: both eye arrays are 8-bit.
        /// </summary>
        public byte[] LeftEye8bitBmpByteArray { get; set; }
        public ImageQualityMetrics LeftEyeImageQualityMetrics { get; set; }

        public Image RightEye { get; set; }
        public byte[] RightEye8bitBmpByteArray { get; set; }
        public ImageQualityMetrics RightEyeImageQualityMetrics { get; set; }
        
        /// <summary>
        /// A single template shared by both eyes.
        /// </summary>
        public IrisTemplate IrisTemplate { get; set; }
        

        //Detection Data
        public Image IrisOffFace { get; set; }
        /// <summary>
        /// The Off captures expose 24-bit arrays, while FarOnFace and NearOnFace expose 8-bit ones.
        /// </summary>
        public byte[] IrisOffFace24bitBmpByteArray { get; set; }
        public FaceFeatureInfo IrisOffFaceFeatureInfo { get; set; }
        public FaceFeature IrisOffFaceFeature { get; set; }

        public Image FarOffFace { get; set; }
        public byte[] FarOffFace24bitBmpByteArray { get; set; }
        public FaceFeatureInfo FarOffFaceFeatureInfo { get; set; }
        public FaceFeature FarOffFaceFeature { get; set; }

        public Image FarOnFace { get; set; }
        public byte[] FarOnFace8bitBmpByteArray { get; set; }
        public FaceFeatureInfo FarOnFaceFeatureInfo { get; set; }
        public FaceFeature FarOnFaceFeature { get; set; }

        public Image NearOffFace { get; set; }
        public byte[] NearOffFace24bitBmpByteArray { get; set; }
        public FaceFeatureInfo NearOffFaceFeatureInfo { get; set; }
        public FaceFeature NearOffFaceFeature { get; set; }

        public Image NearOnFace { get; set; }
        public byte[] NearOnFace8bitBmpByteArray { get; set; }
        public FaceFeatureInfo NearOnFaceFeatureInfo { get; set; }
        public FaceFeature NearOnFaceFeature { get; set; }


    }
}
