/*
 * Numeric constants for Win32 raw input and device notification calls: data commands, device type
 * codes, notification flags and device info request codes. They are passed as raw numbers, so each
 * value must stay exact.
 */
namespace RawInputProcessor.Win32
{
    internal enum DataCommand : uint
    {
        RID_HEADER = 0x10000005,
        RID_INPUT = 0x10000003
    }

    internal static class DeviceType
    {
        public const int RimTypemouse = 0x00000000;

        public const int RimTypekeyboard = 0x00000001;

        public const int RimTypeHid = 0x00000002;
    }

    internal enum DeviceNotification
    {
        DEVICE_NOTIFY_WINDOW_HANDLE = 0,
        DEVICE_NOTIFY_SERVICE_HANDLE = 1,
        DEVICE_NOTIFY_ALL_INTERFACE_CLASSES = 4,
    }

    internal enum RawInputDeviceInfo : uint
    {
        RIDI_DEVICENAME = 0x20000007,
        RIDI_DEVICEINFO = 0x2000000b,
        PREPARSEDDATA = 0x20000005,
    }
}
