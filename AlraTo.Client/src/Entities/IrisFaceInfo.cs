/*
 * Three coordinate holders. IrisFaceJpegInfo and FaceFarOffJpegInfo give a rectangle as origin
 * plus size. IrisFaceJpegRoi stores both corner coordinates and a size, and nothing here ties X2
 * to X1 + Width.
 */
using Newtonsoft.Json;

namespace AlraTo.Client.Entities
{
    /// <summary>
    /// ワイドダイナミックモード使用時のIris_用顔検出座標系
    /// </summary>
    public class IrisFaceJpegInfo
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
    /// <summary>
    /// ワイドダイナミックモード使用時のIris_ROI座標系
    /// </summary>
    public class IrisFaceJpegRoi
    {
        public int X1 { get; set; }
        public int X2 { get; set; }
        public int Y1 { get; set; }
        public int Y2 { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
    /// <summary>
    /// 最終的な顔画像のJPEG座標情報
    /// </summary>
    public class FaceFarOffJpegInfo
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
