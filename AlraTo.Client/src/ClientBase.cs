using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.ServiceModel;

using AlraTo.Client.Entities;
using AlraTo.Client.Enums;
using AlraTo.Client.Events;
using AlraTo.Client.Operators;
using AlraTo.Client.Packets;

namespace AlraTo.Client
{
	/// <summary>
	/// Client over the terminal's REST interface (network or USB). Every call goes through a
	/// DeviceLockingConnection and one of the Operators; captures, card reads, uploads and the
	/// monitors run on the *Thread background workers and come back as events.
	/// </summary>
	public abstract class ClientBase
	{
		#region Events
		public event PreviewImageEventHandler onPreviewImage;
		public event CaptureCompletedEventHandler onCaptureCompleted;
		public event CaptureTimedOutEventHandler onCaptureTimedOut;
		public event CaptureErrorEventHandler onCaptureError;

		public event CardReadCompletedEventHandler onCardReadCompleted;
		public event CardReadTimedOutEventHandler onCardReadTimedOut;
		public event CardReadErrorEventHandler onCardReadError;

		public event MatchLogEventHandler onMatchLog;
		public event AccessEventLogEventHandler onAccessEventLog;
		public event AccessMatchDataEventHandler onAccessMatchData;
		public event DeviceEventLogEventHandler onDeviceEventLog;

		public event DoorStatusEventHandler onDoorStatus;
		public event DeviceStatusEventHandler onDeviceStatus;

		public event FwUploadStatusEventHandler onFwUploadStatus;
		public event FwUploadCompletedEventHandler onFwUploadCompleted;
		public event FwUploadErrorEventHandler onFwUploadError;

		public event DbUploadStatusEventHandler onDbUploadStatus;
		public event DbUploadCompletedEventHandler onDbUploadCompleted;
		public event DbUploadErrorEventHandler onDbUploadError;

		public event DisconnectedEventHandler onDisconnected;
		public event CALTANORExceptionEventHandler onCALTANORException;
		public event DiscoveryEventHandler onDiscoveryResult;

		public event PushCaptureDataEventHandler onPushCaptureData;
		#endregion

		#region Module Variables
		protected object thisLock = new object();
		protected ClientType _clientType;

		internal DeviceLockingConnection _lockingConnection;
		internal CardThread _cardThread;

		private CaptureThread _captureThread;
		private MatchMonitorThread _matchMonitorThread;
		private DoorStatusMonitorThread _doorMonitorThread;
		private DeviceStatusMonitorThread _deviceStatusMonitorThread;
		private HeartBeatThread _heartBeatThread;
		private FirmwareUploadThread _firmwareUploadThread;
		private DatabaseUploadThread _databaseUploadThread;
		private DiscoveryManager _discoveryManager;
		private ServerPushManager _serverPushManager;

		private bool _doorMonitor;
		private bool _deviceMonitor;
		private bool _eventMonitor;
		private bool _heartBeat;

		private int _doorMonitorInterval = -1;
		private int _deviceMonitorInterval = -1;
		private int _eventMonitorInterval = -1;
		private int _heartBeatInterval = -1;
		private int _heartBeatSlaveModeTimeout;

		private bool _checkSNEnabled;
		private bool _heartBeatOn;
		private UMX_COMM_MODE _commMode = UMX_COMM_MODE.UMXC_MODE_NETWORK;
		#endregion

		#region Client Properties
		public string IPAddress { get; set; }
		public string SerialNumber { get; set; }
		public string DeviceVersion { get; set; }

		public bool RawData { get; set; }
		public bool ImageData { get; set; }
		public bool VerticalFlip { get; set; }
		public bool YUVSub2Mode { get; set; }
		public bool FaceYUVSub2Mode { get; set; }
		public bool TCPPreviewMode { get; set; }
		public bool PreviewData { get; set; } = true;
		#endregion

		#region Connect / Disconnect Module
		private bool Connect(bool force, string ipAddress, string serialNumber, bool checkSNEnabled, bool matchMonitor, int matchMonitorInterval, bool doorMonitor, int doorMonitorInterval,
			bool deviceMonitor, int deviceMonitorInterval, bool heartBeat, int heartBeatInterval, int timeout, bool usbMode, bool ssl, string id, string pwd)
		{
			lock (thisLock)
			{
				IPAddress = ipAddress;
				SerialNumber = serialNumber;
				_checkSNEnabled = checkSNEnabled;
				_commMode = usbMode ? UMX_COMM_MODE.UMXC_MODE_USB : UMX_COMM_MODE.UMXC_MODE_NETWORK;

				_lockingConnection = new DeviceLockingConnection(!usbMode, ipAddress, ssl ? HttpClientCredentialType.Certificate : HttpClientCredentialType.None);
				_lockingConnection.Disconnected += _lockingConnection_Disconnected;
				_lockingConnection.CALTANORException += _lockingConnection_CALTANORException;
				_lockingConnection.Open(timeout);

				if (force)
					_lockingConnection.StealLock(id, pwd);
				else
					_lockingConnection.TryLock(id, pwd);

				if (_lockingConnection.LockState != LockState.Locked)
					return false;

				CheckSerialNumber();
				DeviceVersion = new DeviceInfoOperations(_lockingConnection).GetVersion();

				StartMatchMonitor(matchMonitor, matchMonitorInterval);
				StartDoorMonitor(doorMonitor, doorMonitorInterval);
				StartHeartBeat(heartBeat, heartBeatInterval);
				if (deviceMonitor)
					StartDeviceStatusMonitor(deviceMonitorInterval);

				return true;
			}
		}

		public bool Connect(string ipAddress, bool force, bool ssl = false, string id = "", string pwd = "", int timeout = -1)
		{
			return Connect(force, ipAddress, "", false, _eventMonitor, _eventMonitorInterval, _doorMonitor, _doorMonitorInterval,
				_deviceMonitor, _deviceMonitorInterval, _heartBeat, _heartBeatInterval, timeout, false, ssl, id, pwd);
		}

		public bool Connect(string ipAddress, string serialNumber, bool checkSNEnabled, bool matchMonitor = true, bool doorMonitor = true, bool heartBeat = false, int timeout = -1, bool usbMode = false, bool ssl = false, string id = "", string pwd = "")
		{
			return Connect(false, ipAddress, serialNumber, checkSNEnabled, matchMonitor, -1, doorMonitor, -1, _deviceMonitor, _deviceMonitorInterval, heartBeat, -1, timeout, usbMode, ssl, id, pwd);
		}

		public bool Connect(string ipAddress, string serialNumber, bool checkSNEnabled, bool matchMonitor, int matchMonitorInterval, bool doorMonitor, int doorMonitorInterval, bool heartBeat, int heartBeatInterval, int timeout = -1, bool usbMode = false, bool ssl = false, string id = "", string pwd = "")
		{
			return Connect(false, ipAddress, serialNumber, checkSNEnabled, matchMonitor, matchMonitorInterval, doorMonitor, doorMonitorInterval, _deviceMonitor, _deviceMonitorInterval,
				heartBeat, heartBeatInterval, timeout, usbMode, ssl, id, pwd);
		}

