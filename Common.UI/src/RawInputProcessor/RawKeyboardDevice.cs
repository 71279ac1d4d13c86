using System;
using System.Windows.Input;
using Microsoft.Win32;

namespace RawInputProcessor
{
    public class RawKeyboardDevice
    {
        public RawKeyboardDevice(string name, RawDeviceType type, IntPtr handle, string description)
        {
            Name = name;
            Type = type;
            Handle = handle;
            Description = description;
        }

        public string Name { get; }

        public RawDeviceType Type { get; }

        public IntPtr Handle { get; }

        public string Description { get; }

        /// <summary>The device's description from the registry entry that its interface name ("\\?\HID#VID_..#..#{guid}") points at.</summary>
        internal static string GetDescription(string name)
        {
            try
            {
                var parts = name.Substring(4).Split('#');
                if (parts.Length < 3) return name;
                using (var key = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Enum\" + parts[0] + "\\" + parts[1] + "\\" + parts[2]))
                {
                    var description = key?.GetValue("DeviceDesc") as string;
                    if (string.IsNullOrEmpty(description)) return name;
                    var index = description.IndexOf(';');
                    return index >= 0 ? description.Substring(index + 1) : description;
                }
            }
            catch (Exception)
            {
                return name;
            }
        }
    }

    public class RawInputEventArgs : EventArgs
    {
        public RawInputEventArgs(RawKeyboardDevice device, KeyPressState keyPressState, uint message, Key key, int virtualKey)
        {
            Device = device;
            KeyPressState = keyPressState;
            Message = message;
            Key = key;
            VirtualKey = virtualKey;
        }

        public RawKeyboardDevice Device { get; }

        public KeyPressState KeyPressState { get; }

        public uint Message { get; }

        public Key Key { get; }

        public int VirtualKey { get; }

        public bool Handled { get; set; }
    }
}
