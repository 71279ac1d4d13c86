// Stand-in for the network iris/face access terminal (a device, not rebuilt): answers the
// terminal's REST routes under /1.0/ on 127.0.0.1 from what it was sent and what it holds, and
// answers UDP discovery. Capture results and previews are the data a test hands it.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TerminalStandIn
{
    public class TerminalServer : IDisposable
    {
        public const int DiscoveryPort = 9900;
        public const int DiscoveryReplyPort = 9901;

        private delegate Reply Handler(Match path, NameValueCollection query, JToken body);

        private class Reply
        {
            public int Status = 200;
            public JToken Body;
        }

        private class Route
        {
            public string Method;
            public Regex Path;
            public bool NeedsLock;
            public Handler Handler;
        }

        private readonly object _sync = new object();
        private readonly List<Route> _routes = new List<Route>();
        private HttpListener _listener;
        private Thread _thread;
        private UdpClient _discovery;
        private int _nextLogId = 1;

        public int Port { get; private set; }

        // What the terminal holds.
        public string Version { get; set; } = "1.2.3.40";
        public string SerialNumber { get; set; } = "K123456789012";
        public string LoginID { get; set; } = "root";
        public string LoginPassword { get; set; } = "<DEFAULT_PASSWORD>";
        public string CameraMode { get; set; } = "Recog";
        public int RecordVersion { get; set; } = 7;
        public int ManualOperation { get; set; } = 2;
        public int CurrentDoorStatus { get; set; } = 1;
        public string LockUID { get; private set; }
        public bool Capturing { get; private set; }
        public NameValueCollection CaptureOptions { get; private set; }
        public JObject NextCapture { get; set; }
        public JObject Preview { get; set; }
        public JObject LastControl { get; private set; }
        public readonly Dictionary<string, JObject> Config = new Dictionary<string, JObject>();
        public readonly Dictionary<string, JObject> Users = new Dictionary<string, JObject>();
        public readonly List<JObject> Faces = new List<JObject>();
        public readonly Dictionary<string, JArray> Cards = new Dictionary<string, JArray>();
        public readonly List<JObject> Logs = new List<JObject>();
        public readonly List<JObject> MatchData = new List<JObject>();
        public readonly List<JObject> ScheduleTypes = new List<JObject>();
        public readonly List<JObject> Schedules = new List<JObject>();
        public readonly List<JObject> SpecialDays = new List<JObject>();
        public int DeviceSchedule { get; private set; } = -1;

        public TerminalServer(int port)
        {
            Port = port;
            AddRoutes();
        }

        public void Start()
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", Port));
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        public void Dispose()
        {
            if (_listener != null)
            {
                _listener.Close();
                _listener = null;
            }
            if (_discovery != null)
            {
                _discovery.Close();
                _discovery = null;
            }
        }

        /// <summary>
        /// Opens a lock session as the terminal's own lock call does, for a client that is handed
        /// the session instead of asking for it.
        /// </summary>
        public string ClaimLock()
        {
            lock (_sync)
                return LockUID = Guid.NewGuid().ToString("N");
        }

        public JObject AddLog(string eventType, string userUuid, string info, string additionalData, DateTime timestamp)
        {
            lock (_sync)
            {
                JObject log = new JObject
                {
                    ["id"] = _nextLogId++,
                    ["event_type"] = eventType,
                    ["timestamp"] = timestamp.ToString("yyyy-MM-ddTHH:mm:ss"),
                    ["user_uuid"] = userUuid,
                    ["info"] = info,
                    ["additional_data"] = additionalData,
                    ["matched_faceimage_data"] = "",
                };
                Logs.Add(log);
                return log;
            }
        }

        #region HTTP
        private void Serve()
        {
            HttpListener listener = _listener;
            while (listener != null && listener.IsListening)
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
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            Reply reply;
            try
            {
                string text;
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    text = reader.ReadToEnd();
                // Calls without a JSON body may still carry a placeholder body; it is ignored.
                JToken body = null;
                if (context.Request.ContentType != null && context.Request.ContentType.StartsWith("application/json") && !string.IsNullOrWhiteSpace(text) && text.TrimStart().StartsWith("{"))
                    body = JToken.Parse(text);
                reply = Dispatch(context.Request.HttpMethod, context.Request.Url.AbsolutePath, context.Request.QueryString, body);
            }
            catch (Exception e)
            {
                reply = new Reply { Status = 400, Body = new JObject { ["error"] = e.Message } };
            }

            try
            {
                context.Response.StatusCode = reply.Status;
                if (reply.Body != null)
                {
                    byte[] data = Encoding.UTF8.GetBytes(reply.Body.ToString(Formatting.None));
                    context.Response.ContentType = "application/json";
                    context.Response.ContentLength64 = data.Length;
                    context.Response.OutputStream.Write(data, 0, data.Length);
                }
                else
                {
                    context.Response.ContentLength64 = 0;
                }
                context.Response.Close();
            }
            catch (Exception)
            {
                // The client went away.
            }
        }

        private Reply Dispatch(string method, string path, NameValueCollection query, JToken body)
        {
            lock (_sync)
            {
                foreach (Route route in _routes)
                {
                    if (route.Method != method)
                        continue;
                    Match match = route.Path.Match(Uri.UnescapeDataString(path));
                    if (!match.Success)
                        continue;
                    if (route.NeedsLock && (LockUID == null || query["lock_uid"] != LockUID))
                        return new Reply { Status = 501 };
                    return route.Handler(match, query, body) ?? new Reply();
                }
                return new Reply { Status = 404 };
            }
        }

        private void On(string method, string pattern, Handler handler, bool needsLock = true)
        {
            _routes.Add(new Route { Method = method, Path = new Regex("^" + pattern + "$"), NeedsLock = needsLock, Handler = handler });
        }

        private static Reply Json(JToken body)
        {
            return new Reply { Body = body };
        }

        private static Reply Status(int status)
        {
            return new Reply { Status = status };
        }

        private static int Int(NameValueCollection query, string name, int missing)
        {
            int value;
            return int.TryParse(query[name], out value) ? value : missing;
        }

        private static JObject Page(IEnumerable<JToken> all, NameValueCollection query, int defaultPageSize = 50)
        {
            List<JToken> items = all.ToList();
            int page = Math.Max(1, Int(query, "page", 1));
            int pageSize = Int(query, "page_size", defaultPageSize);
            List<JToken> slice = items.Skip((page - 1) * pageSize).Take(pageSize).ToList();
            return new JObject
            {
                ["status_code"] = 200,
                ["reason_phrase"] = "OK",
                ["items"] = new JArray(slice),
                ["page"] = page,
                ["page_size"] = pageSize,
                ["total"] = items.Count,
                ["has_more"] = page * pageSize < items.Count,
            };
        }

        private static JObject Collection(IEnumerable<JToken> items)
        {
            JArray array = new JArray(items);
            return new JObject { ["status_code"] = 200, ["items"] = array, ["page"] = 1, ["page_size"] = array.Count, ["total"] = array.Count, ["has_more"] = false };
        }

        private static DateTime Day(string text)
        {
            string[] formats = { "yyyyMMdd", "yyyy-MM-dd", "yyyyMMddHHmmss", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-dd HH:mm:ss" };
            return DateTime.ParseExact(text, formats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None);
        }

        private IEnumerable<JObject> LogsBetween(string type, string fromDate, string toDate)
        {
            DateTime from = fromDate == null ? DateTime.MinValue : Day(fromDate).Date;
            DateTime to = toDate == null ? DateTime.MaxValue : Day(toDate).Date.AddDays(1);
            return Logs.Where(log =>
            {
                DateTime time = DateTime.Parse((string)log["timestamp"], System.Globalization.CultureInfo.InvariantCulture);
                return (type == null || (string)log["event_type"] == type) && time >= from && time < to;
            });
        }

        private IEnumerable<JObject> LogsById(NameValueCollection query)
        {
            int min = Int(query, "min", int.MinValue);
            int max = Int(query, "max", int.MaxValue);
            string type = query["type"];
            return Logs.Where(log => (int)log["id"] >= min && (int)log["id"] <= max && (type == null || (string)log["event_type"] == type));
        }
        #endregion

        #region Routes
        private void AddRoutes()
        {
            // Session.
            On("GET", "/1.0/version", (m, q, b) => Json(new JObject { ["version"] = Version }), false);
            On("POST", "/1.0/lock", (m, q, b) => Lock(b, false), false);
            On("PUT", "/1.0/lock", (m, q, b) => Lock(b, true), false);
            On("DELETE", "/1.0/lock/(?<uid>[^/]+)", (m, q, b) =>
            {
                if (m.Groups["uid"].Value != LockUID)
                    return Status(404);
                LockUID = null;
                Capturing = false;
                return null;
            }, false);
            On("PUT", "/1.0/lock/chpasswd", (m, q, b) =>
            {
                if ((string)b["id"] != LoginID || (string)b["password"] != LoginPassword)
                    return Status(400);
                LoginPassword = (string)b["new_password"];
                return null;
            }, false);
            On("POST", "/1.0/heartbeat", (m, q, b) => null, false);
            On("GET", "/1.0/test", (m, q, b) => null, false);

            // Configuration.
            On("GET", "/1.0/config/curDoorStatus", (m, q, b) => Json(new JObject { ["cur_door_status"] = CurrentDoorStatus }));
            On("GET", "/1.0/config/door-status", (m, q, b) => Json(new JObject { ["door_sensor"] = CurrentDoorStatus, ["relay"] = 0, ["rte"] = 0, ["tamper"] = 0 }));
            On("PUT", "/1.0/config/relay", (m, q, b) => null);
            On("GET", "/1.0/config/(?<title>[^/]+)/(?<type>[^/]+)", (m, q, b) =>
            {
                JObject value;
                if (!Config.TryGetValue(m.Groups["title"].Value, out value))
                    value = new JObject { ["title"] = m.Groups["title"].Value, ["string"] = "", ["int"] = 0, ["float"] = 0.0, ["bool"] = false };
                return Json(value);
            });
            On("PUT", "/1.0/config/(?<title>[^/]+)/(?<type>[^/]+)", (m, q, b) =>
            {
                string title = m.Groups["title"].Value;
                JObject value;
                if (!Config.TryGetValue(title, out value))
                    Config[title] = value = new JObject { ["title"] = title, ["string"] = "", ["int"] = 0, ["float"] = 0.0, ["bool"] = false };
                string type = m.Groups["type"].Value;
                value[type] = b[type];
                return null;
            });
            On("GET", "/1.0/camera", (m, q, b) => Json(new JObject { ["serial_number"] = SerialNumber, ["camera_mode"] = CameraMode, ["audio_enabled"] = true }));
            On("POST", "/1.0/camera", (m, q, b) =>
            {
                CameraMode = (string)b["camera_mode"];
                return Json(new JObject { ["success"] = true, ["status"] = "Success set mode" });
            });

            // Capture.
            On("POST", "/1.0/camera/control/start", (m, q, b) =>
            {
                if (Capturing)
                    return Json(new JObject { ["success"] = false, ["status"] = "Already started" });
                Capturing = true;
                CaptureOptions = new NameValueCollection(q);
                return Json(new JObject { ["success"] = true, ["status"] = "Started" });
            });
            On("POST", "/1.0/camera/control/stop", (m, q, b) =>
            {
                Capturing = false;
                return Json(new JObject { ["success"] = true, ["status"] = "Stopped camera" });
            });
            On("GET", "/1.0/camera/control", (m, q, b) => Json(new JObject { ["success"] = true, ["status"] = Capturing ? "Started" : "Stopped" }));
            On("POST", "/1.0/camera/control/(poweroff|reboot)", (m, q, b) => null);
            On("POST", "/1.0/camera/control/setDeviceTime/(?<date>[^/]+)", (m, q, b) => null);
            On("GET", "/1.0/preview", (m, q, b) => Json(Preview ?? new JObject { ["left_eye"] = "", ["right_eye"] = "", ["face_image"] = "" }));
            On("GET", "/1.0/biometric-data(/ver1|/ver2)?", (m, q, b) => Json(Collection(Capturing && NextCapture != null ? new[] { NextCapture } : new JObject[0])));
            On("DELETE", "/1.0/biometric-data/(?<id>[^/]+)", (m, q, b) =>
            {
                if (NextCapture != null && (string)NextCapture["encounter_id"] == m.Groups["id"].Value)
                {
                    NextCapture = null;
                    Capturing = false;
                }
                return null;
            });
            On("GET", "/1.0/match-data", (m, q, b) => Json(Collection(MatchData)));
            On("DELETE", "/1.0/match-data/(?<id>[^/]+)", (m, q, b) =>
            {
                MatchData.RemoveAll(x => (string)x["encounter_id"] == m.Groups["id"].Value);
                return null;
            });

            // Control.
            On("GET", "/1.0/control/manual", (m, q, b) => Json(new JObject { ["operation"] = ManualOperation }));
            On("POST", "/1.0/control/manual", (m, q, b) =>
            {
                ManualOperation = Int(q, "operation", ManualOperation);
                return null;
            });
            On("POST", "/1.0/control", (m, q, b) =>
            {
                LastControl = (JObject)b;
                return Json(new JObject { ["success"] = true, ["status"] = "Success" });
            });

            // Users, faces and cards.
            On("GET", "/1.0/subjects/record-version", (m, q, b) => Json(new JObject { ["record_version"] = RecordVersion }));
            On("GET", "/1.0/user", (m, q, b) => Json(Page(Users.Values, q)));
            On("POST", "/1.0/user/get-users", (m, q, b) => Json(new JObject { ["users"] = new JArray(b["list"].Select(id => (string)id).Where(Users.ContainsKey).Select(id => Users[id])) }));
            On("POST", "/1.0/user/add-users", (m, q, b) =>
            {
                foreach (JObject user in b["users"])
                    Users[(string)user["user_uuid"]] = user;
                RecordVersion++;
                return null;
            });
            On("PUT", "/1.0/user/delete-users", (m, q, b) =>
            {
                foreach (JToken id in b["list"])
                    Users.Remove((string)id);
                RecordVersion++;
                return null;
            });
            On("GET", "/1.0/user/(?<uuid>[^/]+)", (m, q, b) =>
            {
                JObject user;
                return Users.TryGetValue(m.Groups["uuid"].Value, out user) ? Json(user) : Status(404);
            });
            On("POST", "/1.0/user", (m, q, b) =>
            {
                string uuid = (string)b["user_uuid"];
                if (Users.ContainsKey(uuid))
                    return Status(409);
                Users[uuid] = (JObject)b;
                RecordVersion++;
                return null;
            });
            On("DELETE", "/1.0/user/(?<uuid>[^/]+)", (m, q, b) =>
            {
                if (!Users.Remove(m.Groups["uuid"].Value))
                    return Status(404);
                Faces.RemoveAll(x => (string)x["user_uuid"] == m.Groups["uuid"].Value);
                Cards.Remove(m.Groups["uuid"].Value);
                RecordVersion++;
                return null;
            });
            On("PUT", "/1.0/faces/is-exist/template", (m, q, b) =>
            {
                JObject same = Faces.FirstOrDefault(x => (string)x["face_feature"] == (string)b["face_feature"]);
                return Json(new JObject { ["duplicate_uuid"] = same == null ? "" : (string)same["user_uuid"] });
            });
            On("GET", "/1.0/faces", (m, q, b) => Json(Page(Faces, q)));
            On("GET", "/1.0/faces/(?<id>[^/]+)", (m, q, b) =>
            {
                IEnumerable<JObject> faces = Faces.Where(x => (string)x["user_uuid"] == m.Groups["id"].Value);
                if (q["subId"] == null)
                    return Json(Collection(faces));
                JObject face = faces.FirstOrDefault(x => (int)x["sub_id"] == Int(q, "subId", -1));
                return face == null ? Status(404) : Json(face);
            });
            On("POST", "/1.0/faces", (m, q, b) =>
            {
                if (Faces.Any(x => (string)x["user_uuid"] == (string)b["user_uuid"] && (int)x["sub_id"] == (int)b["sub_id"]))
                    return Status(409);
                Faces.Add((JObject)b);
                return null;
            });
            On("PUT", "/1.0/faces/(?<id>[^/]+)", (m, q, b) =>
            {
                int index = Faces.FindIndex(x => (string)x["user_uuid"] == m.Groups["id"].Value && (int)x["sub_id"] == Int(q, "subId", -1));
                if (index < 0)
                    return Status(404);
                Faces[index] = (JObject)b;
                return null;
            });
            On("DELETE", "/1.0/faces/(?<id>[^/]+)", (m, q, b) =>
                Faces.RemoveAll(x => (string)x["user_uuid"] == m.Groups["id"].Value && (int)x["sub_id"] == Int(q, "subId", -1)) > 0 ? null : Status(404));
            On("GET", "/1.0/cards/(?<uuid>[^/]+)", (m, q, b) =>
            {
                JArray cards;
                return Cards.TryGetValue(m.Groups["uuid"].Value, out cards) ? Json(new JObject { ["user_uuid"] = m.Groups["uuid"].Value, ["cards"] = cards }) : Status(404);
            });
            On("POST", "/1.0/cards", (m, q, b) =>
            {
                Cards[(string)b["user_uuid"]] = (JArray)b["cards"] ?? new JArray();
                return null;
            });
            On("DELETE", "/1.0/cards/(?<uuid>[^/]+)", (m, q, b) => Cards.Remove(m.Groups["uuid"].Value) ? null : Status(404));

            // Logs.
            On("GET", "/1.0/logs", (m, q, b) => Json(Page(q["order"] == "desc" ? Logs.AsEnumerable().Reverse() : Logs, q)));
            On("GET", "/1.0/logs/count", (m, q, b) => Json(new JObject { ["count"] = Logs.Count }));
            On("GET", "/1.0/logs/count/(?<from>[^/]+)/(?<to>[^/]+)", (m, q, b) => Json(new JObject { ["count"] = LogsBetween(null, m.Groups["from"].Value, m.Groups["to"].Value).Count() }));
            On("GET", "/1.0/logs/count/(?<type>[^/]+)/(?<from>[^/]+)/(?<to>[^/]+)", (m, q, b) => Json(new JObject { ["count"] = LogsBetween(m.Groups["type"].Value, m.Groups["from"].Value, m.Groups["to"].Value).Count() }));
            On("GET", "/1.0/logs/from/(to|to/type)", (m, q, b) => Json(Page(LogsById(q), q)));
            On("GET", "/1.0/logs/from/count", (m, q, b) => Json(Collection(Logs.Where(x => (int)x["id"] >= Int(q, "from", 0)).Take(Int(q, "count", 0)))));
            On("GET", "/1.0/logs/from/date/(?<from>[^/]+)", (m, q, b) => Json(Page(LogsBetween(null, m.Groups["from"].Value, null), q)));
            On("GET", "/1.0/logs/fromto/(?<from>[^/]+)/(?<to>[^/]+)", (m, q, b) => Json(Page(LogsBetween(null, m.Groups["from"].Value, m.Groups["to"].Value), q)));
            On("GET", "/1.0/logs/fromto/(?<type>[^/]+)/(?<from>[^/]+)/(?<to>[^/]+)", (m, q, b) => Json(Page(LogsBetween(m.Groups["type"].Value, m.Groups["from"].Value, m.Groups["to"].Value), q)));
            On("GET", "/1.0/logs/(?<id>\\d+)", (m, q, b) =>
            {
                JObject log = Logs.FirstOrDefault(x => (int)x["id"] == int.Parse(m.Groups["id"].Value));
                return log == null ? Status(404) : Json(log);
            });
            On("POST", "/1.0/logs/vacuum", (m, q, b) => null);
            On("DELETE", "/1.0/logs", (m, q, b) =>
            {
                List<JObject> doomed = LogsById(q).ToList();
                Logs.RemoveAll(doomed.Contains);
                return null;
            });
            On("DELETE", "/1.0/logs/db", (m, q, b) =>
            {
                Logs.Clear();
                return null;
            });
            On("DELETE", "/1.0/logs/(?<id>\\d+)", (m, q, b) => Logs.RemoveAll(x => (int)x["id"] == int.Parse(m.Groups["id"].Value)) > 0 ? null : Status(404));
            On("DELETE", "/1.0/logs/fromto/(?<type>[^/]+)", (m, q, b) =>
            {
                Logs.RemoveAll(x => (string)x["event_type"] == m.Groups["type"].Value);
                return null;
            });
            On("DELETE", "/1.0/logs/fromto/(?<from>[^/]+)/(?<to>[^/]+)", (m, q, b) =>
            {
                List<JObject> doomed = LogsBetween(null, m.Groups["from"].Value, m.Groups["to"].Value).ToList();
                Logs.RemoveAll(doomed.Contains);
                return null;
            });
            On("DELETE", "/1.0/logs/fromto/(?<type>[^/]+)/(?<from>[^/]+)/(?<to>[^/]+)", (m, q, b) =>
            {
                List<JObject> doomed = LogsBetween(m.Groups["type"].Value, m.Groups["from"].Value, m.Groups["to"].Value).ToList();
                Logs.RemoveAll(doomed.Contains);
                return null;
            });

            // Access schedules.
            AddScheduleRoutes("type-info", ScheduleTypes, "st_idx", "sti_idx");
            AddScheduleRoutes("schedule-info", Schedules, "sc_idx", "si_idx");
            On("GET", "/1.0/schedule/specialday-info", (m, q, b) => Json(Collection(SpecialDays.Where(x => SpecialDayMatches(x, q)))));
            On("POST", "/1.0/schedule/specialday-info", (m, q, b) =>
            {
                SpecialDays.AddRange(b["items"].Cast<JObject>());
                return Json(Collection(SpecialDays));
            });
            On("PUT", "/1.0/schedule/specialday-info", (m, q, b) =>
            {
                int index = SpecialDays.FindIndex(x => (string)x["sd_type"] == (string)b["sd_type"] && (string)x["uuid"] == (string)b["uuid"] && (string)x["sd_date"] == (string)b["sd_date"]);
                if (index < 0)
                    return Status(404);
                SpecialDays[index] = (JObject)b;
                return null;
            });
            On("DELETE", "/1.0/schedule/specialday-info", (m, q, b) =>
            {
                SpecialDays.RemoveAll(x => SpecialDayMatches(x, q));
                return null;
            });
            On("POST", "/1.0/schedule/device-schedule", (m, q, b) =>
            {
                DeviceSchedule = Int(q, "sc_idx", -1);
                return null;
            });
            On("DELETE", "/1.0/schedule/all", (m, q, b) =>
            {
                ScheduleTypes.Clear();
                Schedules.Clear();
                SpecialDays.Clear();
                DeviceSchedule = -1;
                return null;
            });
        }

        private static bool SpecialDayMatches(JObject day, NameValueCollection query)
        {
            return (query["sd_type"] == null || (string)day["sd_type"] == query["sd_type"])
                && (query["uuid"] == null || (string)day["uuid"] == query["uuid"])
                && (string.IsNullOrEmpty(query["sd_date"]) || (string)day["sd_date"] == query["sd_date"]);
        }

        private void AddScheduleRoutes(string name, List<JObject> store, string idKey, string indexKey)
        {
            Func<JObject, NameValueCollection, bool> matches = (item, q) =>
                (q[idKey] == null || (int)item[idKey] == Int(q, idKey, -1)) && (q[indexKey] == null || (int)item[indexKey] == Int(q, indexKey, -1));

            On("GET", "/1.0/schedule/" + name, (m, q, b) => Json(Collection(store.Where(x => matches(x, q)))));
            On("POST", "/1.0/schedule/" + name, (m, q, b) =>
            {
                store.AddRange(b["items"].Cast<JObject>());
                return Json(Collection(store));
            });
            On("PUT", "/1.0/schedule/" + name, (m, q, b) =>
            {
                int index = store.FindIndex(x => (int)x[idKey] == (int)b[idKey] && (int)x[indexKey] == (int)b[indexKey]);
                if (index < 0)
                    return Status(404);
                store[index] = (JObject)b;
                return null;
            });
            On("DELETE", "/1.0/schedule/" + name, (m, q, b) =>
            {
                store.RemoveAll(x => matches(x, q));
                return null;
            });
        }

        private Reply Lock(JToken body, bool steal)
        {
            if (body != null && body.Type == JTokenType.Object && ((string)body["id"] != LoginID || (string)body["password"] != LoginPassword))
                return Status(400);
            if (!steal && LockUID != null)
                return Status(409);
            LockUID = Guid.NewGuid().ToString("N");
            return Json(new JObject { ["lock_uid"] = LockUID });
        }
        #endregion

        #region Discovery
        /// <summary>
        /// Answers a discovery request (first byte 0x0A) sent to the given port with this
        /// terminal's announcement, sent back to the asker's address on the reply port.
        /// </summary>
        public void StartDiscovery(int port = DiscoveryPort, int replyPort = DiscoveryReplyPort)
        {
            _discovery = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
            UdpClient discovery = _discovery;
            Thread thread = new Thread(() =>
            {
                while (true)
                {
                    IPEndPoint asker = new IPEndPoint(IPAddress.Any, 0);
                    byte[] request;
                    try
                    {
                        request = discovery.Receive(ref asker);
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    if (request.Length == 0 || request[0] != 0x0A)
                        continue;

                    byte[] answer = DiscoveryAnswer();
                    discovery.Send(answer, answer.Length, new IPEndPoint(asker.Address, replyPort));
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        private byte[] DiscoveryAnswer()
        {
            // Field widths of the terminal's packed announcement, in order.
            var fields = new[]
            {
                Tuple.Create("cmd", 1), Tuple.Create("mac", 32), Tuple.Create("dhcp", 6), Tuple.Create("if_name", 16),
                Tuple.Create("ip", 32), Tuple.Create("gw", 32), Tuple.Create("subnet", 32), Tuple.Create("model", 32),
                Tuple.Create("fw_ver", 16), Tuple.Create("device_id", 16), Tuple.Create("kernel_ver", 16), Tuple.Create("hw_ver", 16),
                Tuple.Create("boot_ver", 16), Tuple.Create("root_ver", 16), Tuple.Create("recovery_ver", 16), Tuple.Create("app_ver", 16),
                Tuple.Create("site", 32), Tuple.Create("ota_ver", 64), Tuple.Create("fpga_fps", 4), Tuple.Create("verify", 3),
                Tuple.Create("facedetectalgo", 16), Tuple.Create("irismatchalgo", 16), Tuple.Create("tmplate", 16 * 36 + 2),
            };
            var values = new Dictionary<string, string>
            {
                { "mac", "00:11:22:33:44:55" }, { "dhcp", "1" }, { "if_name", "eth0" }, { "ip", "127.0.0.1" },
                { "gw", "127.0.0.1" }, { "subnet", "255.0.0.0" }, { "model", "EF-45ML" }, { "fw_ver", Version },
                { "device_id", SerialNumber }, { "app_ver", Version },
            };

            List<byte> bytes = new List<byte>();
            foreach (var field in fields)
            {
                byte[] value = new byte[field.Item2];
                if (field.Item1 == "cmd")
                    value[0] = 11;
                else if (values.ContainsKey(field.Item1))
                {
                    byte[] text = Encoding.ASCII.GetBytes(values[field.Item1]);
                    Array.Copy(text, value, Math.Min(text.Length, value.Length - 1));
                }
                bytes.AddRange(value);
            }
            return bytes.ToArray();
        }
        #endregion
    }
}