		public bool StealConnect(string ipAddress, string serialNumber, bool checkSNEnabled, bool matchMonitor = true, bool doorMonitor = true, bool heartBeat = false, int timeout = -1, bool usbMode = false, bool ssl = false, string id = "", string pwd = "")
		{
			return Connect(true, ipAddress, serialNumber, checkSNEnabled, matchMonitor, -1, doorMonitor, -1, _deviceMonitor, _deviceMonitorInterval, heartBeat, -1, timeout, usbMode, ssl, id, pwd);
		}

		public bool StealConnect(string ipAddress, string serialNumber, bool checkSNEnabled, bool matchMonitor, int matchMonitorInterval, bool doorMonitor, int doorMonitorInterval, bool heartBeat, int heartBeatInterval = 1000, int timeout = -1, bool usbMode = false, bool ssl = false, string id = "", string pwd = "")
		{
			return Connect(true, ipAddress, serialNumber, checkSNEnabled, matchMonitor, matchMonitorInterval, doorMonitor, doorMonitorInterval, _deviceMonitor, _deviceMonitorInterval,
				heartBeat, heartBeatInterval, timeout, usbMode, ssl, id, pwd);
		}

		public bool ConnectUSB(string address, bool force, int timeout = -1)
		{
			return ConnectUSB(address, force, "", "", timeout);
		}

		public bool ConnectUSB(string address, bool force, string id, string pwd, int timeout = -1)
		{
			return Connect(force, address, "", false, _eventMonitor, _eventMonitorInterval, _doorMonitor, _doorMonitorInterval,
				_deviceMonitor, _deviceMonitorInterval, _heartBeat, _heartBeatInterval, timeout, true, false, id, pwd);
		}

		public bool IsUsbConnected()
		{
			lock (thisLock)
				return _lockingConnection != null && _lockingConnection.GetCommType() == CommType.USB && _lockingConnection.Opened && _lockingConnection.LockState == LockState.Locked;
		}

		public UMX_COMM_MODE GetCommMode()
		{
			return _commMode;
		}

		public void SetCommMode(UMX_COMM_MODE mode)
		{
			_commMode = mode;
		}

		public void SetLockingConnection(string address, bool ssl, string lock_uid, bool isNetwork = true, int timeout = 10000)
		{
			lock (thisLock)
			{
				_lockingConnection = new DeviceLockingConnection(isNetwork, address, ssl ? HttpClientCredentialType.Certificate : HttpClientCredentialType.None);
				_lockingConnection.Disconnected += _lockingConnection_Disconnected;
				_lockingConnection.CALTANORException += _lockingConnection_CALTANORException;
				_lockingConnection.Open(timeout);
				_lockingConnection.LockUID = lock_uid;
				_lockingConnection.LockState = LockState.Locked;
				IPAddress = _lockingConnection.IPAddress;
			}
		}

		public void Disconnect()
		{
			lock (thisLock)
			{
				StopThreads();

				if (_lockingConnection != null && _lockingConnection.LockState == LockState.Locked)
					_lockingConnection.Unlock();
			}
		}

		public void Close()
		{
			lock (thisLock)
			{
				if (_lockingConnection != null && _lockingConnection.LockState == LockState.Locked)
					Disconnect();

				if (_lockingConnection != null)
					_lockingConnection.Close();

				_lockingConnection = null;
			}
		}

		public bool IsConnected()
		{
			lock (thisLock)
			{
				if (_lockingConnection == null)
					return false;

				return _lockingConnection.LockState == LockState.Locked && (_heartBeatOn ? _lockingConnection.NetState : true);
			}
		}

		public void ChangeLoginPassword(string id, string pwd, string new_pwd)
		{
			lock (thisLock)
			{
				if (_lockingConnection.LockState == LockState.Locked)
					_lockingConnection.ChangePassword(id, pwd, new_pwd);
			}
		}

		private void CheckSerialNumber()
		{
			CameraConfigurationData configData = new CameraConfigurationOperations(_lockingConnection).GetCameraConfig();

			if (_checkSNEnabled && configData.SerialNumber != SerialNumber)
			{
				Close();
				throw new InvalidSerialNumberException(SerialNumber);
			}

			SerialNumber = configData.SerialNumber;
			_lockingConnection.SerialNumber = configData.SerialNumber;
		}

		private void StopThreads()
		{
			if (_captureThread != null && _captureThread.IsBusy)
			{
				_captureThread.IsManualStopCapture = true;
				_captureThread.CancelAsync();
			}
			_captureThread = null;

			if (_cardThread != null && _cardThread.IsBusy)
				_cardThread.CancelAsync();
			_cardThread = null;

			if (_matchMonitorThread != null && _matchMonitorThread.IsBusy)
				_matchMonitorThread.CancelAsync();
			_matchMonitorThread = null;

			if (_doorMonitorThread != null && _doorMonitorThread.IsBusy)
				_doorMonitorThread.CancelAsync();
			_doorMonitorThread = null;

			if (_deviceStatusMonitorThread != null && _deviceStatusMonitorThread.IsBusy)
				_deviceStatusMonitorThread.CancelAsync();
			_deviceStatusMonitorThread = null;

			if (_heartBeatThread != null && _heartBeatThread.IsBusy)
				_heartBeatThread.CancelAsync();
			_heartBeatThread = null;
			_heartBeatOn = false;
		}

		private void _lockingConnection_Disconnected(DisconnectedEventArgs disconnectedEventArgs)
		{
			if (onDisconnected != null)
			{
				disconnectedEventArgs.SerialNumber = SerialNumber;
				onDisconnected(disconnectedEventArgs);
			}
		}

		private void _lockingConnection_CALTANORException(CALTANORExceptionEventArgs exceptionEventArgs)
		{
			if (onCALTANORException != null)
			{
				exceptionEventArgs.SerialNumber = SerialNumber;
				onCALTANORException(exceptionEventArgs);
			}
		}
		#endregion

		#region Monitor Module
		public void SetDoorStatusMonitor(bool enable, int interval)
		{
			_doorMonitor = enable;
			_doorMonitorInterval = interval;
		}

		public void SetDeviceStatusMonitor(bool enable, int interval)
		{
			_deviceMonitor = enable;
			_deviceMonitorInterval = interval;
		}

		public void SetEventLogMonitor(bool enable, int interval)
		{
			_eventMonitor = enable;
			_eventMonitorInterval = interval;
		}

		public void SetHeartBeat(bool enable, int slaveModeTimeout, int interval)
		{
			_heartBeat = enable;
			_heartBeatSlaveModeTimeout = slaveModeTimeout;
			_heartBeatInterval = interval;
		}

		private void StartMatchMonitor(bool matchMonitor, int interval)
		{
			if (!matchMonitor)
				return;

			_matchMonitorThread = new MatchMonitorThread(new LogOperations(_lockingConnection), new MatchOperations(_lockingConnection), SerialNumber, interval < 1 ? 1000 : interval);
			_matchMonitorThread.WorkerSupportsCancellation = true;
			_matchMonitorThread.FoundMatchLog += _matchMonitorThread_FoundMatchLog;
			_matchMonitorThread.FoundAccessEventLog += _matchMonitorThread_FoundAccessEventLog;
			_matchMonitorThread.FoundAccessMatchData += _matchMonitorThread_FoundAccessMatchData;
			_matchMonitorThread.FoundDeviceEventLog += _matchMonitorThread_FoundDeviceEventLog;
			_matchMonitorThread.RunWorkerAsync();
		}

