/*
 * Plain settings record pairing a URL with a peripheral's type, name and code.
 */
namespace Common.UI.Domain
{
    using NCheck.Core.Model;

    public class ExternalScannerConfig
    {
        public string url { get; set; }
        public PeripheralType peripheralType { get; set; }
        public string peripheralName { get; set; }
        public string peripheralCode { get; set; }

    }
}
