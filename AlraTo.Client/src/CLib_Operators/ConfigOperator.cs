/*
 * Reads and writes a device's settings through the native UMXPrevLib calls: camera configuration,
 * door state, the relay, firmware upload, and typed key-value configuration entries. Most methods
 * call CheckLockState, fill an interop struct, call the native function with PrevHandle, IPAddress
 * and LockUID, and pass the return code to the connection's HandleException. The typed config
 * getters and setters all go through the private GetConfig and SetConfig. They tag a CONFIG_DATA
 * with "string", "int", "float" or "bool" and use the matching field. The DeviceProperties
 * overloads first turn the enum into a dotted key with GetPropertyKey. Door state can be polled
 * with CurDoorStatus or DoorStatus, or pushed: StartDoorMonitor turns on automatic monitoring, and
 * ReceivedDoorData turns incoming data into onDoorStatus events.
 */
using AlraTo.Client.Entities;
using AlraTo.Client.Enums;
using AlraTo.Client.Events;
using System.Text;

namespace AlraTo.Client.CLib_Operators
{
    internal class ConfigOperator : OperatorBase
    {
        /// <summary>
        /// Handlers get a DoorStatusEventArgs built by ReceivedDoorData; the polling methods never
        /// raise this event.
        /// </summary>
        public delegate void DoorStatusEventHandler(DoorStatusEventArgs doorStatusEventArgs);
        public event DoorStatusEventHandler onDoorStatus;

        /// <summary>
        /// Init hands the connection to the base class; every method below uses the base members
        /// PrevHandle, IPAddress, LockUID and _lockingConnection, whose HandleException receives
        /// each native return code.
        /// </summary>
        public ConfigOperator(UMXCLockingConnection lockingConnection)
        {
            this.Init(lockingConnection);
        }

        /// <summary>
        /// Returns null, not a half-filled object, whenever the native code is not 200, even if
        /// HandleException returns normally. On 200 the byte fields serialNum and cameraMode are
        /// turned into strings and audioEnabled is copied as is.
        /// </summary>
        public CameraConfiguration GetCameraConfig()
        {
            this.CheckLockState();

            CameraConfiguration config = null;
            var umx_camera_config = new CAMERA_CONFIGURATION();
            int retVal = UMXPrevLib.umxc_getCameraConfig(PrevHandle, IPAddress, LockUID, ref umx_camera_config);
            this._lockingConnection.HandleException(retVal);
            if (retVal == 200)
            {
                config = new CameraConfiguration();
                config.SerialNumber = CALTANORConverter.GetString(umx_camera_config.serialNum);
                config.Mode = CALTANORConverter.GetString(umx_camera_config.cameraMode);
                config.AudioEnabled = umx_camera_config.audioEnabled;
                return config;
            }
            else
            {
                return config;
            }
        }

        /// <summary>
        /// config must not be null, since its properties are read at once. SerialNumber and Mode
        /// are packed into byte fields 17 and 6 bytes wide.
        /// </summary>
        public void SetCameraConfig(CameraConfiguration config)
        {
            this.CheckLockState();

            CAMERA_CONFIGURATION camconfig = new CAMERA_CONFIGURATION();
            camconfig.serialNum = CALTANORConverter.GetBytes(config.SerialNumber, 17);
            camconfig.cameraMode = CALTANORConverter.GetBytes(config.Mode, 6);
            camconfig.audioEnabled = config.AudioEnabled;

            // The device answers in a second struct, and a good return code alone does not count
            // as success.
            var camconfigReturn = new CAMERA_CONFIGURATION();
            int retVal = UMXPrevLib.umxc_setCameraConfig(PrevHandle, IPAddress, LockUID, camconfig, ref camconfigReturn);
            this._lockingConnection.HandleException(retVal);
            // Throws unless the reply's success flag is set and its status text is exactly
            // "Success set mode"; any other text, even in other letter case, counts as failure.
            if (!camconfigReturn.success || CALTANORConverter.GetString(camconfigReturn.status) != "Success set mode")
                throw new DeviceInvalidOperationException("Can not set mode.");
        }

