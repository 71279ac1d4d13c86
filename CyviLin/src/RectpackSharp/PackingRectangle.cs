using System;

namespace RectpackSharp
{
    /// <summary>
    /// A rectangle to pack, or a free space in the bin, with the sort key the packer orders by.
    /// Rectangles compare by SortKey with the biggest first, so Array.Sort puts the largest
    /// rectangles at the front, as the packer places them first.
    /// </summary>
    public struct PackingRectangle : IComparable<PackingRectangle>
    {
        public uint X;

        public uint Y;

        public uint Width;

        public uint Height;

        public int Id;

        public uint SortKey;

        public PackingRectangle(uint x, uint y, uint width, uint height, int id = 0)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            Id = id;
            SortKey = 0;
        }

        public uint Right
        {
            get { return X + Width; }
            set { Width = value - X; }
        }

        public uint Bottom
        {
            get { return Y + Height; }
            set { Height = value - Y; }
        }

        public uint Area => Width * Height;

        public uint Perimeter => Width + Width + Height + Height;

        public uint BiggerSide => Math.Max(Width, Height);

        public uint PathologicalMultiplier => (Width > Height ? (Width + 1) / (Height + 1) : (Height + 1) / (Width + 1)) * Width * Height;

        public int CompareTo(PackingRectangle other)
        {
            return -SortKey.CompareTo(other.SortKey);
        }

        public override string ToString()
        {
            return "{ X=" + X + ", Y=" + Y + ", Width=" + Width + ", Height=" + Height + ", Id=" + Id + " }";
        }
    }
}
