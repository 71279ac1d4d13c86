/*
 * Callback signature for handlers that receive preview image event arguments.
 */
using AlraTo.Client.Events;

namespace AlraTo.Client
{
    public delegate void PreviewImageEventHandler(PreviewImageEventArgs previewImageEventArgs);
}
