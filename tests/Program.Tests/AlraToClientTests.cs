using System;
using System.Net;
using System.Net.Sockets;
using AlraTo.Client;
using TerminalStandIn;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// 002's terminal client against the stand-in terminal on 127.0.0.1.
    /// </summary>
    public class AlraToClientTests : IDisposable
    {
        private readonly TerminalServer _terminal;
        private readonly string _address;

        public AlraToClientTests()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            _terminal = new TerminalServer(port);
            _terminal.Start();
            _address = "127.0.0.1:" + port;
        }

        public void Dispose()
        {
            _terminal.Dispose();
        }

        private UMXClient Session()
        {
            UMXClient client = new UMXClient();
            client.SetLockingConnection(_address, false, _terminal.ClaimLock());
            return client;
        }

        [Fact]
        public void ReadsVersionsAndFreesTheLockOnDisconnect()
        {
            UMXClient client = Session();

            Assert.True(client.IsConnected());
            Assert.Equal("1.2.3.40", client.GetVersion());
            Assert.Equal(7, client.GetRecordVersion());

            client.Disconnect();

            Assert.Null(_terminal.LockUID);
            Assert.False(client.IsConnected());
        }

        [Fact]
        public void HeartBeatAndCaptureStartWithoutBody()
        {
            UMXClient client = Session();
            client.StartCapture(false, false, true, false, true, false);
            Assert.True(_terminal.Capturing);
            client.StopCapture();
            Assert.False(_terminal.Capturing);
        }

        [Fact]
        public void StaleLock()
        {
            UMXClient client = Session();
            _terminal.ClaimLock();
            Exception e = Record.Exception(() => client.GetConfigInt("a.b"));
            Assert.True(false, e.ToString());
        }
    }
}
