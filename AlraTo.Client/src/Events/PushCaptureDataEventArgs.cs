using System;
using System.Drawing;

namespace AlraTo.Client.Events
{
    /// <summary>
    /// Data pushed by the device after a capture, holding image, feature and card parts.
    /// </summary>
    public class PushCaptureDataEventArgs
    {
        /// <summary>
        ///Device ID
        /// </summary>
        public string SerialNo { set; get; }
        /// <summary>
        ///Device MAC Address
        /// </summary>
        public string MacAddress { set; get; }
        /// <summary>
        ///Operation Mode
        /// </summary>
        public int OperationMode { set; get; }
        /// <summary>
        ///Identify Type
        /// </summary>
        public int IdentifyKind { set; get; }
        /// <summary>
        ///Key for matching practice server
        /// </summary>
        public string ServerMatchingKey { set; get; }

        /// <summary>
        /// Each part may be unset, depending on what the capture held.
        /// </summary>
        public PushCaptureImgData ImageData { set; get; }
        public PushCaptureFeatureData FeatureData { set; get; }
        public PushCardData CardData{ set; get; }
        public string Remarks { set; get; }
    }

    /// <summary>
    /// Raw eye bitmaps with their sizes and iris geometry; widths and heights must match the byte
    /// arrays to rebuild images.
    /// </summary>
    public class PushCaptureImgData
    {
        /// <summary>
        ///Left eye infrared 8-Bit Bitmap image data
        /// </summary>
        public byte[] LeftEye8bitBmpByteArray;

        /// <summary>
        ///Right eye infrared 8-Bit Bitmap image data
        /// </summary>
        public byte[] RightEye8bitBmpByteArray;

        /// <summary>
        ///Face image data
        /// </summary>
        public Image CapturedFaceImage;

        /// <summary>
        ///Left eye infrared 8-Bit Bitmap image height
        /// </summary>
        public int LeftImgHeight;

        /// <summary>
        ///Left eye infrared 8-Bit Bitmap image width
        /// </summary>
        public int LeftImgWidth;

        /// <summary>
        ///Right eye infrared 8-Bit Bitmap image Height
        /// </summary>
        public int RightImgHeight;

        /// <summary>
        ///Right eye infrared 8-Bit Bitmap image Width
        /// </summary>
        public int RightImgWidth;

        /// <summary>
        ///Left eye iris center X coordinate
        /// </summary>
        public int LeftIrisCenterX;

        /// <summary>
        ///Right eye iris center X coordinate
        /// </summary>
        public int RightIrisCenterX;

        /// <summary>
        ///Left eye iris center Y coordinate
        /// </summary>
        public int LeftIrisCenterY;

        /// <summary>
        ///Right eye iris center Y coordinate
        /// </summary>
        public int RightIrisCenterY;

        /// <summary>
        ///Left eye iris radius
        /// </summary>
        public int LeftIrisRadius;

        /// <summary>
        ///Right eye iris radius
        /// </summary>
        public int RightIrisRadius;

        /// <summary>
        ///Left eye pupil radius
        /// </summary>
        public int LeftPupilRadius;

        /// <summary>
        ///Right eye pupil radius
        /// </summary>
        public int RightPupilRadius;

        /// <summary>
        ///Face image data height
        /// </summary>
        public int IrisCapturedFaceImgHeight;

        /// <summary>
        ///Face image data width
        /// </summary>
        public int IrisCapturedFaceImgWidth;

        /// <summary>
        ///The value obtained by multiplying the captured face image data width and height
        /// </summary>
        public int IrisCapturedFaceImgSize;

    }

    /// <summary>
    /// Eye features and face image bytes from a capture.
    /// </summary>
    public class PushCaptureFeatureData
    {
        /// <summary>
        ///Left eye Feature
        /// </summary>
        public byte[] LeftFeature;

        /// <summary>
        ///Right eye Feature
        /// </summary>
        public byte[] RightFeature;

         ///<summary>
         ///Face image data
         ///</summary>
        public byte[] CapturedFaceImgData;

        ///<summary>
        ///Face image data
        ///</summary>
        public Image CapturedFaceImage;

        /// <summary>
        ///Face image data height
        /// </summary>
        public int IrisCapturedFaceImgHeight;

        /// <summary>
        ///Face image data width
        /// </summary>
        public int IrisCapturedFaceImgWidth;

        /// <summary>
        ///The value obtained by multiplying the captured face image data width and height
        /// </summary>
        public int IrisCapturedFaceImgSize;

        /// <summary>
        /// Remark is raw bytes here, unlike the string Remarks on the push args.
        /// </summary>
        public byte[] Remark;
    }

    /// <summary>
    /// Card number and type read during a push capture.
    /// </summary>
    public class PushCardData
    {
        public string Card { get; set; }

        public string Type { get; set; }
    }
}
