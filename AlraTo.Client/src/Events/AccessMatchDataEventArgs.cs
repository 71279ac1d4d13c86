using AlraTo.Client.Entities;
using System;
using System.Drawing;

namespace AlraTo.Client.Events
{
    /// <summary>
    /// Carries one access match from a device. Each image appears as both an Image and a raw bmp
    /// byte array, and each face view (iris off-face, far and near, on- and off-face) has its own
    /// feature info and encoded feature. Face images ending in OffFace come as 24-bit bmp, while
    /// the eye images and those ending in OnFace come as 8-bit bmp. Only Completed tells the
    /// handler whether this data is finished, so it should be checked before the fields are relied
    /// on.
    /// </summary>
    public class AccessMatchDataEventArgs : ClientInfo
    {
        /// <summary>
        ///  Is this data completed.
        /// </summary>
        public bool Completed { get; set; }

        /// <summary>
        ///  Gets the Encounter Identify.  Use to identify this access match.
        /// </summary>
        public string EncounterId { get; set; }

        /// <summary>
        ///  The timestamp for this data.
        /// </summary>
        public DateTime Timestamp { get; set; }

        /// <summary>
        ///  The serial number of the device that sent this data.
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        ///  The UUID of the device that sent this data.
        /// </summary>
        public string UUID { get; set; }

        /// <summary>
        ///  The log id of this data.
        /// </summary>
        public int LogId { get; set; }

        /// <summary>
        ///  The left eye image.
        /// </summary>
        public Image LeftEye { get; set; }

        /// <summary>
        ///  The left eye 8-bit bmp byte array image.
        /// </summary>
        public byte[] LeftEye8bitBmpByteArray { get; set; }

        /// <summary>
        ///  The image quality metrics of the left eye image.
        /// </summary>
        public ImageQualityMetrics LeftEyeImageQualityMetrics { get; set; }

        /// <summary>
        ///  The right eye image.
        /// </summary>
        public Image RightEye { get; set; }

        /// <summary>
        ///  The right eye 8bit-bmp byte array image.
        /// </summary>
        public byte[] RightEye8bitBmpByteArray { get; set; }

        /// <summary>
        ///  The image quality metrics of the right eye image.
        /// </summary>
        public ImageQualityMetrics RightEyeImageQualityMetrics { get; set; }

        /// <summary>
        ///  The iris template.
        /// </summary>
        public IrisTemplate IrisTemplate { get; set; }

        /// <summary>
        ///  The iris off-face image.
        /// </summary>
        public Image IrisOffFace { get; set; }

        /// <summary>
        ///  The iris off-face 24-bit bmp image.
        /// </summary>
        public byte[] IrisOffFace24bitBmpByteArray { get; set; }

        /// <summary>
        ///  The iris off-face feature info.
        /// </summary>
        public FaceFeatureInfo IrisOffFaceFeatureInfo { get; set; }

        /// <summary>
        ///  The iris off-face encoded face feature.
        /// </summary>
        public FaceFeature IrisOffFaceFeature { get; set; }

        /// <summary>
        ///  The off-face far entropy face image.
        /// </summary>
        public Image FarOffFace { get; set; }

        /// <summary>
        ///  The off-face far entropy face 24-bit bmp image.
        /// </summary>
        public byte[] FarOffFace24bitBmpByteArray { get; set; }

        /// <summary>
        ///  The off-face far entropy facefeature info.
        /// </summary>
        public FaceFeatureInfo FarOffFaceFeatureInfo { get; set; }

        /// <summary>
        ///  The off-face far entropy encoded face feature.
        /// </summary>
        public FaceFeature FarOffFaceFeature { get; set; }

        /// <summary>
        ///  The on-face far entropy face image.
        /// </summary>
        public Image FarOnFace { get; set; }

        /// <summary>
        ///  The on-face far entropy face 8-bit bmp byte array.
        /// </summary>
        public byte[] FarOnFace8bitBmpByteArray { get; set; }

        /// <summary>
        ///  The on-face far entropy facefeature info.
        /// </summary>
        public FaceFeatureInfo FarOnFaceFeatureInfo { get; set; }

        /// <summary>
        ///  The on-face far entropy encoded face feature.
        /// </summary>
        public FaceFeature FarOnFaceFeature { get; set; }

        /// <summary>
        ///  The off-face near entropy face image.
        /// </summary>
        public Image NearOffFace { get; set; }

        /// <summary>
        ///  The off-face near entropy face 24-bit bmp image.
        /// </summary>
        public byte[] NearOffFace24bitBmpByteArray { get; set; }

        /// <summary>
        ///  The off-face near entropy face feature info.
        /// </summary>
        public FaceFeatureInfo NearOffFaceFeatureInfo { get; set; }

        /// <summary>
        ///  The off-face near entropy encoded face feature.
        /// </summary>
        public FaceFeature NearOffFaceFeature { get; set; }

        /// <summary>
        ///  The on-face near entropy face image.
        /// </summary>
        public Image NearOnFace { get; set; }

        /// <summary>
        ///  The on-face near entropy face 8-bit bmp byte array.
        /// </summary>
        public byte[] NearOnFace8bitBmpByteArray { get; set; }

        /// <summary>
        ///  The on-face near entropy face feature info.
        /// </summary>
        public FaceFeatureInfo NearOnFaceFeatureInfo { get; set; }

        /// <summary>
        ///  The on-face near entropy encoded face feature.
        /// </summary>
        public FaceFeature NearOnFaceFeature { get; set; }
    }
}
