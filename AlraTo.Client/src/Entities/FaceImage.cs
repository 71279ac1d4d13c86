/*
 * Holds a face image as a string, with its file name and pixel size.
 */
namespace AlraTo.Client.Entities
{
    public class FaceImage
    {
        public string FileName { get; set; }
        public string Image { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
