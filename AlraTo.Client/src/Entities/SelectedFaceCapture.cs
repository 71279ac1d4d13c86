using Newtonsoft.Json;
using System.Drawing;

namespace AlraTo.Client.Entities
{
    /// <summary>
    /// Selected face images; only the iris-off face also has raw 24-bit BMP bytes.
    /// </summary>
    public class SelectedFaceCapture
    {
        /// <summary>
        /// Face image captured in Iris off
        /// </summary>
        public Image FaceOff { get; set; }

        public byte[] FaceOff24bitBmpByteArray { get; set; }
        /// <summary>
        /// Face image captured in Iris on
        /// </summary>
        public Image FaceOn { get; set; }
    }
}