        /// <summary>
        /// Returns the device's door status as a raw int with no enum mapping, unlike DoorStatus,
        /// which builds a fuller object.
        /// </summary>
        public int CurDoorStatus()
        {
            this.CheckLockState();

            var doorStatus = new CUR_DOOR_STATUS_DATA();
            int retVal = UMXPrevLib.umxc_curDoorStatus(PrevHandle, IPAddress, LockUID, ref doorStatus);
            this._lockingConnection.HandleException(retVal);
            return doorStatus.doorStatus;
        }

        /// <summary>
        /// Reads the full door state once and maps doorstatus and relay by plain casts; a number
        /// with no matching enum member passes through as an unnamed enum value, since C# casts do
        /// not check.
        /// </summary>
        public DoorStatus DoorStatus()
        {
            this.CheckLockState();
            var door_status = new DOOR_STATUS_DATA();
            int retVal = UMXPrevLib.umxc_getDoorStatus(PrevHandle, IPAddress, LockUID, ref door_status);
            this._lockingConnection.HandleException(retVal);
            return new DoorStatus()
            {
                DoorSensor = (DoorSensorStatus)door_status.doorstatus,
                Relay = (RelayStatus)door_status.relay,
                RTE = door_status.rte,
                Tamper = door_status.tamper
            };
        }

        /// <summary>
        /// Both arguments reach umxc_setRelay unchanged; with the defaults, force is false and
        /// duration 0.
        /// </summary>
        public void Relay(bool force = false, int duration = 0)
        {
            this.CheckLockState();

            int retVal = UMXPrevLib.umxc_setRelay(PrevHandle, IPAddress, LockUID, force, duration);
            this._lockingConnection.HandleException(retVal);
        }

        /// <summary>
        /// Only the path is sent, inside FIRMWARE_UPLOAD_DATA; the file is not opened or checked
        /// here, so a bad path shows up only in the native return code.
        /// </summary>
        public void UploadFW(bool force, string path)
        {
            this.CheckLockState();

            var data = new FIRMWARE_UPLOAD_DATA();
            data.fwFilePath = path;

            int retVal = UMXPrevLib.umxc_uploadFW(PrevHandle, IPAddress, LockUID, force, data);
            this._lockingConnection.HandleException(retVal);
        }

        /// <summary>
        /// Tags the request "string" and reads the answer from the reply's inString field, since
        /// the reply comes back in the same in-named fields as the request. A null or empty title
        /// is still sent.
        /// </summary>
        public string GetConfigString(string title)
        {
            this.CheckLockState();

            var data = new CONFIG_DATA();
            data.inTitle = title;
            data.inType = "string";

            return this.GetConfig(data).inString;
        }

        /// <summary>
        /// A property with no key becomes an empty title, which this string path sends on to the
        /// device instead of skipping.
        /// </summary>
        public string GetConfigString(DeviceProperties title)
        {
            return GetConfigString(GetPropertyKey(title));
        }

        /// <summary>
        /// A null or empty title returns -1 with no device call, after CheckLockState has run. So
        /// an unmapped DeviceProperties also gives -1, which looks the same as a stored -1.
        /// </summary>
        public int GetConfigInt(string title)
        {
            this.CheckLockState();

            if (string.IsNullOrEmpty(title))
                return -1;

            var data = new CONFIG_DATA();
            data.inTitle = title;
            data.inType = "int";

            return this.GetConfig(data).inInt;
        }

        /// <summary>
        /// Goes through GetPropertyKey, so a property with no key reaches the -1 early return
        /// above.
        /// </summary>
        public int GetConfigInt(DeviceProperties title)
        {
            return GetConfigInt(GetPropertyKey(title));
        }

        /// <summary>
        /// Float and bool have only string-key versions; this class offers no DeviceProperties
        /// overload for them.
        /// </summary>
        public float GetConfigFloat(string title)
        {
            this.CheckLockState();

            var data = new CONFIG_DATA();
            data.inTitle = title;
            data.inType = "float";

            return this.GetConfig(data).inFloat;
        }

        public bool GetConfigBool(string title)
        {
            this.CheckLockState();

            var data = new CONFIG_DATA();
            data.inTitle = title;
            data.inType = "bool";

            return this.GetConfig(data).inBool;
        }

        /// <summary>
        /// The value goes into inString next to the "string" tag; it is not checked, so null or
        /// empty passes straight through.
        /// </summary>
        public void SetConfigString(string title, string value)
        {
            this.CheckLockState();

            var data = new CONFIG_DATA();
            data.inTitle = title;
            data.inType = "string";
            data.inString = value;

            this.SetConfig(data);
        }

