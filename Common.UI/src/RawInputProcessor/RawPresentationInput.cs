using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using RawInputProcessor.Win32;

namespace RawInputProcessor
{
    /// <summary>
    /// Reads keyboard raw input (WM_INPUT) for a WPF window and reports each key with the device it came from.
    /// </summary>
    public class RawPresentationInput : IDisposable
    {
        private readonly HwndSource _source;
        private readonly Dictionary<IntPtr, RawKeyboardDevice> _devices = new Dictionary<IntPtr, RawKeyboardDevice>();
        private bool _handledDown;

        public event EventHandler<RawInputEventArgs> KeyPressed;

        public RawPresentationInput(Visual visual, RawInputCaptureMode captureMode)
        {
            _source = (HwndSource)PresentationSource.FromVisual(visual);
            var device = new RawInputDevice
            {
                UsagePage = 0x01,
                Usage = 0x06,
                Flags = captureMode == RawInputCaptureMode.ForegroundAndBackground ? Win32Methods.RIDEV_INPUTSINK : 0,
                Target = _source.Handle
            };
            if (!Win32Methods.RegisterRawInputDevices(new[] { device }, 1, (uint)Marshal.SizeOf(typeof(RawInputDevice))))
                throw new ApplicationException("Failed to register raw input device(s).");
            EnumerateDevices();
            _source.AddHook(Hook);
        }

        public Dictionary<IntPtr, RawKeyboardDevice> GetDeviceList()
        {
            EnumerateDevices();
            return new Dictionary<IntPtr, RawKeyboardDevice>(_devices);
        }

        private void EnumerateDevices()
        {
            uint count = 0;
            var size = (uint)Marshal.SizeOf(typeof(RawInputDeviceList));
            if (Win32Methods.GetRawInputDeviceList(null, ref count, size) != 0) return;
            var list = new RawInputDeviceList[count];
            Win32Methods.GetRawInputDeviceList(list, ref count, size);
            lock (_devices)
            {
                _devices.Clear();
                foreach (var item in list)
                {
                    if (item.dwType != DeviceType.RimTypekeyboard) continue;
                    var name = GetDeviceName(item.hDevice);
                    if (name == null) continue;
                    _devices[item.hDevice] = new RawKeyboardDevice(name, RawDeviceType.Keyboard, item.hDevice, RawKeyboardDevice.GetDescription(name));
                }
            }
        }

        private static string GetDeviceName(IntPtr device)
        {
            uint length = 0;
            Win32Methods.GetRawInputDeviceInfo(device, RawInputDeviceInfo.RIDI_DEVICENAME, IntPtr.Zero, ref length);
            if (length == 0) return null;
            var buffer = Marshal.AllocHGlobal((int)length * 2);
            try
            {
                Win32Methods.GetRawInputDeviceInfo(device, RawInputDeviceInfo.RIDI_DEVICENAME, buffer, ref length);
                return Marshal.PtrToStringUni(buffer);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        private IntPtr Hook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == Win32Methods.WM_INPUT)
            {
                _handledDown = ProcessInput(lParam);
            }
            else if ((msg == Win32Methods.WM_KEYDOWN || msg == Win32Methods.WM_SYSKEYDOWN) && _handledDown)
            {
                // the key was taken by a subscriber: keep it from the focused control
                handled = true;
                _handledDown = false;
            }
            return IntPtr.Zero;
        }

        private bool ProcessInput(IntPtr hRawInput)
        {
            uint size = (uint)Marshal.SizeOf(typeof(InputData));
            if (Win32Methods.GetRawInputData(hRawInput, DataCommand.RID_INPUT, out var input, ref size, (uint)Marshal.SizeOf(typeof(RawInputHeader))) == uint.MaxValue)
                return false;
            if (input.header.dwType != DeviceType.RimTypekeyboard) return false;
            RawKeyboardDevice device;
            lock (_devices)
            {
                if (!_devices.TryGetValue(input.header.hDevice, out device))
                {
                    EnumerateDevices();
                    if (!_devices.TryGetValue(input.header.hDevice, out device)) return false;
                }
            }
            var keyboard = input.data.keyboard;
            var state = (keyboard.Flags & 0x01) != 0 ? KeyPressState.Up : KeyPressState.Down;
            var args = new RawInputEventArgs(device, state, keyboard.Message, KeyInterop.KeyFromVirtualKey(keyboard.VKey), keyboard.VKey);
            KeyPressed?.Invoke(this, args);
            return args.Handled && state == KeyPressState.Down;
        }

        public void Dispose()
        {
            _source?.RemoveHook(Hook);
        }
    }
}
