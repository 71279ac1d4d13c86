using System;
using AlraTo.Client.Entities;
using Newtonsoft.Json;
using System.Drawing;

namespace AlraTo.Client.Entities
{
    /// <summary>
    /// Result of one capture: eye and face images, both as Image objects and as raw BMP bytes,
    /// along with quality metrics, templates, face features and duplicate UUIDs.
    /// </summary>
    public class CaptureCompleted
    {
        /// <summary>
        /// Whether are the images and templates captured
        /// </summary>
        public bool Completed { get; set; }
        /// <summary>
        /// ID to differentiate client application and device
        /// </summary>
        public string EncounterId { get; set; }
        public DateTime Timestamp { get; set; }
        /// <summary>
        /// S/N of IrisCubicPlus Device
        /// </summary>
        public string SerialNumber { get; set; }
        /// <summary>
        /// Left Eye Bitmap
        /// </summary>

        public Image LeftEye { get; set; }

        /// <summary>
        /// Raw 8-bit BMP bytes of the left eye, kept next to the decoded Image.
        /// </summary>
        public byte[] LeftEye8bitBmpByteArray { get; set; }

        public ImageQualityMetrics LeftEyeImageQualityMetrics { get; set; }


        public string LeftEyeDuplicateUUID { get; set; }
        /// <summary>
        /// Right Eye Bitmap
        /// </summary>
        public Image RightEye { get; set; }
        public byte[] RightEye8bitBmpByteArray { get; set; }

        public ImageQualityMetrics RightEyeImageQualityMetrics { get; set; }


        public string RightEyeDuplicateUUID { get; set; }

        public EnrolTemplate EnrolTemplate { get; set; }

        /// <summary>
        /// Face image at the minimum distance
        /// <para> * Iris off.</para>
        /// </summary>
        public Image IrisOffFace { get; set; }

        /// <summary>
        /// The 24bit or 8bit in each name gives the BMP bit depth of the raw bytes in that
        /// property.
        /// </summary>
        public byte[] IrisOffFace24bitBmpByteArray { get; set; }
        public AlraTo.Client.Entities.FaceFeatureInfo IrisOffFaceFeatureInfo { get; set; }
        public AlraTo.Client.Entities.EnrolFaceFeature EnrolIrisOffFaceFeature { get; set; }
        public string IrisOffFaceDuplicateUUID { get; set; }

        /// <summary>
        /// Face image captured far(within three meters) with Iris off
        /// <para> * Iris off.</para>
        /// </summary>        
        public Image FarOffFace { get; set; }

        public byte[] FarOffFace24bitBmpByteArray { get; set; }

        /// <summary>
        /// Face Feature information of the Image captured far(within three meters) with Iris off
        /// </summary>
        public AlraTo.Client.Entities.FaceFeatureInfo FarOffFaceFeatureInfo { get; set; }
        public AlraTo.Client.Entities.EnrolFaceFeature EnrolFarOffFaceFeature { get; set; }
        public string FarOffFaceDuplicateUUID { get; set; }

        /// <summary>
        /// Face image captured far(within three meters) with Iris on
        /// </summary>
        public Image FarOnFace { get; set; }

        public byte[] FarOnFace8bitBmpByteArray { get; set; }

        /// <summary>
        /// Face Feature information of the Image captured far(within three meters) with Iris on
        /// </summary>
        public AlraTo.Client.Entities.FaceFeatureInfo FarOnFaceFeatureInfo { get; set; }
        public AlraTo.Client.Entities.EnrolFaceFeature EnrolFarOnFaceFeature { get; set; }
        public string FarOnFaceDuplicateUUID { get; set; }

        /// <summary>
        /// Face image captured at mininum distance with iris off
        /// </summary>

        public Image NearOffFace { get; set; }

        public byte[] NearOffFace24bitBmpByteArray { get; set; }

        /// <summary>
        /// Face Feature information of the Image captured near(closer than one meter) with Iris off
        /// </summary>
        public AlraTo.Client.Entities.FaceFeatureInfo NearOffFaceFeatureInfo { get; set; }
        public AlraTo.Client.Entities.EnrolFaceFeature EnrolNearOffFaceFeature { get; set; }
        public string NearOffFaceDuplicateUUID { get; set; }

        /// <summary>
        /// Face image captured at mininum distance with iris on
        /// </summary>
        public Image NearOnFace { get; set; }

        public byte[] NearOnFace8bitBmpByteArray { get; set; }

        /// <summary>
        /// Face Feature information of the Image captured near(closer than one meter) with Iris on
        /// </summary>
        public AlraTo.Client.Entities.FaceFeatureInfo NearOnFaceFeatureInfo { get; set; }
        public AlraTo.Client.Entities.EnrolFaceFeature EnrolNearOnFaceFeature { get; set; }
        public string NearOnFaceDuplicateUUID { get; set; }
        /// <summary>
        /// Exception message
        /// </summary>
        public string ErrorMessage { get; set; }
        /// <summary>
        /// API version for compare
        /// </summary>
        public int RecordVersion { get; set; }
        /// <summary>
        /// Key used for server-side matching.
        /// </summary>
        public string ServerMatchingKey { get; set; }
        /// <summary>
        /// 顔検知時の肌温度
        /// </summary>
        public float Temperature { get; set; }
        /// <summary>
        /// 顔検知時の肌温度異常判定結果
        /// </summary>
        public string TemperatureAlarm { get; set; }
        /// <summary>
        /// マスク検知(FarOnFace使用)
        /// </summary>
        public string MaskDetection { get; set; }
        /// <summary>
        /// 各種径
        /// </summary>
        public DiameterInfo Diameter { get; set; }
        /// <summary>
        /// 最終ExposureON
        /// </summary>
        public int LastOffExposure { get; set; }
        /// <summary>
        /// ワイドダイナミック画像
        /// </summary>
        public string Wide12Image { get; set; }

        /// <summary>
        /// Coordinates for the wide dynamic image in Wide12Image.
        /// </summary>
        public IrisFaceJpegInfo IrisFaceJpgInfo { get; set; }
        public IrisFaceJpegRoi IrisFaceJpgRoi { get; set; }
        /// <summary>
        /// FaceFarOffJpegInfoは最終的な顔画像のJPEG座標情報
        /// </summary>
        public FaceFarOffJpegInfo FaceFarOffJpgInfo { get; set; }


    }
}
