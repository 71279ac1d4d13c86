/*
 * Callback signature for handlers that receive pushed capture data arguments.
 */
using AlraTo.Client.Events;

namespace AlraTo.Client
{
    public delegate void PushCaptureDataEventHandler(PushCaptureDataEventArgs captureDataEventArgs);
}
