using System.Net;
using System.Net.Sockets;

namespace Program.Tests
{
    internal static class TestPorts
    {
        /// <summary>A loopback port that nothing listens on, for the given protocol.</summary>
        public static int Free(ProtocolType protocol = ProtocolType.Tcp)
        {
            using (var socket = new Socket(AddressFamily.InterNetwork, protocol == ProtocolType.Udp ? SocketType.Dgram : SocketType.Stream, protocol))
            {
                socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                return ((IPEndPoint)socket.LocalEndPoint).Port;
            }
        }
    }
}
