/*
 * Payload for a finished capture; CaptureData starts as an empty instance, and any failure travels
 * in Exception.
 */
using AlraTo.Client.Entities;
using System;

namespace AlraTo.Client.Events
{
    public class CaptureCompletedEventArgs : ClientInfo
    {
        public CaptureCompletedEventArgs()
        {
            CaptureData = new CaptureCompleted();
        }

        public CaptureCompleted CaptureData { get; set; }

        public Exception Exception { get; set; }
    }
}
