/*
 * Listens for terminal connections on a TCP port. Each accepted socket becomes a UserToken that is
 * handed to session_created_callback and then reads packets until the socket closes.
 */
namespace AlraTo.Client.Networks
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;

    internal class NetworkService
    {
        internal delegate void SessionHandler(UserToken token);
        internal SessionHandler session_created_callback;

        private readonly bool _useLogicThread;
        private int _maxConnections = 10000;
        private int _bufferSize = 1024;
        private Socket _listenSocket;
        private readonly List<UserToken> _tokens = new List<UserToken>();

        public NetworkService(bool useLogicThread)
        {
            _useLogicThread = useLogicThread;
        }

        public void Initialize(int maxConnections, int bufferSize)
        {
            _maxConnections = maxConnections;
            _bufferSize = bufferSize;
        }

        public void Listen(string host, int port, int backlog)
        {
            IPAddress address = host == "0.0.0.0" ? IPAddress.Any : IPAddress.Parse(host);
            _listenSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            _listenSocket.Bind(new IPEndPoint(address, port));
            _listenSocket.Listen(backlog);

            Thread acceptThread = new Thread(AcceptLoop);
            acceptThread.IsBackground = true;
            acceptThread.Start(_listenSocket);
        }

        public void Stop()
        {
            if (_listenSocket != null)
            {
                _listenSocket.Close();
                _listenSocket = null;
            }

            lock (_tokens)
            {
                foreach (UserToken token in _tokens.ToArray())
                    token.ban();
            }
        }

        private void AcceptLoop(object state)
        {
            Socket listenSocket = (Socket)state;
            while (true)
            {
                Socket socket;
                try
                {
                    socket = listenSocket.Accept();
                }
                catch (Exception)
                {
                    // The listener was closed by Stop.
                    return;
                }

                lock (_tokens)
                {
                    if (_tokens.Count >= _maxConnections)
                    {
                        socket.Close();
                        continue;
                    }
                }

                UserToken token = new UserToken(socket, _bufferSize);
                token.Closed += OnTokenClosed;
                lock (_tokens) _tokens.Add(token);

                session_created_callback?.Invoke(token);
                token.StartReceive();
            }
        }

        private void OnTokenClosed(UserToken token)
        {
            lock (_tokens) _tokens.Remove(token);
        }
    }
}