		private void StartDoorMonitor(bool doorMonitor, int interval)
		{
			if (!doorMonitor)
				return;

			_doorMonitorThread = new DoorStatusMonitorThread(new ConfigOperations(_lockingConnection), SerialNumber, interval < 1 ? 1000 : interval);
			_doorMonitorThread.WorkerSupportsCancellation = true;
			_doorMonitorThread.CurDoorStatus += _doorMonitorThread_CurDoorStatus;
			_doorMonitorThread.RunWorkerAsync();
		}

		private void StartDeviceStatusMonitor(int interval)
		{
			_deviceStatusMonitorThread = new DeviceStatusMonitorThread(new ControlOperations(_lockingConnection), SerialNumber, interval < 1 ? 1000 : interval);
			_deviceStatusMonitorThread.WorkerSupportsCancellation = true;
			_deviceStatusMonitorThread.DeviceStatus += _deviceStatusMonitorThread_DeviceStatus;
			_deviceStatusMonitorThread.RunWorkerAsync();
		}

		private void StartHeartBeat(bool heartBeat, int interval)
		{
			ConfigOperations configOperations = new ConfigOperations(_lockingConnection);

			if (!heartBeat)
			{
				configOperations.SetConfigInt("launcher.device.hidden.slavemodetimeout", 0);
				return;
			}

			configOperations.SetConfigInt("launcher.device.hidden.slavemodetimeout", _heartBeatSlaveModeTimeout > 0 ? _heartBeatSlaveModeTimeout : 60000);

			_heartBeatThread = new HeartBeatThread(new HeartBeatOperations(_lockingConnection), interval < 1 ? 5000 : interval);
			_heartBeatThread.WorkerSupportsCancellation = true;
			_heartBeatThread.RunWorkerCompleted += _heartBeatThread_RunWorkerCompleted;
			_heartBeatThread.RunWorkerAsync();
			_heartBeatOn = true;
		}

		private void _heartBeatThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Cancelled without a request from Disconnect means the lock was lost.
			if (e.Cancelled && sender == _heartBeatThread && onDisconnected != null)
			{
				DisconnectedEventArgs disconnectedEventArgs = new DisconnectedEventArgs();
				disconnectedEventArgs.IPAddress = IPAddress;
				disconnectedEventArgs.SerialNumber = SerialNumber;
				disconnectedEventArgs.Message = "Device is connected to another client.  Press Force Connect to steal the connection.";
				onDisconnected(disconnectedEventArgs);
			}
		}

		private void _matchMonitorThread_FoundMatchLog(FoundMatchLogEventArgs foundMatchLogEventArgs)
		{
			if (onMatchLog != null)
			{
				foundMatchLogEventArgs.IPAddress = IPAddress;
				onMatchLog(foundMatchLogEventArgs);
			}
		}

		private void _matchMonitorThread_FoundAccessEventLog(AccessEventLogEventArgs eventLogEventArgs)
		{
			if (onAccessEventLog != null)
			{
				eventLogEventArgs.IPAddress = IPAddress;
				eventLogEventArgs.SerialNumber = SerialNumber;
				onAccessEventLog(eventLogEventArgs);
			}
		}

		private void _matchMonitorThread_FoundAccessMatchData(FoundMatchDataEventArgs foundMatchDataEventArgs)
		{
			if (onAccessMatchData == null)
				return;

			// Both classes name their members alike, so each value is copied by name.
			AccessMatchDataEventArgs args = new AccessMatchDataEventArgs();
			foreach (System.Reflection.PropertyInfo target in typeof(AccessMatchDataEventArgs).GetProperties())
			{
				System.Reflection.PropertyInfo source = typeof(FoundMatchDataEventArgs).GetProperty(target.Name);
				if (source != null && source.PropertyType == target.PropertyType && target.CanWrite)
					target.SetValue(args, source.GetValue(foundMatchDataEventArgs, null), null);
			}
			args.IPAddress = IPAddress;
			onAccessMatchData(args);
		}

		private void _matchMonitorThread_FoundDeviceEventLog(DeviceEventLogEventArgs eventLogEventArgs)
		{
			if (onDeviceEventLog != null)
			{
				eventLogEventArgs.IPAddress = IPAddress;
				eventLogEventArgs.SerialNumber = SerialNumber;
				onDeviceEventLog(eventLogEventArgs);
			}
		}

		private void _doorMonitorThread_CurDoorStatus(DoorStatusEventArgs doorStatusEventArgs)
		{
			if (onDoorStatus != null)
			{
				doorStatusEventArgs.IPAddress = IPAddress;
				doorStatusEventArgs.SerialNumber = SerialNumber;
				onDoorStatus(doorStatusEventArgs);
			}
		}

		private void _deviceStatusMonitorThread_DeviceStatus(DeviceStatusEventArgs deviceStatusEventArgs)
		{
			if (onDeviceStatus != null)
			{
				deviceStatusEventArgs.IPAddress = IPAddress;
				deviceStatusEventArgs.SerialNumber = SerialNumber;
				onDeviceStatus(deviceStatusEventArgs);
			}
		}
		#endregion

		#region Camera Module
		public void SetDeviceTime(string time)
		{
			lock (thisLock)
				new CameraOperations(_lockingConnection).SetDeviceTime(time);
		}

		public void SetTCPPreviewMode(bool on)
		{
			TCPPreviewMode = on;
		}

		/// <summary>
		/// timeout is in milliseconds, -1 for none; the capture thread counts whole seconds.
		/// </summary>
		public void StartCapture(bool faceMode = false, bool glassesMode = false, bool bothEyeMode = false,
			bool eitherEyeMode = false, bool faceFullResolution = false, bool recogMode = false, int timeout = -1)
		{
			lock (thisLock)
			{
				CameraOperations cameraOperations = new CameraOperations(_lockingConnection);
				cameraOperations.YUVSub2Mode = YUVSub2Mode;
				cameraOperations.FaceYUVSub2Mode = FaceYUVSub2Mode;
				cameraOperations.Start(faceMode, glassesMode, bothEyeMode, eitherEyeMode, faceFullResolution, recogMode);

				_captureThread = new CaptureThread(new BiometricOperations(_lockingConnection), new DeviceInfoOperations(_lockingConnection), _lockingConnection.DeviceModel);
				_captureThread._cameraOperations = cameraOperations;
				_captureThread._rawData = RawData;
				_captureThread._imageData = ImageData;
				_captureThread._verticalFlip = VerticalFlip;
				_captureThread._previewData = PreviewData;
				_captureThread.StreamingMode = faceFullResolution;
				_captureThread.WorkerSupportsCancellation = true;
				_captureThread.PreviewImageEvent += _captureThread_PreviewImageEvent;
				_captureThread.TimeOutEvent += _captureThread_TimeOutEvent;
				_captureThread.RunWorkerCompleted += _captureThread_RunWorkerCompleted;
				_captureThread.RunWorkerAsync(timeout > 0 ? (int)Math.Ceiling(timeout / 1000.0) : timeout);
			}
		}

		public void StopCapture()
		{
			lock (thisLock)
			{
				if (_captureThread != null && _captureThread.IsBusy)
				{
					_captureThread.IsManualStopCapture = true;
					_captureThread.CancelAsync();
				}

				new CameraOperations(_lockingConnection).Stop();
			}
		}

