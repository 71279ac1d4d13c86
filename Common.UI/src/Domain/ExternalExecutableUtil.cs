/*
 * Runs the external actions configured for an event. RunExternalExecutables picks the peripherals
 * involved and keeps the executables whose trigger flags match the event type. It builds named
 * arguments from the event report and passes each executable to ExecuteExternalExecutable. That
 * method reads the path string as a JSON config list, a single JSON config, an absolute URI or an
 * executable path, in that order. It then dispatches each config by URI scheme to HTTP, Bluetooth
 * serial, TCP, UDP, MQTT or a process launch. The only shared state is the static PARAMETERPATH
 * table and the logger.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using InTheHand.Net;
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using NCheck.Core.Util.URLUtils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Ioc;

namespace Common.UI.Domain
{
    public class ExternalExecutableUtil
    {
        private static readonly ILogger Log = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Maps the symbolic names allowed in PARAMETER-type data entries to JSON paths in the
        /// serialized data object; only getParamData reads it, and a name missing here, such as
        /// PERIPHERAL_CODE, resolves to a null value.
        /// </summary>
        private static Dictionary<string, string> PARAMETERPATH = new Dictionary<string, string>()
        {
            { "EVENT", "eventLog.eventType" },
            { "SEQUENCE_ID", "eventLog.eventId" },
            { "TIMESTAMP", "eventLog.eventTimeLocal" },
            { "USER_REF", "eventLog.person.employeeCode" },
            { "USER_NAME", "eventLog.person.fullName" },
            { "SHIFT_CODE", "eventLog.task.name" },
            { "LOCATION", "eventLog.longitude" },
            { "USER_STATUS", "eventLog.person.blocked" },
            { "ADDRESS", "eventLog.person.address" }
        };

        /// <summary>
        /// The mode decides which peripherals count. Identification and biometric-or-ID take the
        /// first registered entry only, so the list must then hold at least one element.
        /// Verification takes every entry. Any other mode leaves the list empty.
        /// </summary>
        public static void RunExternalExecutables(EventReport eventReport, PeripheralConfigMode mode, List<EventIdData> registerEventIdData, List<ExternalExecutable> externalExecutableList, ClientInfo clientInfo)
        {
            var peripherals = new List<Peripheral>();

            if (mode == PeripheralConfigMode.IDENTIFICATION || mode == PeripheralConfigMode.BIOMETRIC_OR_ID)
                peripherals.Add(registerEventIdData.FirstOrDefault().Peripheral);
            else if (mode == PeripheralConfigMode.VERIFICATION)
            {
                foreach (var ed in registerEventIdData)
                {
                    peripherals.Add(ed.Peripheral);
                }
            }

            // A null report or log counts as UNIDENTIFIED, so only executables flagged for
            // unidentified events run.
            EventType eventType = EventType.UNIDENTIFIED;
            if (eventReport != null && eventReport.EventLog != null)
                eventType = eventReport.EventLog.EventType;

            foreach (var executable in GetExecutablesOnEventType(peripherals, eventType, externalExecutableList))
            {
                if (!string.IsNullOrEmpty(executable.ExecutablePath))
                {
                    try
                    {
                        var argData = GetExternalExecuatableArguments(executable, eventReport, peripherals, clientInfo);
                        ExecuteExternalExecutable(executable.ExecutablePath, argData, eventReport);
                        continue;
                    }
                    catch (Exception ep)
                    {
                        Log.Error("Failed to execute external executable: " + executable.ExecutablePath);
                        Log.Error(ep);
                        continue;
                    }
                }
                else
                {
                    // An empty path is only logged; nothing runs for that entry.
                    Log.Error("Failed to execute external executable: " + executable.ExecutablePath);
                }
            }
        }

        /// <summary>
        /// TriggerOn is a flag set, and an executable matches when its flags include the bit for
        /// the event. For example, CHECK_IN|ACCESS matches check-in and access events but not
        /// check-out. A null list gives an empty result, and so does any event type other than
        /// these four.
        /// </summary>
        private static List<ExternalExecutable> GetExecutablesOnEventType(List<Peripheral> peripherals, EventType eventType, List<ExternalExecutable> externalExecutableList)
        {
            var matchedExtExecutables = new List<ExternalExecutable>();

            if (externalExecutableList != null)
            {
                if (eventType == EventType.CHECKIN)
                    matchedExtExecutables.AddRange(externalExecutableList.Where(x => ((x.TriggerOn & TriggerOnEvent.CHECK_IN) == TriggerOnEvent.CHECK_IN)));
                else if (eventType == EventType.CHECKOUT)
                    matchedExtExecutables.AddRange(externalExecutableList.Where(x => ((x.TriggerOn & TriggerOnEvent.CHECK_OUT) == TriggerOnEvent.CHECK_OUT)));
                else if (eventType == EventType.ACCESS)
                    matchedExtExecutables.AddRange(externalExecutableList.Where(x => ((x.TriggerOn & TriggerOnEvent.ACCESS) == TriggerOnEvent.ACCESS)));

                if (eventType == EventType.UNIDENTIFIED)
                    matchedExtExecutables.AddRange(externalExecutableList.Where(x => ((x.TriggerOn & TriggerOnEvent.UNIDENTIFIED) == TriggerOnEvent.UNIDENTIFIED)));
            }
            return matchedExtExecutables;
        }

        /// <summary>
        /// Arguments come out in the order the names appear in Parameters, and a repeated name adds
        /// its pair again. Custom parameters follow them, which matters because ExecuteExe passes
        /// only values, by position. Names are matched exactly, case and spaces included, so
        /// "EVENT, TIMESTAMP" yields EVENT only: " TIMESTAMP" keeps its leading space and matches
        /// nothing.
        /// </summary>
        private static List<KeyValuePair<string, string>> GetExternalExecuatableArguments(ExternalExecutable externalExecutable, EventReport eventReport, List<Peripheral> peripherals, ClientInfo clientInfo)
        {
            List<KeyValuePair<string, string>> paramArgs = new List<KeyValuePair<string, string>>();
            List<string> optionalArgs = GetOptionalArgs(externalExecutable.Parameters);

            if (optionalArgs != null)
            {
                foreach (string paramName in optionalArgs)
                {
                    if (paramName.ToString().Equals("EVENT"))
                        paramArgs.Add(new KeyValuePair<string, string>("EVENT", (eventReport != null && eventReport.EventLog != null) ? eventReport.EventLog.EventType.ToString() : "UNKNOWN"));

                    // Uses the log ID when a log exists, else the report's error event ID, else
                    // "-1".
                    if (paramName.ToString().Equals("SEQUENCE_ID"))
                        paramArgs.Add(new KeyValuePair<string, string>("SEQUENCE_ID", eventReport?.EventLog != null ? eventReport.EventLog.EventLogID.ToString() : (eventReport?.ErrorEventId != null) ? eventReport?.ErrorEventId.ToString() : "-1"));

                    // Without a log this falls back to DateTime.MinValue, giving "0001-01-01
                    // 00:00:00".
                    if (paramName.ToString().Equals("TIMESTAMP"))
                        paramArgs.Add(new KeyValuePair<string, string>("TIMESTAMP", eventReport?.EventLog != null ? eventReport.EventLog.EventTimeLocal.ToString("yyyy-MM-dd HH:mm:ss") : DateTime.MinValue.ToString("yyyy-MM-dd HH:mm:ss")));

                    // An employee code that is itself null passes through and later becomes an
                    // empty quoted argument in ExecuteExe.
                    if (paramName.ToString().Equals("USER_REF"))
                        paramArgs.Add(new KeyValuePair<string, string>("USER_REF", eventReport?.EventLog?.Person != null ? eventReport.EventLog.Person.EmployeeCode : "UNKNOWN"));

                    if (paramName.ToString().Equals("USER_NAME"))
                        paramArgs.Add(new KeyValuePair<string, string>("USER_NAME", eventReport != null && eventReport.EventLog?.Person?.FullName != null ? eventReport.EventLog.Person.FullName : "UNKNOWN"));

                    if (paramName.ToString().Equals("SHIFT_CODE"))
                        paramArgs.Add(new KeyValuePair<string, string>("SHIFT_CODE", eventReport != null && eventReport.EventLog?.Task?.Name != null ? eventReport.EventLog.Task.Name : "Default"));

                    if (paramName.ToString().Equals("LOCATION"))
                        paramArgs.Add(new KeyValuePair<string, string>("LOCATION", eventReport?.EventLog != null ? string.Format("{0},{1}", eventReport.EventLog.Latitude, eventReport.EventLog.Longitude) : "200,200"));

                    // Inverted flag: a blocked person gives "0", an unblocked one "1", and no
                    // person "-1".
                    if (paramName.ToString().Equals("USER_STATUS"))
                        paramArgs.Add(new KeyValuePair<string, string>("USER_STATUS", string.Format("{0}", (eventReport?.EventLog?.Person != null) ? (eventReport.EventLog.Person.Blocked ? 0 : 1) : -1)));

                    if (paramName.ToString().Equals("ADDRESS"))
                        paramArgs.Add(new KeyValuePair<string, string>("ADDRESS", eventReport != null && eventReport.EventLog?.Person?.Address != null ? eventReport.EventLog.Person.Address : "UKNOWN"));

                    // Codes are comma-joined, e.g. peripherals "A1" and "B2" give "A1,B2"; an
                    // empty list gives an empty string.
                    if (paramName.ToString().Equals("PERIPHERAL_CODE"))
                        paramArgs.Add(new KeyValuePair<string, string>("PERIPHERAL_CODE", (peripherals != null) ? string.Join(",", peripherals.Select(x => x.PeripheralCode).ToArray<string>()) : "UNKNOWN"));
                }
            }
            var customizedParams = GetCustomizedProperties(eventReport, externalExecutable, clientInfo);
            paramArgs.AddRange(customizedParams);
            return paramArgs;
        }

        /// <summary>
        /// CustomParameters holds Base64 of a UTF-8 JSON array. Each parameter's Path is resolved
        /// with SelectToken against a JSON copy of the event report. A path that matches nothing
        /// gives a null value. Bad Base64 or JSON, a null clientInfo, or a token that cannot be
        /// cast to string is logged. Pairs already added are still returned.
        /// </summary>
        private static List<KeyValuePair<string, string>> GetCustomizedProperties(EventReport eventReport, ExternalExecutable externalExecutable, ClientInfo clientInfo)
        {
            var mapping = new List<KeyValuePair<string, string>>();
            try
            {
                if (eventReport != null && !string.IsNullOrEmpty(externalExecutable.CustomParameters))
                {
                    byte[] cParameters = Convert.FromBase64String(externalExecutable.CustomParameters);
                    var jsonData = JsonConvert.DeserializeObject<List<CustomizedExternalExecutableParameter>>(Encoding.UTF8.GetString(cParameters));
                    var obj = JObject.Parse(JsonConvert.SerializeObject(eventReport));
                    List<CustomizedExternalExecutableParameter> parameters = new List<CustomizedExternalExecutableParameter>();
                    // Only when the client application equals the STANDARD client's name are
                    // EMPLOYEE and COMMON parameters used; for any other client the list stays
                    // empty.
                    if(string.Compare(clientInfo.Application, ApplicationConfig.GetApplicationNameFor(ClientType.STANDARD)) == 0)
                        parameters = jsonData.Where(x => x.Type == "EMPLOYEE" || x.Type == "COMMON").ToList();                 

                    foreach (var param in parameters)
                        mapping.Add(new KeyValuePair<string, string>(param.ParameterName, (string)obj.SelectToken(param.Path)));
                }                
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            return mapping;
        }

        /// <summary>
        /// Splits on commas without trimming and keeps empty items, so "A,,B" gives "A", "" and
        /// "B". A null or empty string returns null, which the caller treats as no named arguments.
        /// </summary>
        private static List<string> GetOptionalArgs(string parameters)
        {
            if (!string.IsNullOrEmpty(parameters))
            {
                var paramList = parameters.Split(new char[] { ',' }).ToList<string>();
                if (paramList.Count > 0)
                    return paramList;
            }
            return null;
        }

        public static void ExecuteExternalExecutable(string path, List<KeyValuePair<string, string>> args, object dataObject = null)
        {
            Uri uri;
            List<ExecutableConfig> configs = null;
            ExecutableConfig executableConfig = null;
            try
            {
                configs = JsonConvert.DeserializeObject<List<ExecutableConfig>>(path);
            }
            catch (Exception)
            {
            }

            if (configs == null)
            {
                configs = new List<ExecutableConfig>();
                try
                {
                    executableConfig = JsonConvert.DeserializeObject<ExecutableConfig>(path);
                }
                catch (Exception)
                {
                }
                if (executableConfig != null)
                {
                    configs.Add(executableConfig);
                }
            }

            // An empty list here means neither JSON form parsed.
            if (configs.Count == 0)
            {
                if (IsValidUri(path, out uri))
                {
                    // Arguments are wrapped as CONSTANT so getParamData copies them unchanged.
                    var data = args.Select(x => new ExecutableData()
                    {
                        key = x.Key,
                        value = x.Value,
                        type = ExecutableDataType.CONSTANT
                    }).ToList();

                    configs.Add(new ExecutableConfig() { url = path, data = data });
                }
                else
                {
                    // After this direct launch the config list is still empty, so the loop below
                    // does nothing.
                    ExecuteExe(path, args);
                }
            }

            // Configs run one after another on the calling thread; a positive delay blocks it for
            // that many seconds before the call.
            foreach (var conf in configs)
            {
                if (IsValidUri(conf.url, out uri))
                {
                    if (conf.delay > 0)
                    {
                        Task.Delay(TimeSpan.FromSeconds(conf.delay)).Wait();
                    }

                    if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                        ExecuteHTTPUri(conf, dataObject);
                    else if (uri.Scheme == "btspp")
                        ExecuteBTSPPUri(conf, dataObject);
                    else if (uri.Scheme == "tcp")
                        ExecuteTCPUri(conf, dataObject);
                    else if (uri.Scheme == "udp")
                        ExecuteUDPUri(conf, dataObject);
                    else if (uri.Scheme == "mqtt")
                        ExecuteMQTTUri(conf, dataObject);
                    else if (uri.Scheme == "file")
                    {
                        // Drive paths such as "C:\t\a.exe" parse as file URIs and land here;
                        // LocalPath turns them back into a file path.
                        var executableData = getParamData(conf?.data, dataObject);
                        ExecuteExe(uri.LocalPath, executableData.Select(x => new KeyValuePair<string, string>(x.key, x.value)).ToList()); ;
                    }
                    else
                        Log.Error("Unknown uri : " + path);
                }
                else
                {
                    // A config whose url is not an absolute URI falls back to the original path
                    // string and the named arguments, not the config's own data.
                    ExecuteExe(path, args);
                }
            }
        }

        private static void ExecuteHTTPUri(ExecutableConfig config, object dataObject)
        {
            Uri uri;
            if (IsValidUri(config.url, out uri))
            {
                try
                {

                    var executableData = getParamData(config?.data, dataObject);

                    var uriBuilder = new UriBuilder(uri);
                    NameValueCollection strColl = HttpUtility.ParseQueryString(uriBuilder.Query);

                    foreach (var kvPair in executableData)
                        strColl.Add(kvPair.key, kvPair.value);

                    uriBuilder.Query = strColl.ToString();
                    using (WebClient wc = new WebClient())
                    {
                        wc.DownloadData(uriBuilder.ToString());
                    }
                }
                catch (Exception e)
                {
                    Log.Error(string.Format("Calling web api {0} failed", uri?.AbsoluteUri));
                    Log.Error(e);
                }
            }
        }

        /// <summary>
        /// The payload is the data entries' key=value text joined with "&amp;", e.g.
        /// "EVENT=CHECKIN&amp;USER_REF=E12", sent as UTF-8. The URL needs an explicit port, since
        /// host and port come from it.
        /// </summary>
        private static void ExecuteTCPUri(ExecutableConfig config, object dataObject)
        {
            Uri uri;
            if (IsValidUri(config.url, out uri))
            {
                try
                {
                    var executableData = getParamData(config?.data, dataObject);

                    Byte[] data = System.Text.Encoding.UTF8.GetBytes(string.Join("&", executableData));
                    TcpClient client = new TcpClient(uri.Host, uri.Port);

                    // Send the text message to the connected TcpServer. 
                    client.GetStream().Write(data, 0, data.Length);
                }
                catch (System.ArgumentNullException exp)
                {
                    // Argument and socket exceptions go to the console; any other exception is
                    // logged.
                    Console.WriteLine("ArgumentNullException: {0}", exp);
                }
                catch (System.Net.Sockets.SocketException exps)
                {
                    Console.WriteLine("SocketException: {0}", exps);
                }
                catch (Exception e)
                {
                    Log.Error(string.Format("External TCP execution failed", uri?.AbsoluteUri));
                    Log.Error(e);
                }
            }
        }

        /// <summary>
        /// Binds local port 11000 before the try block, so a bind failure escapes to
        /// RunExternalExecutables' catch instead of being logged here.
        /// </summary>
        private static void ExecuteUDPUri(ExecutableConfig config, object dataObject)
        {
            Uri uri;
            if (IsValidUri(config.url, out uri))
            {
                UdpClient udpClient = new UdpClient(11000);
                try
                {
                    var executableData = getParamData(config?.data, dataObject);

                    Byte[] data = System.Text.Encoding.UTF8.GetBytes(string.Join("&", executableData));

                    // Connect only fixes the default remote endpoint for the datagram; nothing is
                    // exchanged with the peer.
                    udpClient.Connect(uri.Host, uri.Port);

                    // Sends a message to the host to which you have connected.
                    udpClient.Send(data, data.Length);
                    udpClient.Close();
                }
                catch (Exception e)
                {
                    Log.Error(string.Format("External UDP execution failed", uri?.AbsoluteUri));
                    Log.Error(e);
                }
            }
        }

        private static void ExecuteBTSPPUri(ExecutableConfig config, object dataObject)
        {
            Uri uri;
            if (IsValidUri(config.url, out uri))
            {
                try
                {
                    var executableData = getParamData(config?.data, dataObject);

                    BluetoothClient cli = new BluetoothClient();
                    // Convert.ToByte with base 16 throws on a non-hex part, which the catch below
                    // logs.
                    BluetoothAddress addr = new BluetoothAddress(uri.Host.Split(new char[] { '.' }).Select(x => Convert.ToByte(x, 16)).ToArray<byte>());
                    cli.Connect(addr, BluetoothService.SerialPort);

                    Byte[] data = System.Text.Encoding.UTF8.GetBytes(string.Join("&", executableData));
                    NetworkStream stream = cli.GetStream();

                    stream.Write(data, 0, data.Length);
                    stream.Close();
                }
                catch (Exception e)
                {
                    Log.Error(string.Format("External BT execution failed", uri?.AbsoluteUri));
                    Log.Error(e);
                }
            }
        }

        private static void ExecuteMQTTUri(ExecutableConfig config, object dataObject)
        {
            Uri uri;
            if (IsValidUri(config.url, out uri))
            {
                try
                {
                    var mqttService = ContainerLocator.Container.Resolve<MQTTServer>();
                    if (mqttService != null)
                    {
                        var executableData = getParamData(config?.data, dataObject);
                        mqttService.InjectMessage(uri.AbsolutePath, string.Join("&", executableData));
                    }
                }
                catch (Exception e)
                {
                    Log.Error(string.Format("External MQTT execution failed", uri?.AbsoluteUri));
                    Log.Error(e);
                }
            }
        }

        /// <summary>
        /// Each entry becomes a CONSTANT, keeping order and count. A PARAMETER entry is looked up
        /// in PARAMETERPATH, and its JSON path is read from the data object. A PATH entry uses its
        /// value directly as a JSON path. Any other entry, including a PARAMETER with a null value,
        /// is copied unchanged. For example, (who, USER_NAME, PARAMETER) reads
        /// eventLog.person.fullName.
        /// </summary>
        private static List<ExecutableData> getParamData(List<ExecutableData> executableData, object dataObject)
        {
            JObject dataObj = null;
            if (dataObject != null)
            {
                try
                {
                    // If serialization fails, dataObj stays null and every PARAMETER or PATH entry
                    // resolves to null.
                    dataObj = JObject.Parse(JsonConvert.SerializeObject(dataObject, new JsonSerializerSettings { DateFormatString = "yyyy-MM-dd HH:mm:ss" }));
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }
            var result = new List<ExecutableData>();

            if (executableData != null)
            {
                foreach (var di in executableData)
                {
                    if (di.value != null && di.type == ExecutableDataType.PARAMETER)
                    {
                        string path = null;
                        PARAMETERPATH.TryGetValue(di.value, out path);
                        JToken data = null;
                        if (path != null)
                            data = dataObj?.SelectToken(path);

                        result.Add(new ExecutableData()
                        {
                            key = di.key,
                            value = data == null ? null : (string)data,
                            type = ExecutableDataType.CONSTANT
                        });
                    }
                    else if (di.type == ExecutableDataType.PATH)
                    {
                        var data = dataObj?.SelectToken(di.value);
                        result.Add(new ExecutableData()
                        {
                            key = di.key,
                            value = data == null ? null : (string)data,
                            type = ExecutableDataType.CONSTANT
                        });
                    }
                    else
                    {
                        result.Add(new ExecutableData()
                        {
                            key = di.key,
                            value = di.value,
                            type = ExecutableDataType.CONSTANT
                        });
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Keys are dropped: only values reach the command line, each quoted, with inner quotes
        /// backslash-escaped. A null or empty value becomes "" so later values keep their
        /// positions. For example, path "\"C:\t\a.exe\" -v" with values CHECKIN and null runs
        /// C:\t\a.exe with "-v" "CHECKIN" "". A missing file is logged at Info level and nothing
        /// runs.
        /// </summary>
        private static void ExecuteExe(string path, List<KeyValuePair<string, string>> argData)
        {
            var pathAndArgs = GetFormattedPathAndArguments(path);
            if (!File.Exists(pathAndArgs.Key))
            {
                Log.Info(string.Format("External executable path is incorect : {0}", path));
                return;
            }

            string finalArgs = string.Empty;
            foreach (string p in pathAndArgs.Value)
            {
                // Leading arguments split from the path come first, before the event values.
                finalArgs += string.Format("{0}{1}", "\"" + p + "\"", " ");
            }
            foreach (KeyValuePair<string, string> kp in argData)
            {
                if (!string.IsNullOrEmpty(kp.Value))
                    finalArgs += string.Format("{0}{1}", "\"" + kp.Value.Replace("\"", "\\\"") + "\"", " ");
                else
                    finalArgs += string.Format("{0}{1}", "\"\"", " ");
            }

            var process = new Process()
            {
                StartInfo =
                {
                    FileName = pathAndArgs.Key
                }
            };

            if (!string.IsNullOrEmpty(finalArgs))
            {
                process.StartInfo.Arguments = finalArgs;
            }
            // No shell is used, so FileName must be the executable itself; the window is hidden.
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process.Start();
            // Blocks until the process exits, so later configs and executables wait for it.
            process.WaitForExit();
            Log.Info(string.Format("External executable completed with exist code : {0}", process.ExitCode));
        }

        /// <summary>
        /// Only absolute URIs pass; Windows drive paths also pass, as file URIs.
        /// </summary>
        public static bool IsValidUri(string path, out Uri uri)
        {
            return Uri.TryCreate(path, UriKind.Absolute, out uri);
        }

        /// <summary>
        /// A path starting with a quote is split on quote characters. The first quoted part is the
        /// executable, and the rest is split on spaces with empty items dropped. For example,
        /// "\"C:\P F\a.exe\" -x \"y z\"" gives C:\P F\a.exe with args -x, y, z, so quoted grouping
        /// in arguments is lost. An unquoted path is used whole, with no arguments.
        /// </summary>
        public static KeyValuePair<string, List<string>> GetFormattedPathAndArguments(string path)
        {
            string formattedPath = "";
            List<string> args = new List<string>();
            if (path.StartsWith("\""))
            {
                string[] stringArray = path.Split(new char[] { '"' });
                formattedPath = stringArray[1];
                string args1 = "";
                for (int index = 2; index < stringArray.Length; index++)
                    args1 += stringArray[index];
                string str = args1.Replace("\"", "");
                args = ((IEnumerable<string>)((IEnumerable<string>)str.Split(new char[] { ' ' })).ToList<string>()).Where<string>((Func<string, bool>)(x => !string.IsNullOrEmpty(x))).ToList<string>();
            }
            else
                formattedPath = path;
            return new KeyValuePair<string, List<string>>(formattedPath, args);
        }

        /// <summary>
        /// Unlike ExecuteExe, this skips pairs with an empty key. An empty value adds just a space
        /// rather than "", so later values shift position.
        /// </summary>
        public static string GetArgumetsStringForExe(List<KeyValuePair<string, string>> paramMap)
        {
            string args = string.Empty;
            foreach (KeyValuePair<string, string> kp in paramMap)
            {
                if (!string.IsNullOrEmpty(kp.Key))
                {
                    if (!string.IsNullOrEmpty(kp.Value))
                        args += string.Format("{0}{1}", "\"" + kp.Value.Replace("\"", "\\\"") + "\"", " ");
                    else
                        args += string.Format("{0}{1}", string.Empty, " ");
                }
            }
            return args;
        }

        /// <summary>
        /// Each keyed pair becomes "&amp;key=value" with a leading "&amp;" and no URL encoding. For
        /// example, (a,1),(b,null) gives "&amp;a=1&amp;b=".
        /// </summary>
        public static string GetArgumetsStringForWebUri(List<KeyValuePair<string, string>> paramMap)
        {
            string args = string.Empty;
            foreach (KeyValuePair<string, string> kp in paramMap)
            {
                if (!string.IsNullOrEmpty(kp.Key))
                {
                    if (!string.IsNullOrEmpty(kp.Value))
                        args += string.Format("{0}{1}={2}", "&", kp.Key, kp.Value);
                    else
                        args += string.Format("{0}{1}={2}", "&", kp.Key, string.Empty);
                }
            }
            return args;
        }
    }
}
