// Stand-in for CameraCaptureWrapper, a DirectShow camera capture library that runs on Windows only.
// No hardware is reached: CameraService lists the cameras plugged in with PlugCamera, as found at
// its first listing or at the last RefreshAvailableCameras; a camera passes the frames given to it with AddFrame
// to its FrameCaptured subscribers while it is started.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace CameraCaptureWrapper.Camera
{
    public sealed class Resolution
    {
        public Resolution(int width, int height, int frameRate)
        {
            Width = width;
            Height = height;
            FrameRate = frameRate;
        }

        public int Width { get; }

        public int Height { get; }

        public int FrameRate { get; }

        public override string ToString()
        {
            return string.Format("{0} x {1}, {2} fps", Width, Height, FrameRate);
        }
    }

    public sealed class Camera
    {
        public Camera(string name, string monikerString, params Resolution[] resolutions)
        {
            Name = name;
            MonikerString = monikerString;
            Resolutions = resolutions;
        }

        public string Name { get; }

        public string MonikerString { get; }

        public IList<Resolution> Resolutions { get; }

        public bool IsStarted { get; private set; }

        public event EventHandler<Bitmap> FrameCaptured;

        public void Start()
        {
            IsStarted = true;
        }

        public void Stop()
        {
            IsStarted = false;
        }

        // Gives the camera a frame; it is passed on only while the camera is started.
        public void AddFrame(Bitmap frame)
        {
            if (IsStarted)
            {
                FrameCaptured?.Invoke(this, frame);
            }
        }
    }

    public static class CameraService
    {
        private static readonly List<Camera> PluggedCameras = new List<Camera>();
        private static Camera[] _availableCameras;

        public static IEnumerable<Camera> AvailableCameras
        {
            get
            {
                if (_availableCameras == null)
                {
                    RefreshAvailableCameras();
                }
                return _availableCameras;
            }
        }

        public static void PlugCamera(Camera camera)
        {
            lock (PluggedCameras)
            {
                PluggedCameras.Add(camera);
            }
        }

        public static void UnplugCamera(Camera camera)
        {
            lock (PluggedCameras)
            {
                PluggedCameras.Remove(camera);
            }
        }

        public static void RefreshAvailableCameras()
        {
            lock (PluggedCameras)
            {
                _availableCameras = PluggedCameras.ToArray();
            }
        }
    }
}
