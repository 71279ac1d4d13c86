// Stand-in for the biometric SDK's media namespace: the capture formats a camera offers.
using System.Text;

namespace Neurotec.Media
{
    public struct NURational
    {
        public NURational(uint numerator, uint denominator)
        {
            Numerator = numerator;
            Denominator = denominator;
        }

        public uint Numerator { get; }

        public uint Denominator { get; }
    }

    public class NMediaFormat
    {
        public NMediaFormat(int mediaSubtype)
        {
            MediaSubtype = mediaSubtype;
        }

        public int MediaSubtype { get; }
    }

    public class NVideoFormat : NMediaFormat
    {
        public NVideoFormat(uint width, uint height, int mediaSubtype, NURational frameRate) : base(mediaSubtype)
        {
            Width = width;
            Height = height;
            FrameRate = frameRate;
        }

        public uint Width { get; }

        public uint Height { get; }

        public NURational FrameRate { get; }

        // The subtype is a four-character code, lowest byte first.
        public static string MediaSubtypeToString(int mediaSubtype)
        {
            var text = new StringBuilder();
            for (int i = 0; i < 4; i++)
            {
                char c = (char)((mediaSubtype >> (8 * i)) & 0xFF);
                if (c != '\0') text.Append(c);
            }
            return text.ToString();
        }

        public override string ToString()
        {
            return string.Format("{0} x {1}, {2}, {3}/{4} fps", Width, Height, MediaSubtypeToString(MediaSubtype), FrameRate.Numerator, FrameRate.Denominator);
        }
    }
}
