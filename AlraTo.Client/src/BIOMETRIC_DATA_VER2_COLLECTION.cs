/*
 * Fixed batches of five biometric records per layout, embedded inline ahead of a count, a one-byte
 * flag and a status code.
 */
using System.Runtime.InteropServices;

namespace AlraTo.Client
{
    internal struct BIOMETRIC_DATA_VER2_COLLECTION
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public BIOMETRIC_DATA_VER2[] bio_datas;

        public int Count;
        /// <summary>
        /// U1 marshals the bool as a single byte instead of the default four-byte Win32 BOOL.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool HasMore;
        public int StatusCode;       
    }

    internal struct BIOMETRIC_DATA_VER1_COLLECTION
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public BIOMETRIC_DATA_VER1[] bio_datas;

        public int Count;
        [MarshalAs(UnmanagedType.U1)]
        public bool HasMore;
        public int StatusCode;
    }
}
