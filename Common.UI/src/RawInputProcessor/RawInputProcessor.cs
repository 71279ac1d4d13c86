/*
 * Enums for raw input: whether capture runs only in the foreground or also in the background, the
 * kinds of device, and the key press direction.
 */
using System.Security.Cryptography;
using System.Windows;
using Common.UI.EventAggregators;
using Common.UI.ViewModels;
using RawInputProcessor.Win32;

namespace RawInputProcessor
{
    public enum RawInputCaptureMode
    {
        Foreground,
        ForegroundAndBackground
    }

    public enum RawDeviceType
    {
        Mouse,
        Keyboard,
        Hid,
        Serial
    }

    public enum KeyPressState
    {
        Up,
        Down
    }
}