		public bool IsCaptureStarted()
		{
			CaptureThread captureThread = _captureThread;
			return captureThread != null && captureThread.IsBusy;
		}

		private void _captureThread_PreviewImageEvent(PreviewImageEventArgs previewImageEventArgs)
		{
			if (onPreviewImage != null)
			{
				previewImageEventArgs.IPAddress = IPAddress;
				previewImageEventArgs.SerialNumber = SerialNumber;
				onPreviewImage(previewImageEventArgs);
			}
		}

		private void _captureThread_TimeOutEvent()
		{
			if (onCaptureTimedOut != null)
			{
				CaptureCompletedEventArgs args = new CaptureCompletedEventArgs();
				args.IPAddress = IPAddress;
				args.SerialNumber = SerialNumber;
				onCaptureTimedOut(args);
			}
		}

		private void _captureThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			CaptureThread captureThread = (CaptureThread)sender;

			if (e.Error != null)
			{
				if (onCaptureError != null)
				{
					CaptureCompletedEventArgs args = new CaptureCompletedEventArgs();
					args.IPAddress = IPAddress;
					args.SerialNumber = SerialNumber;
					args.Exception = e.Error;
					onCaptureError(args);
				}
				return;
			}

			if (e.Cancelled || captureThread.IsManualStopCapture)
				return;

