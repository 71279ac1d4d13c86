using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using AlraTo.Client;
using AlraTo.Client.Entities;
using AlraTo.Client.Enums;
using AlraTo.Client.Events;
using AlraTo.Client.Exceptions;
using Newtonsoft.Json.Linq;
using TerminalStandIn;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// AlraTo.Client's terminal client (UMXClient, as EF45ML creates it) against the stand-in terminal on
    /// 127.0.0.1. Mono's WCF web client cannot write a JSON request body, so the jobs here run
    /// through the calls that carry none; the lock session is handed to the client.
    /// </summary>
    public class AlraToClientTests : IDisposable
    {
        private readonly TerminalServer _terminal;
        private readonly string _address;

        public AlraToClientTests()
        {
            _terminal = new TerminalServer(TestPorts.Free());
            _terminal.Start();
            _address = "127.0.0.1:" + _terminal.Port;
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

        private static string Bmp(Color color)
        {
            using (Bitmap bitmap = new Bitmap(8, 6, PixelFormat.Format24bppRgb))
            using (MemoryStream stream = new MemoryStream())
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                    graphics.Clear(color);
                bitmap.Save(stream, ImageFormat.Bmp);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        // A 3-pixel-wide BMP, whose rows are padded, red at the top left and blue elsewhere.
        private static byte[] RedCornerBmp()
        {
            using (Bitmap bitmap = new Bitmap(3, 2, PixelFormat.Format24bppRgb))
            using (MemoryStream stream = new MemoryStream())
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                    graphics.Clear(Color.Blue);
                bitmap.SetPixel(0, 0, Color.Red);
                bitmap.Save(stream, ImageFormat.Bmp);
                return stream.ToArray();
            }
        }

        private static Color BottomLeft(byte[] bmp)
        {
            using (Bitmap bitmap = new Bitmap(new MemoryStream(bmp)))
                return bitmap.GetPixel(0, 1);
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
            Assert.Throws<LockStateException>(() => client.GetVersion());
        }

        [Fact]
        public void ReadsConfigValueAndCameraMode()
        {
            _terminal.Config["launcher.network.diameter"] = new JObject { ["title"] = "launcher.network.diameter", ["int"] = 1 };
            _terminal.CameraMode = "Both";
            UMXClient client = Session();

            Assert.Equal(1, client.GetConfigInt("launcher.network.diameter"));
            Assert.Equal(CameraMode.Both, client.GetCameraMode());
        }

        [Fact]
        public void CaptureDeliversPreviewAndCompletedImagesThroughEvents()
        {
            _terminal.Preview = new JObject { ["left_eye"] = "", ["right_eye"] = "", ["face_image"] = Bmp(Color.Green), ["avg_distance"] = 310 };
            _terminal.NextCapture = new JObject
            {
                ["encounter_id"] = "e-1",
                ["timestamp"] = "2026-12-18T10:00:00",
                ["serial_number"] = _terminal.SerialNumber,
                ["left_eye"] = Bmp(Color.Gray),
                ["right_eye"] = Bmp(Color.White),
                ["left_eye_quality_score"] = 91.5,
                ["left_eye_enrol_template"] = Convert.ToBase64String(new byte[] { 1, 2, 3 }),
                ["right_eye_enrol_template"] = Convert.ToBase64String(new byte[] { 4, 5, 6 }),
                ["bodyTemperature"] = "36,6",
            };
            UMXClient client = Session();
            ManualResetEvent previewed = new ManualResetEvent(false);
            ManualResetEvent completed = new ManualResetEvent(false);
            PreviewImageEventArgs preview = null;
            CaptureCompletedEventArgs capture = null;
            client.onPreviewImage += args => { preview = args; previewed.Set(); };
            client.onCaptureCompleted += args => { capture = args; completed.Set(); };

            client.StartCapture(false, false, true, false, true, false);

            Assert.True(previewed.WaitOne(10000));
            Assert.True(completed.WaitOne(10000));
            Assert.Equal(310, preview.FaceIrisCapture.AvgDistance);
            Assert.Equal(8, preview.FaceIrisCapture.FaceImage.Width);
            Assert.Equal("e-1", capture.CaptureData.EncounterId);
            Assert.Equal(6, capture.CaptureData.LeftEye.Height);
            Assert.Equal(Color.White.ToArgb(), new Bitmap(capture.CaptureData.RightEye).GetPixel(1, 1).ToArgb());
            Assert.Equal(91.5, capture.CaptureData.LeftEyeImageQualityMetrics.QualityScore);
            Assert.Equal(36.6f, capture.CaptureData.Temperature);
            Assert.True(bool.Parse(_terminal.CaptureOptions["both_eye_mode"]));
            Assert.Null(_terminal.NextCapture);

            client.StopCapture();
            Assert.False(_terminal.Capturing);
        }

        [Fact]
        public void ReadsAndDeletesUsersFacesCardsLogsAndSchedules()
        {
            _terminal.Users["u1"] = new JObject { ["user_uuid"] = "u1", ["first_name"] = "Ada", ["card"] = "C-1", ["cards"] = new JArray() };
            _terminal.Users["u2"] = new JObject { ["user_uuid"] = "u2", ["first_name"] = "Bob" };
            _terminal.Faces.Add(new JObject { ["user_uuid"] = "u1", ["sub_id"] = 0, ["face_score"] = 0.9, ["face_feature"] = Convert.ToBase64String(new byte[] { 9 }) });
            _terminal.Cards["u1"] = new JArray(new JObject { ["sub_id"] = 1, ["card"] = "C-1", ["remark"] = "main" });
            _terminal.AddLog("Recognition", "u1", "in", "Allowed/1", new DateTime(2026, 12, 1, 9, 0, 0));
            _terminal.AddLog("Recognition", "u2", "in", "Denied/1", new DateTime(2026, 12, 2, 9, 0, 0));
            _terminal.AddLog("Network", null, "up", "", new DateTime(2026, 12, 3, 9, 0, 0));
            _terminal.ScheduleTypes.Add(new JObject { ["st_idx"] = 1, ["sti_idx"] = 0, ["start_time"] = "0800", ["end_time"] = "1800", ["operation"] = "1" });
            _terminal.SpecialDays.Add(new JObject { ["sd_type"] = "0", ["uuid"] = "", ["sd_date"] = "20261225", ["st_idx"] = 1 });
            UMXClient client = Session();

            Assert.Equal("Ada", client.GetUser("u1").Subject.FirstName);
            Assert.Equal(new[] { "u1", "u2" }, client.GetAllUsers().Select(u => u.UserUID).OrderBy(x => x));
            Assert.Equal(0.9f, client.GetFaces("u1").Single().FaceScore);
            Assert.Equal("C-1", client.GetUserCards("u1").Single().Card);
            client.DeleteUser("u2");
            Assert.False(_terminal.Users.ContainsKey("u2"));

            Assert.Equal(3, client.GetLogCount());
            Assert.Equal(3, client.GetLogs(-1, -1, LogEventType.All).Count);
            Assert.Equal(new[] { "u1", "u2" }, client.GetLogs(LogEventType.Recognition).Select(l => l.SubjectUID));
            client.DeleteLog(1);
            Assert.Equal(2, client.GetLogCount());

            ScheduleTime time = client.GetAccessScheduleTime(1).Single();
            Assert.Equal(Schedule_Operation_Mode.Lock, time.Operation);
            Assert.Equal("20261225", client.GetAccessSpecialdays().Single().Date);
            client.DeleteAccessScheduleTime(1);
            Assert.Empty(_terminal.ScheduleTypes);
        }

        [Fact]
        public void DiscoveryFindsTheStandInByItsUdpAnswer()
        {
            _terminal.StartDiscovery();
            UMXClient client = new UMXClient();
            ManualResetEvent found = new ManualResetEvent(false);
            DiscoveryMessage message = null;
            client.onDiscoveryResult += (ip, msg) => { message = msg; found.Set(); };

            // A search nobody answers starts the listener; a malformed datagram must not stop it.
            client.StartSearchDevice("127.0.0.2");
            try
            {
                using (UdpClient stray = new UdpClient())
                    stray.Send(new byte[] { 1, 2, 3 }, 3, "127.0.0.1", TerminalServer.DiscoveryReplyPort);
                Thread.Sleep(300);
                client.StartSearchDevice("127.0.0.1");
                Assert.True(found.WaitOne(5000));
            }
            finally
            {
                client.StopSearchDevice();
            }
            Assert.Equal(_terminal.SerialNumber, message.SerialNumber);
            Assert.Equal("127.0.0.1", message.IP);
        }

        [Fact]
        public void PushListenerReadsAWholeAuthRequestAndAnswersIt()
        {
            int port = TestPorts.Free();
            UMXClient client = new UMXClient();
            ManualResetEvent pushed = new ManualResetEvent(false);
            PushCaptureDataEventArgs data = null;
            client.onPushCaptureData += args => { data = args; pushed.Set(); };
            client.StartPushServer(port);
            string reply;
            try
            {
                string body = new JObject
                {
                    ["macAddr"] = "00:11:22:33:44:55",
                    ["operationMode"] = 1,
                    ["identifyKind"] = 2,
                    ["site"] = new JObject { ["name"] = "Gate A" },
                    ["leftFeature"] = Convert.ToBase64String(new byte[] { 1 }),
                    ["rightFeature"] = Convert.ToBase64String(new byte[] { 2 }),
                    ["leftImgData"] = Convert.ToBase64String(RedCornerBmp()),
                    ["rightImgData"] = "",
                    ["serialNo"] = "K123",
                }.ToString(Newtonsoft.Json.Formatting.None);
                // A client that connects and sends nothing does not hold up the next push.
                using TcpClient silent = new TcpClient("127.0.0.1", port);
                using (TcpClient terminal = new TcpClient("127.0.0.1", port) { ReceiveTimeout = 15000 })
                {
                    byte[] request = Encoding.ASCII.GetBytes("POST /Auth HTTP/1.1\r\nHost: 127.0.0.1\r\nContent-Length: " + body.Length + "\r\n\r\n" + body);
                    terminal.GetStream().Write(request, 0, request.Length);
                    reply = new StreamReader(terminal.GetStream()).ReadToEnd();
                }
                Assert.True(pushed.WaitOne(5000));
            }
            finally
            {
                client.StopPushServer();
            }

            Assert.StartsWith("HTTP/1.1 200", reply);
            Assert.Equal("00:11:22:33:44:55", data.MacAddress);
            Assert.Equal("K123", data.SerialNo);
            Assert.Equal(new byte[] { 2 }, data.FeatureData.RightFeature);
            // The eye image is flipped whole rows at a time, as the converter flips one.
            Assert.Equal(Color.Red.ToArgb(), BottomLeft(data.ImageData.LeftEye8bitBmpByteArray).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), BottomLeft(CALTANORConverter.GetByteFromBase64(Convert.ToBase64String(RedCornerBmp()), false, true)).ToArgb());
        }
            [Fact]
        public void TerminalServerAcknowledgesAConnectingTerminal()
        {
            int port = TestPorts.Free();
            UMXServer server = new UMXServer();
            ManualResetEvent connected = new ManualResetEvent(false);
            ClientInfo device = null;
            server.DeviceConnected += info => { device = info; connected.Set(); };
            server.Start(port);
            try
            {
                using (TcpClient terminal = new TcpClient("127.0.0.1", port))
                {
                    byte[] body = Encoding.UTF8.GetBytes("{\"model\":\"EF-45ML\",\"name\":\"gate\",\"serial_number\":\"K1\"}");
                    byte[] packet = new byte[12 + body.Length];
                    packet[0] = 0; // connect request
                    BitConverter.GetBytes(body.Length).CopyTo(packet, 6);
                    body.CopyTo(packet, 12);
                    // Sent in two pieces: the server must join them into one packet.
                    terminal.GetStream().Write(packet, 0, 7);
                    Thread.Sleep(100);
                    terminal.GetStream().Write(packet, 7, packet.Length - 7);

                    byte[] reply = new byte[14];
                    int read = 0;
                    while (read < reply.Length)
                        read += terminal.GetStream().Read(reply, read, reply.Length - read);

                    Assert.True(connected.WaitOne(5000));
                    Assert.Equal(1, reply[0]); // connect acknowledgement
                    Assert.Equal("Ok", Encoding.UTF8.GetString(reply, 12, 2));
                    Assert.Equal("K1", device.SerialNumber);
                }
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
