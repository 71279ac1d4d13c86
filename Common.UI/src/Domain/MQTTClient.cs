/*
 * MQTT subscriber built on MQTTnet. It connects to the broker named in a URL, subscribes to the
 * URL path as its topic and raises MessageReceived for each incoming message. Connecting is
 * retried every 500 ms until it succeeds or Disconnect cancels, and a dropped connection runs the
 * same retry and resubscribe. m_client is null whenever there is no connection and is changed
 * under a lock on the instance; Publish does nothing while it is null. Disconnect cancels the
 * shared token permanently, so the instance never reconnects after it.
 */
using MQTTnet;
using MQTTnet.Client;
using NCheck.Core.LoggerUtil;
using System;
using System.Net.Sockets;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Common.UI.Domain
{
    public class MQTTClient
    {
        private static readonly ILogger Log = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IMqttClient m_client;

        private CancellationTokenSource cancellationSource = new CancellationTokenSource();

        public event EventHandler<MQTTServer.MsgRcvdArgs> MessageReceived;

        private string _topic = string.Empty;

        public async Task<IMqttClient> Subscribe(Uri url)
        {
            _topic = url.AbsolutePath;

            MqttFactory factory = new MqttFactory();

            IMqttClient client = factory.CreateMqttClient();
            // When the URL reports its default port, null is passed so that MQTTnet picks the port
            // itself.
            var mqttClientOptionsBuilder = new MqttClientOptionsBuilder()
                .WithTcpServer(url.Host, url.IsDefaultPort ? (int?)null : url.Port);

            if (!string.IsNullOrEmpty(url.UserInfo))
            {
                // User info "name:secret" is split at the colons, and only the first two parts are
                // used. With no colon, the password is null.
                var userNameAndPassword = url.UserInfo.Split(':');
                if (userNameAndPassword != null && userNameAndPassword.Length != 0)
                {
                    mqttClientOptionsBuilder = mqttClientOptionsBuilder.WithCredentials(userNameAndPassword[0], userNameAndPassword.Length > 1 ? userNameAndPassword[1] : null);
                }
            }

            // A fresh GUID client id is generated on every Subscribe call, with a five-second
            // timeout.
            var mqttClientOptions = mqttClientOptionsBuilder
                .WithClientId(Guid.NewGuid().ToString())
                .WithTimeout(TimeSpan.FromSeconds(5))
                .Build();

            // On every disconnect, a client that had been connected drops its message handler and
            // subscription, m_client is cleared, and the retry loop runs again. After Disconnect
            // that loop exits at once because cancellation has been requested.
            client.DisconnectedAsync += async (e) =>
            {
                lock (this)
                {
                    if (e.ClientWasConnected)
                    {
                        client.ApplicationMessageReceivedAsync -= Client_ApplicationMessageReceivedAsync;
                        client.UnsubscribeAsync(_topic);
                    }
                    m_client = null;
                }

                await TryConnect(client, mqttClientOptions);
            };

            // Subscribe returns only after the first loop ends, so the result is the connected
            // client, or null if cancellation stopped it first.
            await TryConnect(client, mqttClientOptions);

            return m_client;
        }

        private async Task TryConnect(IMqttClient client, MqttClientOptions mqttClientOptions)
        {
            while(!cancellationSource.IsCancellationRequested && !client.IsConnected)
            {
                try
                {
                    await client.ConnectAsync(mqttClientOptions, cancellationSource.Token);
                }
                catch(Exception _) { }
                // On success, m_client, the message handler and the subscription are set together
                // under the lock, so a disconnect handler never sees a half-attached client.
                if (client.IsConnected)
                {
                    Log.Info("Connected to " + _topic);

                    lock (this)
                    {
                        m_client = client;
                        m_client.ApplicationMessageReceivedAsync += Client_ApplicationMessageReceivedAsync;
                        m_client.SubscribeAsync(_topic);
                    }

                }
                else if (!cancellationSource.IsCancellationRequested)
                {
                    // If Disconnect cancels during this wait, Task.Delay throws
                    // TaskCanceledException and the loop ends by exception.
                    await Task.Delay(500, cancellationSource.Token);
                }
            }
        }

        private Task Client_ApplicationMessageReceivedAsync(MqttApplicationMessageReceivedEventArgs arg)
        {
            // MessageReceived needs a subscriber before messages arrive, because it is invoked
            // without a null check. The payload is copied into a new array and wrapped in the
            // server's MsgRcvdArgs, so consumers share one handler type.
            MessageReceived.Invoke(this, new MQTTServer.MsgRcvdArgs() { Data = arg.ApplicationMessage.PayloadSegment.ToArray(), Topic = arg.ApplicationMessage.Topic });
            return Task.CompletedTask;
        }

        private async Task Publish(string topic, byte[] msg)
        {
            if (m_client != null)
            {
                MqttApplicationMessage applicationMessage = new MqttApplicationMessageBuilder()
               .WithTopic(topic)
               .WithPayload(msg)
               .Build();

                await m_client.PublishAsync(applicationMessage, CancellationToken.None);

            }
        }

        /// <summary>
        /// Only a string, sent as UTF-8, or a byte array is published. Any other payload type, or a
        /// null m_client, sends nothing.
        /// </summary>
        public async Task Publish(string topic, object msg)
        {
            if (m_client != null)
            {
                if (msg is string)
                {
                    await Publish(topic, Encoding.UTF8.GetBytes(msg as string));
                }

                if (msg is byte[])
                {
                    await Publish(topic, msg as byte[]);
                }
            }
        }

        public async Task Disconnect()
        {
            // Cancelling first makes the disconnect handler's reconnect loop stop instead of
            // reconnecting as soon as the client drops.
            cancellationSource.Cancel();
            if (m_client != null)
            {
                await m_client.DisconnectAsync();
            }

            lock (this)
            {
                m_client = null;
            }
        }
    }
}
