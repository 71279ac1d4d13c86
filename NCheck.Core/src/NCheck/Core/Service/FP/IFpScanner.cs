/*
 * Disposable capture device that starts and stops capture, flags enroll mode, and reports captured
 * results and messages by event.
 */
using NCheck.Core.Model;
using System;

namespace NCheck.Core.Service.FP
{
    public interface IFpScanner : ICaptureDevice, IDisposable
    {
        bool isCaptureForEnroll { get; set; }

        bool StartCapture();
        void StopCapture();

        event EventHandler<BiometricResultEventArgs> OnImageCaptured;
        event Action<String, int> NotifyMessage;
    }
}
