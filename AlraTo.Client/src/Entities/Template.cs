/*
 * Wraps raw byte arrays: one face feature, or a left and right eye template. The constructors
 * store the arrays they are given, with no copy and no Base64 form.
 */
using Newtonsoft.Json;


namespace AlraTo.Client.Entities
{
    public class FaceFeature
    {
        public FaceFeature(byte[] faceFeature)
        {
            FaceFeatureByte = faceFeature;
        }
        public byte[] FaceFeatureByte { get; set; }
    }

    public class IrisTemplate
    {
        public IrisTemplate(byte[] leftEyeTemplate, byte[] rightEyeTemplate)
        {
            LeftEyeTemplate = leftEyeTemplate;
            RightEyeTemplate = rightEyeTemplate;
        }

        public byte[] LeftEyeTemplate { get; set; }
        public byte[] RightEyeTemplate { get; set; }
    }
}
