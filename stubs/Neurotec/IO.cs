// Stand-in for the biometric SDK's IO namespace: a byte buffer and the file helper that writes one.
using System;
using System.IO;

namespace Neurotec.IO
{
    public sealed class NBuffer : IDisposable
    {
        private readonly byte[] _data;

        internal NBuffer(byte[] data)
        {
            _data = data;
        }

        public byte[] ToArray()
        {
            return (byte[])_data.Clone();
        }

        public void Dispose()
        {
        }
    }

    public static class NFile
    {
        public static void WriteAllBytes(string path, NBuffer buffer)
        {
            File.WriteAllBytes(path, buffer.ToArray());
        }
    }
}
