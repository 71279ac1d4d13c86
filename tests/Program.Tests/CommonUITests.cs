using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Common.UI.Domain;
using Common.UI.utils;
using NCheck.Core.Model;
using NCheck.Core.Service;
using Newtonsoft.Json;
using Prism.Events;
using Prism.Ioc;
using Xunit;

namespace Program.Tests
{
    [Collection("ContainerLocator")]
    public class CommonUITests
    {
        private static IEventAggregator NewContainer()
        {
            ContainerLocator.SetContainerExtension(() => new Prism.Unity.UnityContainerExtension());
            var eventAggregator = new EventAggregator();
            ContainerLocator.Current.RegisterInstance<IEventAggregator>(eventAggregator);
            ContainerLocator.Current.RegisterInstance<INCheckSettings>(new NCheckSettings("CommonUITests" + Guid.NewGuid().ToString("N")));
            return eventAggregator;
        }

        [Fact]
        public void CheckInRunsTheExecutableAndCallsHttpTcpAndUdpAddresses()
        {
            var httpPort = TestPorts.Free(ProtocolType.Tcp);
            var http = new HttpListener();
            http.Prefixes.Add("http://127.0.0.1:" + httpPort + "/");
            http.Start();
            var httpQuery = Task.Run(() => { var context = http.GetContext(); var query = context.Request.Url.Query; context.Response.Close(); return query; });
            var tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            var tcpText = Task.Run(() =>
            {
                using (var client = tcp.AcceptTcpClient())
                {
                    var buffer = new byte[256];
                    return Encoding.UTF8.GetString(buffer, 0, client.GetStream().Read(buffer, 0, buffer.Length));
                }
            });
            var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            var udpText = Task.Run(() => { var from = new IPEndPoint(IPAddress.Any, 0); return Encoding.UTF8.GetString(udp.Receive(ref from)); });

            var dir = Path.Combine(Path.GetTempPath(), "CommonUITests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var script = Path.Combine(dir, "onevent.sh");
            var output = Path.Combine(dir, "args.txt");
            File.WriteAllText(script, "#!/bin/sh\necho \"$@\" > " + output + "\n");
            Process.Start("chmod", "+x " + script).WaitForExit();

            var data = new List<ExecutableData> { new ExecutableData { key = "user", value = "EMP7", type = ExecutableDataType.CONSTANT } };
            var addresses = new List<ExecutableConfig>
            {
                new ExecutableConfig { url = "http://127.0.0.1:" + httpPort + "/door", data = data },
                new ExecutableConfig { url = "tcp://127.0.0.1:" + ((IPEndPoint)tcp.LocalEndpoint).Port, data = data },
                new ExecutableConfig { url = "udp://127.0.0.1:" + ((IPEndPoint)udp.Client.LocalEndPoint).Port, data = data },
            };
            var executables = new List<ExternalExecutable>
            {
                new ExternalExecutable { ExecutablePath = script, Parameters = "EVENT,USER_REF", TriggerOn = TriggerOnEvent.CHECK_IN },
                new ExternalExecutable { ExecutablePath = JsonConvert.SerializeObject(addresses), TriggerOn = TriggerOnEvent.CHECK_IN },
                new ExternalExecutable { ExecutablePath = script + ".never", TriggerOn = TriggerOnEvent.CHECK_OUT },
            };
            var report = new EventReport { EventLog = new NCheck.Core.Model.EventLog { EventType = EventType.CHECKIN, Person = new Person { EmployeeCode = "EMP7" } } };
            var peripheral = new Peripheral { PeripheralCode = "P1" };

            ExternalExecutableUtil.RunExternalExecutables(report, PeripheralConfigMode.IDENTIFICATION,
                new List<EventIdData> { new EventIdData { Peripheral = peripheral } }, executables, new ClientInfo());

            Assert.Equal("CHECKIN EMP7", File.ReadAllText(output).Trim());
            Assert.True(httpQuery.Wait(5000), "no http call");
            Assert.Equal("?user=EMP7", httpQuery.Result);
            Assert.True(tcpText.Wait(5000), "no tcp call");
            Assert.Equal("user=EMP7", tcpText.Result);
            Assert.True(udpText.Wait(5000), "no udp call");
            Assert.Equal("user=EMP7", udpText.Result);
            http.Stop();
            tcp.Stop();
            udp.Close();
        }

        [Fact]
        public async Task MessagePublishedThroughTheBrokerReachesTheClient()
        {
            var eventAggregator = NewContainer();
            var server = new MQTTServer();
            // A start that fails while another broker holds the port leaves the next start free to run.
            var other = new MQTTServer();
            await other.Start_Server();
            await Assert.ThrowsAnyAsync<Exception>(() => server.Start_Server());
            await other.Stop_Server();
            await server.Start_Server();
            var client = new MQTTClient();
            var received = new TaskCompletionSource<MQTTServer.MsgRcvdArgs>();
            client.MessageReceived += (s, e) => received.TrySetResult(e);
            try
            {
                await client.Subscribe(new Uri("mqtt://127.0.0.1:1883/door/open"));
                server.InjectMessage("/door/open", "EMP7");
                Assert.Same(received.Task, await Task.WhenAny(received.Task, Task.Delay(5000)));
                Assert.Equal("/door/open", received.Task.Result.Topic);
                Assert.Equal("EMP7", Encoding.UTF8.GetString(received.Task.Result.Data));
            }
            finally
            {
                await client.Disconnect();
                await server.Stop_Server();
            }
        }

        [Fact]
        public void ExternalFingerDeviceCapturesFingerprints()
        {
            var device = new MQTTExternalDeviceService(new Uri("mqtt://127.0.0.1/finger"), PeripheralType.FINGER);
            Assert.Equal(Neurotec.NCheck.PeripheralSDK.CaptureDataType.FINGERPRINT, device.GetCaptureTypes().Single());
            // An external scanner setting's entry that is a module path, not an address, names that module.
            Assert.Equal("modules/scanner.dll", ExternalCaptureDeviceWrapper.GetDeviceInstances("[{\"url\":\"modules/scanner.dll\"}]").Single().StrUri);
        }

        private static X509Certificate2 SelfSignedCertificate()
        {
            var dir = Path.Combine(Path.GetTempPath(), "CommonUITests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var certificate = Path.Combine(dir, "server.der");
            Process.Start(new ProcessStartInfo("openssl", "req -x509 -newkey rsa:2048 -nodes -days 2 -subj /CN=attendance.test -keyout "
                + Path.Combine(dir, "server.key") + " -outform DER -out " + certificate) { UseShellExecute = false, RedirectStandardError = true }).WaitForExit();
            return new X509Certificate2(certificate);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void UntrustedCertificateIsAcceptedOrRefusedByTheSubscriber(bool answer)
        {
            var eventAggregator = NewContainer();
            var asked = 0;
            eventAggregator.GetEvent<NCheckServiceSSLValidationEvent>().Subscribe(payload =>
            {
                asked++;
                payload.Accepted = answer;
                payload.AnswerReadyEvent.Set();
            }, ThreadOption.BackgroundThread);

            var accepted = SSLUIUtils.SSLCeriticateCallback(SelfSignedCertificate(), SslPolicyErrors.RemoteCertificateChainErrors);

            Assert.Equal(answer, accepted);
            Assert.Equal(1, asked);
        }
    }
}
