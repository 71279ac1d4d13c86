/*
 * Wraps a byte array laid out as a 12-byte header followed by the body. Protocol sits at offset 0,
 * encrypt at 1, the command in bytes 2 to 5, and the body length as an Int32 in bytes 6 to 9. The
 * Create methods and setters build outgoing packets, writing each value both to a property and
 * into the array. The getters always read straight from the array. The private position field
 * decides where SetData copies: after the header when it equals HEADER_SIZE, otherwise from offset
 * 0.
 */
namespace AlraTo.Client.Networks
{
    using System;
    using System.IO;
    using System.Text;

    // [Packet]
    // 1 byte    : Protocol      (reserved)
    // 1 byte    : Encrypt       (reserved)
    // 4 bytes   : Command       (세션키 혹은 명령어)
    // 4 bytes   : Data Length   (데이터 총 길이)
    // 2 bytes   : Reserved
    // ~ Data
    internal class DataPacket
    {
        public UserToken owner { get; private set; }

        public byte Protocol { get; private set; }

        public byte Encrypt { get; private set; }

        public byte[] Command { get; private set; }

        public int DataLength { get; private set; }

        public static DataPacket Create(byte protocol_id)
        {
            // The length field stays zero until SetData writes it. SetData also grows this
            // header-only array to fit the body.
            DataPacket packet = new DataPacket(SocketDefines.HEADER_SIZE);
            packet.SetProtocol(protocol_id);
            return packet;
        }

        public static DataPacket Create(byte protocol_id, int data_len = 1024)
        {
            // Default sizing gives a 12 + 1024 = 1036-byte array. A later SetData rewrites the
            // length field but never shrinks the array.
            DataPacket packet = new DataPacket(SocketDefines.HEADER_SIZE + data_len);
            packet.SetProtocol(protocol_id);
            packet.SetDataLength(data_len);
            return packet;
        }

        public static DataPacket Create(byte protocol_id, byte encrypt, string command, int data_len = 1024)
        {
            DataPacket packet = new DataPacket(SocketDefines.HEADER_SIZE + data_len);
            packet.SetProtocol(protocol_id);
            packet.SetEncrypt(encrypt);
            // The command must encode to at most four UTF-8 bytes to stay within its field.
            packet.SetCommand(command);
            packet.SetDataLength(data_len);
            return packet;
        }

        public static void destroy(DataPacket packet)
        {
        }
        
        public DataPacket(ArraySegment<byte> buffer, UserToken owner)
        {
            // Getters index from the start of the array, so the segment is expected to begin at
            // offset 0.
            this._buffer = buffer.Array;
            this.position = SocketDefines.HEADER_SIZE;
            this.size = buffer.Count;
            this.Protocol = GetProtocol();
            this.position = SocketDefines.HEADER_SIZE;

            this.owner = owner;
        }

        public DataPacket(byte[] buffer, UserToken owner)
        {
            this._buffer = buffer;
            // Setting position to HEADER_SIZE makes SetData write into the body area.
            this.position = SocketDefines.HEADER_SIZE;

            this.owner = owner;
        }

        public DataPacket(int size = 1024)
        {
            // Position starts at 0 here. Until a setter runs, SetData copies from offset 0 over
            // the header.
            this._buffer = new byte[size];
        }

        private byte[] _buffer;
        private int position;
        private int size;

        public byte[] GetBuffer()
        {
            return this._buffer;
        }

        public int GetLength()
        {
            // This is the array size, not header plus declared body length.
            return this._buffer.Length;
        }

        public byte GetProtocol()
        {
            return this._buffer[0];
        }

        public byte GetEncrypt()
        {
            return this._buffer[1];
        }

        public string GetCommand()
        {
            return Encoding.UTF8.GetString(this._buffer, 2, 4);
        }

        public int GetDataLen()
        {
            // BitConverter reads the value in the machine's byte order.
            return BitConverter.ToInt32(this._buffer, 6);
        }

        public byte[] GetData()
        {
            int data_len = this.GetDataLen();
            // With a 14-byte array, a length of 2 passes, while 3 or any negative value throws.
            if (data_len < 0 || data_len > this._buffer.Length - SocketDefines.HEADER_SIZE)
                throw new InvalidDataException("The packet data length does not match the packet size.");

            byte[] data = new byte[data_len];
            Buffer.BlockCopy(this._buffer, SocketDefines.HEADER_SIZE, data, 0, data.Length);

            return data;
        }

        public void SetProtocol(byte protocol_id)
        {
            this.Protocol = protocol_id;
            this._buffer[0] = protocol_id;

            // Every setter resets position to HEADER_SIZE, so calling any one of them puts SetData
            // into header mode.
            this.position = SocketDefines.HEADER_SIZE;
        }

        public void SetEncrypt(byte encrypt)
        {
            this.Encrypt = encrypt;
            this._buffer[1] = encrypt;

            this.position = SocketDefines.HEADER_SIZE;
        }

        public void SetCommand(string command)
        {
            SetCommand(Encoding.UTF8.GetBytes(command));
        }

        public void SetCommand(byte[] command)
        {
            this.Command = command;
            command.CopyTo(this._buffer, 2);

            this.position = SocketDefines.HEADER_SIZE;
        }

        public void SetDataLength(int length)
        {
            this.DataLength = length;
            var data_len = BitConverter.GetBytes(length);
            data_len.CopyTo(this._buffer, 6);

            this.position = SocketDefines.HEADER_SIZE;
        }

        public void SetData(string data)
        {
            var data_buffer = Encoding.UTF8.GetBytes(data);
            SetData(data_buffer);
        }

        public void SetData(byte[] data)
        {
            // Example for "Ok": bytes 6 to 9 become 2, a 12-byte array is resized to 14, and the
            // body is copied at 12.
            if (this.position == SocketDefines.HEADER_SIZE)
            {
                var data_len = BitConverter.GetBytes(data.Length);
                data_len.CopyTo(this._buffer, 6);

                if (this._buffer.Length < (SocketDefines.HEADER_SIZE + data.Length))
                    Array.Resize(ref _buffer, SocketDefines.HEADER_SIZE + data.Length);

                data.CopyTo(this._buffer, SocketDefines.HEADER_SIZE);
            }
            else
            {
                // This path neither writes a length nor resizes. Data longer than the array makes
                // CopyTo throw.
                data.CopyTo(this._buffer, 0);
            }
        }
    }
}
