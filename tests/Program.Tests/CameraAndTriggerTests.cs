using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Common.UI.Domain;
using Common.UI.EventAggregators;
using MelreTor.Service.Camera;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheck.Core.Service.Camera;
using Neurotec.Devices;
using Neurotec.Images;
using MQTTnet;
using MQTTnet.Client;
using Newtonsoft.Json;
using Prism.Events;
using Prism.Ioc;
using Xunit;

namespace Program.Tests
{
    // MelreTor's camera read as Common.UI's camera screen reads it, external executables' arguments, and the local MQTT broker's start.
    [Collection("ContainerLocator")]
    public class CameraAndTriggerTests
    {
        private static NImage Picture()
        {
            using (var bitmap = new Bitmap(32, 24))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.Gray);
                return NImage.FromBitmap(bitmap);
            }
        }

        // The camera screen (Common.UI ReusableCameraUserControlViewModel._biometricService_OnFaceResultAvailable) needs WPF
        // to run, so its reading is followed here: a camera sender with Objects gives the tracked faces, a camera
        // sender's NotDetected/NotExtracted/Timeout/SpoofDetected is a message to the user, a string sender is a
        // tracked face whose Attribute changed.
        [Fact]
        public void CameraSendsTrackedFacesAndTheirBoxesAndNoFailureOnStop()
        {
            var app = "CameraAndTriggerTests" + Guid.NewGuid().ToString("N");
            ContainerLocator.SetContainerExtension(() => new Prism.Unity.UnityContainerExtension());
            ContainerLocator.Current.RegisterInstance<INCheckSettings>(new NCheckSettings(app));
            ContainerLocator.Current.RegisterInstance(new ClientInfo(Assembly.GetExecutingAssembly().GetName(), app));
            var device = new NCamera("cam-" + Guid.NewGuid().ToString("N"), "Local camera");
            NDeviceManager.PlugDevice(device);
            try
            {
                var source = new NdmModuleCameraService().GetSources().Single(x => x.HardwareId == device.Id);
                var results = new ConcurrentQueue<Tuple<object, BiometricResultEventArgs>>();
                source.OnResultAvailable += (sender, e) => results.Enqueue(Tuple.Create(sender, e));
                Func<Tuple<object, BiometricResultEventArgs>, bool> isBox = x => x.Item1 is string && x.Item2.Attribute.Item1 == "BoundingRect";
                Assert.True(source.StartFrameCapture());
                for (int i = 0; i < 100 && !results.Any(isBox); i++)
                {
                    device.AddSample(Picture());
                    Thread.Sleep(50);
                }
                source.StopFrameCapture();
                device.AddSample(Picture());
                Thread.Sleep(1000);

                var faces = results.Where(x => x.Item1 == source.Camera && x.Item2.Objects != null).ToList();
                Assert.Contains(faces, x => x.Item2.Result == BiometricResult.Detected && x.Item2.Objects.Count == 1);
                var box = results.First(isBox);
                Assert.Contains(faces, x => x.Item2.Objects.Contains(box.Item1));
                Assert.Equal(new Rectangle(0, 0, 32, 24), (Rectangle)box.Item2.Attribute.Item2);
                var messages = new[] { BiometricResult.NotDetected, BiometricResult.NotExtracted, BiometricResult.Timeout, BiometricResult.SpoofDetected };
                Assert.DoesNotContain(results, x => x.Item1 is ICamera && messages.Contains(x.Item2.Result));
            }
            finally
            {
                NDeviceManager.UnplugDevice(device);
            }
        }

        private static EventAggregator NewContainer()
        {
            ContainerLocator.SetContainerExtension(() => new Prism.Unity.UnityContainerExtension());
            var eventAggregator = new EventAggregator();
            ContainerLocator.Current.RegisterInstance<IEventAggregator>(eventAggregator);
            return eventAggregator;
        }

        // An unidentified event runs the executables set for it: each configured argument in its place, EVENT as
        // UNKNOWN, an empty value as an empty argument, and a file: URI run from its local path.
        [Fact]
        public void UnidentifiedEventRunsExecutablesWithEachArgumentInItsPlace()
        {
            NewContainer();
            var dir = Path.Combine(Path.GetTempPath(), "CameraAndTriggerTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var script = Path.Combine(dir, "onevent.sh");
            var output = Path.Combine(dir, "args.txt");
            File.WriteAllText(script, "#!/bin/sh\nprintf '[%s]' \"$@\" >> " + output + "\necho >> " + output + "\n");
            Process.Start("chmod", "+x " + script).WaitForExit();
            var data = new List<ExecutableData>
            {
                new ExecutableData { key = "event", value = "EVENT", type = ExecutableDataType.PARAMETER },
                new ExecutableData { key = "door", value = "D1", type = ExecutableDataType.CONSTANT },
            };
            var executables = new List<ExternalExecutable>
            {
                new ExternalExecutable { ExecutablePath = script, Parameters = "EVENT,USER_REF", TriggerOn = TriggerOnEvent.UNIDENTIFIED },
                new ExternalExecutable { ExecutablePath = JsonConvert.SerializeObject(new ExecutableConfig { url = new Uri(script).AbsoluteUri, data = data }), TriggerOn = TriggerOnEvent.UNIDENTIFIED },
            };

            ExternalExecutableUtil.RunExternalExecutables(new EventReport(), PeripheralConfigMode.IDENTIFICATION,
                new List<EventIdData> { new EventIdData { Peripheral = new Peripheral { PeripheralCode = "P1" } } }, executables, new ClientInfo());

            Assert.Equal(new[] { "[UNKNOWN][UNKNOWN]", "[][D1]" }, File.ReadAllLines(output));
        }

        // TCP, UDP and MQTT addresses get the key=value pairs joined as a query's are; the MQTT message goes to the
        // topic that Common.UI's MQTTClient subscribes to for the same address.
        [Fact]
        public async Task NetworkAddressesGetSeparatedPairsAndMqttReachesTheClientOfTheSameUrl()
        {
            NewContainer();
            var server = new MQTTServer();
            ContainerLocator.Current.RegisterInstance(server);
            await server.Start_Server();
            var client = new MQTTClient();
            var received = new TaskCompletionSource<MQTTServer.MsgRcvdArgs>();
            client.MessageReceived += (sender, e) => received.TrySetResult(e);
            var tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            var tcpText = Task.Run(() =>
            {
                using (var accepted = tcp.AcceptTcpClient())
                {
                    var buffer = new byte[256];
                    return Encoding.UTF8.GetString(buffer, 0, accepted.GetStream().Read(buffer, 0, buffer.Length));
                }
            });
            var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            var udpText = Task.Run(() => { var from = new IPEndPoint(IPAddress.Any, 0); return Encoding.UTF8.GetString(udp.Receive(ref from)); });
            try
            {
                var url = "mqtt://127.0.0.1:1883/door/open";
                await client.Subscribe(new Uri(url));
                var data = new List<ExecutableData>
                {
                    new ExecutableData { key = "user", value = "EMP7", type = ExecutableDataType.CONSTANT },
                    new ExecutableData { key = "event", value = "CHECKIN", type = ExecutableDataType.CONSTANT },
                };
                var addresses = new List<ExecutableConfig>
                {
                    new ExecutableConfig { url = "tcp://127.0.0.1:" + ((IPEndPoint)tcp.LocalEndpoint).Port, data = data },
                    new ExecutableConfig { url = "udp://127.0.0.1:" + ((IPEndPoint)udp.Client.LocalEndPoint).Port, data = data },
                    new ExecutableConfig { url = url, data = data },
                };

                ExternalExecutableUtil.ExecuteExternalExecutable(JsonConvert.SerializeObject(addresses), new List<KeyValuePair<string, string>>());

                Assert.True(tcpText.Wait(5000), "no tcp call");
                Assert.Equal("user=EMP7&event=CHECKIN", tcpText.Result);
                Assert.True(udpText.Wait(5000), "no udp call");
                Assert.Equal("user=EMP7&event=CHECKIN", udpText.Result);
                Assert.Same(received.Task, await Task.WhenAny(received.Task, Task.Delay(5000)));
                Assert.Equal("user=EMP7&event=CHECKIN", Encoding.UTF8.GetString(received.Task.Result.Data));
            }
            finally
            {
                tcp.Stop();
                udp.Close();
                await client.Disconnect();
                await server.Stop_Server();
            }
        }

        private static async Task<bool> BrokerAccepts()
        {
            var client = new MqttFactory().CreateMqttClient();
            try
            {
                await client.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer("127.0.0.1", 1883).Build());
                await client.DisconnectAsync();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static async Task<bool> BrokerAcceptsWithin(bool expected)
        {
            for (int i = 0; i < 50 && await BrokerAccepts() != expected; i++)
            {
                await Task.Delay(100);
            }
            return await BrokerAccepts();
        }

        // The local broker as NCheckControlPanel and NCheckControlPanelLite register it follows the attendance states: a request to start (ControlPanelUI's, the
        // attendance screen's) is not yet the start; the answer START (CyviLin's data service) starts it, STOP stops it.
        [Fact]
        public async Task LocalBrokerRunsFromStartToStop()
        {
            var states = NewContainer().GetEvent<AttendanceStateChangedEvent>();
            ContainerLocator.Current.RegisterSingleton<MQTTServer>();
            var server = ContainerLocator.Container.Resolve<MQTTServer>();
            try
            {
                states.Publish(AttendanceState.REQUEST_START);
                Assert.False(await BrokerAcceptsWithin(false));
                states.Publish(AttendanceState.START);
                Assert.True(await BrokerAcceptsWithin(true));
                states.Publish(AttendanceState.STOP);
                Assert.False(await BrokerAcceptsWithin(false));
            }
            finally
            {
                await server.Stop_Server();
            }
        }
    }
}
