/*
 * Rescans and lists keyboard scanner sources, with no change event.
 */
using System.Collections.Generic;

namespace NCheck.Core.Service.Keyboard
{
    public interface IKeyboardScannerService
    {
        void RefreshSources();

        IEnumerable<IKeyboardScanner> GetSources();
    }
}
