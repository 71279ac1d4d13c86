// Stand-in for MQTTnet 4.x's broker (MQTTnet.Server: MqttServer, its options and event arguments), which is not
// served for net48: a server started on a port takes the in-process clients that connect to that port and
// delivers each published message to the clients subscribed to a matching topic filter.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MQTTnet.Client;

namespace MQTTnet.Server
{
    public class MqttServerOptions
    {
        public int DefaultEndpointPort { get; set; } = 1883;

        public bool DefaultEndpointEnabled { get; set; }
    }

    public class MqttServerOptionsBuilder
    {
        private readonly MqttServerOptions _options = new MqttServerOptions();

        public MqttServerOptionsBuilder WithDefaultEndpoint()
        {
            _options.DefaultEndpointEnabled = true;
            return this;
        }

        public MqttServerOptionsBuilder WithDefaultEndpointPort(int port)
        {
            _options.DefaultEndpointPort = port;
            return this;
        }

        public MqttServerOptions Build() => _options;
    }

    public class ClientConnectedEventArgs : EventArgs
    {
        public ClientConnectedEventArgs(string clientId) { ClientId = clientId; }

        public string ClientId { get; }
    }

    public class ClientDisconnectedEventArgs : EventArgs
    {
        public ClientDisconnectedEventArgs(string clientId) { ClientId = clientId; }

        public string ClientId { get; }
    }

    public class ClientSubscribedTopicEventArgs : EventArgs
    {
        public ClientSubscribedTopicEventArgs(string clientId, string topicFilter)
        {
            ClientId = clientId;
            TopicFilter = topicFilter;
        }

        public string ClientId { get; }

        public string TopicFilter { get; }
    }

    public class InterceptingPublishEventArgs : EventArgs
    {
        public InterceptingPublishEventArgs(MqttApplicationMessage applicationMessage, string clientId)
        {
            ApplicationMessage = applicationMessage;
            ClientId = clientId;
        }

        public MqttApplicationMessage ApplicationMessage { get; set; }

        public string ClientId { get; }

        public bool ProcessPublish { get; set; } = true;
    }

    public class InjectedMqttApplicationMessage
    {
        public InjectedMqttApplicationMessage(MqttApplicationMessage applicationMessage)
        {
            ApplicationMessage = applicationMessage ?? throw new ArgumentNullException(nameof(applicationMessage));
        }

        public MqttApplicationMessage ApplicationMessage { get; }

        public string SenderClientId { get; set; } = string.Empty;
    }

    public class MqttServer : IDisposable
    {
        private static readonly Dictionary<int, MqttServer> Listening = new Dictionary<int, MqttServer>();
        private readonly List<MqttClient> _clients = new List<MqttClient>();

        public MqttServer(MqttServerOptions options) { Options = options; }

        public MqttServerOptions Options { get; }

        public bool IsStarted { get; private set; }

        public event Func<ClientConnectedEventArgs, Task> ClientConnectedAsync;

        public event Func<ClientDisconnectedEventArgs, Task> ClientDisconnectedAsync;

        public event Func<ClientSubscribedTopicEventArgs, Task> ClientSubscribedTopicAsync;

        public event Func<InterceptingPublishEventArgs, Task> InterceptingPublishAsync;

        public Task StartAsync()
        {
            lock (Listening)
            {
                if (IsStarted) throw new InvalidOperationException("The MQTT server is already started.");
                if (Listening.ContainsKey(Options.DefaultEndpointPort))
                    throw new System.Net.Sockets.SocketException(10048); // address already in use
                Listening[Options.DefaultEndpointPort] = this;
                IsStarted = true;
            }
            return Task.CompletedTask;
        }

        public async Task StopAsync()
        {
            MqttClient[] clients;
            lock (Listening)
            {
                if (!IsStarted) return;
                Listening.Remove(Options.DefaultEndpointPort);
                IsStarted = false;
                lock (_clients)
                {
                    clients = _clients.ToArray();
                    _clients.Clear();
                }
            }
            foreach (var client in clients)
                await client.OnServerDropped();
        }

        public Task InjectApplicationMessage(InjectedMqttApplicationMessage injectedApplicationMessage)
            => Deliver(injectedApplicationMessage.ApplicationMessage, injectedApplicationMessage.SenderClientId, false);

        public void Dispose() => StopAsync().Wait();

        internal static MqttServer Find(int port)
        {
            lock (Listening) return Listening.TryGetValue(port, out var server) ? server : null;
        }

        internal async Task Connect(MqttClient client)
        {
            lock (_clients) _clients.Add(client);
            if (ClientConnectedAsync != null) await ClientConnectedAsync(new ClientConnectedEventArgs(client.ClientId));
        }

        internal async Task Disconnect(MqttClient client)
        {
            bool removed;
            lock (_clients) removed = _clients.Remove(client);
            if (removed && ClientDisconnectedAsync != null) await ClientDisconnectedAsync(new ClientDisconnectedEventArgs(client.ClientId));
        }

        internal async Task Subscribed(MqttClient client, string topicFilter)
        {
            if (ClientSubscribedTopicAsync != null) await ClientSubscribedTopicAsync(new ClientSubscribedTopicEventArgs(client.ClientId, topicFilter));
        }

        internal async Task Deliver(MqttApplicationMessage message, string senderClientId, bool intercept)
        {
            if (intercept && InterceptingPublishAsync != null)
            {
                var args = new InterceptingPublishEventArgs(message, senderClientId);
                await InterceptingPublishAsync(args);
                if (!args.ProcessPublish) return;
            }
            MqttClient[] clients;
            lock (_clients) clients = _clients.ToArray();
            foreach (var client in clients.Where(c => c.IsSubscribedTo(message.Topic)))
                await client.Receive(message);
        }

        /// <summary>MQTT topic filter match: '+' stands for one level, a final '#' for any remaining levels.</summary>
        internal static bool Matches(string filter, string topic)
        {
            var filterLevels = filter.Split('/');
            var topicLevels = topic.Split('/');
            for (int i = 0; i < filterLevels.Length; i++)
            {
                if (filterLevels[i] == "#") return true;
                if (i >= topicLevels.Length) return false;
                if (filterLevels[i] != "+" && filterLevels[i] != topicLevels[i]) return false;
            }
            return filterLevels.Length == topicLevels.Length;
        }
    }
}