        public void SetConfigString(DeviceProperties title, string value)
        {
            SetConfigString(GetPropertyKey(title), value);
        }

        /// <summary>
        /// Returns silently, with no device call and no error, when the title is null or empty; for
        /// example, SetConfigInt on an unmapped DeviceProperties does nothing.
        /// </summary>
        public void SetConfigInt(string title, int value)
        {
            this.CheckLockState();

            if (string.IsNullOrEmpty(title))
                return;

            var data = new CONFIG_DATA();
            data.inTitle = title;
            data.inType = "int";
            data.inInt = value;

            this.SetConfig(data);
        }

        public void SetConfigInt(DeviceProperties title, int value)
        {
            SetConfigInt(GetPropertyKey(title), value);
        }

        public void SetConfigFloat(string title, float value)
        {
            this.CheckLockState();

            var data = new CONFIG_DATA();
            data.inTitle = title;
            data.inType = "float";
            data.inFloat = value;

            this.SetConfig(data);
        }

        /// <summary>
        /// Same pattern as the other setters: the value rides in inBool, chosen by the "bool" tag.
        /// </summary>
        public void SetConfigBool(string title, bool value)
        {
            this.CheckLockState();

            var data = new CONFIG_DATA();
            data.inTitle = title;
            data.inType = "bool";
            data.inBool = value;

            this.SetConfig(data);
        }

        /// <summary>
        /// Unlike the other calls, this passes only PrevHandle, not IPAddress or LockUID. It counts
        /// success as a return of exactly 1 instead of using HandleException, and any other value
        /// throws DeviceInvalidOperationException.
        /// </summary>
        public void StartDoorMonitor(bool doorMonitor, int interval)
        {
            this.CheckLockState();

            int retVal = UMXPrevLib.umxc_autoDoorStatusMonitor(PrevHandle, doorMonitor, interval);
            if (retVal != 1)
                throw new DeviceInvalidOperationException("Door monitoring setup failed!");
        }

        /// <summary>
        /// Builds event args from pushed door data with the same casts DoorStatus uses, then raises
        /// onDoorStatus on the calling thread. It does not call CheckLockState.
        /// </summary>
        public void ReceivedDoorData(DOOR_STATUS_DATA ds)
        {
            // The handler is copied to a local first, so an unsubscribe on another thread between
            // the null check and the call cannot leave a null delegate to invoke. With no
            // subscribers the data is dropped.
            var handler = this.onDoorStatus;
            if (handler == null)
                return;
            var arg = new DoorStatusEventArgs();
            arg.DoorStatus.Tamper = ds.tamper;
            arg.DoorStatus.Relay = (RelayStatus)ds.relay;
            arg.DoorStatus.RTE = ds.rte;
            arg.DoorStatus.DoorSensor = (DoorSensorStatus)ds.doorstatus;
            handler(arg);
        }

        /// <summary>
        /// Shared by every typed getter: sends the request struct and returns the reply that
        /// umxc_getConfig fills, and the caller reads the field that matches the type it asked for.
        /// CheckLockState runs again here, after the public callers already ran it.
        /// </summary>
        private CONFIG_DATA GetConfig(CONFIG_DATA data)
        {
            this.CheckLockState();
            var retData = new CONFIG_DATA();
            int retVal = UMXPrevLib.umxc_getConfig(PrevHandle, IPAddress, LockUID, data, ref retData);
            this._lockingConnection.HandleException(retVal);
            return retData;
        }

        /// <summary>
        /// Shared by every typed setter; the value travels in whichever in-field matches the inType
        /// tag set by the caller.
        /// </summary>
        private void SetConfig(CONFIG_DATA data)
        {
            this.CheckLockState();
            int retVal = UMXPrevLib.umxc_setConfig(PrevHandle, IPAddress, LockUID, data);
            this._lockingConnection.HandleException(retVal);
        }

