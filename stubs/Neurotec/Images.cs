// Stand-in for the biometric SDK's image namespace: an image held as a System.Drawing bitmap,
// made from bytes, a file or a bitmap, and saved (turned by Info.Transform) to an encoded buffer.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Neurotec.IO;

namespace Neurotec.Images
{
    public enum NImageRotateFlipType
    {
        RotateNoneFlipNone = 0,
        Rotate90FlipNone = 1,
        Rotate180FlipNone = 2,
        Rotate270FlipNone = 3,
    }

    public sealed class NImageFormat
    {
        private NImageFormat(ImageFormat format)
        {
            Format = format;
        }

        internal ImageFormat Format { get; }

        public static NImageFormat Jpeg { get; } = new NImageFormat(ImageFormat.Jpeg);
    }

    public sealed class NImageInfo
    {
        public NImageRotateFlipType Transform { get; set; }
    }

    public sealed class NImage : IDisposable
    {
        private readonly Bitmap _bitmap;

        private NImage(Bitmap bitmap)
        {
            _bitmap = bitmap;
        }

        public static NImage FromMemory(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            using (var decoded = new Bitmap(stream))
            {
                return new NImage(new Bitmap(decoded));
            }
        }

        public static NImage FromFile(string fileName)
        {
            return FromMemory(File.ReadAllBytes(fileName));
        }

        public static NImage FromBitmap(Bitmap bitmap)
        {
            return new NImage(new Bitmap(bitmap));
        }

        public uint Width => (uint)_bitmap.Width;

        public uint Height => (uint)_bitmap.Height;

        public float HorzResolution { get; set; }

        public float VertResolution { get; set; }

        public bool ResolutionIsAspectRatio { get; set; }

        public NImageInfo Info { get; } = new NImageInfo();

        public Bitmap ToBitmap()
        {
            return new Bitmap(_bitmap);
        }

        public NBuffer Save(NImageFormat format)
        {
            using (var turned = new Bitmap(_bitmap))
            using (var stream = new MemoryStream())
            {
                turned.RotateFlip((RotateFlipType)Info.Transform);
                turned.Save(stream, format.Format);
                return new NBuffer(stream.ToArray());
            }
        }

        // The grey levels of the image averaged over a side x side grid: what templates are made of.
        internal byte[] GetGreyGrid(int side)
        {
            int width = _bitmap.Width, height = _bitmap.Height;
            var data = _bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            var pixels = new byte[data.Stride * height];
            System.Runtime.InteropServices.Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
            _bitmap.UnlockBits(data);

            var sums = new long[side * side];
            var counts = new long[side * side];
            for (int y = 0; y < height; y++)
            {
                int row = y * side / height;
                for (int x = 0; x < width; x++)
                {
                    int offset = y * data.Stride + x * 4;
                    int grey = (pixels[offset] * 114 + pixels[offset + 1] * 587 + pixels[offset + 2] * 299) / 1000;
                    int cell = row * side + x * side / width;
                    sums[cell] += grey;
                    counts[cell]++;
                }
            }

            var grid = new byte[side * side];
            for (int i = 0; i < grid.Length; i++)
            {
                grid[i] = counts[i] == 0 ? (byte)0 : (byte)(sums[i] / counts[i]);
            }
            return grid;
        }

        public void Dispose()
        {
            _bitmap.Dispose();
        }
    }
}
