using NCheck.Core.Model;
using NCheck.Core.Service.Camera;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace DirectShowCameraCaptureSupport.Service.Camera
{
    /// <summary>
    /// A DirectShow camera as a frame source and as its own camera: frames are passed on as previews and
    /// frames. This camera extracts nothing (no biometric engine): it raises no results, and extraction
    /// requests have nothing to do.
    /// </summary>
    public class CameraFrameSource : IFrameSource, ICamera
    {
        private readonly CameraCaptureWrapper.Camera.Camera _camera;

        public CameraFrameSource(CameraCaptureWrapper.Camera.Camera camera)
        {
            _camera = camera;
        }

        public ICamera Camera => this;

        public string Description => _camera.Name;

        public bool HasConfiguration => CaptureSizes.Count > 0;

        public string Name => _camera.Name;

        public string HardwareId => _camera.MonikerString;

        public PeripheralType PeripheralType => PeripheralType.FACE;

        public int Fps { get; set; }

        public bool isCaptureForEnroll { get; set; }

        public int CaptureWidth { get; set; }

        public int CaptureHeight { get; set; }

        public int CaptureBitsPerPixel { get; set; }

        public bool HasFrameLimit => Fps != -1;

        public bool FlipHorizontal { get; set; }

        public int Rotate { get; set; }

        public IList<CaptureSize> CaptureSizes =>
            _camera.Resolutions.Select(x => new CaptureSize(x.Width, x.Height, CaptureBitsPerPixel, x.FrameRate, x.ToString())).ToList();

        public event Action<IFrameSource, Frame, double> NewFrame;

        public event EventHandler<CameraEventArgs> OnImagePreview;

        public event Action<object, BiometricResultEventArgs> OnResultAvailable;

        event EventHandler<BiometricResultEventArgs> ICamera.OnResultAvailable
        {
            add { }
            remove { }
        }

        public event Action<string, int> NotifyMessage;

        public bool StartFrameCapture()
        {
            return StartCapture();
        }

        public void StopFrameCapture()
        {
            StopCapture();
        }

        public bool StartCapture()
        {
            _camera.FrameCaptured -= Camera_FrameCaptured;
            _camera.FrameCaptured += Camera_FrameCaptured;
            _camera.Start();
            return true;
        }

        public void StopCapture()
        {
            _camera.Stop();
            _camera.FrameCaptured -= Camera_FrameCaptured;
        }

        public void SetExtraction(bool enable)
        {
        }

        public void ForceExtraction()
        {
        }

        public void Dispose()
        {
            StopCapture();
        }

        private void Camera_FrameCaptured(object sender, Bitmap frame)
        {
            OnImagePreview?.Invoke(this, new CameraEventArgs(frame, Fps));
            NewFrame?.Invoke(this, new Frame(frame), Fps);
        }
    }
}
