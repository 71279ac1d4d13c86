/*
 * Lists and rescans scanners and exposes a standard collection-changed event.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace NCheck.Core.Service.Iris
{
    public interface IIrisService
    {
        void RefreshSources();

        IEnumerable<IIrisScanner> GetSources();

        event NotifyCollectionChangedEventHandler CollectionChanged;
    }
}
