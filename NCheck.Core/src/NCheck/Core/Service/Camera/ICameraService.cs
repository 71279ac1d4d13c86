/*
 * Lists frame sources, rescans them on request and raises a collection-changed event.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace NCheck.Core.Service.Camera
{
    public interface ICameraService
    {
        void RefreshSources();

        IEnumerable<IFrameSource> GetSources();

        event NotifyCollectionChangedEventHandler CollectionChanged;
    }
}
