using System;

namespace NCheck.Core.Model
{
    [Serializable]
    public class CaptureSettings : IEquatable<CaptureSettings>
    {
        public int CaptureWidth { get; set; }
        public int CaptureHeight { get; set; }
        public bool CaptureMirrored { get; set; }
        public int RotationAngle { get; set; }
        public int ColorDepth { get; set; }
        public int Fps { get; set; }

        public bool Equals(CaptureSettings other)
        {
            return other != null && CaptureWidth == other.CaptureWidth && CaptureHeight == other.CaptureHeight
                && CaptureMirrored == other.CaptureMirrored && RotationAngle == other.RotationAngle
                && ColorDepth == other.ColorDepth && Fps == other.Fps;
        }

        public override bool Equals(object obj) => Equals(obj as CaptureSettings);

        public override int GetHashCode() => (CaptureWidth, CaptureHeight, CaptureMirrored, RotationAngle, ColorDepth, Fps).GetHashCode();
    }
}
