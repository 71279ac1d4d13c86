/*
 * Camera contract that extends ICaptureDevice and IDisposable. Callers set frame rate, capture
 * size, bit depth, flip and rotation, and pick from the listed capture sizes. They start and stop
 * capture, switch extraction on or off or force it, and receive previews, biometric results and
 * messages through events.
 */
using NCheck.Core.Model;
using System;
using System.Collections.Generic;

namespace NCheck.Core.Service.Camera
{
    public interface ICamera : ICaptureDevice, IDisposable
    {
        int Fps { get; set; }
        bool isCaptureForEnroll { get; set; }
        int CaptureWidth { get; set; }
        int CaptureHeight { get; set; }
        int CaptureBitsPerPixel { get; set; }
        bool HasFrameLimit { get; }
        bool FlipHorizontal { get; set; }
        int Rotate { get; set; }

        IList<CaptureSize> CaptureSizes { get; }

        bool StartCapture();
        void StopCapture();
        void SetExtraction(bool enable);

        event EventHandler<CameraEventArgs> OnImagePreview;
        event EventHandler<BiometricResultEventArgs> OnResultAvailable;
        event Action<String, int> NotifyMessage;
        void ForceExtraction();
    }
}
