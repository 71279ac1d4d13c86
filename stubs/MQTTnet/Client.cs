// Stand-in for MQTTnet 4.x's client (MQTTnet.Client: IMqttClient, its options and event arguments), which is
// not served for net48: the client connects to the in-process server started on the port it is given.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MQTTnet.Server;

namespace MQTTnet.Client
{
    public class MqttClientOptions
    {
        public string ClientId { get; set; } = Guid.NewGuid().ToString("N");

        public string Server { get; set; }

        public int? Port { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(100);
    }

    public class MqttClientOptionsBuilder
    {
        private readonly MqttClientOptions _options = new MqttClientOptions();

        public MqttClientOptionsBuilder WithTcpServer(string server, int? port = null)
        {
            _options.Server = server;
            _options.Port = port;
            return this;
        }

        public MqttClientOptionsBuilder WithCredentials(string username, string password)
        {
            _options.UserName = username;
            _options.Password = password;
            return this;
        }

        public MqttClientOptionsBuilder WithClientId(string clientId)
        {
            _options.ClientId = clientId;
            return this;
        }

        public MqttClientOptionsBuilder WithTimeout(TimeSpan timeout)
        {
            _options.Timeout = timeout;
            return this;
        }

        public MqttClientOptions Build()
        {
            if (string.IsNullOrEmpty(_options.Server)) throw new InvalidOperationException("No server is set.");
            return _options;
        }
    }

    public class MqttClientConnectResult
    {
        public bool IsSessionPresent { get; set; }
    }

    public class MqttClientDisconnectedEventArgs : EventArgs
    {
        public MqttClientDisconnectedEventArgs(bool clientWasConnected, Exception exception)
        {
            ClientWasConnected = clientWasConnected;
            Exception = exception;
        }

        public bool ClientWasConnected { get; }

        public Exception Exception { get; }
    }

    public class MqttApplicationMessageReceivedEventArgs : EventArgs
    {
        public MqttApplicationMessageReceivedEventArgs(string clientId, MqttApplicationMessage applicationMessage)
        {
            ClientId = clientId;
            ApplicationMessage = applicationMessage;
        }

        public string ClientId { get; }

        public MqttApplicationMessage ApplicationMessage { get; }
    }

    public interface IMqttClient : IDisposable
    {
        bool IsConnected { get; }

        MqttClientOptions Options { get; }

        event Func<MqttApplicationMessageReceivedEventArgs, Task> ApplicationMessageReceivedAsync;

        event Func<MqttClientDisconnectedEventArgs, Task> DisconnectedAsync;

        Task<MqttClientConnectResult> ConnectAsync(MqttClientOptions options, CancellationToken cancellationToken = default(CancellationToken));

        Task DisconnectAsync();

        Task PublishAsync(MqttApplicationMessage applicationMessage, CancellationToken cancellationToken = default(CancellationToken));

        Task SubscribeAsync(string topic);

        Task UnsubscribeAsync(string topic);
    }

    internal class MqttClient : IMqttClient
    {
        private readonly List<string> _filters = new List<string>();
        private MqttServer _server;

        public bool IsConnected => _server != null;

        public MqttClientOptions Options { get; private set; }

        internal string ClientId => Options?.ClientId;

        public event Func<MqttApplicationMessageReceivedEventArgs, Task> ApplicationMessageReceivedAsync;

        public event Func<MqttClientDisconnectedEventArgs, Task> DisconnectedAsync;

        public async Task<MqttClientConnectResult> ConnectAsync(MqttClientOptions options, CancellationToken cancellationToken = default(CancellationToken))
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (IsConnected) throw new InvalidOperationException("The client is already connected.");
            Options = options;
            var server = IsLocal(options.Server) ? MqttServer.Find(options.Port ?? 1883) : null;
            if (server == null)
                throw new System.Net.Sockets.SocketException(10061); // connection refused
            await server.Connect(this);
            _server = server;
            return new MqttClientConnectResult();
        }

        public async Task DisconnectAsync()
        {
            var server = _server;
            if (server == null) return;
            _server = null;
            await server.Disconnect(this);
            if (DisconnectedAsync != null) await DisconnectedAsync(new MqttClientDisconnectedEventArgs(true, null));
        }

        public Task PublishAsync(MqttApplicationMessage applicationMessage, CancellationToken cancellationToken = default(CancellationToken))
        {
            var server = _server ?? throw new InvalidOperationException("The client is not connected.");
            return server.Deliver(applicationMessage, ClientId, true);
        }

        public Task SubscribeAsync(string topic)
        {
            var server = _server ?? throw new InvalidOperationException("The client is not connected.");
            lock (_filters) _filters.Add(topic);
            return server.Subscribed(this, topic);
        }

        public Task UnsubscribeAsync(string topic)
        {
            lock (_filters) _filters.Remove(topic);
            return Task.CompletedTask;
        }

        public void Dispose() => DisconnectAsync().Wait();

        internal bool IsSubscribedTo(string topic)
        {
            lock (_filters) return _filters.Exists(f => MqttServer.Matches(f, topic));
        }

        internal async Task Receive(MqttApplicationMessage message)
        {
            if (ApplicationMessageReceivedAsync != null) await ApplicationMessageReceivedAsync(new MqttApplicationMessageReceivedEventArgs(ClientId, message));
        }

        internal async Task OnServerDropped()
        {
            if (_server == null) return;
            _server = null;
            if (DisconnectedAsync != null) await DisconnectedAsync(new MqttClientDisconnectedEventArgs(true, null));
        }

        private static bool IsLocal(string host)
        {
            if (string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase)) return true;
            if (!System.Net.IPAddress.TryParse(host, out var address)) return string.Equals(host, Environment.MachineName, StringComparison.OrdinalIgnoreCase);
            if (System.Net.IPAddress.IsLoopback(address)) return true;
            foreach (var local in System.Net.Dns.GetHostAddresses(System.Net.Dns.GetHostName()))
                if (local.Equals(address)) return true;
            return false;
        }
    }
}
