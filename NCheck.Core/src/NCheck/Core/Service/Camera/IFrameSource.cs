/*
 * Capture device that exposes its camera and description and starts and stops frame capture. It
 * raises events for new frames, with the source and a double, and for results and messages.
 */
using NCheck.Core.Model;
using System;

namespace NCheck.Core.Service.Camera
{
    public interface IFrameSource : ICaptureDevice
    {
        ICamera Camera { get; }

        String Description { get; }

        bool HasConfiguration { get; }

        event Action<IFrameSource,Frame, double> NewFrame;

        event Action<object, BiometricResultEventArgs> OnResultAvailable;
        event Action<String, int> NotifyMessage;

        Boolean StartFrameCapture();

        void StopFrameCapture();

        void ForceExtraction();
    }
}
