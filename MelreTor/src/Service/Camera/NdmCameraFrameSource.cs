using System;
using NCheck.Core.Model;
using NCheck.Core.Service.Camera;

namespace MelreTor.Service.Camera
{
    /// <summary>
    /// Hands an <see cref="NdmCamera"/> out as a frame source: the camera's previews are passed on as
    /// frames, its results and messages are passed through, and frame capture starts and stops the camera.
    /// </summary>
    public class NdmCameraFrameSource : IFrameSource
    {
        private readonly NdmCamera _camera;

        public NdmCameraFrameSource(NdmCamera camera)
        {
            _camera = camera;
            _camera.OnImagePreview += Camera_OnImagePreview;
            _camera.OnResultAvailable += Camera_OnResultAvailable;
            _camera.NotifyMessage += Camera_NotifyMessage;
        }

        public ICamera Camera => _camera;

        public string Description => _camera.Name;

        public bool HasConfiguration => _camera.CaptureSizes.Count > 0;

        public string Name => _camera.Name;

        public string HardwareId => _camera.HardwareId;

        public PeripheralType PeripheralType => _camera.PeripheralType;

        public event Action<IFrameSource, Frame, double> NewFrame;

        public event Action<object, BiometricResultEventArgs> OnResultAvailable;

        public event Action<string, int> NotifyMessage;

        public bool StartFrameCapture()
        {
            return _camera.StartCapture();
        }

        public void StopFrameCapture()
        {
            _camera.StopCapture();
        }

        public void ForceExtraction()
        {
            ((ICamera)_camera).ForceExtraction();
        }

        private void Camera_OnImagePreview(object sender, CameraEventArgs e)
        {
            NewFrame?.Invoke(this, new Frame(e.Image), e.CameraFps);
        }

        private void Camera_OnResultAvailable(object sender, BiometricResultEventArgs e)
        {
            OnResultAvailable?.Invoke(sender, e);
        }

        private void Camera_NotifyMessage(string sender, int code)
        {
            NotifyMessage?.Invoke(sender, code);
        }
    }
}
