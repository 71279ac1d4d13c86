using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    /// <summary>
    /// Image as Base64 to be stored on the terminal under FileName.
    /// </summary>
    [DataContract]
    internal class ImageToSaveData
    {
        [DataMember(Name = "file_name")]
        public string FileName { get; set; }

        [DataMember(Name = "image")]
        public string Image { get; set; }

        [DataMember(Name = "width")]
        public int Width { get; set; }

        [DataMember(Name = "height")]
        public int Height { get; set; }
    }
}
