/*
 * Read-only identity of a capture device: name, hardware id and peripheral type.
 */
using NCheck.Core.Model;

namespace NCheck.Core.Service
{
    public interface ICaptureDevice
    {
        string Name { get; }
        string HardwareId { get; }
        PeripheralType PeripheralType { get; }
    }
}
