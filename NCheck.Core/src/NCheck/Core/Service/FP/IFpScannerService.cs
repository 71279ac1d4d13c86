/*
 * Lists and rescans scanners. The return type is fully qualified because this namespace is Fp
 * while the scanner type lives in FP.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace NCheck.Core.Service.Fp
{
    public interface IFpScannerService
    {
        void RefreshSources();

        IEnumerable<NCheck.Core.Service.FP.IFpScanner> GetSources();

        event NotifyCollectionChangedEventHandler CollectionChanged;
    }
}
