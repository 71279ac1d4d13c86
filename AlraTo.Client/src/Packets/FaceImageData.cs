/*
 * Describes one face image by its file name, its image content held as a string, and its width and
 * height, each under a lower-case DataMember key.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    [DataContract]
    internal class FaceImageData
    {
        [DataMember(Name = "filename")]
        public string FileName { get; set; }

        [DataMember(Name = "image")]
        public string Image { get; set; }

        [DataMember(Name = "width")]
        public int Width { get; set; }

        [DataMember(Name = "height")]
        public int Height { get; set; }
    }
}