        /// <summary>
        /// Writes five keys in order, each a separate device call: useserver as 1 or 0, the server
        /// address, auth fixed at 2, manualMode fixed at 1, then the port. If a later write fails,
        /// the earlier ones have already been sent. The useserver, serverip and port keys match
        /// what GetPropertyKey returns for the NETWORK_SERVER members.
        /// </summary>
        public void SetServerPush(bool used, string server_ip, int port)
        {
            SetConfigInt("launcher.network.server.useserver", used == true ? 1 : 0);
            SetConfigString("launcher.network.server.serverip", server_ip);
            SetConfigInt("launcher.network.server.auth", 2);
            SetConfigInt("launcher.network.server.manualMode", 1);
            SetConfigInt("launcher.network.server.port", port);
        }

        /// <summary>
        /// Maps each DeviceProperties member to the dotted key the device is asked for; for
        /// example, DEVICE_DOOR_DURATION gives "launcher.device.door.duration". Most keys start
        /// with "launcher.", four start with "umx.", and the mixed capitals shown are returned as
        /// written.
        /// </summary>
        private string GetPropertyKey(DeviceProperties property)
        {
            switch (property)
            {
                case DeviceProperties.DEVICE_HIDDEN_CAMERATYPE:
                    return "launcher.device.hidden.cameratype";

                case DeviceProperties.DEVICE_HIDDEN_NOTICESTIMEOUT:
                    return "launcher.device.hidden.noticestimeout";

                case DeviceProperties.DEVICE_HIDDEN_RECOGNITIONRESTART:
                    return "launcher.device.hidden.recognitionrestart";

                case DeviceProperties.DEVICE_HIDDEN_AUTORESTART:
                    return "launcher.device.hidden.autorestart";

                case DeviceProperties.DEVICE_HIDDEN_DEBUG:
                    return "launcher.device.hidden.debug";

                case DeviceProperties.DEVICE_BIO_SECURITYLEVEL:
                    return "launcher.device.bio.securitylevel";

                case DeviceProperties.UMX_CAMERA_ENROL_MINIMUMUSABLEIRISAREA:
                    return "umx.camera.enrol.MinimumUsableIrisArea";

                case DeviceProperties.UMX_IRIS_RECOG_EYEMATCHTHRESHOLD:
                    return "umx.iris.recog.EyeMatchThreshold";

                case DeviceProperties.DEVICE_BIO_IRIS_MINDISTANCE:
                    return "launcher.device.bio.iris.mindistance";

                case DeviceProperties.DEVICE_BIO_IRIS_FASTRECOGMODE:
                    return "launcher.device.bio.iris.fastrecogmode";

                case DeviceProperties.UMX_CAMERA_RECOG_EITHEREYE:
                    return "umx.camera.recog.eitherEye";

                case DeviceProperties.UMX_CAMERA_ENROL_EITHEREYE:
                    return "umx.camera.enrol.eitherEye";

                case DeviceProperties.DEVICE_VOLUME_DEVICEVOLUME:
                    return "launcher.device.volume.devicevolume";

                case DeviceProperties.DEVICE_VOLUME_MICVOLUME:
                    return "launcher.device.volume.micvolume";

                case DeviceProperties.DEVICE_DOOR_RELAY:
                    return "launcher.device.door.relay";

                case DeviceProperties.DEVICE_DOOR_DRIVENEVENT:
                    return "launcher.device.door.drivenevent";

                case DeviceProperties.DEVICE_DOOR_DURATION:
                    return "launcher.device.door.duration";

                case DeviceProperties.DEVICE_DOOR_RTE:
                    return "launcher.device.door.rte";

                case DeviceProperties.DEVICE_DOOR_RTETYPE:
                    return "launcher.device.door.rtetype";

                case DeviceProperties.DEVICE_DOOR_DOORSENSOR:
                    return "launcher.device.door.doorsensor";

                case DeviceProperties.DEVICE_DOOR_DOORSENSORTYPE:
                    return "launcher.device.door.doorsensortype";

                case DeviceProperties.DEVICE_DOOR_HELPOPENPERIOD:
                    return "launcher.device.door.helpopenperiod";

                case DeviceProperties.DEVICE_DOOR_LOCKTIME:
                    return "launcher.device.door.locktime";

                case DeviceProperties.DEVICE_DOOR_UNLOCKTIME:
                    return "launcher.device.door.unlocktime";

                case DeviceProperties.DEVICE_DOOR_TAMPER:
                    return "launcher.device.door.tamper";

                case DeviceProperties.DEVICE_INTERPHONE_ENABLE:
                    return "launcher.device.interphone.enable";

                case DeviceProperties.DEVICE_INTERPHONE_IPADDRESS:
                    return "launcher.device.interphone.ipaddress";

                case DeviceProperties.DEVICE_CAMERA_POWERLINEFREQUENCY:
                    return "launcher.device.camera.powerlinefrequency";

                case DeviceProperties.DEVICE_THERMALSENSOR_ALARM_ACTION:
                    return "launcher.device.thermalsensor.alarm.action";

                case DeviceProperties.DEVICE_THERMALSENSOR_ALARM_LOW_TEMPERATURE:
                    return "launcher.device.thermalsensor.alarm.low.temperature";

                case DeviceProperties.DEVICE_THERMALSENSOR_ALARM_TEMPERATURE:
                    return "launcher.device.thermalsensor.alarm.temperature";

                case DeviceProperties.DEVICE_THERMALSENSOR_BYPASS_MODE:
                    return "launcher.device.thermalsensor.bypass.mode";

                case DeviceProperties.DEVICE_THERMALSENSOR_CONTACT_INFO:
                    return "launcher.device.thermalsensor.contact.info";

                case DeviceProperties.DEVICE_THERMALSENSOR_DISPLAY_TEMP:
                    return "launcher.device.thermalsensor.display.temp";

                case DeviceProperties.DEVICE_THERMALSENSOR_ENABLE:
                    return "launcher.device.thermalsensor.enable";

                case DeviceProperties.DEVICE_THERMALSENSOR_EYERECT_XAXIS:
                    return "launcher.device.thermalsensor.eyerect.xaxis";

                case DeviceProperties.DEVICE_THERMALSENSOR_EYERECT_YAXIS:
                    return "launcher.device.thermalsensor.eyerect.yaxis";

                case DeviceProperties.DEVICE_THERMALSENSOR_IMAGE_LOG:
                    return "launcher.device.thermalsensor.image.log";

                case DeviceProperties.DEVICE_THERMALSENSOR_MASK_DETECTION:
                    return "launcher.device.thermalsensor.mask.detection";

                case DeviceProperties.DEVICE_THERMALSENSOR_TEMPERATURE_UNIT:
                    return "launcher.device.thermalsensor.temperature.unit";


                // The TCP/IP group has separate plain and static_ keys for address, subnet and
                // gateway, each a distinct entry.
                case DeviceProperties.NETWORK_TCPIP_LANTYPE:
                    return "launcher.network.tcpip.lantype";

                case DeviceProperties.NETWORK_TCPIP_DHCP:
                    return "launcher.network.tcpip.dhcp";

                case DeviceProperties.NETWORK_TCPIP_IPADDRESS:
                    return "launcher.network.tcpip.ipaddress";

                case DeviceProperties.NETWORK_TCPIP_STATIC_IPADDRESS:
                    return "launcher.network.tcpip.static_ipaddress";

                case DeviceProperties.NETWORK_TCPIP_SUBNET:
                    return "launcher.network.tcpip.subnet";

                case DeviceProperties.NETWORK_TCPIP_STATIC_SUBNET:
                    return "launcher.network.tcpip.static_subnet";

                case DeviceProperties.NETWORK_TCPIP_GATEWAY:
                    return "launcher.network.tcpip.gateway";

                case DeviceProperties.NETWORK_TCPIP_STATIC_GATEWAY:
                    return "launcher.network.tcpip.static_gateway";

                case DeviceProperties.NETWORK_SERVER_USESERVER:
                    return "launcher.network.server.useserver";

                case DeviceProperties.NETWORK_SERVER_SERVERIP:
                    return "launcher.network.server.serverip";

                case DeviceProperties.NETWORK_SERVER_PORT:
                    return "launcher.network.server.port";

                case DeviceProperties.NETWORK_SERIAL_RS485PC:
                    return "launcher.network.serial.rs485pc";

                case DeviceProperties.NETWORK_SERIAL_RS485NET:
                    return "launcher.network.serial.rs485net";

                case DeviceProperties.NETWORK_SERIAL_RS232:
                    return "launcher.network.serial.rs232";

                case DeviceProperties.NETWORK_USBMEMORY_ENABLE:
                    return "launcher.network.usbmemory.enable";

                case DeviceProperties.NETWORK_WIEGAND_SET_FORMAT:
                    return "launcher.network.wiegand.set.format";

                case DeviceProperties.NETWORK_WIEGAND_IN_PULSE_WIDTH:
                    return "launcher.network.wiegand.in.pulse.width";

                case DeviceProperties.NETWORK_WIEGAND_IN_PULSE_INTERVAL:
                    return "launcher.network.wiegand.in.pulse.interval";

                case DeviceProperties.NETWORK_WIEGAND_OUT_PULSE_WIDTH:
                    return "launcher.network.wiegand.out.pulse.width";

                case DeviceProperties.NETWORK_WIEGAND_OUT_PULSE_INTERVAL:
                    return "launcher.network.wiegand.out.pulse.interval";

                case DeviceProperties.NETWORK_WIEGAND_BITS:
                    return "launcher.network.wiegand.bits";

                case DeviceProperties.NETWORK_WIEGAND_FAC_BITS:
                    return "launcher.network.wiegand.fac.bits";

                case DeviceProperties.NETWORK_WIEGAND_FAC_CODE:
                    return "launcher.network.wiegand.fac.code";

                case DeviceProperties.NETWORK_WIEGAND_EXTEND_BITS_MAP:
                    return "launcher.network.wiegand.extend.bits.map";

                case DeviceProperties.NETWORK_WIEGAND_EXTEND_BITS_PARITY_MAP:
                    return "launcher.network.wiegand.extend.bits.parity.map";

                case DeviceProperties.NETWORK_WIEGAND_EXTEND_HID1000_TYPE:
                    return "launcher.network.wiegand.extend.hid1000.type";

                case DeviceProperties.DISPLAY_VOICEINSTRUCTION:
                    return "launcher.display.voiceinstruction";

                case DeviceProperties.DISPLAY_CENTRALTIMEDISPLAY:
                    return "launcher.display.centraltimedisplay";

                case DeviceProperties.DISPLAY_MENUTIMEOUT:
                    return "launcher.display.menutimeout";

                case DeviceProperties.DISPLAY_POPUPTIME:
                    return "launcher.display.popuptime";

                case DeviceProperties.DISPLAY_BACKLIGHTTIMEOUT:
                    return "launcher.display.backlighttimeout";

                case DeviceProperties.DISPLAY_DATEDISPLAY:
                    return "launcher.display.datedisplay";

                case DeviceProperties.DISPLAY_LANGUAGE:
                    return "launcher.display.language";

                case DeviceProperties.DISPLAY_SCREENSAVER:
                    return "launcher.display.screensaver";

                case DeviceProperties.DISPLAY_SCREENSAVER_USE:
                    return "launcher.display.screensaver.use";

                case DeviceProperties.DISPLAY_SCREENSAVER_WAITTIME:
                    return "launcher.display.screensaver.waittime";

                case DeviceProperties.AUTH_MODE_START:
                    return "launcher.auth.mode.start";

                case DeviceProperties.AUTH_MODE_COMBI_STEP1:
                    return "launcher.auth.mode.combi.step1";

                case DeviceProperties.AUTH_TA_ENABLE:
                    return "launcher.auth.ta.enable";

                case DeviceProperties.AUTH_TAMODE_MODE:
                    return "launcher.auth.tamode.mode";

                case DeviceProperties.AUTH_TAMODE_VALUE:
                    return "launcher.auth.tamode.value";

                case DeviceProperties.AUTH_TA_MANUAL:
                    return "launcher.auth.ta.manual";

                case DeviceProperties.MODE_OPERATION_INDIVIDUALMODE:
                    return "launcher.mode.operation.individualmode";

                case DeviceProperties.MODE_OPERATION_DUALAUTHENTICATION:
                    return "launcher.mode.operation.dualauthentication";

                case DeviceProperties.MODE_OPERATION_MATCHTIMEOUT:
                    return "launcher.mode.operation.matchtimeout";

                case DeviceProperties.DEVICE_HIDDEN_IRISFACEYUVSUB2:
                    return "launcher.device.hidden.irisfaceyuvsub2";

                case DeviceProperties.DEVICE_HIDDEN_FACEYUVSUB2:
                    return "launcher.device.hidden.faceyuvsub2";

                // Any member without a case maps to an empty string. The int overloads then skip
                // the device, while the string overloads send the empty title.
                default:
                    return "";
            }
        }
    }
}
