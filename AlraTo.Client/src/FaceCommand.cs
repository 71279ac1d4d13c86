/*
 * Defines byte-packed layouts for marshaling a file message and a firmware path to unmanaged
 * memory. Pack = 1 leaves no padding, so each field starts right after the previous one.
 */
using System.Runtime.InteropServices;

namespace AlraTo.Client
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct FILE_MSG
    {
        public byte cmd;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (17 + 15))]
        public byte[] mac;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] size;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] md5;
        /// <summary>
        /// The packed total is 1 + 32 + 4 + 32 + 955 = 1024 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 955)]
        public byte[] file_name;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    struct FILE_MSG_TYPE
    {
        public byte cmd;
        /// <summary>
        /// As an ANSI ByValTStr, mac occupies 32 bytes including the terminating null, so at most
        /// 31 characters survive. The struct still packs to 1024 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string mac;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] size;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] md5;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 955)]
        public byte[] file_name;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    struct FIRMWARE_UPLOAD_DATA
    {
        /// <summary>
        /// The 101 ANSI bytes hold a path of up to 100 characters plus the terminating null.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 101)]
        public string fwFilePath;
    }
}
