/*
 * Event data that pairs a Bitmap with an integer frame rate, both fixed in the constructor and
 * exposed read-only.
 */
using System;
using System.Drawing;

namespace NCheck.Core.Service.Camera
{
    public class CameraEventArgs : System.EventArgs
    {
        private readonly int _fps;
        private readonly Bitmap _image;

        public Bitmap Image => _image;
        public int CameraFps => _fps;

        public CameraEventArgs(Bitmap i, int fps)
        {
            _image = i;
            _fps = fps;
        }
    }
}
