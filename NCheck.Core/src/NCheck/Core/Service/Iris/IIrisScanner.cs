/*
 * Capture device that starts and stops capture and flags enroll mode. It streams preview bytes,
 * reports captured results and messages by event, and lists supported positions with a settable
 * current one.
 */
using System;
using System.Collections.Generic;
using NCheck.Core.Model;

namespace NCheck.Core.Service.Iris
{
    public interface IIrisScanner : ICaptureDevice
    {
        bool isCaptureForEnroll { get; set; }
        bool StartCapture();
        void StopCapture();
        event EventHandler<BiometricResultEventArgs> OnImageCaptured;
        event EventHandler<Byte[]> OnCapturePreview;
        event Action<String, int> NotifyMessage;
        List<String> SupportedPositions { get; }
        String CurrentPosition { get; set; }
    }
}
