/*
 * Turns a peripheral setting into capture devices and supplies two transport services for them.
 * GetDeviceInstances reads the setting as a JSON list or a single ExternalScannerConfig, then as
 * one URI, then as an executable module path, and builds one ExternalCaptureDeviceWrapper per
 * usable entry. URI entries pick their service by scheme: mqtt gets MQTTExternalDeviceService,
 * btspp gets BTSPPExternalDeviceService, and file loads a module through
 * ExternalCaptureDevice.GetDeviceInstance. Both services map their PeripheralType to one fixed
 * CaptureDataType, raise READY, CAPTURING and DISCONECTED status changes, and pass received bytes
 * to sendCapturedData, raw for image types and as ASCII text otherwise.
 */
using Neurotec.NCheck.PeripheralSDK;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using NCheck.Core.Service;
using NCheck.Core.LoggerUtil;

namespace Common.UI.Domain
{
    using Newtonsoft.Json;
    using System.IO;
    using Prism.Ioc;
    using InTheHand.Net;
    using InTheHand.Net.Sockets;
    using InTheHand.Net.Bluetooth;
    using InTheHand.Net.Bluetooth.Sdp;
    using NCheck.Core.Model;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Sockets;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Interop;
    using System.Threading.Tasks;


    /// <summary>
    /// Adds URI, name, hardware id and PeripheralType data to an ExternalCaptureDevice;
    /// GetDeviceInstances sets Service to the object that actually captures.
    /// </summary>
    public class ExternalCaptureDeviceWrapper : ExternalCaptureDevice,ICaptureDevice
    {
        private static readonly ILogger Log = LoggerManager.GetLogger(
              System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Module form: Name and HardwareId are the file name without extension, so
        /// "plugins/reader.dll" gives "reader"; the type stays UNKNOWN until a caller sets
        /// PeripheralType.
        /// </summary>
        public ExternalCaptureDeviceWrapper(string moduleFileName, string deviceRef = null) : base(moduleFileName, deviceRef)
        {

            StrUri = moduleFileName;
            Name = Path.GetFileNameWithoutExtension(StrUri);
            HardwareId = Name;

            PeripheralType = PeripheralType.UNKNOWN;
        }

        public ExternalCaptureDeviceWrapper(Uri uri, ExternalScannerConfig config) : base(uri.AbsolutePath)
        {

            Uri = uri;
            StrUri = uri.AbsolutePath;
            Name = config.peripheralName != null? config.peripheralName : StrUri;
            HardwareId = config.peripheralCode!=null? config.peripheralCode: uri.AbsolutePath;
            PeripheralType = config.peripheralType;
        }

        public Uri Uri { get; set; }
        public string StrUri { get; set; }
        public string Name { get; set; }
        public string HardwareId { get; set; }
        public PeripheralType PeripheralType { get; set; }



        public ExecutableConfig Config { get; set; }

        /// <summary>
        /// Fingerprint, username, and password or PIN have fixed targets; any other value maps to
        /// the PeripheralType member with the same name, and a value with no match is logged and
        /// returns UNKNOWN.
        /// </summary>
        internal static PeripheralType FromCaptureType(CaptureDataType ct)
        {
            PeripheralType ptype;
            if (ct == CaptureDataType.FINGERPRINT) return PeripheralType.FINGER;
            if (ct == CaptureDataType.USERNAME) return PeripheralType.USER_ID;
            if (ct == CaptureDataType.PASSWORD || ct == CaptureDataType.PIN) return PeripheralType.SECRET;
            if (Enum.TryParse(ct.ToString(), out ptype))
                return ptype;
            else
                Log.Error("Unknown capture type : " + ct.ToString());
            return PeripheralType.UNKNOWN;
        }

        /// <summary>
        /// Reverse of FromCaptureType but not a full round trip: SECRET always returns PASSWORD, so
        /// PIN gives SECRET and then PASSWORD. With no same-named member, TryParse leaves ct at the
        /// enum's default value, which is returned without logging.
        /// </summary>
        internal static CaptureDataType ToCaptureType(PeripheralType pType)
        {
            CaptureDataType ct;
            if (pType == PeripheralType.FINGER) return CaptureDataType.FINGERPRINT;
            if (pType == PeripheralType.USER_ID) return CaptureDataType.USERNAME;
            if (pType == PeripheralType.SECRET) return CaptureDataType.PASSWORD;
            Enum.TryParse(pType.ToString(), out ct);
            return ct;
        }

        /// <summary>
        /// The string is tried in order as a JSON array of configs, a single JSON config, a bare
        /// URI and finally an executable path; each failed JSON parse is swallowed so the next
        /// reading is attempted, and an empty list is returned when nothing applies.
        /// </summary>
        public static List<ExternalCaptureDeviceWrapper> GetDeviceInstances(string path)
        {
            List<ExternalScannerConfig> configList = null;
            ExternalScannerConfig singleConfig = null;
            Uri strUri;

            try
            {
                configList = JsonConvert.DeserializeObject<List<ExternalScannerConfig>>(path);
            }
            catch (Exception e)
            {
            }
            // Reached when the array parse failed or gave null; a single object is wrapped into a
            // one-item list.
            if (configList == null)
            {
                configList = new List<ExternalScannerConfig>();
                try
                {
                    singleConfig = JsonConvert.DeserializeObject<ExternalScannerConfig>(path);
                }
                catch (Exception e)
                {
                }
                if (singleConfig != null)
                    configList.Add(singleConfig);
            }
            List<ExternalCaptureDeviceWrapper> captureDeviceList = new List<ExternalCaptureDeviceWrapper>();

            if (configList.Count == 0)
            {
                // A bare URI becomes a one-item config of UNKNOWN type, so the scheme dispatch
                // below handles it like a JSON entry.
                if (ExternalExecutableUtil.IsValidUri(path, out strUri))
                {
                    configList.Add(new ExternalScannerConfig() { url = path, peripheralType = PeripheralType.UNKNOWN });
                }
                else
                {
                    // Otherwise non-blank text is loaded as an executable module; its first
                    // reported capture type decides PeripheralType, and any failure, including a
                    // module reporting no capture types, is logged and adds no device.
                    if (!string.IsNullOrWhiteSpace(path))
                    {
                        Log.Info("External executable initializing : " + path);
                        try
                        {

                            var ct = ExternalCaptureDevice.GetDeviceInstance(path).GetCaptureTypes()[0];
                            var pType = FromCaptureType(ExternalCaptureDevice.GetDeviceInstance(path).GetCaptureTypes()[0]);
                            var inst = new ExternalCaptureDeviceWrapper(path) { PeripheralType = pType };

                            captureDeviceList.Add(inst);
                        }
                        catch (Exception e)
                        {
                            Log.Error(e);
                        }
                    }
                }
            }
            // Runs for JSON configs and for the bare-URI case; a valid URI whose scheme is not
            // mqtt, file or btspp adds no device, and a url that is not a valid URI yields a
            // module-form wrapper with no service assigned here.
            if (configList.Count > 0)
            {
               
                foreach(var item in configList)
                {
                    if (ExternalExecutableUtil.IsValidUri(item.url, out strUri))
                    {
                        if ( strUri.Scheme == "mqtt")
                        {
                            Log.Info("MQTT Peripheral initializing : " + item.url+" of type:"+item.peripheralType.ToString());
                            captureDeviceList.Add(new ExternalCaptureDeviceWrapper(strUri, item ) { Service = new MQTTExternalDeviceService(strUri, item.peripheralType)});
                        }
                        if (strUri.Scheme == "file")
                        {
                            Log.Info("File Peripheral initializing : " + item.url+" of type:"+item.peripheralType.ToString());
                            // For file URIs the config's peripheralType and peripheralName are not
                            // used: the wrapper takes its name from the url's file name and its
                            // type from the module's first capture type.
                            var ulevel = ExternalCaptureDevice.GetDeviceInstance(item.url);
                            if (ulevel != null)
                            {
                                var ct = ulevel.GetCaptureTypes();
                                var pType = FromCaptureType(ExternalCaptureDevice.GetDeviceInstance(item.url).GetCaptureTypes()[0]);
                                var inst = new ExternalCaptureDeviceWrapper(item.url) { PeripheralType = pType, Service = ulevel };


                                captureDeviceList.Add(inst);
                            }
                            else
                            {
                                Log.Error("External executable plugin file is not exists:"+item.url);
                            }
                        }
                        if (strUri.Scheme == "btspp")
                        {
                            Log.Info("BTSP Peripheral initializing : " + item.url + " of type:" + item.peripheralType.ToString());
                            captureDeviceList.Add(new ExternalCaptureDeviceWrapper(strUri, item) { Service = new BTSPPExternalDeviceService(strUri, item.peripheralType) });

                        }

                    }
                    else
                    {
                        captureDeviceList.Add(new ExternalCaptureDeviceWrapper(item.url));

                    }
                }
            }
            return captureDeviceList;

        }
    }
    /// <summary>
    /// Receives capture data over MQTT for the topic given by the URI path. Connect resets to
    /// READY; Capture attaches MqttServer_MessageReceived either to the MQTTServer resolved from
    /// the Prism container or to a new MQTTClient subscribed to the URI; CancelCapture detaches the
    /// handler and disconnects the client.
    /// </summary>
    public class MQTTExternalDeviceService : CaptureDeviceService
    {
        private static readonly ILogger Log = LoggerManager.GetLogger(
           System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private Uri _uri;
        private  string _deviceRef;
        private  string _name;

        private PeripheralType _perpheraltype;
        private CaptureDataType _captureDataType;
        private bool _isCapturing;

        /// <summary>
        /// As initialized to false, Capture takes the MQTTClient path rather than the container's
        /// local broker.
        /// </summary>
        private  bool useLocalBroker = false;
        MQTTClient _broketClient = null;
        public MQTTExternalDeviceService(Uri uri, PeripheralType pType)
        {
            this._uri = uri;
            this._perpheraltype = pType;
            // The capture type is fixed here; GetCaptureTypes always reports this single value.
            this._captureDataType = ExternalCaptureDeviceWrapper.ToCaptureType(pType);
        }
       
        public override string GetName()
        {
            return this._name;
        }

        public override CaptureDataType[] GetCaptureTypes()
        {
            return new CaptureDataType[] {_captureDataType };
        }

        public override System.Windows.Point[] GetImageSizes()
        {
            return new System.Windows.Point[] { };
        }

        public override void ShowMessage(DisplayMessageType type, string msg)
        {
            
        }

        public override void ShowResults(string name, int inout, string time1, string time2)
        {
           
        }

        /// <summary>
        /// CancelCapture runs first so a listener left from an earlier capture is removed before
        /// READY is raised and GetInfo is called.
        /// </summary>
        public override void Connect()
        {
            this._deviceRef = base.GetDeviceRef();
            this.CancelCapture(this._captureDataType);
            this.statusChanged(CaptureDeviceStatus.READY);
            this.GetInfo();
        }
        private void MqttServer_MessageReceived(object sender, MQTTServer.MsgRcvdArgs args)
        {
            if (!args.Topic.Equals(this._uri.AbsolutePath))
            {
                return;
            }
            // Fingerprint, face and iris payloads go on as raw bytes; every other type, via the
            // default branch too, is decoded as ASCII text without trimming.
            switch (this._captureDataType)
            {
                case CaptureDataType.FINGERPRINT:
                case CaptureDataType.FACE:
                case CaptureDataType.IRIS:
                    {
                        // image type input
                        this.sendCapturedData(this._captureDataType, args.Data, null,null);
                    }
                    break;
                case CaptureDataType.BARCODE:
                case CaptureDataType.PIN:
                case CaptureDataType.RFID:
                case CaptureDataType.USERNAME:
                default:
                    {
                        //this is a simple string conversion
                        this.sendCapturedData(this._captureDataType, null, Encoding.ASCII.GetString(args.Data),null);
                    }
                    break;
            }
        }
        public override void Capture(CaptureDataType? dataType, System.Windows.Point resolution)
        {
            // A running capture is cancelled first so the handler is not attached twice and the
            // previous client is disconnected.
            if (this._isCapturing)
            {
                this.CancelCapture(this._captureDataType);
            }
            this._isCapturing = true;

            if (useLocalBroker)
            {
                Log.Info("Start MQTT Listner using message interceptor for " + this._uri.AbsoluteUri);
                var localMQTTServer = Prism.Ioc.ContainerLocator.Container.Resolve<MQTTServer>();
                if (localMQTTServer != null)
                {
                    localMQTTServer.MessageReceived += this.MqttServer_MessageReceived;
                    this.statusChanged(CaptureDeviceStatus.CAPTURING);
                }
            }
            else
            {

                Log.Info("Start MQTT Listner using MQTT Client for " + this._uri.AbsoluteUri);

                // A new client is made on each capture, and the handler is attached before
                // Subscribe so messages arriving right after subscribing reach it.
                _broketClient = new MQTTClient();
                _broketClient.MessageReceived += this.MqttServer_MessageReceived;
                this.statusChanged(CaptureDeviceStatus.CAPTURING);
                _broketClient.Subscribe(this._uri);
               
            }

        }

        /// <summary>
        /// Detaches from the local server whichever path Capture took, since removing a handler
        /// that was never added does nothing. The dataType argument is not read, and READY is
        /// raised even when nothing was capturing.
        /// </summary>
        public override void CancelCapture(CaptureDataType? dataType)
        {
            if (this._isCapturing)
            {
                var localMQTTServer = Prism.Ioc.ContainerLocator.Container.Resolve<MQTTServer>();
                if (localMQTTServer != null)
                {
                    localMQTTServer.MessageReceived -= this.MqttServer_MessageReceived;
                }
                if (_broketClient != null)
                    _broketClient.Disconnect();
            }
            this.statusChanged(CaptureDeviceStatus.READY);
            this._isCapturing = false;
        }

        public override void Disconnect()
        {
            // The argument has no effect because CancelCapture ignores it.
            this.CancelCapture(CaptureDataType.FINGERPRINT);
            this.statusChanged(CaptureDeviceStatus.DISCONECTED);
        }

        public override void Configure(string devRef)
        {
        }
    }
    /// <summary>
    /// Receives capture data over the Bluetooth serial port profile. A btspp URI with a host
    /// connects out to that address and reconnects after each session; an empty host runs a
    /// listener that accepts incoming clients one at a time. Each session is read by ReadData,
    /// which splits the stream into messages at 200 ms pauses and passes them to MessageReceived.
    /// </summary>
    public class BTSPPExternalDeviceService : CaptureDeviceService
    {
        private static readonly ILogger Log = LoggerManager.GetLogger(
           System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private  Uri _uri;
        private  string _name;

        private CaptureDataType _captureDataType;
        private bool _isCapturing;
        private CancellationTokenSource _cancelSource;

        public BTSPPExternalDeviceService(Uri uri, PeripheralType pType)
        {
            this._uri = uri;
            // The name reported by GetName is the URI's path plus query.
            this._name = uri.PathAndQuery;
            this._captureDataType = ExternalCaptureDeviceWrapper.ToCaptureType(pType);
        }
      

        public override string GetName()
        {
            return this._name;
        }

        public override CaptureDataType[] GetCaptureTypes()
        {
            return new CaptureDataType[] { _captureDataType };
        }

        public override System.Windows.Point[] GetImageSizes()
        {
            return new System.Windows.Point[] { };
        }

        public override void ShowMessage(DisplayMessageType type, string msg)
        {

        }

        public override void ShowResults(string name, int inout, string time1, string time2)
        {

        }

        public override void Connect()
        {
            this.CancelCapture(this._captureDataType);
            this.statusChanged(CaptureDeviceStatus.READY);
            this.GetInfo();
        }
        private void MessageReceived(byte[] data)
        {
            // Image types go on as raw bytes; any other type is decoded as ASCII with leading and
            // trailing CR and LF removed, so "12345" followed by CR LF becomes "12345".
            switch (this._captureDataType)
            {
                case CaptureDataType.FINGERPRINT:
                case CaptureDataType.FACE:
                case CaptureDataType.IRIS:
                    {
                        // image type input
                        this.sendCapturedData(this._captureDataType,  data,null,null);
                    }
                    break;
                case CaptureDataType.BARCODE:
                case CaptureDataType.PIN:
                case CaptureDataType.RFID:
                case CaptureDataType.USERNAME:
                default:
                    {
                        //this is a simple string conversion
                        this.sendCapturedData(this._captureDataType, null, Encoding.ASCII.GetString(data).Trim(new char[] { '\n', '\r'}),null);
                    }
                    break;
            }
        }
        public async Task ConnectClient(CaptureDataType? dataType, System.Windows.Point resolution, CancellationTokenSource cancelSource)
        {

            var client = new BluetoothClient();
            // The host holds the address as dot-separated hex bytes, e.g. 01.02.03.04.05.06 gives
            // six bytes in that order; a part that is not hex makes Convert.ToByte throw
            // FormatException.
            BluetoothAddress addressToConnect = new BluetoothAddress( this._uri.Host.Split('.').Select(x=>Convert.ToByte(x, 16)).ToArray());
            // Loops until cancelled: after ReadData returns because the link dropped it connects
            // again, and an unsuccessful connect waits one second; cancellation during that wait
            // throws TaskCanceledException, ending the method.
            while (!cancelSource.IsCancellationRequested)
            {
                await client.ConnectAsync(addressToConnect, BluetoothService.SerialPort);
                if (client.Connected)
                {
                    await this.ReadData(client, cancelSource);
                }
                else
                {
                    await Task.Delay(1000, cancelSource.Token);
                }
                
            }


        }

        public async Task AcceptClient(CaptureDataType? dataType, System.Windows.Point resolution, CancellationTokenSource cancelSource)
        {
            // Advertises a serial port service record so remote devices can find this listener,
            // then polls for pending connections on a background task until cancelled.
            ServiceRecordBuilder serviceRecordBuilder = new ServiceRecordBuilder();
            serviceRecordBuilder.AddServiceClass(BluetoothService.SerialPort);
            serviceRecordBuilder.ServiceName = "NCheck Port Service";
            serviceRecordBuilder.ProviderName = "NCheck";
            serviceRecordBuilder.ServiceDescription = "NCheck Bluetooth serial port service";
            var listener = new BluetoothListener(BluetoothService.SerialPort, serviceRecordBuilder.ServiceRecord);
            listener.Start();
            await Task.Run(async () =>
            {
                while (!cancelSource.IsCancellationRequested)
                {

                    BluetoothClient client = null;



                    try
                    {
                        // Clients are served one at a time: a connected client is read to the end
                        // before the next pending one is accepted, and with none pending the loop
                        // sleeps 200 ms.
                        if (listener.Pending())
                        {
                            client = listener.AcceptBluetoothClient();
                            if (client == null || !client.Connected)
                            {
                                continue;
                            }
                            await this.ReadData(client, cancelSource);
                        }
                        else
                        {
                            await Task.Delay(200, cancelSource.Token);
                        }

                    }
                    catch (Exception e)
                    {
                        // Errors are logged and the loop re-checks the token; cancelling during
                        // the delay therefore logs a TaskCanceledException before the loop exits.
                        Log.Error(e);
                    }
                }
            });
            // Stopped only once the polling loop has ended, that is after cancellation.
            listener.Stop();
            

        }
        public override void Capture(CaptureDataType? dataType, System.Windows.Point resolution)
        {
            try
            {
                // A running session is cancelled and this thread waits 200 ms, the listener's
                // polling interval, before a new token source replaces the old one.
                if (this._isCapturing)
                {
                    this.CancelCapture(this._captureDataType);
                    Task.Delay(200).Wait();
                }
                this._isCapturing = true;
                var addressToConnect = this._uri.Host;
                _cancelSource = new CancellationTokenSource();
                // Empty host selects server mode, otherwise client mode; the task is not awaited,
                // so CAPTURING is raised before any Bluetooth link exists and errors inside the
                // task do not reach this catch.
                if (string.IsNullOrWhiteSpace(addressToConnect))
                {
                    Task.Run(() => this.AcceptClient(dataType, resolution, _cancelSource));
                }
                else
                {
                    // Connect as client
                    Task.Run(() => this.ConnectClient(dataType, resolution,_cancelSource));
                }
                this.statusChanged(CaptureDeviceStatus.CAPTURING);
            }
            catch (Exception e)
            {

            }

        }
        
       /// <summary>
       /// Reads until the link drops or the token is cancelled, then closes the client; one message
       /// is whatever arrives before a 200 ms gap with no data available.
       /// </summary>
       private async Task ReadData(BluetoothClient client, CancellationTokenSource cancelSource)
        {
            if (client != null && client.Connected)
            {

                var stream = client.GetStream();
                while (client.Connected && !cancelSource.IsCancellationRequested)
                {
                    byte[] buffer = new byte[1024];
                    int len = 0;
                    while (true)
                    {
                        try
                        {
                            int count = 0;
                            // Each read may write up to 1024 bytes from offset len, so the buffer
                            // is kept at least len + 1024 long.
                            count = await stream.ReadAsync(buffer, len, 1024, cancelSource.Token);
                            len += count;
                            if (!stream.DataAvailable)
                            {
                                await Task.Delay(200);
                            }
                            // With more data pending, the buffer grows to len + 1024 when fewer
                            // than 1024 bytes are free: after reading 300 into 1024 bytes it
                            // becomes 1324; after a full 1024-byte read, 2048.
                            if (stream.DataAvailable)
                            {
                                if (buffer.Length - len >= 1024)
                                {
                                    continue;
                                }
                                Array.Resize<byte>(ref buffer, len + 1024);
                            }
                            else
                            {
                                // No data after the pause ends the message: the buffer is cut to
                                // len, e.g. 300 bytes, and delivered; a message of zero bytes is
                                // not delivered.
                                if (len > 0)
                                {
                                    Array.Resize<byte>(ref buffer, len);
                                    MessageReceived(buffer);
                                }
                                break;
                            }
                        }
                        catch (Exception e)
                        {
                            // A read error or cancellation drops the partial message; the outer
                            // loop then checks the connection and token again.
                            break;

                        }
                    }
                }
                client.Close();
            }
        }
        /// <summary>
        /// Cancelling the token stops both the reading loop and the connect or accept loop;
        /// dataType is not read, and READY is raised even when idle.
        /// </summary>
        public override void CancelCapture(CaptureDataType? dataType)
        {
            if (this._isCapturing)
            {
                if (this._cancelSource != null && !this._cancelSource.IsCancellationRequested)
                    this._cancelSource.Cancel();
            }
            this.statusChanged(CaptureDeviceStatus.READY);
            this._isCapturing = false;
        }

        public override void Disconnect()
        {
            // Ends any session, then reports DISCONECTED.
            this.CancelCapture(this._captureDataType);
            this.statusChanged(CaptureDeviceStatus.DISCONECTED);
        }

        public override void Configure(string devRef)
        {
        }
    }
}
