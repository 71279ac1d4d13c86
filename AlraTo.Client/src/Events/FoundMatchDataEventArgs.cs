using AlraTo.Client.Entities;

namespace AlraTo.Client.Events
{
    /// <summary>
    /// Carries the same capture data as CaptureCompleted, plus UUID and LogId. It uses raw
    /// IrisTemplate and FaceFeature objects instead of the enrol types.
    /// </summary>
    class FoundMatchDataEventArgs
    {
        /// <summary>
        /// Whether are the images and templates captured
        /// </summary>
        public bool Completed { get; set; }
        /// <summary>
        /// ID to differentiate client application and device
        /// </summary>
        public string EncounterId { get; set; }
        public System.DateTime Timestamp { get; set; }
        /// <summary>
        /// S/N of IrisCubicPlus Device
        /// </summary>
        public string SerialNumber { get; set; }
        /// <summary>
        /// UUID of the matched user.
        /// </summary>
        public string UUID { get; set; }
        public int LogId { get; set; }
        /// <summary>
        /// Left Eye Bitmap
        /// </summary>
        public System.Drawing.Image LeftEye { get; set; }
        public byte[] LeftEye8bitBmpByteArray { get; set; }
        public ImageQualityMetrics LeftEyeImageQualityMetrics { get; set; }
        /// <summary>
        /// Right Eye Bitmap
        /// </summary>
        public System.Drawing.Image RightEye { get; set; }
        public byte[] RightEye8bitBmpByteArray { get; set; }
        public ImageQualityMetrics RightEyeImageQualityMetrics { get; set; }

        /// <summary>
        /// Raw left and right templates, without the Base64 forms that EnrolTemplate provides.
        /// </summary>
        public IrisTemplate IrisTemplate { get; set; }

        /// <summary>
        /// Face image at the minimum distance
        /// <para> * Iris off.</para>
        /// </summary>
        public System.Drawing.Image IrisOffFace { get; set; }
        public byte[] IrisOffFace24bitBmpByteArray { get; set; }
        public AlraTo.Client.Entities.FaceFeatureInfo IrisOffFaceFeatureInfo { get; set; }
        /// <summary>
        /// Raw feature bytes for the iris-off face.
        /// </summary>
        public AlraTo.Client.Entities.FaceFeature IrisOffFaceFeature { get; set; }

        /// <summary>
        /// Face image captured far(within three meters) with Iris off
        /// <para> * Iris off.</para>
        /// </summary>
        public System.Drawing.Image FarOffFace { get; set; }
        public byte[] FarOffFace24bitBmpByteArray { get; set; }

        /// <summary>
        /// Face Feature information of the Image captured far(within three meters) with Iris off
        /// </summary>
        public AlraTo.Client.Entities.FaceFeatureInfo FarOffFaceFeatureInfo { get; set; }
        /// <summary>
        /// Raw feature bytes for the far iris-off face.
        /// </summary>
        public AlraTo.Client.Entities.FaceFeature FarOffFaceFeature { get; set; }

        /// <summary>
        /// Face image captured far(within three meters) with Iris on
        /// </summary>
        public System.Drawing.Image FarOnFace { get; set; }
        public byte[] FarOnFace8bitBmpByteArray { get; set; }

        /// <summary>
        /// Face Feature information of the Image captured far(within three meters) with Iris on
        /// </summary>
        public AlraTo.Client.Entities.FaceFeatureInfo FarOnFaceFeatureInfo { get; set; }
        /// <summary>
        /// Raw feature bytes for the far iris-on face.
        /// </summary>
        public AlraTo.Client.Entities.FaceFeature FarOnFaceFeature { get; set; }

        /// <summary>
        /// Face image captured at mininum distance with iris off
        /// </summary>
        public System.Drawing.Image NearOffFace { get; set; }
        public byte[] NearOffFace24bitBmpByteArray { get; set; }

        /// <summary>
        /// Face Feature information of the Image captured near(closer than one meter) with Iris off
        /// </summary>
        public AlraTo.Client.Entities.FaceFeatureInfo NearOffFaceFeatureInfo { get; set; }
        /// <summary>
        /// Raw feature bytes for the near iris-off face.
        /// </summary>
        public AlraTo.Client.Entities.FaceFeature NearOffFaceFeature { get; set; }

        /// <summary>
        /// Face image captured at mininum distance with iris on
        /// </summary>
        public System.Drawing.Image NearOnFace { get; set; }
        public byte[] NearOnFace8bitBmpByteArray { get; set; }

        /// <summary>
        /// Face Feature information of the Image captured near(closer than one meter) with Iris on
        /// </summary>
        public AlraTo.Client.Entities.FaceFeatureInfo NearOnFaceFeatureInfo { get; set; }
        /// <summary>
        /// Raw feature bytes for the near iris-on face.
        /// </summary>
        public AlraTo.Client.Entities.FaceFeature NearOnFaceFeature { get; set; }
    }
}
