// Stand-in for the attendance server that the device client talks to (NCheck.Core's NCheckRemoteService over the
// Refit interface INCheckDeviceAPI): a plain in-memory REST server, not the real one. It listens on 127.0.0.1 only,
// issues OAuth tokens (password and refresh grants) for the one device account it is started with, answers the
// /api/device/v5/... routes from what it was sent (device, persons, events, settings, ...) and keeps no files.
// Data a device cannot send (groups, shifts, rosters, passes, settings, ...) is put in by POST /stub/{collection}
// (a JSON object or array), standing in for the server's administration pages.
// It also answers the discovery probe of NCheck.Core.Networking.Probe: a UDP datagram holding the beacon type ("NCheck5")
// sent to its discovery port on 127.0.0.1 is answered with "NCheck5:<http port>".
// Start: mono AttendanceServer.exe <port> <device user> <device password> [access token lifetime in seconds] [discovery port, 35891]
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace AttendanceServer
{
    public class AttendanceServer : IDisposable
    {
        private const string DeviceApi = "/api/device/v5";
        private const string TimeFormat = "yyyy-MM-dd HH:mm:ss";
        private const string BeaconType = "NCheck5";

        private class Stored
        {
            public JObject Item;
            public DateTime ReceivedAt;
        }

        private readonly object sync = new object();
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, DateTime> accessTokens = new Dictionary<string, DateTime>();
        private readonly HashSet<string> refreshTokens = new HashSet<string>();
        private readonly Dictionary<string, List<Stored>> collections = new Dictionary<string, List<Stored>>();
        private readonly Dictionary<string, DateTime> changes = new Dictionary<string, DateTime>();
        private readonly List<JObject> eventLogs = new List<JObject>();
        private readonly string databaseId = Guid.NewGuid().ToString();
        private long nextId = 1;
        private readonly UdpClient discovery;
        private Thread thread;

        public int Port { get; }
        public int DiscoveryPort => ((IPEndPoint)discovery.Client.LocalEndPoint).Port;
        public string DeviceUser { get; }
        public string DevicePassword { get; }
        public int TokenLifetimeSeconds { get; set; } = 3600;

        /// <summary>Grant types asked of /oauth/token, in order; a refused grant is followed by ":refused".</summary>
        public List<string> Grants { get; } = new List<string>();
        public JObject Device { get; private set; }
        public int? PendingEventCount { get; private set; }
        public JObject License { get; private set; }
        public List<JObject> LicenseStatusLogs { get; } = new List<JObject>();
        /// <summary>Biometric uploads: modality, part names with their bytes (base64), person id when known.</summary>
        public List<JObject> Enrolments { get; } = new List<JObject>();

        /// <param name="discoveryPort">UDP port for the discovery probe on 127.0.0.1; 0 takes a free one.</param>
        public AttendanceServer(int port, string deviceUser, string devicePassword, int discoveryPort = 0)
        {
            discovery = new UdpClient(new IPEndPoint(IPAddress.Loopback, discoveryPort));
            Port = port;
            DeviceUser = deviceUser;
            DevicePassword = devicePassword;
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        }

        public static void Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: AttendanceServer.exe <port> <device user> <device password> [token lifetime seconds]");
                Environment.Exit(2);
            }
            var server = new AttendanceServer(int.Parse(args[0]), args[1], args[2], args.Length > 4 ? int.Parse(args[4]) : 35891);
            if (args.Length > 3)
            {
                server.TokenLifetimeSeconds = int.Parse(args[3]);
            }
            server.Start();
            Console.WriteLine($"Attendance server stand-in listening on http://127.0.0.1:{server.Port}/, discovery on udp 127.0.0.1:{server.DiscoveryPort}");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            thread = new Thread(Listen) { IsBackground = true, Name = "AttendanceServer" };
            thread.Start();
            new Thread(AnswerProbes) { IsBackground = true, Name = "AttendanceServer discovery" }.Start();
        }

        public void Dispose()
        {
            try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
            discovery.Close();
        }

        /// <summary>Stores items of a collection (persons, groups, shifts, ...) as the administration pages would.</summary>
        public void Seed(string collection, JToken items)
        {
            lock (sync)
            {
                foreach (JObject item in items is JArray array ? array.Children<JObject>().ToList() : new List<JObject> { (JObject)items })
                {
                    Upsert(collection, item);
                }
            }
        }

        public List<JObject> Items(string collection)
        {
            lock (sync)
            {
                return List(collection).Select(s => s.Item).ToList();
            }
        }

        public List<JObject> EventLogs
        {
            get { lock (sync) { return eventLogs.ToList(); } }
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        private void AnswerProbes()
        {
            byte[] answer = Encoding.UTF8.GetBytes($"{BeaconType}:{Port}");
            while (true)
            {
                try
                {
                    var remote = new IPEndPoint(IPAddress.Any, 0);
                    if (Encoding.UTF8.GetString(discovery.Receive(ref remote)) == BeaconType)
                    {
                        discovery.Send(answer, answer.Length, remote);
                    }
                }
                catch (SocketException e) when (e.SocketErrorCode == SocketError.ConnectionReset)
                {
                }
                catch (Exception)
                {
                    return; // closed
                }
            }
        }

        private void Serve(HttpListenerContext context)
        {
            int status;
            JToken answer;
            try
            {
                byte[] body;
                using (var buffer = new MemoryStream())
                {
                    context.Request.InputStream.CopyTo(buffer); // HttpListener undoes chunked transfer encoding
                    body = buffer.ToArray();
                }
                lock (sync)
                {
                    answer = Answer(context.Request, body, out status);
                }
            }
            catch (Exception e)
            {
                status = 500;
                answer = new JObject { ["error"] = e.Message };
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private JToken Answer(HttpListenerRequest request, byte[] body, out int status)
        {
            string path = request.Url.AbsolutePath.TrimEnd('/');
            Dictionary<string, string> query = ParseForm(request.Url.Query.TrimStart('?'));
            string method = request.HttpMethod;
            status = 200;

            if (method == "POST" && path == "/oauth/token")
            {
                return Token(ParseForm(Encoding.UTF8.GetString(body)), out status);
            }
            if (method == "POST" && path.StartsWith("/stub/"))
            {
                Seed(path.Substring("/stub/".Length), Parse(body));
                return Response(null);
            }
            string auth = request.Headers["Authorization"];
            if (auth == null || !auth.StartsWith("Bearer ") || !accessTokens.TryGetValue(auth.Substring(7), out DateTime expiry) || expiry <= DateTime.Now)
            {
                status = 401;
                return new JObject { ["error"] = "invalid_token" };
            }

            string route = path.StartsWith(DeviceApi) ? path.Substring(DeviceApi.Length) : path;
            string[] parts = route.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            switch (method + " " + route)
            {
                case "GET /health":
                    return Response(ServiceInfo());
                case "GET /resource":
                    return Response(ServiceInfo().ToString(Formatting.None));
                case "POST ":
                    return RegisterDevice((JObject)Parse(body));
                case "GET ":
                    return Device == null ? Response(null, "DEVICE_NOT_REGISTERED") : Response(DeviceView());
                case "GET /offline/device":
                    return Device == null ? Response(null, "DEVICE_NOT_REGISTERED") : Response(Device);
                case "POST /unregister":
                    var device = Device;
                    Device = null;
                    return device == null ? Response(null, "DEVICE_NOT_REGISTERED") : Response(device);
                case "GET /ping":
                    PendingEventCount = int.Parse(query["events_to_sync"]);
                    return Response(new JObject { ["deviceUpdates"] = DeviceUpdates(), ["serviceInfo"] = ServiceInfo() });
                case "GET /offline/settings":
                    return Response(Array("settings", null));
                case "GET /offline/restricted_locations":
                    return Response(Array("restricted_locations", null));
                case "GET /offline/task":
                case "GET /offline/roster":
                case "GET /offline/roster_item":
                case "GET /offline/groups":
                case "GET /offline/group_memberships":
                case "GET /offline/passes":
                    return Response(Array(parts[1], UpdateAfter(query)));
                case "GET /offline/person":
                    return Response(PersonPage(query));
                case "GET /offline/eventlogviews":
                    return Response(EventlogViews(UpdateAfter(query)));
                case "GET /offline/eventlogs":
                    return Response(new JObject { ["updatedEventlogs"] = EventlogViews(UpdateAfter(query)) });
                case "POST /offline/person":
                    return Response(Upsert("person", (JObject)Parse(body)));
                case "POST /offline/authdata":
                    var authData = (JObject)Parse(body);
                    authData["systemId"] = query["person_system_id"];
                    authData["isDeleted"] = bool.Parse(query["deleted"]);
                    return Response(Upsert("authdata", authData, "dataId"));
                case "POST /offline/unidentified":
                    return Response(Upsert("unidentified", (JObject)Parse(body), "unidentifiedEventId"));
                case "POST /offline/eventlog":
                    return Response(Upsert("eventlogpairs", (JObject)Parse(body), "pairId"));
                case "POST /offline/eventlogs":
                    return Response(new JArray(((JArray)Parse(body)).Children<JObject>().Select(PushEventlogView)));
                case "POST /registerevent":
                    return RegisterEvent((JObject)Parse(body));
                case "POST /record":
                case "POST /record/event":
                    return Record(query, method == "POST" && route == "/record/event" ? (JArray)Parse(body) : new JArray());
                case "POST /record/unidentified":
                    var unidentified = new JObject
                    {
                        ["errorEventType"] = query["unidentifiedtype"],
                        ["eventTime"] = query["time"],
                        ["eventTimezone"] = long.Parse(query["timezone"]),
                        ["latitude"] = double.Parse(query["lat"], CultureInfo.InvariantCulture),
                        ["longitude"] = double.Parse(query["lon"], CultureInfo.InvariantCulture),
                        ["address"] = query.TryGetValue("address", out string address) ? address : null,
                        ["unIdentifiedIdData"] = Parse(body)
                    };
                    return Response(Upsert("unidentified", unidentified, "unidentifiedEventId"));
                case "POST /guard/record":
                    return GuardRecord(query);
                case "DELETE /lasteventlog":
                    var last = eventLogs.LastOrDefault(e => e["device"]?["deviceId"]?.Value<long>() == Device?["deviceId"]?.Value<long>());
                    if (last == null)
                    {
                        return Response(null, "EVENTLOG_NOT_AVAILABLE");
                    }
                    eventLogs.Remove(last);
                    return Response(last["eventId"]);
                case "GET /license":
                    return License == null ? Response(null, "NO_DATA") : Response(License);
                case "POST /license":
                    return UpdateLicense((JObject)Parse(body));
                case "DELETE /license":
                    License = null;
                    return Response(null);
                case "POST /identify/multi_face":
                    return IdentifyFaces(Multipart(request.ContentType, body));
                case "GET /report/workhour/summary":
                    return Response(new JObject
                    {
                        ["dailyReportSummary"] = Summary(DateTime.Today, DateTime.Today.AddDays(1)),
                        ["monthlyReportSummary"] = Summary(DateTime.Today.AddDays(1 - DateTime.Today.Day), DateTime.Today.AddDays(1 - DateTime.Today.Day).AddMonths(1)),
                        ["currentDayReport"] = Report(DateTime.Today, DateTime.Today.AddDays(1))
                    });
            }
            if (method == "GET" && parts.Length == 4 && parts[0] == "report" && parts[1] == "workhour")
            {
                DateTime from = DateTime.ParseExact(parts[2], "yyyy-MM-dd", CultureInfo.InvariantCulture);
                DateTime to = DateTime.ParseExact(parts[3], "yyyy-MM-dd", CultureInfo.InvariantCulture).AddDays(1);
                int days = Math.Max(1, int.Parse(Value(query, "group_type_multiply") ?? "1")) * (Value(query, "group_type") == "WEEKLY" ? 7 : Value(query, "group_type") == "MONTHLY" ? 30 : 1);
                var reports = new List<JObject>();
                for (DateTime start = from; start < to; start = start.AddDays(days))
                {
                    reports.Add(Report(start, start.AddDays(days) < to ? start.AddDays(days) : to));
                }
                return Response(Page(reports, int.Parse(Value(query, "pagenumber") ?? "-1"), int.Parse(Value(query, "pagesize") ?? "-1")));
            }

            if (method == "POST" && parts.Length == 3 && parts[0] == "user" && parts[1] == "biometric")
            {
                var enrolment = new JObject { ["modality"] = parts[2], ["personId"] = Device?["assignedUser"]?["personId"] };
                foreach (var part in Multipart(request.ContentType, body))
                {
                    enrolment[part.Key] = Convert.ToBase64String(part.Value);
                }
                Enrolments.Add(enrolment);
                return Response("OK");
            }
            if (method == "POST" && parts.Length == 4 && parts[0] == "user" && parts[2] == "event")
            {
                var unidentified = Find("unidentified", "unidentifiedEventId", parts[3]);
                if (unidentified == null)
                {
                    return Response("USER_NOT_FOUND", "EVENTLOG_NOT_AVAILABLE");
                }
                Enrolments.Add(new JObject { ["modality"] = unidentified["errorEventType"], ["unidentifiedEventId"] = unidentified["unidentifiedEventId"] });
                return Response("OK");
            }
            if (method == "POST" && parts.Length == 3 && parts[2] == "iddata" && (parts[0] == "unidentified" || parts[0] == "eventlog"))
            {
                JObject target = parts[0] == "unidentified" ? Find("unidentified", "unidentifiedEventId", parts[1]) : eventLogs.FirstOrDefault(e => (string)e["eventId"] == parts[1]);
                if (target == null)
                {
                    return Response(null, "EVENTLOG_NOT_AVAILABLE");
                }
                ((JArray)(target["idData"] ?? (target["idData"] = new JArray()))).Add(Parse(body));
                return Response(null);
            }
            if (method == "GET" && parts.Length == 4 && parts[3] == "personupdate")
            {
                return Response(new JObject
                {
                    ["authenticationData"] = new JArray(Items("authdata").Where(a => (string)a["systemId"] == parts[2])),
                    ["rosterItems"] = new JArray(Items("roster_item").Where(r => (string)r["person"]?["systemId"] == parts[2] || (string)r["personSystemId"] == parts[2])),
                    ["restrictedLocations"] = new JArray(),
                    ["leaveAndMissions"] = new JArray()
                });
            }
            if (method == "GET" && parts.Length >= 3 && parts[parts.Length - 1] == "thumbnail")
            {
                var person = Find("person", "systemId", parts[parts.Length - 2]);
                var face = Enrolments.LastOrDefault(e => person != null && (long?)e["personId"] == (long?)person["personId"] && e["imagefile"] != null);
                return face == null ? Response(null, "NO_DATA") : Response(face["imagefile"]);
            }
            if (method == "GET" && parts.Length == 4 && parts[0] == "group" && parts[1] == "user")
            {
                string search = query.TryGetValue("search", out string s) ? s : "";
                var found = Items("person").Where(p => search == "" || ((string)p["firstName"] + " " + (string)p["lastName"] + " " + (string)p["employeeCode"]).IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
                return Response(Page(found, 0, 0));
            }
            if (method == "GET" && parts.Length == 3 && parts[0] == "person" && parts[2] == "event")
            {
                DateTime from = DateTime.ParseExact(query["from"], TimeFormat, CultureInfo.InvariantCulture);
                DateTime to = DateTime.ParseExact(query["to"], TimeFormat, CultureInfo.InvariantCulture);
                var found = eventLogs.Where(e => (string)e["person"]?["personId"] == parts[1])
                    .Where(e => { DateTime t = DateTime.ParseExact((string)e["eventTime"], TimeFormat, CultureInfo.InvariantCulture); return t >= from && t <= to; })
                    .Reverse().ToList();
                return Response(Page(found, int.Parse(query["pagenumber"]), int.Parse(query["pagesize"])));
            }

            status = 404;
            return new JObject { ["error"] = $"no route {method} {path}" };
        }

        private JToken Token(Dictionary<string, string> form, out int status)
        {
            string grant = form.TryGetValue("grant_type", out string g) ? g : null;
            bool granted = grant == "password"
                ? form.TryGetValue("username", out string user) && user == DeviceUser && form.TryGetValue("password", out string password) && password == DevicePassword
                : grant == "refresh_token" && form.TryGetValue("refresh_token", out string refresh) && refreshTokens.Remove(refresh);
            Grants.Add(granted ? grant : grant + ":refused");
            if (!granted)
            {
                status = 400;
                return new JObject { ["error"] = "invalid_grant" };
            }
            status = 200;
            string accessToken = Guid.NewGuid().ToString("N");
            string refreshToken = Guid.NewGuid().ToString("N");
            accessTokens[accessToken] = DateTime.Now.AddSeconds(TokenLifetimeSeconds);
            refreshTokens.Add(refreshToken);
            return new JObject
            {
                ["access_token"] = accessToken,
                ["refresh_token"] = refreshToken,
                ["token_type"] = "bearer",
                ["expires_in"] = TokenLifetimeSeconds,
                ["scope"] = form.TryGetValue("scope", out string scope) ? scope : "openid",
                ["jti"] = Guid.NewGuid().ToString()
            };
        }

        private JToken RegisterDevice(JObject device)
        {
            if (device["deviceId"] == null || device["deviceId"].Value<long>() == 0)
            {
                device["deviceId"] = Device?["deviceId"] ?? nextId++;
            }
            device["deviceUserName"] = DeviceUser;
            Device = device;
            Touch("device");
            return Response(DeviceView());
        }

        private JObject DeviceView()
        {
            return new JObject
            {
                ["device"] = Device,
                ["deviceUsername"] = DeviceUser,
                ["devicePassword"] = DevicePassword,
                ["serviceInfo"] = ServiceInfo(),
                ["deviceSettings"] = Array("settings", null),
                ["restrictedLocation"] = Array("restricted_locations", null),
                ["deviceUpdates"] = DeviceUpdates(),
                ["lastEventlog"] = eventLogs.LastOrDefault()
            };
        }

        private JObject ServiceInfo()
        {
            return new JObject
            {
                ["databaseID"] = databaseId,
                ["serviceType"] = "OnPremises",
                ["serverVersion"] = "5.0",
                ["minClientVersion"] = "5.0",
                ["serverOS"] = Environment.OSVersion.VersionString,
                ["userCount"] = List("person").Count
            };
        }

        private JArray DeviceUpdates()
        {
            var keys = new Dictionary<string, string>
            {
                ["person"] = "PERSON", ["eventlogviews"] = "EVENTLOGS", ["task"] = "SHIFT", ["roster"] = "ROSTER",
                ["roster_item"] = "ROSTER_ITEM", ["settings"] = "SETTINGS", ["restricted_locations"] = "RESTRICTED_LOCATIONS",
                ["device"] = "DEVICE", ["groups"] = "GROUPS", ["group_memberships"] = "GROUP_MEMBERSHIPS", ["passes"] = "PASS", ["license"] = "LICENSE"
            };
            return new JArray(keys.Where(k => changes.ContainsKey(k.Key)).Select(k => new JObject
            {
                ["deviceUpdateKey"] = k.Value,
                ["lastUpdate"] = changes[k.Key].ToString("s"),
                ["lastUpdateId"] = List(k.Key).Count
            }));
        }

        private JToken RegisterEvent(JObject data)
        {
            long personId = data["personId"]?.Value<long>() ?? 0;
            // Without a person id or code, a typed user id, a card or a barcode in the id data names the person.
            string code = (string)data["employeeCode"] ?? ((data["registerEventIdData"] as JArray) ?? new JArray())
                .Where(d => new[] { "USER_ID", "RFID", "BARCODE" }.Contains((string)d["idDataSubType"]) && d["templateData"]?.Type == JTokenType.String)
                .Select(d => Encoding.UTF8.GetString(Convert.FromBase64String((string)d["templateData"]))).FirstOrDefault();
            var person = personId != 0 ? Find("person", "personId", personId.ToString()) : Find("person", "employeeCode", code);
            if (person == null)
            {
                return Response(null, "USER_NOT_AVAILABLE");
            }
            var eventLog = AddEventLog(person, (string)data["time"], data["timezone"]?.Value<long>() ?? 0, (string)data["eventType"],
                data["lat"]?.Value<double>() ?? 0, data["lon"]?.Value<double>() ?? 0, (string)data["eventOrigin"]);
            eventLog["address"] = data["address"];
            eventLog["idData"] = data["registerEventIdData"] ?? new JArray();
            return Response(new JObject { ["eventLog"] = eventLog });
        }

        private JToken Record(Dictionary<string, string> query, JArray idData)
        {
            var person = Find("person", "personId", query["personId"]);
            if (person == null)
            {
                return Response(null, "USER_NOT_AVAILABLE");
            }
            double lat = query.TryGetValue("lat", out string latText) ? double.Parse(latText, CultureInfo.InvariantCulture) : 1000;
            double lon = query.TryGetValue("lon", out string lonText) ? double.Parse(lonText, CultureInfo.InvariantCulture) : 1000;
            var eventLog = AddEventLog(person, query["time"], long.Parse(query["timezone"]), null, lat, lon, null);
            eventLog["idData"] = idData;
            eventLog["bypass"] = query.TryGetValue("bypass", out string bypass) ? bypass : null;
            eventLog["peripheralCode"] = query.TryGetValue("peripheral_code", out string peripheralCode) ? peripheralCode : null;
            return Response(new JObject { ["eventLog"] = eventLog });
        }

        private JToken GuardRecord(Dictionary<string, string> query)
        {
            var person = Find("person", "personId", Value(query, "person_id"));
            if (person == null)
            {
                return Response(null, "USER_NOT_AVAILABLE");
            }
            var eventLog = AddEventLog(person, DateTime.Now.ToString(TimeFormat), 0, query["event_type"], 1000, 1000, "GUARD");
            eventLog["guardOfEventId"] = Value(query, "event_id");
            long? errorEventId = Value(query, "error_event_id") is string errorId ? long.Parse(errorId) : (long?)null;
            if (errorEventId != null)
            {
                Find("unidentified", "unidentifiedEventId", errorEventId.ToString())?.Add("resolvedByEventId", eventLog["eventId"]);
            }
            return Response(new JObject { ["eventLog"] = eventLog, ["errorEventId"] = errorEventId });
        }

        private JObject AddEventLog(JObject person, string time, long timeZone, string eventType, double lat, double lon, string origin)
        {
            if (eventType == null)
            {
                // a check-in follows the person's check-out, and the other way round
                var previous = eventLogs.LastOrDefault(e => (long)e["person"]["personId"] == (long)person["personId"]);
                eventType = previous != null && (string)previous["eventType"] == "CHECKIN" ? "CHECKOUT" : "CHECKIN";
            }
            var eventLog = new JObject
            {
                ["eventId"] = nextId++,
                ["person"] = person,
                ["device"] = Device,
                ["eventTime"] = time,
                ["eventTimeLocal"] = time,
                ["eventTimeZone"] = timeZone,
                ["eventType"] = eventType,
                ["latitude"] = lat,
                ["longitude"] = lon,
                ["eventOrigin"] = origin,
                ["createdAt"] = DateTime.Now.ToString("s"),
                ["modifiedAt"] = DateTime.Now.ToString("s")
            };
            eventLogs.Add(eventLog);
            Touch("eventlogviews");
            return eventLog;
        }

        private JObject PushEventlogView(JObject view)
        {
            var same = List("eventlogviews").FirstOrDefault(s => (string)s.Item["personSystemId"] == (string)view["personSystemId"] && (string)s.Item["eventTime"] == (string)view["eventTime"]);
            string status = "SUCCESS";
            if (view["delete"]?.Value<bool>() == true)
            {
                List("eventlogviews").RemoveAll(s => (string)s.Item["eventId"] == (string)view["eventId"]);
            }
            else if (same != null && (view["eventId"] == null || view["eventId"].Type == JTokenType.Null))
            {
                status = "OFFLINE_EVENT_ALREADY_EXISTS";
                view = same.Item;
            }
            else
            {
                view = Upsert("eventlogviews", view, "eventId");
            }
            return new JObject { ["syncEventlogView"] = view, ["responseStatus"] = status };
        }

        private JArray EventlogViews(DateTime? updateAfter)
        {
            var views = Array("eventlogviews", updateAfter);
            foreach (var e in eventLogs.Where(e => updateAfter == null || DateTime.Parse((string)e["modifiedAt"], CultureInfo.InvariantCulture) > updateAfter))
            {
                views.Add(new JObject
                {
                    ["eventId"] = e["eventId"],
                    ["eventTime"] = e["eventTime"],
                    ["eventTimezone"] = e["eventTimeZone"],
                    ["eventType"] = e["eventType"],
                    ["eventLatitude"] = e["latitude"],
                    ["eventLongitude"] = e["longitude"],
                    ["personSystemId"] = e["person"]["systemId"],
                    ["employeeCode"] = e["person"]["employeeCode"]
                });
            }
            return views;
        }

        /// <summary>Check-in to check-out spans of the device's assigned person (of every person when none is assigned).</summary>
        private List<Tuple<DateTime, DateTime>> WorkPeriods()
        {
            long? assigned = (long?)Device?["assignedUser"]?["personId"];
            var periods = new List<Tuple<DateTime, DateTime>>();
            foreach (var events in eventLogs.Where(e => assigned == null || (long)e["person"]["personId"] == assigned).GroupBy(e => (long)e["person"]["personId"]))
            {
                DateTime? checkIn = null;
                foreach (var e in events.OrderBy(e => (string)e["eventTime"]))
                {
                    DateTime time = DateTime.ParseExact((string)e["eventTime"], TimeFormat, CultureInfo.InvariantCulture);
                    if ((string)e["eventType"] == "CHECKIN")
                    {
                        checkIn = time;
                    }
                    else if ((string)e["eventType"] == "CHECKOUT" && checkIn != null)
                    {
                        periods.Add(Tuple.Create(checkIn.Value, time));
                        checkIn = null;
                    }
                }
            }
            return periods;
        }

        /// <summary>Worked seconds between start and end.</summary>
        private JObject Report(DateTime start, DateTime end)
        {
            var periods = WorkPeriods().Where(p => p.Item1 >= start && p.Item1 < end).ToList();
            var report = new JObject
            {
                ["periodStart"] = start.ToString("s"),
                ["periodEnd"] = end.ToString("s"),
                ["totalWorkhours"] = (long)periods.Sum(p => (p.Item2 - p.Item1).TotalSeconds)
            };
            if (periods.Count > 0)
            {
                report["firstCheckin"] = periods.Min(p => p.Item1).ToString("s");
                report["lastCheckout"] = periods.Max(p => p.Item2).ToString("s");
            }
            return report;
        }

        private JObject Summary(DateTime start, DateTime end)
        {
            var periods = WorkPeriods().Where(p => p.Item1 >= start && p.Item1 < end).ToList();
            return new JObject
            {
                ["workHours"] = (long)periods.Sum(p => (p.Item2 - p.Item1).TotalSeconds),
                ["workDays"] = periods.Select(p => p.Item1.Date).Distinct().Count()
            };
        }

        private JToken UpdateLicense(JObject licenseView)
        {
            foreach (JObject log in (licenseView["licenseStatus"] as JArray)?.Children<JObject>() ?? Enumerable.Empty<JObject>())
            {
                LicenseStatusLogs.Add(log);
            }
            if (licenseView["license"] is JObject license && license.Properties().Any(p => p.Value.Type != JTokenType.Null))
            {
                License = license;
                Touch("license");
            }
            // the stand-in issues no licence: what the device holds is kept and given back, nothing new is made
            return Response(new JObject { ["licenseStatus"] = new JArray(LicenseStatusLogs), ["license"] = License, ["requestLicense"] = false });
        }

        private JToken IdentifyFaces(Dictionary<string, byte[]> parts)
        {
            string image = parts.TryGetValue("imagefile", out byte[] bytes) ? Convert.ToBase64String(bytes) : null;
            var found = Enrolments.Where(e => image != null && (string)e["imagefile"] == image && e["personId"] != null)
                .Select(e => Find("person", "personId", (string)e["personId"])).Where(p => p != null)
                .Select(p => new JObject { ["person"] = p, ["score"] = 100 });
            return Response(new JArray(found));
        }

        private JObject PersonPage(Dictionary<string, string> query)
        {
            DateTime? updateAfter = UpdateAfter(query);
            long personId = query.TryGetValue("person_id", out string id) ? long.Parse(id) : 0;
            var found = List("person").Where(s => updateAfter == null || s.ReceivedAt > updateAfter)
                .Select(s => s.Item).Where(p => personId == 0 || (long)p["personId"] > personId).ToList();
            return Page(found, int.Parse(query["page_number"]), int.Parse(query["page_size"]));
        }

        private static JObject Page(List<JObject> items, int pageNumber, int pageSize)
        {
            if (pageSize <= 0)
            {
                return new JObject { ["data"] = new JArray(items), ["pageNumber"] = 1, ["pageSize"] = items.Count, ["totalPages"] = 1 };
            }
            pageNumber = Math.Max(pageNumber, 1);
            return new JObject
            {
                ["data"] = new JArray(items.Skip((pageNumber - 1) * pageSize).Take(pageSize)),
                ["pageNumber"] = pageNumber,
                ["pageSize"] = pageSize,
                ["totalPages"] = (items.Count + pageSize - 1) / pageSize
            };
        }

        private static string Value(Dictionary<string, string> query, string name)
        {
            return query.TryGetValue(name, out string value) && value != "" ? value : null;
        }

        private static DateTime? UpdateAfter(Dictionary<string, string> query)
        {
            return query.TryGetValue("update_after", out string text) ? DateTime.ParseExact(text, TimeFormat, CultureInfo.InvariantCulture) : (DateTime?)null;
        }

        private JArray Array(string collection, DateTime? updateAfter)
        {
            return new JArray(List(collection).Where(s => updateAfter == null || s.ReceivedAt > updateAfter).Select(s => s.Item));
        }

        private List<Stored> List(string collection)
        {
            if (!collections.TryGetValue(collection, out List<Stored> list))
            {
                collections[collection] = list = new List<Stored>();
            }
            return list;
        }

        private void Touch(string collection)
        {
            changes[collection] = DateTime.Now;
        }

        private static readonly Dictionary<string, string> Keys = new Dictionary<string, string>
        {
            ["person"] = "personId", ["groups"] = "groupId", ["group_memberships"] = "membershipId", ["task"] = "taskId",
            ["roster"] = "rosterId", ["roster_item"] = "rosterItemId", ["passes"] = "passId", ["settings"] = "settingKey",
            ["restricted_locations"] = "locationId"
        };

        /// <summary>Stores an item under its key, giving it a new id when it has none, and replaces an item with the same key (persons also by system id).</summary>
        private JObject Upsert(string collection, JObject item, string key = null)
        {
            key = key ?? (Keys.TryGetValue(collection, out string k) ? k : "id");
            var list = List(collection);
            Stored same = list.FirstOrDefault(s => item[key] != null && item[key].Type != JTokenType.Null && (string)item[key] != "0" && (string)s.Item[key] == (string)item[key])
                ?? list.FirstOrDefault(s => collection == "person" && item["systemId"] != null && (string)s.Item["systemId"] == (string)item["systemId"]);
            if (same != null)
            {
                item[key] = same.Item[key];
                list.Remove(same);
            }
            else if (item[key] == null || item[key].Type == JTokenType.Null || (string)item[key] == "0")
            {
                item[key] = nextId++;
            }
            if (collection == "person" && (item["systemId"] == null || item["systemId"].Type == JTokenType.Null))
            {
                item["systemId"] = Guid.NewGuid().ToString();
            }
            list.Add(new Stored { Item = item, ReceivedAt = DateTime.Now });
            Touch(collection);
            return item;
        }

        private JObject Find(string collection, string key, string value)
        {
            return value == null ? null : List(collection).Select(s => s.Item).FirstOrDefault(i => (string)i[key] == value);
        }

        private static JObject Response(JToken value, string statusCode = "SUCCESS")
        {
            return new JObject { ["returnValue"] = value, ["statusCode"] = statusCode, ["statusDescription"] = statusCode };
        }

        private static JToken Parse(byte[] body)
        {
            using (var reader = new JsonTextReader(new StringReader(Encoding.UTF8.GetString(body))) { DateParseHandling = DateParseHandling.None })
            {
                return body.Length == 0 ? JValue.CreateNull() : JToken.ReadFrom(reader);
            }
        }

        private static Dictionary<string, string> ParseForm(string text)
        {
            var form = new Dictionary<string, string>();
            foreach (string pair in text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = pair.IndexOf('=');
                string name = Uri.UnescapeDataString((equals < 0 ? pair : pair.Substring(0, equals)).Replace('+', ' '));
                form[name] = equals < 0 ? "" : Uri.UnescapeDataString(pair.Substring(equals + 1).Replace('+', ' '));
            }
            return form;
        }

        /// <summary>Splits a multipart/form-data body into its parts by name.</summary>
        private static Dictionary<string, byte[]> Multipart(string contentType, byte[] body)
        {
            var parts = new Dictionary<string, byte[]>();
            string boundary = contentType.Split(';').Select(p => p.Trim()).First(p => p.StartsWith("boundary=")).Substring("boundary=".Length).Trim('"');
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
            int start = IndexOf(body, delimiter, 0);
            while (start >= 0)
            {
                int headerStart = start + delimiter.Length + 2;
                int next = IndexOf(body, delimiter, headerStart);
                if (next < 0)
                {
                    break;
                }
                int headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), headerStart);
                string headers = Encoding.UTF8.GetString(body, headerStart, headerEnd - headerStart);
                string name = headers.Split(';').Select(h => h.Trim()).FirstOrDefault(h => h.StartsWith("name="))?.Substring("name=".Length).Split('\r')[0].Trim('"');
                int dataStart = headerEnd + 4;
                byte[] data = new byte[next - 2 - dataStart];
                Buffer.BlockCopy(body, dataStart, data, 0, data.Length);
                if (name != null)
                {
                    parts[name] = data;
                }
                start = next;
            }
            return parts;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                {
                    j++;
                }
                if (j == pattern.Length)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
