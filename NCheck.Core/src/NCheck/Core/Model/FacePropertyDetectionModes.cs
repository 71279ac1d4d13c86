namespace NCheck.Core.Model
{
    public enum FacePropertyDetectionModes
    {
        /// <summary>
        /// The specified object [property] is expected to be present in the face image.
        /// </summary>
        REQUIRED,
        /// <summary>
        /// The object [property] should be present in the face image 
        /// if it causes an improvement to the face quality, BUT the image is still considered 
        /// to be of good quality if the object is not detected.
        /// </summary>
        DETECT,
        /// <summary>
        /// The object [property] is not required in the face image. 
        /// If detected, it may have a negative impact on the face quality.
        /// </summary>
        DO_NOT_DETECT,
        /// <summary>
        /// The object [property] is not checked.
        /// </summary>
        NONE
    }
}
