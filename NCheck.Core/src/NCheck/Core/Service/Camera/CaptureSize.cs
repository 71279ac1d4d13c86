/*
 * Describes a capture format by width, height, color depth and frame rate, plus a display label
 * and an optional subtype that take no part in ordering or equality. CompareTo defines the
 * ordering, both Equals overloads reduce to it, and GetHashCode hashes a subset of the same fields
 * so that equal sizes hash alike.
 */
using System.Runtime.CompilerServices;

namespace NCheck.Core.Service.Camera
{
    public sealed class CaptureSize : System.IComparable<CaptureSize>, System.IEquatable<CaptureSize>
    {
        public CaptureSize(int width, int height, int colorDepth, int fps, string displayString, string subType = null)
        {
            Width = width;
            Height = height;
            ColorDepth = colorDepth;
            Fps = fps;
            DisplayString = displayString;
            SubType = subType;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public int ColorDepth { get; private set; }
        public int Fps { get; private set; }
        public string DisplayString { get; set; }
        public string SubType { get; set; }


        public override string ToString()
        {
            return DisplayString;
        }

        /// <summary>
        /// Orders by Width, then Height, then ColorDepth, then Fps, and returns at the first field
        /// that differs; for example 640x480 sorts before 640x720 whatever the depth. Expects a
        /// non-null other, and Equals screens out null before calling it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int CompareTo(CaptureSize other)
        {
            if (Width < other.Width)
                return -1;
            if (Width > other.Width)
                return 1;

            if (Height < other.Height)
                return -1;
            if (Height > other.Height)
                return 1;

            if (ColorDepth < other.ColorDepth)
                return -1;
            if (ColorDepth > other.ColorDepth)
                return 1;

            if (Fps < other.Fps)
                return -1;
            if (Fps > other.Fps)
                return 1;

            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(CaptureSize other)
        {
            if (ReferenceEquals(this, other))
                return true;

            if (other is null)
                return false;

            return CompareTo(other) == 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is CaptureSize && Equals((CaptureSize)obj);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            // Shift binds tighter than XOR, so this is Width ^ (Height << 11) ^ (ColorDepth <<
            // 23); 640x480 at depth 24 gives 640 ^ 983040 ^ 201326592 = 202310272. Fps is left
            // out, which still gives equal sizes equal hashes.
            return 0 ^ Width ^ Height << 11 ^ ColorDepth << 23;
        }
    }
}
