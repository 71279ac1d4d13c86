/*
 * Contract for peripherals that report a capture result and a status message, and the ways a
 * scanner can connect.
 */
namespace Common.UI.ViewModels
{
    public interface PeripheralBase
    {
        string EventStatusMessage { get; set; }

        void SetResult(bool value, bool continueCapture = true);
    }

    public enum ScannerMode
    {
        Usb,
        Serial
    }
}
