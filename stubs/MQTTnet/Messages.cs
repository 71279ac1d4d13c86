// Stand-in for MQTTnet 4.x (MqttFactory, MqttApplicationMessage and its builder, CompletedTask), which is not
// served for net48 (the served 5.x targets net8/net10 only): messages pass between an in-process server
// and the clients connected to its port.
using System;
using System.Text;
using System.Threading.Tasks;
using MQTTnet.Client;
using MQTTnet.Server;

namespace MQTTnet
{
    public class MqttApplicationMessage
    {
        public string Topic { get; set; }

        public ArraySegment<byte> PayloadSegment { get; set; }
    }

    public class MqttApplicationMessageBuilder
    {
        private string _topic;
        private byte[] _payload = new byte[0];

        public MqttApplicationMessageBuilder WithTopic(string topic)
        {
            _topic = topic;
            return this;
        }

        public MqttApplicationMessageBuilder WithPayload(byte[] payload)
        {
            _payload = payload ?? new byte[0];
            return this;
        }

        public MqttApplicationMessageBuilder WithPayload(string payload) => WithPayload(payload == null ? null : Encoding.UTF8.GetBytes(payload));

        public MqttApplicationMessage Build()
        {
            if (string.IsNullOrEmpty(_topic)) throw new InvalidOperationException("Topic is not set.");
            return new MqttApplicationMessage { Topic = _topic, PayloadSegment = new ArraySegment<byte>(_payload) };
        }
    }

    public class MqttFactory
    {
        public MqttServer CreateMqttServer(MqttServerOptions options) => new MqttServer(options);

        public IMqttClient CreateMqttClient() => new MqttClient();
    }
}

namespace MQTTnet.Internal
{
    public static class CompletedTask
    {
        public static readonly Task Instance = Task.FromResult(0);
    }
}
