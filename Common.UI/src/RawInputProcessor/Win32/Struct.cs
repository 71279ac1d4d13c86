/*
 * Managed layouts for Win32 raw input interop: a device interface broadcast record, an input
 * record made of a header and data, and a device list entry.
 */
using System;
using System.Runtime.InteropServices;

namespace RawInputProcessor.Win32
{
    internal struct BroadcastDeviceInterface
    {
        public int dbcc_size;
        public BroadcastDeviceType BroadcastDeviceType;

        private readonly int dbcc_reserved;
        public Guid dbcc_classguid;
        public char dbcc_name;
    }

    internal struct InputData
    {
        public RawInputHeader header;
        public RawData data;
    }

    /// <summary>
    /// All three fields start at offset 0, so they overlay one another like a C union, and only one
    /// view is meaningful for each input.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    internal struct RawData
    {
        [FieldOffset(0)]
        internal Rawmouse mouse;

        [FieldOffset(0)]
        internal Rawkeyboard keyboard;

        [FieldOffset(0)]
        internal Rawhid hid;
    }

    internal struct RawInputDeviceList
    {
        public nint hDevice;
        public uint dwType;
    }
}
