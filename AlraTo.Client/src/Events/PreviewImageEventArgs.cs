/*
 * Carries a Preview capture alongside the inherited client information.
 */
using AlraTo.Client.Entities;

namespace AlraTo.Client.Events
{
    public class PreviewImageEventArgs : ClientInfo
    {
        public Preview FaceIrisCapture{ get; set; }
    }
}