			if (e.Result is bool && (bool)e.Result)
			{
				if (onCaptureCompleted != null)
				{
					CaptureCompletedEventArgs args = captureThread.CaptureCompletedEventArgs;
					args.IPAddress = IPAddress;
					args.SerialNumber = SerialNumber;
					onCaptureCompleted(args);
				}
			}
			else if (onCaptureError != null)
			{
				CaptureCompletedEventArgs args = captureThread.CaptureCompletedEventArgs ?? new CaptureCompletedEventArgs();
				args.IPAddress = IPAddress;
				args.SerialNumber = SerialNumber;
				args.Exception = new DeviceInvalidOperationException("The captured images could not be read.");
				onCaptureError(args);
			}
		}

		public Enums.CameraMode GetCameraMode()
		{
			lock (thisLock)
			{
				CameraConfigurationData configData = new CameraConfigurationOperations(_lockingConnection).GetCameraConfig();

				Enums.CameraMode mode;
				if (configData == null)
					mode = Enums.CameraMode.Unknown;
				else if (configData.CameraMode == Enums.CameraMode.Recog.ToString())
					mode = Enums.CameraMode.Recog;
				else if (configData.CameraMode == Enums.CameraMode.Slave.ToString())
					mode = Enums.CameraMode.Slave;
				else if (configData.CameraMode == Enums.CameraMode.Both.ToString())
					mode = Enums.CameraMode.Both;
				else
					mode = Enums.CameraMode.Menu;
				return mode;
			}
		}

		public void SetCameraMode(Enums.CameraMode mode)
		{
			lock (thisLock)
			{
				CameraConfigurationOperations cameraConfigurationOperations = new CameraConfigurationOperations(_lockingConnection);
				CameraConfigurationData configData = cameraConfigurationOperations.GetCameraConfig();
				configData.CameraMode = mode.ToString();
				cameraConfigurationOperations.SetCameraConfig(configData);
			}
		}

		public void MatchTemplate(EnrolTemplate irisTemplate, string uuid, string name, string seqUid)
		{
			lock (thisLock)
			{
				CameraConfigurationData configData = new CameraConfigurationOperations(_lockingConnection).GetCameraConfig();
				if (configData.CameraMode != Enums.CameraMode.Recog.ToString())
					throw new InvalidCaptureModeException(configData.CameraMode);

				new CameraOperations(_lockingConnection).MatchTemplate(irisTemplate, uuid, name, seqUid);
			}
		}

		public void PowerOff()
		{
			lock (thisLock)
				new CameraOperations(_lockingConnection).PowerOff();
		}

		public void Reboot()
		{
			lock (thisLock)
				new CameraOperations(_lockingConnection).Reboot();
		}
		#endregion

		#region Card Module
		public virtual void StartReadCard(double timeout = -1d)
		{
			lock (thisLock)
			{
				CameraConfigurationData configData = new CameraConfigurationOperations(_lockingConnection).GetCameraConfig();
				if (configData.CameraMode != Enums.CameraMode.Slave.ToString())
					throw new InvalidCaptureModeException(configData.CameraMode);

				new ControlOperations(_lockingConnection).StartReadCard();

				if (_cardThread == null)
				{
					_cardThread = new CardThread(new ControlOperations(_lockingConnection), _clientType);
					_cardThread.WorkerSupportsCancellation = true;
					_cardThread.CardReadingEvent += OnCardReadCompleted;
					_cardThread.TimeOutEvent += OnCardReadTimeout;
					_cardThread.RunWorkerCompleted += (sender, e) =>
					{
						if (e.Error != null)
							OnCardReadError(e.Error);
					};
				}
				_cardThread.RunWorkerAsync(timeout);
			}
		}

		public void StopReadCard()
		{
			lock (thisLock)
			{
				CameraConfigurationData configData = new CameraConfigurationOperations(_lockingConnection).GetCameraConfig();
				if (configData.CameraMode != Enums.CameraMode.Slave.ToString())
					throw new InvalidCaptureModeException(configData.CameraMode);

				new ControlOperations(_lockingConnection).StopReadCard();

				if (_cardThread != null && _cardThread.IsBusy)
					_cardThread.CancelAsync();
			}
		}

		public bool IsCardReadStarted()
		{
			CardThread cardThread = _cardThread;
			return cardThread != null && cardThread.IsBusy;
		}

		protected void OnCardReadCompleted(string card)
		{
			if (onCardReadCompleted != null)
			{
				CardReadEventArgs cardArgs = new CardReadEventArgs();
				cardArgs.CardNumber = card;
				cardArgs.IPAddress = IPAddress;
				cardArgs.SerialNumber = SerialNumber;
				onCardReadCompleted(cardArgs);
			}
		}

		protected void OnCardReadTimeout()
		{
			if (onCardReadTimedOut != null)
			{
				CardReadEventArgs cardArgs = new CardReadEventArgs();
				cardArgs.IPAddress = IPAddress;
				cardArgs.SerialNumber = SerialNumber;
				onCardReadTimedOut(cardArgs);
			}
		}

		protected void OnCardReadError(Exception exception)
		{
			if (onCardReadError != null)
			{
				CardReadEventArgs cardArgs = new CardReadEventArgs();
				cardArgs.IPAddress = IPAddress;
				cardArgs.SerialNumber = SerialNumber;
				cardArgs.Exception = exception;
				onCardReadError(cardArgs);
			}
		}
		#endregion

		#region User Module
		public User GetUser(string uuid)
		{
			lock (thisLock)
				return new UserOperations(_lockingConnection).GetUser(uuid);
		}

		public List<User> GetUsers(List<string> data)
		{
			lock (thisLock)
				return new UserOperations(_lockingConnection).GetUsers(data);
		}

		public List<User> GetUsers(int page, int pageSize)
		{
			lock (thisLock)
				return new UserOperations(_lockingConnection).GetUsers(page, pageSize);
		}

		public List<User> GetAllUsers()
		{
			lock (thisLock)
				return new UserOperations(_lockingConnection).GetAllUsers();
		}

		public void AddUser(User usr)
		{
			lock (thisLock)
				new UserOperations(_lockingConnection).AddUser(usr);
		}

		public void AddUsers(List<User> usrs)
		{
			lock (thisLock)
				new UserOperations(_lockingConnection).AddUsers(usrs);
		}

		public void DeleteUser(string uuid)
		{
			lock (thisLock)
				new UserOperations(_lockingConnection).DeleteUser(uuid);
		}

		public void DeleteUsers(List<string> users)
		{
			lock (thisLock)
				new UserOperations(_lockingConnection).DeleteUsers(users);
		}

		public void DeleteAllUsers()
		{
			lock (thisLock)
				new SubjectOperations(_lockingConnection).DeleteSubject("-delete all-");
		}
		#endregion

		#region Subject Module
		public string IsExistTemplate(Subject subject)
		{
			lock (thisLock)
				return new SubjectOperations(_lockingConnection).IsExistTemplate(subject);
		}

		public void AddSubject(Subject subject)
		{
			lock (thisLock)
				new SubjectOperations(_lockingConnection).AddSubject(subject);
		}

		public List<Subject> GetAllSubjects()
		{
			lock (thisLock)
				return new SubjectOperations(_lockingConnection).GetSubjects();
		}

		public int GetSubjectCount()
		{
			lock (thisLock)
				return new SubjectOperations(_lockingConnection).GetSubjectCount();
		}

		public Subject GetSubject(string userUID)
		{
			lock (thisLock)
				return new SubjectOperations(_lockingConnection).GetSubject(userUID);
		}

		public void DeleteSubject(string subjectUID)
		{
			lock (thisLock)
				new SubjectOperations(_lockingConnection).DeleteSubject(subjectUID);
		}

		public void UpdateSubject(Subject subject)
		{
			lock (thisLock)
				new SubjectOperations(_lockingConnection).UpdateSubject(subject);
		}

		public List<UserSimple> GetAllUserList()
		{
			lock (thisLock)
				return new SubjectOperations(_lockingConnection).GetAllUserList();
		}

		public int GetRecordVersion()
		{
			lock (thisLock)
				return new SubjectOperations(_lockingConnection).GetRecordVersion();
		}

		public void VacuumSerivce()
		{
			lock (thisLock)
				new SubjectOperations(_lockingConnection).VacuumService();
		}
		#endregion

		#region UserInfo Module
		public void AddUserInfo(UserInfo userinfo)
		{
			lock (thisLock)
				new UserInfoOperations(_lockingConnection).AddUserInfo(userinfo);
		}

		public List<UserInfo> GetAllUserInfo()
		{
			lock (thisLock)
				return new UserInfoOperations(_lockingConnection).GetAllUserInfo();
		}

		public UserInfo GetUserInfoByUUID(string uuid)
		{
			lock (thisLock)
				return new UserInfoOperations(_lockingConnection).GetUserInfoByUUID(uuid);
		}

		public UserInfo GetUserInfoByCard(string card)
		{
			lock (thisLock)
				return new UserInfoOperations(_lockingConnection).GetUserInfoByCard(card);
		}

		public void UpdateUserInfoByUUID(UserInfo userInfo)
		{
			lock (thisLock)
				new UserInfoOperations(_lockingConnection).UpdateUserInfoByUUID(userInfo);
		}

		public void UpdateUserSchedule(UserInfo userInfo)
		{
			lock (thisLock)
				new UserInfoOperations(_lockingConnection).UpdateUserSchedule(new List<UserSchedule> { new UserSchedule { UserID = userInfo.UUID, Schedule = userInfo.TimeScheduleCode } });
		}

		public void DeleteUserInfo(string userUID)
		{
			lock (thisLock)
				new UserInfoOperations(_lockingConnection).DeleteUserInfoByUUID(userUID);
		}

		public void DeleteUserInfoByUUID(string uuid)
		{
			DeleteUserInfo(uuid);
		}

		public UserAuthPeriod GetUserAuthPeriod(string uuid)
		{
			lock (thisLock)
				return new UserInfoOperations(_lockingConnection).GetUserAuthPeriod(uuid);
		}

		public void SetUserAuthPeriod(string uuid, string from, string to, bool used)
		{
			lock (thisLock)
				new UserInfoOperations(_lockingConnection).SetUserAuthPeriod(uuid, from, to, used ? 1 : 0);
		}

		public void UpdateUserAuthPeriod(string uuid, string from, string to, bool used)
		{
			lock (thisLock)
				new UserInfoOperations(_lockingConnection).UpdateUserAuthPeriod(uuid, from, to, used ? 1 : 0);
		}

		public void DeleteUserAuthPeriod(string uuid)
		{
			lock (thisLock)
				new UserInfoOperations(_lockingConnection).DeleteUserAuthPeriod(uuid);
		}

		public List<UserCard> GetUserCards(string uuid)
		{
			lock (thisLock)
				return new UserCardOperations(_lockingConnection).GetUserCards(uuid);
		}

		public void AddUserCards(string uuid, List<UserCard> data)
		{
			lock (thisLock)
				new UserCardOperations(_lockingConnection).AddUserCards(uuid, data);
		}

		public void DeleteUserCards(string uuid)
		{
			lock (thisLock)
				new UserCardOperations(_lockingConnection).DeleteUserCards(uuid);
		}
		#endregion

		#region Face Module
		public void AddFace(Face face)
		{
			lock (thisLock)
				new FaceOperations(_lockingConnection).AddFace(face);
		}

		public List<Face> GetAllFaces()
		{
			lock (thisLock)
				return new FaceOperations(_lockingConnection).GetFaces();
		}

		public List<Face> GetFaces(string userUID)
		{
			lock (thisLock)
				return new FaceOperations(_lockingConnection).GetFaces(userUID);
		}

		public Face GetFace(string userUID, int subId)
		{
			lock (thisLock)
				return new FaceOperations(_lockingConnection).GetFace(userUID, subId);
		}

		public void DeleteFace(string faceUID, int subId)
		{
			lock (thisLock)
				new FaceOperations(_lockingConnection).DeleteFace(faceUID, subId);
		}

		public void UpdateFace(Face face)
		{
			lock (thisLock)
				new FaceOperations(_lockingConnection).UpdateFace(face);
		}

		public string IsExistFaceTemplate(Face face)
		{
			lock (thisLock)
				return new FaceOperations(_lockingConnection).IsExistTemplate(face);
		}

		public CaptureCompleted ExtractFaceTemplate(string path)
		{
			FaceImage faceImage = new FaceImage();
			faceImage.FileName = Path.GetFileName(path);
			faceImage.Image = Convert.ToBase64String(File.ReadAllBytes(path));
			using (Image image = Image.FromFile(path))
			{
				faceImage.Width = image.Width;
				faceImage.Height = image.Height;
			}
			return ExtractFaceTemplate(faceImage);
		}

		public CaptureCompleted ExtractFaceTemplate(FaceImage faceData)
		{
			lock (thisLock)
				return new BiometricOperations(_lockingConnection).ExtractFaceTemplate(faceData, RawData, ImageData, VerticalFlip, FaceYUVSub2Mode);
		}
		#endregion

		#region Biometric Module
		public void SaveBMP8ImageToDevice(UMXImage index, byte[] image, int width, int height)
		{
			lock (thisLock)
				new BiometricOperations(_lockingConnection).SaveBMP8ImageToDevice((int)index, image, width, height);
		}

		public void SaveBMP24ImageToDevice(UMXImage index, byte[] image, int width, int height)
		{
			lock (thisLock)
				new BiometricOperations(_lockingConnection).SaveBMP24ImageToDevice((int)index, image, width, height);
		}

		public void SaveFileToDevice(UploadFile index, byte[] file, string uuid = "")
		{
			if (file == null)
				return;

			lock (thisLock)
				new BiometricOperations(_lockingConnection).SaveFileToDevice((int)index, file, uuid);
		}

		public byte[] LoadFileFromDevice(UploadFile index, string uuid = "")
		{
			lock (thisLock)
				return new BiometricOperations(_lockingConnection).LoadFileFromDevice((int)index, uuid);
		}
		#endregion

		#region Log Module
		public Log GetLog(int logUID)
		{
			lock (thisLock)
				return new LogOperations(_lockingConnection).GetLog(logUID);
		}

		public List<Log> GetAllLogs()
		{
			lock (thisLock)
				return new LogOperations(_lockingConnection).GetAllLogs();
		}

		public List<Log> GetLogs(int page, int pageSize = 50, string order = "desc")
		{
			lock (thisLock)
				return new LogOperations(_lockingConnection).GetLogsByPage(page, pageSize, order);
		}

		public Log GetLatestLog()
		{
			lock (thisLock)
				return new LogOperations(_lockingConnection).GetLatestLog();
		}

		public List<Log> GetLatestLogs(int count)
		{
			lock (thisLock)
				return new LogOperations(_lockingConnection).GetLatestLogs(count);
		}

		public List<Log> GetLogs(int fromID)
		{
			return GetLogs(fromID, -1, LogEventType.All);
		}

		public List<Log> GetLogs(LogEventType type)
		{
			return GetLogs(-1, -1, type);
		}

		public List<Log> GetLogs(int fromID, LogEventType type)
		{
			return GetLogs(fromID, -1, type);
		}

		public List<Log> GetLogs(int fromID, int toID)
		{
			return GetLogs(fromID, toID, LogEventType.All);
		}

		public List<Log> GetLogs(int fromID, int toID, LogEventType type)
		{
			lock (thisLock)
				return new LogOperations(_lockingConnection).GetLogsByTypeFromToID(fromID, toID, type);
		}

		public List<Log> GetLogsFromIDToCount(int fromID, int count)
		{
			lock (thisLock)
				return new LogOperations(_lockingConnection).GetLogsByFromIDToCount(fromID, count);
		}

		public List<Log> GetLogs(string fromDate)
		{
			lock (thisLock)
				return new LogOperations(_lockingConnection).GetLogsByTypeFromToDate(fromDate, null, LogEventType.All);
		}

		public List<Log> GetLogs(string fromDate, string toDate)
		{
			lock (thisLock)
				return new LogOperations(_lockingConnection).GetLogsByTypeFromToDate(fromDate, toDate, LogEventType.All);
		}

		public List<Log> GetLogs(LogEventType type, string fromDate, string toDate)
		{
			lock (thisLock)
				return new LogOperations(_lockingConnection).GetLogsByTypeFromToDate(fromDate, toDate, type);
		}

		public List<Log> GetLogs(string fromDate, string toDate, LogEventType type)
		{
			return GetLogs(type, fromDate, toDate);
		}

		public int GetLogCount()
		{
			lock (thisLock)
				return new LogOperations(_lockingConnection).GetLogCountByTypeFromToDate(null, null, LogEventType.All);
		}

		public int GetLogCount(string fromDate, string toDate)
		{
			lock (thisLock)
				return new LogOperations(_lockingConnection).GetLogCountByTypeFromToDate(fromDate, toDate, LogEventType.All);
		}

		public int GetLogCount(LogEventType type, string fromDate, string toDate)
		{
			lock (thisLock)
				return new LogOperations(_lockingConnection).GetLogCountByTypeFromToDate(fromDate, toDate, type);
		}

		public void DeleteLog(int logID)
		{
			lock (thisLock)
				new LogOperations(_lockingConnection).DeleteLogById(logID);
		}

		public void DeleteLogs(int fromID, int toID)
		{
			lock (thisLock)
				new LogOperations(_lockingConnection).DeleteLogFromToID(fromID, toID);
		}

		public void DeleteLogs(string fromDate, string toDate)
		{
			lock (thisLock)
				new LogOperations(_lockingConnection).DeleteLogFromToDate(fromDate, toDate);
		}

		public void DeleteLogs(string fromDate, string toDate, LogEventType type)
		{
			lock (thisLock)
				new LogOperations(_lockingConnection).DeleteLogFromToDate(fromDate, toDate, type);
		}

		public void DeleteLogs(LogEventType type)
		{
			lock (thisLock)
				new LogOperations(_lockingConnection).DeleteLogType(type);
		}

		public void DeleteAllLogs()
		{
			lock (thisLock)
				new LogOperations(_lockingConnection).DeleteAllLogs();
		}

		public void VacuumSerivceLog()
		{
			lock (thisLock)
				new LogOperations(_lockingConnection).VacuumServiceLog();
		}
		#endregion

		#region Legacy Module
		public void DeleteLogDB()
		{
			DeleteAllLogs();
		}

		public void DeleteLogById(int logID)
		{
			DeleteLog(logID);
		}

		public void DeleteLogsFromTo(int fromID, int toID)
		{
			DeleteLogs(fromID, toID);
		}

		public List<Face> GetFaces()
		{
			return GetAllFaces();
		}

		public List<Log> GetLogs()
		{
			return GetAllLogs();
		}

		public List<Subject> GetSubjects()
		{
			return GetAllSubjects();
		}

		public List<UserSimple> GetUserList()
		{
			return GetAllUserList();
		}
		#endregion

		#region Access Control Module
		public int GetAntiPassbackEnable()
		{
			return -1;
		}

		public void SetAntiPassbackEnable(int type)
		{
		}

		public void ClearAPBStatusAll()
		{
			lock (thisLock)
				new ControlOperations(_lockingConnection).ClearAPBStatusAll();
		}

		public void ClearAPBStatus(string uuid)
		{
			lock (thisLock)
				new ControlOperations(_lockingConnection).ClearAPBStatus(uuid);
		}

		public DoorSensor CurDoorStatus()
		{
			lock (thisLock)
			{
				switch (new ConfigOperations(_lockingConnection).CurDoorStatus())
				{
					case -1: return DoorSensor.Exception;
					case 0: return DoorSensor.GPI1_Low;
					case 1: return DoorSensor.GPI1_High;
					case 2: return DoorSensor.GPI2_Low;
					case 3: return DoorSensor.GPI2_High;
					default: return DoorSensor.Unknown;
				}
			}
		}

		public void Relay(bool forced = false, int duration = 0)
		{
			lock (thisLock)
				new ConfigOperations(_lockingConnection).Relay(forced, duration);
		}

		public void RequestManualRecStart(bool recStart)
		{
			lock (thisLock)
				new ControlOperations(_lockingConnection).RequestManualRequest(new ControlData { RecogStart = recStart });
		}

		public void SendAuthResult(string uuid, string name, bool result, string wavPath = "", string msg = "")
		{
			lock (thisLock)
				new ControlOperations(_lockingConnection).RequestManualRequest(new ControlData { UUID = uuid, LastName = name, Result = result, WavPath = wavPath, Message = msg });
		}

		public void RequestManualOperation(DeviceOperationStatus operation)
		{
			lock (thisLock)
				new ControlOperations(_lockingConnection).RequestManualOperation((int)operation);
		}

		public DeviceOperationStatus GetManualOperationStatus()
		{
			lock (thisLock)
				return (DeviceOperationStatus)new ControlOperations(_lockingConnection).GetManualOperationStatus();
		}
		#endregion

		#region Config Module
		public string GetConfigString(string title)
		{
			lock (thisLock)
				return new ConfigOperations(_lockingConnection).GetConfigString(title);
		}

		public string GetConfigString(DeviceProperties title)
		{
			lock (thisLock)
				return new ConfigOperations(_lockingConnection).GetConfigString(title);
		}

		public int GetConfigInt(string title)
		{
			lock (thisLock)
				return new ConfigOperations(_lockingConnection).GetConfigInt(title);
		}

		public int GetConfigInt(DeviceProperties title)
		{
			lock (thisLock)
				return new ConfigOperations(_lockingConnection).GetConfigInt(title);
		}

		public float GetConfigFloat(string title)
		{
			lock (thisLock)
				return new ConfigOperations(_lockingConnection).GetConfigFloat(title);
		}

		public bool GetConfigBool(string title)
		{
			lock (thisLock)
				return new ConfigOperations(_lockingConnection).GetConfigBool(title);
		}

		public void SetConfigString(string title, string value)
		{
			lock (thisLock)
				new ConfigOperations(_lockingConnection).SetConfigString(title, value);
		}

		public void SetConfigString(DeviceProperties title, string value)
		{
			lock (thisLock)
				new ConfigOperations(_lockingConnection).SetConfigString(title, value);
		}

		public void SetConfigInt(string title, int value)
		{
			lock (thisLock)
				new ConfigOperations(_lockingConnection).SetConfigInt(title, value);
		}

		public void SetConfigInt(DeviceProperties title, int value)
		{
			lock (thisLock)
				new ConfigOperations(_lockingConnection).SetConfigInt(title, value);
		}

		public void SetConfigFloat(string title, float value)
		{
			lock (thisLock)
				new ConfigOperations(_lockingConnection).SetConfigFloat(title, value);
		}

		public void SetConfigBool(string title, bool value)
		{
			lock (thisLock)
				new ConfigOperations(_lockingConnection).SetConfigBool(title, value);
		}

		public void SetServerPushMode(bool used, string server_ip, int port)
		{
			lock (thisLock)
			{
				ConfigOperations configOperations = new ConfigOperations(_lockingConnection);
				configOperations.SetConfigInt("launcher.network.server.useserver", used == true ? 1 : 0);
				configOperations.SetConfigString("launcher.network.server.serverip", server_ip);
				configOperations.SetConfigInt("launcher.network.server.auth", 2);
				configOperations.SetConfigInt("launcher.network.server.manualMode", 1);
				configOperations.SetConfigInt("launcher.network.server.port", port);
			}
		}

		public string GetVersion()
		{
			lock (thisLock)
				return DeviceVersion = new DeviceInfoOperations(_lockingConnection).GetVersion();
		}

		/// <summary>
		/// The preview library version belongs to the native wrapper client; this client has none.
		/// </summary>
		public string GetPrevVersion()
		{
			throw new DeviceNotSupportedException(IPAddress);
		}
		#endregion

		#region Database / Firmware Module
		public int GetDBSize()
		{
			lock (thisLock)
				return new DatabaseOperations(_lockingConnection).GetSize();
		}

		public byte[] DownloadDB()
		{
			lock (thisLock)
				return new DatabaseOperations(_lockingConnection).DownloadDB();
		}

		public void UploadDB(string filename)
		{
			lock (thisLock)
			{
				DatabaseOperations databaseOperations = new DatabaseOperations(_lockingConnection);
				_databaseUploadThread = new DatabaseUploadThread(databaseOperations);
				_databaseUploadThread.Filename = filename;
				_databaseUploadThread.WorkerSupportsCancellation = true;
				_databaseUploadThread.ProgressStatusEvent += progress =>
				{
					if (onDbUploadStatus != null)
						onDbUploadStatus(new DatabaseUploadEventArgs { IPAddress = IPAddress, SerialNumber = SerialNumber, ProgressValue = progress });
				};
				_databaseUploadThread.RunWorkerCompleted += (sender, e) =>
				{
					DatabaseUploadThread thread = (DatabaseUploadThread)sender;
					DatabaseUploadEventArgs args = new DatabaseUploadEventArgs { IPAddress = IPAddress, SerialNumber = SerialNumber };
					try
					{
						if (e.Error == null && !e.Cancelled && thread.UploadCompletedEventArgs == "Success")
						{
							databaseOperations.UploadDB();
							args.Status = thread.UploadCompletedEventArgs;
							if (onDbUploadCompleted != null)
								onDbUploadCompleted(args);
							return;
						}
						args.Exception = e.Error ?? new DeviceInvalidOperationException("Database upload failed.");
					}
					catch (Exception exception)
					{
						args.Exception = exception;
					}
					if (onDbUploadError != null)
						onDbUploadError(args);
				};
				_databaseUploadThread.RunWorkerAsync();
			}
		}

		/// <summary>
		/// A positive fileSize starts the update with the file size; -1 starts it by name only.
		/// </summary>
		public void UploadFW(string filePath, bool forceUpdate, long fileSize)
		{
			lock (thisLock)
			{
				ConfigOperations configOperations = new ConfigOperations(_lockingConnection);
				if (fileSize > 0)
					configOperations.UploadNovaFW(forceUpdate, fileSize, Path.GetFileName(filePath));
				else
					configOperations.UploadFW(forceUpdate, Path.GetFileName(filePath));

				_firmwareUploadThread = new FirmwareUploadThread(configOperations);
				_firmwareUploadThread.FilePath = filePath;
				_firmwareUploadThread.Forceupgrade = forceUpdate;
				_firmwareUploadThread.WorkerSupportsCancellation = true;
				_firmwareUploadThread.ProgressStatusEvent += progress =>
				{
					if (onFwUploadStatus != null)
						onFwUploadStatus(new FirmwareUploadEventArgs { IPAddress = IPAddress, SerialNumber = SerialNumber, ProgressValue = progress });
				};
				_firmwareUploadThread.RunWorkerCompleted += (sender, e) =>
				{
					FirmwareUploadThread thread = (FirmwareUploadThread)sender;
					FirmwareUploadEventArgs args = new FirmwareUploadEventArgs { IPAddress = IPAddress, SerialNumber = SerialNumber };
					if (e.Error == null && !e.Cancelled && thread.UploadCompletedEventArgs == "Success")
					{
						args.Status = thread.UploadCompletedEventArgs;
						if (onFwUploadCompleted != null)
							onFwUploadCompleted(args);
						return;
					}
					args.Exception = e.Error ?? new DeviceInvalidOperationException("Firmware upload failed.");
					if (onFwUploadError != null)
						onFwUploadError(args);
				};
				_firmwareUploadThread.RunWorkerAsync();
			}
		}
		#endregion

		#region Schedule Module
		public List<ScheduleTime> GetAccessScheduleTime(int id = -1, int idx = -1)
		{
			lock (thisLock)
				return new ScheduleOperations(_lockingConnection).GetScheduleTime(id, idx);
		}

		public void AddAccessScheduleTime(List<ScheduleTime> data)
		{
			lock (thisLock)
				new ScheduleOperations(_lockingConnection).AddScheduleTimes(data);
		}

		public void UpdateAccessScheduleTime(ScheduleTime data)
		{
			lock (thisLock)
				new ScheduleOperations(_lockingConnection).UpdateScheduleTime(data);
		}

		public void DeleteAccessScheduleTime(int id, int idx = -1)
		{
			lock (thisLock)
				new ScheduleOperations(_lockingConnection).DeleteScheduleTime(id, idx);
		}

		public List<Schedule> GetAccessSchedule(int id = -1, int idx = -1)
		{
			lock (thisLock)
				return new ScheduleOperations(_lockingConnection).GetScheduleInfo(id, idx);
		}

		public void AddAccessSchedule(List<Schedule> data)
		{
			lock (thisLock)
				new ScheduleOperations(_lockingConnection).AddScheduleInfos(data);
		}

		public void UpdateAccessSchedule(Schedule data)
		{
			lock (thisLock)
				new ScheduleOperations(_lockingConnection).UpdateScheduleInfo(data);
		}

		public void DeleteAccessSchedule(int id, int idx = -1)
		{
			lock (thisLock)
				new ScheduleOperations(_lockingConnection).DeleteScheduleInfo(id, idx);
		}

		public List<SpecialDay> GetAccessSpecialdays()
		{
			lock (thisLock)
				return new ScheduleOperations(_lockingConnection).GetSpecialdayInfos();
		}

		public List<SpecialDay> GetAccessSpecialday(Schedule_Type type, string uuid, string date = "")
		{
			lock (thisLock)
				return new ScheduleOperations(_lockingConnection).GetSpecialdayInfo(((int)type).ToString(), uuid, date);
		}

		public void AddAccessSpecialday(List<SpecialDay> data)
		{
			lock (thisLock)
				new ScheduleOperations(_lockingConnection).AddSpecialdayInfos(data);
		}

		public void UpdateAccessSpecialday(SpecialDay data)
		{
			lock (thisLock)
				new ScheduleOperations(_lockingConnection).UpdateSpecialdayInfo(data);
		}

		public void DeleteAccessSpecialday(Schedule_Type type, string uuid, string date = "")
		{
			lock (thisLock)
				new ScheduleOperations(_lockingConnection).DeleteSpecialdayInfo(((int)type).ToString(), uuid, date);
		}

		public void UpdateDeviceSchedule(int schedule)
		{
			lock (thisLock)
				new ScheduleOperations(_lockingConnection).UpdateDeviceSchedule(schedule);
		}

		public void ClearAccessSchedule()
		{
			lock (thisLock)
				new ScheduleOperations(_lockingConnection).DeleteAllSchedule();
		}

		public List<ScheduleTime> GetAccessScheduleTime_Demo(int idx)
		{
			lock (thisLock)
				return new ScheduleOperations(_lockingConnection).GetScheduleType_Demo(idx);
		}

		public void DeleteAccessScheduleTime_Demo(int idx)
		{
			lock (thisLock)
				new ScheduleOperations(_lockingConnection).DeleteScheduleTime_Demo(idx);
		}

		public void DeleteAccessSchedule_Demo(int id, int idx)
		{
			lock (thisLock)
				new ScheduleOperations(_lockingConnection).DeleteScheduleInfo_Demo(id, idx);
		}
		#endregion

		#region Push Server / Discovery Module
		public void StartPushServer(int port)
		{
			lock (thisLock)
			{
				if (_serverPushManager == null)
				{
					_serverPushManager = new ServerPushManager();
					_serverPushManager.onPushCaptureData += args =>
					{
						if (onPushCaptureData != null)
							onPushCaptureData(args);
					};
				}
				_serverPushManager.Start(port);
			}
		}

		public void StopPushServer()
		{
			lock (thisLock)
			{
				if (_serverPushManager != null)
					_serverPushManager.Stop();
				_serverPushManager = null;
			}
		}

		public void StartSearchDevice(string band = "")
		{
			lock (thisLock)
			{
				if (_discoveryManager == null)
				{
					_discoveryManager = new DiscoveryManager();
					_discoveryManager.OnReceiveMessage += (ip, msg) =>
					{
						if (onDiscoveryResult != null)
							onDiscoveryResult(ip, msg);
					};
				}
				_discoveryManager.Send(band);
			}
		}

		public void StopSearchDevice()
		{
			lock (thisLock)
			{
				if (_discoveryManager != null)
					_discoveryManager.Stop();
				_discoveryManager = null;
			}
		}
		#endregion

		#region Image Module
		public Bitmap CreateBitmapFrom8bppBmpImage(int Width, int Height, byte[] baryArr8bppBmp)
		{
			unsafe
			{
				try
				{
					Bitmap objBitmap = new Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
					System.Drawing.Imaging.BitmapData objBitmapData = objBitmap.LockBits(new Rectangle(0, 0, Width, Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
					byte* pnPixel = (byte*)objBitmapData.Scan0.ToPointer();

					for (int nIndex6 = Height - 1; nIndex6 >= 0; nIndex6--)
					{
						int nOriginalImageWidth = Width * nIndex6;
						for (int iIndex6 = 0; iIndex6 < Width; iIndex6++)
						{
							*pnPixel = baryArr8bppBmp[1078 + nOriginalImageWidth + iIndex6];
							pnPixel++;
						}
						pnPixel += objBitmapData.Stride - Width;
					}

					objBitmap.UnlockBits(objBitmapData);

					System.Drawing.Imaging.ColorPalette objPalette = objBitmap.Palette;
					for (int nIndex = 0; nIndex < 256; nIndex++)
						objPalette.Entries[nIndex] = Color.FromArgb(nIndex, nIndex, nIndex);
					objBitmap.Palette = objPalette;

					return objBitmap;
				}
				catch
				{
					return null;
				}
			}
		}

		public Bitmap CreateBitmapFrom24bppBmpImage(int Width, int Height, byte[] baryArr24bppBmp)
		{
			unsafe
			{
				try
				{
					Bitmap objBitmap = new Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
					System.Drawing.Imaging.BitmapData objBitmapData = objBitmap.LockBits(new Rectangle(0, 0, Width, Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
					byte* pnPixel = (byte*)objBitmapData.Scan0.ToPointer();

					for (int nIndex6 = Height - 1; nIndex6 >= 0; nIndex6--)
					{
						int nOriginalImageWidth = Width * 3 * nIndex6;
						for (int iIndex6 = 0; iIndex6 < Width * 3; iIndex6++)
						{
							*pnPixel = baryArr24bppBmp[54 + nOriginalImageWidth + iIndex6];
							pnPixel++;
						}
						pnPixel += objBitmapData.Stride - Width * 3;
					}
					objBitmap.UnlockBits(objBitmapData);
					return objBitmap;
				}
				catch (Exception)
				{
					return null;
				}
			}
		}
		#endregion
	}
}
