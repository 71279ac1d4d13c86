/*
 * One connected terminal: reads the socket, cuts the stream into packets by the 12-byte header's
 * length field and hands each to its peer; sends raw segments back.
 */
namespace AlraTo.Client.Networks
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;

    internal class UserToken
    {
        private readonly Socket _socket;
        private readonly int _bufferSize;
        private readonly object _sendLock = new object();
        private IPeer _peer;
        private int _closed;

        internal event Action<UserToken> Closed;

        public string RemoteAddress { get; private set; }

        public UserToken(Socket socket, int bufferSize)
        {
            _socket = socket;
            _bufferSize = bufferSize > 0 ? bufferSize : 1024;
            RemoteAddress = ((IPEndPoint)socket.RemoteEndPoint).Address.ToString();
        }

        public void set_peer(IPeer peer)
        {
            _peer = peer;
        }

        public void Send(ArraySegment<byte> data)
        {
            lock (_sendLock)
            {
                _socket.Send(data.Array, data.Offset, data.Count, SocketFlags.None);
            }
        }

        public void ban()
        {
            Close();
        }

        internal void StartReceive()
        {
            Thread receiveThread = new Thread(ReceiveLoop);
            receiveThread.IsBackground = true;
            receiveThread.Start();
        }

        private void ReceiveLoop()
        {
            MemoryStream pending = new MemoryStream();
            byte[] buffer = new byte[_bufferSize];
            try
            {
                while (true)
                {
                    int read = _socket.Receive(buffer);
                    if (read <= 0)
                        break;

                    pending.Write(buffer, 0, read);
                    byte[] data = pending.ToArray();
                    int offset = 0;
                    while (data.Length - offset >= SocketDefines.HEADER_SIZE)
                    {
                        int dataLength = BitConverter.ToInt32(data, offset + 6);
                        if (dataLength < 0)
                            throw new InvalidDataException("Negative packet data length.");
                        int packetLength = SocketDefines.HEADER_SIZE + dataLength;
                        if (data.Length - offset < packetLength)
                            break;

                        byte[] packet = new byte[packetLength];
                        Buffer.BlockCopy(data, offset, packet, 0, packetLength);
                        offset += packetLength;

                        if (_peer != null)
                            _peer.on_message(new DataPacket(packet, this));
                    }

                    pending = new MemoryStream();
                    pending.Write(data, offset, data.Length - offset);
                }
            }
            catch (Exception)
            {
                // A reset or closed socket ends the session like an orderly close.
            }
            Close();
        }

        private void Close()
        {
            if (Interlocked.Exchange(ref _closed, 1) != 0)
                return;

            try { _socket.Shutdown(SocketShutdown.Both); } catch (Exception) { }
            _socket.Close();

            if (_peer != null)
                _peer.on_removed();
            Closed?.Invoke(this);
        }
    }
}
