/*
 * Manages one device session: a native handle created in the constructor, a locking connection
 * built on each connect, and operator objects that each wrap that connection for one group of
 * device calls. Device work flows from the public methods into those operators. Native events flow
 * the other way, into CallbackFunc, which decodes each payload by its type code and hands it to
 * the long-lived camera or control operator or to a throwaway match, log or config operator. Those
 * operators' events are raised again as this class's public events, usually with IPAddress and
 * SerialNumber added. The expected order is construct, optionally call the Set*Monitor and
 * SetHeartBeat setters, then Connect, StealConnect or SetLockingConnection, then device calls,
 * then Disconnect or Close. prevLock serializes most device calls and cbLockObject serializes
 * native callbacks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

using AlraTo.Client.CLib_Operators;
using AlraTo.Client.Entities;
using AlraTo.Client.Events;
using AlraTo.Client.Enums;
using System.ComponentModel;

namespace AlraTo.Client
{
	/// <summary>
	/// Most device operations build a new operator around the _lockingConnection field, so they
	/// need a prior Connect, StealConnect or SetLockingConnection. Interface members this device
	/// cannot serve throw DeviceNotSupportedException carrying IPAddress.
	/// </summary>
	public sealed class UMXClient_C : IUMXClient, IClient
	{
		#region Module Variables
		#region Events
		/// <summary>
		/// Backing delegate for onPreviewImage, raised from _cameraOperator_onPreviewImage when the
		/// long-lived camera operator reports a frame.
		/// </summary>
		private PreviewImageEventHandler _onPreviewImage;
		public event PreviewImageEventHandler onPreviewImage
		{
			// Lock-free subscribe. It reads the current delegate, builds a combined one, and
			// publishes it with Interlocked.CompareExchange only if the field still holds the
			// value it read. If another thread changed the field in between, the returned value
			// differs and the loop retries from that value, so concurrent subscriptions cannot
			// overwrite each other. Every event in this region repeats this pattern.
			add
			{
				PreviewImageEventHandler handler2;
				PreviewImageEventHandler eventListener = _onPreviewImage;
				do
				{
					handler2 = eventListener;
					PreviewImageEventHandler handler3 = (PreviewImageEventHandler)Delegate.Combine(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onPreviewImage, handler3, handler2);
				} while (eventListener != handler2);
			}
			// Same retry loop using Delegate.Remove. Removing a handler that was never added
			// leaves the list as it was. Removing the last handler stores null, which every raise
			// site in this class checks before invoking.
			remove
			{
				PreviewImageEventHandler handler2;
				PreviewImageEventHandler eventListener = _onPreviewImage;
				do
				{
					handler2 = eventListener;
					PreviewImageEventHandler handler3 = (PreviewImageEventHandler)Delegate.Remove(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onPreviewImage, handler3, handler2);
				} while (eventListener != handler2);
			}
		}

		/// <summary>
		/// Raised from _cameraOperator_onCaptureCompleted, which passes the operator's arguments
		/// through as they are. Unlike the preview and timeout paths, IPAddress and SerialNumber
		/// are not filled in here.
		/// </summary>
		private CaptureCompletedEventHandler _onCaptureCompleted;
		public event CaptureCompletedEventHandler onCaptureCompleted
		{
			add
			{
				CaptureCompletedEventHandler handler2;
				CaptureCompletedEventHandler eventListener = _onCaptureCompleted;
				do
				{
					handler2 = eventListener;
					CaptureCompletedEventHandler handler3 = (CaptureCompletedEventHandler)Delegate.Combine(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onCaptureCompleted, handler3, handler2);
				} while (eventListener != handler2);
			}
			remove
			{
				CaptureCompletedEventHandler handler2;
				CaptureCompletedEventHandler eventListener = _onCaptureCompleted;
				do
				{
					handler2 = eventListener;
					CaptureCompletedEventHandler handler3 = (CaptureCompletedEventHandler)Delegate.Remove(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onCaptureCompleted, handler3, handler2);
				} while (eventListener != handler2);
			}
		}

		/// <summary>
		/// Raised from _cameraOperator_onCaptureTimedOut. The operator's timeout event has no
		/// arguments, so that handler builds a fresh CaptureCompletedEventArgs holding only
		/// IPAddress and SerialNumber.
		/// </summary>
		private CaptureTimedOutEventHandler _onCaptureTimedOut;
		public event CaptureTimedOutEventHandler onCaptureTimedOut
		{
			add
			{
				CaptureTimedOutEventHandler handler2;
				CaptureTimedOutEventHandler eventListener = _onCaptureTimedOut;
				do
				{
					handler2 = eventListener;
					CaptureTimedOutEventHandler handler3 = (CaptureTimedOutEventHandler)Delegate.Combine(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onCaptureTimedOut, handler3, handler2);
				} while (eventListener != handler2);
			}
			remove
			{
				CaptureTimedOutEventHandler handler2;
				CaptureTimedOutEventHandler eventListener = _onCaptureTimedOut;
				do
				{
					handler2 = eventListener;
					CaptureTimedOutEventHandler handler3 = (CaptureTimedOutEventHandler)Delegate.Remove(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onCaptureTimedOut, handler3, handler2);
				} while (eventListener != handler2);
			}
		}

		private CaptureErrorEventHandler _onCaptureError;
		public event CaptureErrorEventHandler onCaptureError
		{
			add
			{
				CaptureErrorEventHandler handler2;
				CaptureErrorEventHandler eventListener = _onCaptureError;
				do
				{
					handler2 = eventListener;
					CaptureErrorEventHandler handler3 = (CaptureErrorEventHandler)Delegate.Combine(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onCaptureError, handler3, handler2);
				} while (eventListener != handler2);
			}
			remove
			{
				CaptureErrorEventHandler handler2;
				CaptureErrorEventHandler eventListener = _onCaptureError;
				do
				{
					handler2 = eventListener;
					CaptureErrorEventHandler handler3 = (CaptureErrorEventHandler)Delegate.Remove(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onCaptureError, handler3, handler2);
				} while (eventListener != handler2);
			}
		}

		/// <summary>
		/// Raised from _controlOperator_onCardReadCompleted, which wraps the card number string
		/// handed over by the long-lived control operator.
		/// </summary>
		private CardReadCompletedEventHandler _onCardReadCompleted;
		public event CardReadCompletedEventHandler onCardReadCompleted
		{
			add
			{
				CardReadCompletedEventHandler handler2;
				CardReadCompletedEventHandler eventListener = _onCardReadCompleted;
				do
				{
					handler2 = eventListener;
					CardReadCompletedEventHandler handler3 = (CardReadCompletedEventHandler)Delegate.Combine(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onCardReadCompleted, handler3, handler2);
				} while (eventListener != handler2);
			}
			remove
			{
				CardReadCompletedEventHandler handler2;
				CardReadCompletedEventHandler eventListener = _onCardReadCompleted;
				do
				{
					handler2 = eventListener;
					CardReadCompletedEventHandler handler3 = (CardReadCompletedEventHandler)Delegate.Remove(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onCardReadCompleted, handler3, handler2);
				} while (eventListener != handler2);
			}
		}

		/// <summary>
		/// Raised from _controlOperator_onCardReadTimedOut with a CardReadEventArgs that has
		/// IPAddress and SerialNumber but no card number.
		/// </summary>
		private CardReadTimedOutEventHandler _onCardReadTimedOut;
		public event CardReadTimedOutEventHandler onCardReadTimedOut
		{
			add
			{
				CardReadTimedOutEventHandler handler2;
				CardReadTimedOutEventHandler eventListener = _onCardReadTimedOut;
				do
				{
					handler2 = eventListener;
					CardReadTimedOutEventHandler handler3 = (CardReadTimedOutEventHandler)Delegate.Combine(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onCardReadTimedOut, handler3, handler2);
				} while (eventListener != handler2);
			}
			remove
			{
				CardReadTimedOutEventHandler handler2;
				CardReadTimedOutEventHandler eventListener = _onCardReadTimedOut;
				do
				{
					handler2 = eventListener;
					CardReadTimedOutEventHandler handler3 = (CardReadTimedOutEventHandler)Delegate.Remove(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onCardReadTimedOut, handler3, handler2);
				} while (eventListener != handler2);
			}
		}

		private CardReadErrorEventHandler _onCardReadError;
		public event CardReadErrorEventHandler onCardReadError
		{
			add
			{
				CardReadErrorEventHandler handler2;
				CardReadErrorEventHandler eventListener = _onCardReadError;
				do
				{
					handler2 = eventListener;
					CardReadErrorEventHandler handler3 = (CardReadErrorEventHandler)Delegate.Combine(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onCardReadError, handler3, handler2);
				} while (eventListener != handler2);
			}
			remove
			{
				CardReadErrorEventHandler handler2;
				CardReadErrorEventHandler eventListener = _onCardReadError;
				do
				{
					handler2 = eventListener;
					CardReadErrorEventHandler handler3 = (CardReadErrorEventHandler)Delegate.Remove(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onCardReadError, handler3, handler2);
				} while (eventListener != handler2);
			}
		}

		/// <summary>
		/// Raised when a type 32 log payload arrives. CallbackFunc wires a throwaway LogOperator to
		/// _logOperator_onMatchLog, which forwards the arguments unchanged.
		/// </summary>
		private MatchLogEventHandler _onMatchLog;
		public event MatchLogEventHandler onMatchLog
		{
			add
			{
				MatchLogEventHandler handler2;
				MatchLogEventHandler eventListener = _onMatchLog;
				do
				{
					handler2 = eventListener;
					MatchLogEventHandler handler3 = (MatchLogEventHandler)Delegate.Combine(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onMatchLog, handler3, handler2);
				} while (eventListener != handler2);
			}
			remove
			{
				MatchLogEventHandler handler2;
				MatchLogEventHandler eventListener = _onMatchLog;
				do
				{
					handler2 = eventListener;
					MatchLogEventHandler handler3 = (MatchLogEventHandler)Delegate.Remove(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onMatchLog, handler3, handler2);
				} while (eventListener != handler2);
			}
		}

		/// <summary>
		/// Raised through logOperator_onAccessEventLog on the same type 32 log path, after
		/// IPAddress and SerialNumber are written onto the arguments.
		/// </summary>
		private AccessEventLogEventHandler _onAccessEventLog;
		public event AccessEventLogEventHandler onAccessEventLog
		{
			add
			{
				AccessEventLogEventHandler handler2;
				AccessEventLogEventHandler eventListener = _onAccessEventLog;
				do
				{
					handler2 = eventListener;
					AccessEventLogEventHandler handler3 = (AccessEventLogEventHandler)Delegate.Combine(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onAccessEventLog, handler3, handler2);
				} while (eventListener != handler2);
			}
			remove
			{
				AccessEventLogEventHandler handler2;
				AccessEventLogEventHandler eventListener = _onAccessEventLog;
				do
				{
					handler2 = eventListener;
					AccessEventLogEventHandler handler3 = (AccessEventLogEventHandler)Delegate.Remove(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onAccessEventLog, handler3, handler2);
				} while (eventListener != handler2);
			}
		}

		/// <summary>
		/// Raised for type 19 payloads. CallbackFunc builds a MatchOperator for each message and
		/// hooks its onMatchData to _matchOperator_onAccessMatchData, which forwards the arguments
		/// unchanged.
		/// </summary>
		private AccessMatchDataEventHandler _onAccessMatchData;
		public event AccessMatchDataEventHandler onAccessMatchData
		{
			add
			{
				AccessMatchDataEventHandler handler2;
				AccessMatchDataEventHandler eventListener = _onAccessMatchData;
				do
				{
					handler2 = eventListener;
					AccessMatchDataEventHandler handler3 = (AccessMatchDataEventHandler)Delegate.Combine(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onAccessMatchData, handler3, handler2);
				} while (eventListener != handler2);
			}
			remove
			{
				AccessMatchDataEventHandler handler2;
				AccessMatchDataEventHandler eventListener = _onAccessMatchData;
				do
				{
					handler2 = eventListener;
					AccessMatchDataEventHandler handler3 = (AccessMatchDataEventHandler)Delegate.Remove(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onAccessMatchData, handler3, handler2);
				} while (eventListener != handler2);
			}
		}

		/// <summary>
		/// Third outlet of the type 32 log path; _logOperator_onDeviceEventLog writes IPAddress and
		/// SerialNumber onto the arguments first.
		/// </summary>
		private DeviceEventLogEventHandler _onDeviceEventLog;
		public event DeviceEventLogEventHandler onDeviceEventLog
		{
			add
			{
				DeviceEventLogEventHandler handler2;
				DeviceEventLogEventHandler eventListener = _onDeviceEventLog;
				do
				{
					handler2 = eventListener;
					DeviceEventLogEventHandler handler3 = (DeviceEventLogEventHandler)Delegate.Combine(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onDeviceEventLog, handler3, handler2);
				} while (eventListener != handler2);
			}
			remove
			{
				DeviceEventLogEventHandler handler2;
				DeviceEventLogEventHandler eventListener = _onDeviceEventLog;
				do
				{
					handler2 = eventListener;
					DeviceEventLogEventHandler handler3 = (DeviceEventLogEventHandler)Delegate.Remove(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onDeviceEventLog, handler3, handler2);
				} while (eventListener != handler2);
			}
		}

		/// <summary>
		/// Raised for type 5 payloads through a throwaway ConfigOperator.
		/// _configOperator_onDoorStatus writes IPAddress only, so SerialNumber stays as the
		/// operator set it.
		/// </summary>
		private DoorStatusEventHandler _onDoorStatus;
		public event DoorStatusEventHandler onDoorStatus
		{
			add
			{
				DoorStatusEventHandler handler2;
				DoorStatusEventHandler eventListener = _onDoorStatus;
				do
				{
					handler2 = eventListener;
					DoorStatusEventHandler handler3 = (DoorStatusEventHandler)Delegate.Combine(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onDoorStatus, handler3, handler2);
				} while (eventListener != handler2);
			}
			remove
			{
				DoorStatusEventHandler handler2;
				DoorStatusEventHandler eventListener = _onDoorStatus;
				do
				{
					handler2 = eventListener;
					DoorStatusEventHandler handler3 = (DoorStatusEventHandler)Delegate.Remove(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onDoorStatus, handler3, handler2);
				} while (eventListener != handler2);
			}
		}

		/// <summary>
		/// Raised by _deviceStatusMonitorThread_DeviceStatus for each report from the polling
		/// worker. Connect starts that worker only when device monitoring is on and the firmware
		/// version passes the packed-version test.
		/// </summary>
		private DeviceStatusEventHandler _onDeviceStatus;
		public event DeviceStatusEventHandler onDeviceStatus
		{
			add
			{
				DeviceStatusEventHandler handler2;
				DeviceStatusEventHandler eventListener = _onDeviceStatus;
				do
				{
					handler2 = eventListener;
					DeviceStatusEventHandler handler3 = (DeviceStatusEventHandler)Delegate.Combine(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onDeviceStatus, handler3, handler2);
				} while (eventListener != handler2);
			}
			remove
			{
				DeviceStatusEventHandler handler2;
				DeviceStatusEventHandler eventListener = _onDeviceStatus;
				do
				{
					handler2 = eventListener;
					DeviceStatusEventHandler handler3 = (DeviceStatusEventHandler)Delegate.Remove(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onDeviceStatus, handler3, handler2);
				} while (eventListener != handler2);
			}
		}

		/// <summary>
		/// Receives firmware upload progress from type 37 payloads, one event per PROGRESS_DATA
		/// value.
		/// </summary>
		private FwUploadStatusEventHandler _onFwUploadStatus;
		public event FwUploadStatusEventHandler onFwUploadStatus
		{
			add
			{
				FwUploadStatusEventHandler handler2;
				FwUploadStatusEventHandler eventListener = _onFwUploadStatus;
				do
				{
					handler2 = eventListener;
					FwUploadStatusEventHandler handler3 = (FwUploadStatusEventHandler)Delegate.Combine(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onFwUploadStatus, handler3, handler2);
				} while (eventListener != handler2);
			}
			remove
			{
				FwUploadStatusEventHandler handler2;
				FwUploadStatusEventHandler eventListener = _onFwUploadStatus;
				do
				{
					handler2 = eventListener;
					FwUploadStatusEventHandler handler3 = (FwUploadStatusEventHandler)Delegate.Remove(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onFwUploadStatus, handler3, handler2);
				} while (eventListener != handler2);
			}
		}

		/// <summary>
		/// Raised when a type 38 message arrives without payload and its ret code is 200. Any other
		/// code goes to onFwUploadError instead.
		/// </summary>
		private FwUploadCompletedEventHandler _onFwUploadCompleted;
		public event FwUploadCompletedEventHandler onFwUploadCompleted
		{
			add
			{
				FwUploadCompletedEventHandler handler2;
				FwUploadCompletedEventHandler eventListener = _onFwUploadCompleted;
				do
				{
					handler2 = eventListener;
					FwUploadCompletedEventHandler handler3 = (FwUploadCompletedEventHandler)Delegate.Combine(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onFwUploadCompleted, handler3, handler2);
				} while (eventListener != handler2);
			}
			remove
			{
				FwUploadCompletedEventHandler handler2;
				FwUploadCompletedEventHandler eventListener = _onFwUploadCompleted;
				do
				{
					handler2 = eventListener;
					FwUploadCompletedEventHandler handler3 = (FwUploadCompletedEventHandler)Delegate.Remove(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onFwUploadCompleted, handler3, handler2);
				} while (eventListener != handler2);
			}
			
		}

		/// <summary>
		/// Raised for a type 38 message whose ret code is not 200. ret 1 is reported as
		/// FileNotFoundException; any other code becomes a plain Exception whose message carries
		/// the code.
		/// </summary>
		private FwUploadErrorEventHandler _onFwUploadError;
		public event FwUploadErrorEventHandler onFwUploadError
		{
			add
			{
				FwUploadErrorEventHandler handler2;
				FwUploadErrorEventHandler eventListener = _onFwUploadError;
				do
				{
					handler2 = eventListener;
					FwUploadErrorEventHandler handler3 = (FwUploadErrorEventHandler)Delegate.Combine(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onFwUploadError, handler3, handler2);
				} while (eventListener != handler2);
			}
			remove
			{
				FwUploadErrorEventHandler handler2;
				FwUploadErrorEventHandler eventListener = _onFwUploadError;
				do
				{
					handler2 = eventListener;
					FwUploadErrorEventHandler handler3 = (FwUploadErrorEventHandler)Delegate.Remove(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onFwUploadError, handler3, handler2);
				} while (eventListener != handler2);
			}
		}

		/// <summary>
		/// Database-upload counterpart of onFwUploadStatus, fed by type 64 payloads.
		/// </summary>
		private DbUploadStatusEventHandler _onDbUploadStatus;
		public event DbUploadStatusEventHandler onDbUploadStatus
		{
			add
			{
				DbUploadStatusEventHandler handler2;
				DbUploadStatusEventHandler eventListener = _onDbUploadStatus;
				do
				{
					handler2 = eventListener;
					DbUploadStatusEventHandler handler3 = (DbUploadStatusEventHandler)Delegate.Combine(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onDbUploadStatus, handler3, handler2);
				} while (eventListener != handler2);
			}
			remove
			{
				DbUploadStatusEventHandler handler2;
				DbUploadStatusEventHandler eventListener = _onDbUploadStatus;
				do
				{
					handler2 = eventListener;
					DbUploadStatusEventHandler handler3 = (DbUploadStatusEventHandler)Delegate.Remove(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onDbUploadStatus, handler3, handler2);
				} while (eventListener != handler2);
			}
		}

		/// <summary>
		/// Raised when a payload-less type 65 message reports ret 200.
		/// </summary>
		private DbUploadCompletedEventHandler _onDbUploadCompleted;
		public event DbUploadCompletedEventHandler onDbUploadCompleted
		{
			add
			{
				DbUploadCompletedEventHandler handler2;
				DbUploadCompletedEventHandler eventListener = _onDbUploadCompleted;
				do
				{
					handler2 = eventListener;
					DbUploadCompletedEventHandler handler3 = (DbUploadCompletedEventHandler)Delegate.Combine(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onDbUploadCompleted, handler3, handler2);
				} while (eventListener != handler2);
			}
			remove
			{
				DbUploadCompletedEventHandler handler2;
				DbUploadCompletedEventHandler eventListener = _onDbUploadCompleted;
				do
				{
					handler2 = eventListener;
					DbUploadCompletedEventHandler handler3 = (DbUploadCompletedEventHandler)Delegate.Remove(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onDbUploadCompleted, handler3, handler2);
				} while (eventListener != handler2);
			}
			
		}

		/// <summary>
		/// Raised for a type 65 message with ret other than 200. Errors are split the same way as
		/// firmware errors: ret 1 becomes FileNotFoundException, any other code becomes Fail
		/// (code).
		/// </summary>
		private DbUploadErrorEventHandler _onDbUploadError;
		public event DbUploadErrorEventHandler onDbUploadError
		{
			add
			{
				DbUploadErrorEventHandler handler2;
				DbUploadErrorEventHandler eventListener = _onDbUploadError;
				do
				{
					handler2 = eventListener;
					DbUploadErrorEventHandler handler3 = (DbUploadErrorEventHandler)Delegate.Combine(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onDbUploadError, handler3, handler2);
				} while (eventListener != handler2);
			}
			remove
			{
				DbUploadErrorEventHandler handler2;
				DbUploadErrorEventHandler eventListener = _onDbUploadError;
				do
				{
					handler2 = eventListener;
					DbUploadErrorEventHandler handler3 = (DbUploadErrorEventHandler)Delegate.Remove(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onDbUploadError, handler3, handler2);
				} while (eventListener != handler2);
			}
		}

		/// <summary>
		/// Raised from three places: a payload-less type 44 message whose ret is not 200, the
		/// locking connection's own Disconnected event, and _heartBeatThread_RunWorkerCompleted
		/// when the heartbeat run was cancelled.
		/// </summary>
		private DisconnectedEventHandler _onDisconnected;
		public event DisconnectedEventHandler onDisconnected
		{
			add
			{
				DisconnectedEventHandler handler2;
				DisconnectedEventHandler eventListener = _onDisconnected;
				do
				{
					handler2 = eventListener;
					DisconnectedEventHandler handler3 = (DisconnectedEventHandler)Delegate.Combine(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onDisconnected, handler3, handler2);
				} while (eventListener != handler2);
			}
			remove
			{
				DisconnectedEventHandler handler2;
				DisconnectedEventHandler eventListener = _onDisconnected;
				do
				{
					handler2 = eventListener;
					DisconnectedEventHandler handler3 = (DisconnectedEventHandler)Delegate.Remove(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onDisconnected, handler3, handler2);
				} while (eventListener != handler2);
			}
			
		}

		/// <summary>
		/// The field name differs from the event name onCALTANORException. It is raised by
		/// _lockingConnection_UMXException, and once in Connect when the firmware version test
		/// fails, just before that method disconnects and throws.
		/// </summary>
		private CALTANORExceptionEventHandler _onExceptionOccurred;
		public event CALTANORExceptionEventHandler onCALTANORException
		{
			add
			{
				CALTANORExceptionEventHandler handler2;
				CALTANORExceptionEventHandler eventListener = _onExceptionOccurred;
				do
				{
					handler2 = eventListener;
					CALTANORExceptionEventHandler handler3 = (CALTANORExceptionEventHandler)Delegate.Combine(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onExceptionOccurred, handler3, handler2);
				} while (eventListener != handler2);
			}
			remove
			{
				CALTANORExceptionEventHandler handler2;
				CALTANORExceptionEventHandler eventListener = _onExceptionOccurred;
				do
				{
					handler2 = eventListener;
					CALTANORExceptionEventHandler handler3 = (CALTANORExceptionEventHandler)Delegate.Remove(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onExceptionOccurred, handler3, handler2);
				} while (eventListener != handler2);
			}
		}

		/// <summary>
		/// Raised by PushServerCallbackFunc. When nothing subscribes, that callback returns before
		/// decoding anything.
		/// </summary>
		private PushCaptureDataEventHandler _onPushCaptureData;
		public event PushCaptureDataEventHandler onPushCaptureData
		{
			add
			{
				PushCaptureDataEventHandler handler2;
				PushCaptureDataEventHandler eventListener = _onPushCaptureData;
				do
				{
					handler2 = eventListener;
					PushCaptureDataEventHandler handler3 = (PushCaptureDataEventHandler)Delegate.Combine(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onPushCaptureData, handler3, handler2);
				} while (eventListener != handler2);
			}
			remove
			{
				PushCaptureDataEventHandler handler2;
				PushCaptureDataEventHandler eventListener = _onPushCaptureData;
				do
				{
					handler2 = eventListener;
					PushCaptureDataEventHandler handler3 = (PushCaptureDataEventHandler)Delegate.Remove(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onPushCaptureData, handler3, handler2);
				} while (eventListener != handler2);
			}
		}

		/// <summary>
		/// Raised by DiscoveryCallbackFunc with the reported device IP as the first argument and
		/// the full decoded DiscoveryMessage as the second.
		/// </summary>
		private DiscoveryEventHandler _onDiscoveryResult;
		public event DiscoveryEventHandler onDiscoveryResult
		{
			add
			{
				DiscoveryEventHandler handler2;
				DiscoveryEventHandler eventListener = _onDiscoveryResult;
				do
				{
					handler2 = eventListener;
					DiscoveryEventHandler handler3 = (DiscoveryEventHandler)Delegate.Combine(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onDiscoveryResult, handler3, handler2);
				} while (eventListener != handler2);
			}
			remove
			{
				DiscoveryEventHandler handler2;
				DiscoveryEventHandler eventListener = _onDiscoveryResult;
				do
				{
					handler2 = eventListener;
					DiscoveryEventHandler handler3 = (DiscoveryEventHandler)Delegate.Remove(handler2, value);
					eventListener = System.Threading.Interlocked.CompareExchange(ref _onDiscoveryResult, handler3, handler2);
				} while (eventListener != handler2);
			}
		}
		#endregion

		/// <summary>
		/// Native handle created by InitPreview in the constructor and destroyed in Close. The
		/// locking connection, the USB operators and the direct native calls all use it. Nothing
		/// recreates it, so after Close it stays IntPtr.Zero.
		/// </summary>
		private IntPtr _prevHandle;
		/// <summary>
		/// Checked in Disconnect, which terminates the dispatcher only when the handle value is
		/// positive; the default zero skips that call.
		/// </summary>
		private IntPtr _dispatHandle;
		/// <summary>
		/// Discovery session handle. Zero means no session, which makes StartSearchDevice create
		/// one; StopSearchDevice sets it back to zero.
		/// </summary>
		private IntPtr _discoveryHandle;

		/// <summary>
		/// Monitor flags filled by SetDoorStatusMonitor, SetDeviceStatusMonitor, SetEventLogMonitor
		/// and SetHeartBeat. They are read only when a connection is made, so a change takes effect
		/// at the next connect.
		/// </summary>
		private bool _doorMonitor;
		private bool _deviceMonitor;
		private bool _eventMonitor;
		private bool _heartBeat;

		/// <summary>
		/// -1 means not set. The Start* helpers treat any value below 1 as a request to read the
		/// interval from CALTANORConfig.ini, falling back to a default that they write into that
		/// file.
		/// </summary>
		private int _doorMonitorInterval = -1;
		private int _deviceMonitorInterval = -1;
		private int _eventMonitorInterval = -1;
		private int _heartBeatInterval = -1;
		/// <summary>
		/// Sent to the device as launcher.device.hidden.slavemodetimeout by StartHeartBeat. Zero or
		/// a negative value makes that method use the ini value instead, or 60000.
		/// </summary>
		private int _heartBeatSlaveModeTimeout;

		private string _usbDeviceIndex = "";

		/// <summary>
		/// Starts as true, so the constructor's PreviewData = true matches the current value and
		/// the setter skips its native call. That call would otherwise run before InitPreview has
		/// created _prevHandle.
		/// </summary>
		private bool _previewData = true;
		private bool _checkSNEnabled;
		private bool _usbMode;
		/// <summary>
		/// When true, IsConnected also requires the locking connection's NetState to be true.
		/// </summary>
		private bool _heartBeatOn;
		/// <summary>
		/// Set by StartCapture. Cleared by StopCapture and by each biometric result payload (types
		/// 43, 51 and 66) in CallbackFunc. StopCapture sends a stop to the device only while this
		/// is set.
		/// </summary>
		private bool _isCapturRunning;

		private AlraTo.Client.Enums.LockState _lockState = Enums.LockState.Unlocked;

		/// <summary>
		/// Monitor lock taken by Connect and by most device operations, so calls on one client run
		/// one at a time. Monitor locks are reentrant, which lets the public Connect overloads hold
		/// it and then call the private Connect that takes it again.
		/// </summary>
		private object prevLock = new object();
		private object dispatchLock = new object();
		/// <summary>
		/// Serializes CallbackFunc, so native callbacks are decoded and their buffers freed one at
		/// a time even when they arrive on several threads.
		/// </summary>
		private object cbLockObject = new object();

		/// <summary>
		/// Delegates handed to native registration are kept in fields so the garbage collector
		/// cannot collect them while unmanaged code still holds their function pointers. A local
		/// delegate could be collected as soon as the registering call returned.
		/// </summary>
		UMXPrevLib.UMXC_Callback_Func _umx_callback = null;
		UMXPrevLib.UMXC_PushServer_Callback_Func _umx_push_server_callback = null;
		UMXPrevLib.UMXC_Discovery_Callback_Func _umx_discovery_callback = null;

		/// <summary>
		/// Created on the first StartDeviceStatusMonitorThread call and set to null by
		/// StopDeviceStatusMonitorThread, so a later start builds a new worker.
		/// </summary>
		DeviceStatusMonitorThread _deviceStatusMonitorThread = null;
		private HeartBeatThread _heartBeatThread;
		/// <summary>
		/// Replaced by every Connect and by SetLockingConnection. Operators built afterwards wrap
		/// whichever instance is current at that moment.
		/// </summary>
		private UMXCLockingConnection _lockingConnection;

		/// <summary>
		/// Long-lived operators created by InitOperator, with their events wired to this class.
		/// CallbackFunc feeds preview, biometric and card payloads to them, so those events appear
		/// only after a connect has created the operators.
		/// </summary>
		private CameraOperator _cameraOperator = null;
		private ControlOperator _controlOperator = null;

		private bool _isCameraBusy;
		/// <summary>
		/// Set once a USB open inside Connect succeeds and cleared by Close, so repeated connects
		/// in USB mode do not reopen the port.
		/// </summary>
		private bool _isUSBOpen;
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

		/// <summary>
		/// Sends the new mode to the native layer only when the value actually changes; assigning
		/// the current value again makes no native call.
		/// </summary>
		public bool PreviewData
		{
			get
			{
				return _previewData;
			}
			set
			{
				if (_previewData != value)
				{
					_previewData = value;
					UMXPrevLib.umxc_setPreviewMode(_prevHandle, _previewData, 0);
				}
			}
		}
		#endregion

		#region Client Methods
		#region Connect / Disconnect Module
		/// <summary>
		/// Sets the capture defaults that StartCapture later copies onto the camera operator, then
		/// creates the native handle and registers the callback. Each instance therefore owns one
		/// native handle until Close.
		/// </summary>
		public UMXClient_C()
		{
			RawData = true;
			ImageData = true;
			VerticalFlip = false;
			YUVSub2Mode = true;
			FaceYUVSub2Mode = true;
			TCPPreviewMode = false;
			PreviewData = true;
			InitPreview();
		}

		/// <summary>
		/// Performs the full connect under prevLock. It records address, serial and mode, builds a
		/// new locking connection, opens USB or enables SSL, and takes the lock. Only if the lock
		/// is held does it create the operators, check the serial, start the monitors and
		/// heartbeat, and test the firmware version. Returns false when the lock was not obtained.
		/// Throws from CheckSerialNumber on a serial mismatch and from the version test on old
		/// firmware.
		/// </summary>
		private bool Connect(bool force, string ipAddress, string serialNumber, bool checkSNEnabled, bool matchMonitor = true, int matchMonitorInterval = -1, bool doorMonitor = true, int doorMonitorInterval = -1,
			bool deviceMonitor = true, int deviceMonitorInterval = -1, bool heartBeat = false, int heartBeatInterval = -1, int timeout = -1, bool usbMode = false, bool ssl = false, string id = "", string pwd = "")
		{
			lock (prevLock)
			{
				bool blRet = false;
				IPAddress = ipAddress;
				SerialNumber = serialNumber;
				_checkSNEnabled = checkSNEnabled;
				_usbMode = usbMode;

				// A new connection is created on every call, and its Disconnected and
				// CALTANORException events are forwarded to this class's events.
				_lockingConnection = new UMXCLockingConnection(ipAddress, _prevHandle);
				_lockingConnection.Disconnected += new LockingConnection.DisconnectedEventHandler(_lockingConnection_Disconnected);
				_lockingConnection.CALTANORException += new LockingConnection.ExceptionEventHandler(_lockingConnection_UMXException);

				// USB is opened through a transient UsbOperator, and only while _isUSBOpen is
				// false. A failed open leaves the flag false, so the next Connect tries again.
				if (usbMode)
				{
					if (!_isUSBOpen)
					{
						UsbOperator _usbOperator = new UsbOperator(_prevHandle);
						if (_usbOperator.Connect(ipAddress))
							_isUSBOpen = true;
					}
				}
				else
				{
					// SSL applies only to the network path; in USB mode the ssl argument is
					// ignored.
					if (ssl)
					{
						_lockingConnection.SetSSL((Boolean)ssl);
					}
				}


				// force chooses StealLock (the StealConnect overloads pass true) over TryLock.
				// Either way, the resulting LockState decides everything that follows.
				if (force)
					_lockingConnection.StealLock(id, pwd);
				else
					_lockingConnection.TryLock(id, pwd);

				if (_lockingConnection.LockState == Enums.LockState.Locked)
				{
					// Operators are created before the serial check. If CheckSerialNumber closes
					// the client and throws, no monitor, heartbeat or version test runs.
					InitOperator();
					CheckSerialNumber();

					/* Start Door/Match Monitor */
					StartMatchMonitor(matchMonitor, matchMonitorInterval);
					StartDoorMonitor(doorMonitor, doorMonitorInterval);
					StartHeartBeat(heartBeat, heartBeatInterval);

					string strVersion = "";
					strVersion = GetVersion();

					if (!string.IsNullOrEmpty(strVersion))
					{
						// The first three dot-separated parts are packed as 1 followed by each
						// part padded to three digits. For example, "1.2.49" gives 1001002049 and
						// "2.0.93" gives 1002000093. A version with fewer than three parts skips
						// both tests below. A non-numeric part, or a part of four or more digits
						// (the string then has eleven digits), makes Convert.ToInt32 throw.
						string[] strSplit = strVersion.ToString().Split('.');
						if (strSplit.Length > 2)
						{
							string strConvert = string.Format("1{0:d3}{1:d3}{2:d3}",
								Convert.ToInt32(strSplit[0]),
								Convert.ToInt32(strSplit[1]),
								Convert.ToInt32(strSplit[2]));

							int iConvert = Convert.ToInt32(strConvert);

							// Worked example: 1.2.49 packs to 1001002049 and is rejected, while
							// 1.2.50 packs to exactly 1001002050 and passes. On rejection the
							// exception event is raised, Disconnect tears the session down, and an
							// Exception is thrown to the caller.
							if (iConvert < 1001002050)
							{
								if (_onExceptionOccurred != null)
								{
									CALTANORExceptionEventArgs caltanorEx = new CALTANORExceptionEventArgs();
									caltanorEx.IPAddress = IPAddress;
									caltanorEx.SerialNumber = SerialNumber;
									caltanorEx.Message = "The firmware version is old version. (Heart beat)";
									_onExceptionOccurred(caltanorEx);
								}

								Disconnect();
								throw new Exception("The firmware version is old version. (Heart beat)");
							}

							// The status worker starts only when deviceMonitor is on and the
							// packed value is strictly greater than 1002000092. So 2.0.92 packs to
							// exactly that value and does not start it, while 2.0.93 does.
							if (deviceMonitor == true && iConvert > 1002000092)
								StartDeviceStatusMonitorThread(deviceMonitorInterval);
						}
					}
					
					blRet = true;
				}
				else
				{
					blRet = false;
				}

				return blRet;
			}
		}

		/// <summary>
		/// Network-only overload that takes its monitor and heartbeat settings from the Set* fields
		/// rather than from parameters. SetEventLogMonitor's flag and interval fill the match
		/// monitor parameters, the serial check is turned off, and usbMode is false.
		/// </summary>
		public bool Connect(string ipAddress, bool force, bool ssl = false, string id = "", string pwd = "", int timeout = -1)
		{
			return Connect(force, ipAddress, "", false, _eventMonitor, _eventMonitorInterval, _doorMonitor, _doorMonitorInterval,
				_deviceMonitor, _deviceMonitorInterval, _heartBeat, _heartBeatInterval, timeout, false, ssl, id, pwd);
		}

		/// <summary>
		/// Non-forcing overload. Its -1 intervals let the Start* helpers read the ini file, while
		/// device monitoring still comes from SetDeviceStatusMonitor.
		/// </summary>
		public bool Connect(string ipAddress, string serialNumber, bool checkSNEnabled, bool matchMonitor = true, bool doorMonitor = true, bool heartBeat = false, int timeout = -1, bool usbMode = false, bool ssl = false, string id = "", string pwd = "")
		{
			lock (prevLock)
				return Connect(false, ipAddress, serialNumber, checkSNEnabled, matchMonitor, -1, doorMonitor, -1, _deviceMonitor, _deviceMonitorInterval, heartBeat, -1, timeout, usbMode, ssl, id, pwd);
		}

		public bool Connect(string ipAddress, string serialNumber, bool checkSNEnabled, bool matchMonitor, int matchMonitorInterval, bool doorMonitor, int doorMonitorInterval, bool heartBeat, int heartBeatInterval, int timeout = -1, bool usbMode = false, bool ssl = false, string id = "", string pwd = "")
		{
			lock (prevLock)
				return Connect(false, ipAddress, serialNumber, checkSNEnabled, matchMonitor, matchMonitorInterval, doorMonitor, doorMonitorInterval, _deviceMonitor, _deviceMonitorInterval,
					heartBeat, heartBeatInterval, timeout, usbMode, ssl, id, pwd);
		}

		/// <summary>
		/// Same as the matching Connect overload but passes force = true, so the device lock is
		/// stolen rather than tried.
		/// </summary>
		public bool StealConnect(string ipAddress, string serialNumber, bool checkSNEnabled, bool matchMonitor = true, bool doorMonitor = true, bool heartBeat = false, int timeout = -1, Boolean usbMode = false, bool ssl = false, string id = "", string pwd = "")
		{
			lock (prevLock)
				return Connect(true, ipAddress, serialNumber, checkSNEnabled, matchMonitor, -1, doorMonitor, -1, _deviceMonitor, _deviceMonitorInterval, heartBeat, -1, timeout, usbMode, ssl, id, pwd);
		}

		public bool StealConnect(string ipAddress, string serialNumber, bool checkSNEnabled, bool matchMonitor, int matchMonitorInterval, bool doorMonitor, int doorMonitorInterval, bool heartBeat, int heartBeatInterval, int timeout = -1, bool usbMode = false, bool ssl = false, string id = "", string pwd = "")
		{
			lock (prevLock)
				return Connect(true, ipAddress, serialNumber, checkSNEnabled, matchMonitor, matchMonitorInterval, doorMonitor, doorMonitorInterval, _deviceMonitor, _deviceMonitorInterval,
					heartBeat, heartBeatInterval, timeout, usbMode, ssl, id, pwd);
		}

		/// <summary>
		/// Creates the long-lived camera and control operators on the current locking connection
		/// and hooks their events. It runs after each successful lock, so a reconnect replaces both
		/// with new instances.
		/// </summary>
		private void InitOperator()
		{
			_cameraOperator = new CameraOperator(_lockingConnection);
			_cameraOperator.onPreviewImage += _cameraOperator_onPreviewImage;
			_cameraOperator.onCaptureCompleted += _cameraOperator_onCaptureCompleted;
			_cameraOperator.onCaptureTimedOut += _cameraOperator_onCaptureTimedOut;

			_controlOperator = new ControlOperator(_lockingConnection);
			_controlOperator.onCardReadCompleted += _controlOperator_onCardReadCompleted;
			_controlOperator.onCardReadTimedOut += _controlOperator_onCardReadTimedOut;
		}

		/// <summary>
		/// Resolves the polling interval. A value below 1 is replaced by the ini entry
		/// PollingTime/Match when the file exists. If the result is still below 1, or the file is
		/// missing, 1000 ms is used and written back. Example: interval -1 with no ini file gives
		/// 1000 and creates a PollingTime/Match entry. The monitor is then started through a
		/// transient MatchOperator.
		/// </summary>
		private void StartMatchMonitor(bool matchMonitor, int interval)
		{
			if (interval < 1)
			{
				IniFileManager conFile = new IniFileManager("\\CALTANORConfig.ini");

				if (File.Exists(conFile.Path))
					interval = conFile.ReadInt("PollingTime", "Match");

				if (interval < 1)
				{
					interval = 1000;
					conFile.WriteString("PollingTime", "Match", interval.ToString());
				}
			}

			MatchOperator _matchOperator = new MatchOperator(_lockingConnection);
			_matchOperator.StartMatchMonitor(matchMonitor, interval);
		}

		/// <summary>
		/// Unlike StartMatchMonitor, the 1000 ms default is set first, so with no ini file nothing
		/// is written. The default is written back only when the file exists but holds a value
		/// below 1.
		/// </summary>
		private void StartDoorMonitor(bool doorMonitor, int interval)
		{
			if (interval < 1)
			{
				interval = 1000;

				IniFileManager conFile = new IniFileManager("\\CALTANORConfig.ini");
				
				if (File.Exists(conFile.Path))
					interval = conFile.ReadInt("PollingTime", "Door");

				if (interval < 1)
				{
					interval = 1000;
					conFile.WriteString("PollingTime", "Door", interval.ToString());
				}
			}

			ConfigOperator _configOperator = new ConfigOperator(_lockingConnection);
			_configOperator.StartDoorMonitor(doorMonitor, interval);
		}

        /// <summary>
        /// Creates the worker only once, and reads the interval (ini key PollingTime/Device,
        /// default 1000 written back) only at creation. Later calls just start the existing worker
        /// again if it is not busy. The worker gets its own ControlOperator, separate from
        /// _controlOperator.
        /// </summary>
        private void StartDeviceStatusMonitorThread(int interval)
		{
			if (_deviceStatusMonitorThread == null)
			{
				if (interval < 1)
				{
					IniFileManager conFile = new IniFileManager("\\CALTANORConfig.ini");

					if (File.Exists(conFile.Path))
						interval = conFile.ReadInt("PollingTime", "Device");

					if (interval < 1)
					{
						interval = 1000;
						conFile.WriteString("PollingTime", "Device", interval.ToString());
					}
				}

				_deviceStatusMonitorThread = new DeviceStatusMonitorThread(new ControlOperator(_lockingConnection), interval);
				// Enabled so that the CancelAsync in StopDeviceStatusMonitorThread can request a
				// stop.
				_deviceStatusMonitorThread.WorkerSupportsCancellation = true;
				_deviceStatusMonitorThread.DeviceStatus += new DeviceStatusMonitorThread.DeviceStatusEventHandler(_deviceStatusMonitorThread_DeviceStatus);
			}

			if (!_deviceStatusMonitorThread.IsBusy)
				_deviceStatusMonitorThread.RunWorkerAsync();
		}

		/// <summary>
		/// Writes the client's IPAddress and SerialNumber onto each status report before forwarding
		/// it; reports are dropped when nothing subscribes.
		/// </summary>
		void _deviceStatusMonitorThread_DeviceStatus(DeviceStatusEventArgs deviceStatusEventArgs)
		{
			if (_onDeviceStatus != null)
			{
				deviceStatusEventArgs.IPAddress = IPAddress;
				deviceStatusEventArgs.SerialNumber = SerialNumber;

				_onDeviceStatus(deviceStatusEventArgs);
			}
		}

		/// <summary>
		/// Requests cancellation only if the worker is running, and drops the reference at once
		/// without waiting for the worker to finish.
		/// </summary>
		private void StopDeviceStatusMonitorThread()
		{
			if (_deviceStatusMonitorThread != null)
			{
				if (_deviceStatusMonitorThread.IsBusy)
					_deviceStatusMonitorThread.CancelAsync();

				_deviceStatusMonitorThread = null;
			}
		}

		/// <summary>
		/// Turns a cancelled heartbeat run into onDisconnected, with a message saying another
		/// client holds the device. A run that completes without cancellation raises nothing.
		/// </summary>
		void _heartBeatThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Cancelled)
			{
				if (_onDisconnected != null)
				{
					DisconnectedEventArgs disconnectedEventArgs = new DisconnectedEventArgs();
					disconnectedEventArgs.IPAddress = IPAddress;
					disconnectedEventArgs.SerialNumber = SerialNumber;
					disconnectedEventArgs.Message = "Device is connected to another client.  Press Force Connect to steal the connection.";
					_onDisconnected(disconnectedEventArgs);
				}
			}
		}

		/// <summary>
		/// With heartbeat on, it resolves two values and writes any defaults back to the ini file.
		/// The slave mode timeout comes from the field, then ini Launcher/slave_mode_timeout, then
		/// 60000. The interval comes from the argument, then ini PollingTime/HeartBeat, then 5000.
		/// It then sends the timeout to the device and starts the automatic heartbeat. Example:
		/// SetHeartBeat(true, 0, -1) with no ini file gives 60000 and 5000. With heartbeat off, the
		/// device timeout is set to 0.
		/// </summary>
		private void StartHeartBeat(bool heartbeat, int interval)
		{
			if (heartbeat)
			{
                IniFileManager conFile = new IniFileManager("\\CALTANORConfig.ini");
                
                int slaveModeTime = _heartBeatSlaveModeTimeout;
				if (File.Exists(conFile.Path))
				{
					if (slaveModeTime <= 0)
						slaveModeTime = conFile.ReadInt("Launcher", "slave_mode_timeout");
					if (interval < 1)
						interval = conFile.ReadInt("PollingTime", "HeartBeat");
				}

				if (slaveModeTime <= 0)
				{
                    slaveModeTime = 60000;
					conFile.WriteString("Launcher", "slave_mode_timeout", slaveModeTime.ToString());
				}

				if (interval < 1)
				{
					interval = 5000;
					conFile.WriteString("PollingTime", "HeartBeat", interval.ToString());
				}
                
				// The timeout reaches the device through the native handle directly, not through
				// the locking connection.
				UMXPrevLib.umxc_setConfigInt(_prevHandle, "launcher.device.hidden.slavemodetimeout", slaveModeTime);
				HeartBeatOperator hOper = new HeartBeatOperator(_lockingConnection);
				hOper.StartAutoHeartBeat(heartbeat, interval);
			}
			else
			{
				UMXPrevLib.umxc_setConfigInt(_prevHandle, "launcher.device.hidden.slavemodetimeout", 0);
			}
		}

		/// <summary>
		/// Tears down in a fixed order: the long-lived operators, the status worker and the
		/// heartbeat first, then the device lock, then the dispatcher. It does not set the
		/// operators or the connection to null and does not destroy the native handle; Close
		/// handles the handle.
		/// </summary>
		public void Disconnect()
		{
			if (_cameraOperator != null)
				_cameraOperator.Destroy();

			if (_controlOperator != null)
				_controlOperator.Destroy();

			if (_deviceStatusMonitorThread != null)
				StopDeviceStatusMonitorThread();

			if (_heartBeatThread != null)
				_heartBeatThread.CancelAsync();

			if (_lockingConnection != null)
				_lockingConnection.Unlock();

			if (_dispatHandle.ToInt32() > 0)
				DispatcherLib.cmid_teminate(_dispatHandle);
		}

        /// <summary>
        /// Disconnects only while the lock is held, then destroys the native handle and clears the
        /// USB-open flag and the connection. InitPreview runs only in the constructor, so the
        /// instance has no native handle after this call.
        /// </summary>
        public void Close()
		{
            if (_lockingConnection != null && _lockingConnection.LockState == LockState.Locked)
				Disconnect();

			if (_prevHandle != IntPtr.Zero)
			{
                UMXPrevLib.umxc_destroyUMXCPrev(_prevHandle);
                _isUSBOpen = false;
			}

			_prevHandle = IntPtr.Zero;
			_lockingConnection = null;
		}

		/// <summary>
		/// Needs a prior connect, because the connection field is dereferenced. It does nothing
		/// unless the lock is currently held.
		/// </summary>
		public void ChangeLoginPassword(string id, string pwd, string new_pwd)
		{
			if (_lockingConnection.LockState == LockState.Locked)
			{
				_lockingConnection.ChangePassword(id, pwd, new_pwd);
			}
		}

		/// <summary>
		/// Adds this client's SerialNumber to the connection's disconnect arguments; the connection
		/// supplies the other fields.
		/// </summary>
		void _lockingConnection_Disconnected(DisconnectedEventArgs disconnectedEventArgs)
		{
			if (_onDisconnected != null)
			{
				disconnectedEventArgs.SerialNumber = SerialNumber;
				_onDisconnected(disconnectedEventArgs);
			}
		}

		void _lockingConnection_UMXException(CALTANORExceptionEventArgs exceptionEventArgs)
		{
			if (_onExceptionOccurred != null)
			{
				exceptionEventArgs.SerialNumber = SerialNumber;
				_onExceptionOccurred(exceptionEventArgs);
			}
		}

		/// <summary>
		/// Runs under prevLock, so it waits for any running Connect. Returns false when no
		/// connection exists. Otherwise returns true only while the lock is held and, when
		/// _heartBeatOn is set, NetState is also true.
		/// </summary>
		public bool IsConnected()
		{
			bool result = false;

			lock (prevLock)
			{
				if (_lockingConnection != null)
					result = _lockingConnection.LockState == LockState.Locked && (_heartBeatOn ? _lockingConnection.NetState : true);
			}

			return result;
		}
		#endregion
		#region Camera Module
		/// <summary>
		/// The local variable shadows the _cameraOperator field, so this call uses a fresh operator
		/// on the current connection and leaves the long-lived one untouched.
		/// </summary>
		public void SetDeviceTime(string time)
		{
			CameraOperator _cameraOperator = new CameraOperator(_lockingConnection);
			_cameraOperator.SetDeviceTime(time);
		}

		/// <summary>
		/// Sends the mode to the device before storing it, so if the device call throws,
		/// TCPPreviewMode keeps its old value.
		/// </summary>
		public void SetTCPPreviewMode(bool on)
		{
			CameraOperator _cameraOperator = new CameraOperator(_lockingConnection);
			_cameraOperator.SetTCPPreviewMode(on);
			TCPPreviewMode = on;
		}

		/// <summary>
		/// eyeprint-i 제품에서는 faceMode, glassesMode 값을 사용하지 않습니다. 
		/// </summary>
		/// <param name="faceMode">timeout이후 얼굴 촬영 여부</param>
		/// <param name="glassesMode">안경 탐지 포함 여부</param>
		/// <param name="bothEyeMode">양쪽 캡쳐 여부</param>
		/// <param name="eitherEyeMode">한쪽 캡쳐 여부</param>
		/// <param name="timeout">timeout (ms 단위)</param>
		public void StartCapture(bool faceMode = false, bool glassesMode = false, bool bothEyeMode = false,
			bool eitherEyeMode = false, bool faceFullResolution = false, bool recogMode = false, int timeout = -1)
		{
			// Copies the client's current image options onto the long-lived camera operator right
			// before each capture, so property changes take effect at the next StartCapture. Needs
			// a prior connect, because _cameraOperator is created there.
			_cameraOperator.RawData = RawData;
			_cameraOperator.ImageData = ImageData;
			_cameraOperator.VerticalFlip = VerticalFlip;
			_cameraOperator.YUVSub2Mode = YUVSub2Mode;
			_cameraOperator.FaceYUVSub2Mode = FaceYUVSub2Mode;
			_cameraOperator.TCPPreviewMode = TCPPreviewMode;

			_cameraOperator.StartCapture(faceMode, glassesMode, bothEyeMode, eitherEyeMode, faceFullResolution, recogMode, timeout);
			// Marked as running only after the start call returns; if StartCapture throws, the
			// flag stays as it was.
			_isCapturRunning = true;
		}

		/// <summary>
		/// Sends a stop only while a capture is flagged, and clears the flag in every case. A
		/// result payload in CallbackFunc may already have cleared it, and then no stop is sent.
		/// </summary>
		public void StopCapture()
		{
			if (_isCapturRunning == true)
				_cameraOperator.StopCapture();

			_isCapturRunning = false;
		}
		#endregion
		#region User Module
		public void AddUser(User usr)
		{
			UserOperator _userOperator = new UserOperator(_lockingConnection);
			_userOperator.AddUser(usr);
		}

		/// <summary>
		/// Adds the users one at a time through a single operator. If one call throws, the users
		/// before it stay added and the rest are skipped.
		/// </summary>
		public void AddUsers(List<User> usrs)
		{
			UserOperator _userOperator = new UserOperator(_lockingConnection);
			foreach (User usr in usrs)
				_userOperator.AddUser(usr);
		}

		/// <summary>
		/// This device does not offer the user lookup and listing calls that follow; each one
		/// throws DeviceNotSupportedException with the client's IPAddress.
		/// </summary>
		public User GetUser(string uuid)
		{
			throw new DeviceNotSupportedException(IPAddress);
		}

		public List<User> GetUsers(List<string> data)
		{
			throw new DeviceNotSupportedException(IPAddress);
		}

		public List<User> GetUsers(int page, int pageSize)
		{
			throw new DeviceNotSupportedException(IPAddress);
		}

		public List<User> GetAllUsers()
		{
			throw new DeviceNotSupportedException(IPAddress);
		}

		public void DeleteUser(string uuid)
		{
		}

		public void DeleteUsers(List<string> users)
		{
		}
		#endregion
		#region Subject Module
		/// <summary>
		/// Each subject call builds a transient SubjectOperator on the current connection under
		/// prevLock. The CheckSubject result is returned as the operator produced it.
		/// </summary>
		public string IsExistTemplate(Subject subject)
		{
			lock (prevLock)
			{
				SubjectOperator _subjectOperator = new SubjectOperator(_lockingConnection);
				return _subjectOperator.CheckSubject(subject);
			}
		}

		public void AddSubject(Subject subject)
		{
			lock (prevLock)
			{
				SubjectOperator _subjectOperator = new SubjectOperator(_lockingConnection);
				_subjectOperator.AddSubject(subject);
			}
		}

		public List<Subject> GetAllSubjects()
		{
			lock (prevLock)
			{
				SubjectOperator _subjectOperator = new SubjectOperator(_lockingConnection);
				return _subjectOperator.GetAllSubjects();
			}
		}

		public int GetSubjectCount()
		{
			lock (prevLock)
			{
				SubjectOperator _subjectOperator = new SubjectOperator(_lockingConnection);
				return _subjectOperator.GetSubjectCount();
			}
		}

		public Subject GetSubject(string subjectUID)
		{
			lock (prevLock)
			{
				SubjectOperator _subjectOperator = new SubjectOperator(_lockingConnection);
				return _subjectOperator.GetSubject(subjectUID);
			}
		}

		public void DeleteSubject(string subjectUID)
		{
			lock (prevLock)
			{
				SubjectOperator _subjectOperator = new SubjectOperator(_lockingConnection);
				_subjectOperator.DeleteSubject(subjectUID);
			}
		}

		public void UpdateSubject(Subject subject)
		{
			lock (prevLock)
			{
				SubjectOperator _subjectOperator = new SubjectOperator(_lockingConnection);
				_subjectOperator.UpdateSubject(subject);
			}
		}

		public List<UserSimple> GetAllUserList()
		{
			lock (prevLock)
			{
				UserOperator _userOperator = new UserOperator(_lockingConnection);
				return _userOperator.GetAllUsers();
			}
		}

		/// <summary>
		/// Clears the subjects by passing the string "-delete all-" to DeleteSubject in place of a
		/// real subject UID.
		/// </summary>
		public void DeleteAllUsers()
		{
			lock (prevLock)
			{
				SubjectOperator _subjectOperator = new SubjectOperator(_lockingConnection);
				_subjectOperator.DeleteSubject("-delete all-");
			}
		}
		#endregion
		#region UserInfo Module
		/// <summary>
		/// The user info calls build a transient UserOperator per call and, unlike the subject
		/// calls, do not take prevLock.
		/// </summary>
		public void AddUserInfo(UserInfo userinfo)
		{
			UserOperator _userOperator = new UserOperator(_lockingConnection);
			_userOperator.AddUserInfo(userinfo);
		}

		public List<UserInfo> GetAllUserInfo()
		{
			UserOperator _userOperator = new UserOperator(_lockingConnection);
			return _userOperator.GetUserInfoList();
		}

		public UserInfo GetUserInfoByUUID(string uuid)
		{
			UserOperator _userOperator = new UserOperator(_lockingConnection);
			return _userOperator.GetUserInfoByUUID(uuid);
		}

		public UserInfo GetUserInfoByCard(string card)
		{
			UserOperator _userOperator = new UserOperator(_lockingConnection);
			return _userOperator.GetUserInfoByCard(card);
		}

		public void UpdateUserInfoByUUID(UserInfo userInfo)
		{
			UserOperator _userOperator = new UserOperator(_lockingConnection);
			_userOperator.UpdateUserInfoByUUID(userInfo);
		}

		public void DeleteUserInfo(string uuid)
		{
			UserOperator _userOperator = new UserOperator(_lockingConnection);
			_userOperator.DeleteUserInfoByUUID(uuid);
		}

		public List<UserCard> GetUserCards(string uuid)
		{
			UserOperator _userOperator = new UserOperator(_lockingConnection);
			return _userOperator.GetUserCards(uuid);
		}

		public void AddUserCards(string uuid, List<UserCard> data)
		{
			UserOperator _userOperator = new UserOperator(_lockingConnection);
			_userOperator.AddUserCards(uuid, data);
		}

		public void DeleteUserCards(string uuid)
		{
			UserOperator _userOperator = new UserOperator(_lockingConnection);
			_userOperator.DeleteUserCards(uuid);
		}

		public UserAuthPeriod GetUserAuthPeriod(string uuid)
		{
			UserOperator _userOperator = new UserOperator(_lockingConnection);
			return _userOperator.GetUserAuthPeriod(uuid);
		}

		/// <summary>
		/// Builds the period record from the arguments and stores the bool as 1 or 0. The from and
		/// to strings are passed on as given, with no parsing here.
		/// </summary>
		public void SetUserAuthPeriod(string uuid, string from, string to, bool used)
		{
			UserOperator _userOperator = new UserOperator(_lockingConnection);
			UserAuthPeriod obj = new UserAuthPeriod();
			obj.UserUUID = uuid;
			obj.StartDateTime = from;
			obj.EndDateTime = to;
			obj.Used = used ? 1 : 0;

			_userOperator.SetUserAuthPeriod(obj);
		}

		/// <summary>
		/// Builds the same record as SetUserAuthPeriod but sends it through UpdateUserAuthPeriod.
		/// </summary>
		public void UpdateUserAuthPeriod(string uuid, string from, string to, bool used)
		{
			UserOperator _userOperator = new UserOperator(_lockingConnection);
			UserAuthPeriod obj = new UserAuthPeriod();
			obj.UserUUID = uuid;
			obj.StartDateTime = from;
			obj.EndDateTime = to;
			obj.Used = used ? 1 : 0;

			_userOperator.UpdateUserAuthPeriod(obj);
		}

		public void DeleteUserAuthPeriod(string uuid)
		{
			UserOperator _userOperator = new UserOperator(_lockingConnection);
			_userOperator.DeleteUserAuthPeriod(uuid);
		}
		#endregion
		#region Face Module
		/// <summary>
		/// The face calls use a transient FaceOperator under prevLock; GetFace is the only face
		/// call that is not supported.
		/// </summary>
		public void AddFace(Face face)
		{
			lock (prevLock)
			{
				FaceOperator _faceOperator = new FaceOperator(_lockingConnection);
				_faceOperator.AddFace(face);
			}
		}

		public List<Face> GetAllFaces()
		{
			lock (prevLock)
			{
				FaceOperator _faceOperator = new FaceOperator(_lockingConnection);
				return _faceOperator.GetAllFaces();
			}
		}

		public List<Face> GetFaces(string faceUID)
		{
			lock (prevLock)
			{
				FaceOperator _faceOperator = new FaceOperator(_lockingConnection);
				return _faceOperator.GetFaces(faceUID);
			}
		}

		public Face GetFace(string faceUID, int subId)
		{
			throw new DeviceNotSupportedException(IPAddress);
		}

		public void DeleteFace(string faceUID, int subId)
		{
			lock (prevLock)
			{
				FaceOperator _faceOperator = new FaceOperator(_lockingConnection);
				_faceOperator.DeleteFace(faceUID, subId);
			}
		}

		public void UpdateFace(Face face)
		{
			lock (prevLock)
			{
				FaceOperator _faceOperator = new FaceOperator(_lockingConnection);
				_faceOperator.UpdateFace(face);
			}
		}
		#endregion
		#region Biometric Module
		/// <summary>
		/// Image uploads go to a transient BiometricOperator; width and height are passed through
		/// without checks here.
		/// </summary>
		public void SaveBMP8ImageToDevice(UMXImage index, byte[] image, int width, int height)
		{
			lock (prevLock)
			{
				BiometricOperator _bioOperator = new BiometricOperator(_lockingConnection);
				_bioOperator.SaveBMP8ImageToDevice(index, image, width, height);
			}
		}

		public void SaveBMP24ImageToDevice(UMXImage index, byte[] image, int width, int height)
		{
			lock (prevLock)
			{
				BiometricOperator _bioOperator = new BiometricOperator(_lockingConnection);
				_bioOperator.SaveBMP24ImageToDevice(index, image, width, height);
			}
		}

		/// <summary>
		/// A null file returns quietly without contacting the device.
		/// </summary>
		public void SaveFileToDevice(UploadFile index, byte[] file, string uuid = "")
		{
			lock (prevLock)
			{
				if (file == null)
					return;

				BiometricOperator _bioOperator = new BiometricOperator(_lockingConnection);
				_bioOperator.SaveFileToDevice(index, file, uuid);
			}
		}

		public byte[] LoadFileFromDevice(UploadFile index, string uuid = "")
		{
			lock (prevLock)
			{
				BiometricOperator _bioOperator = new BiometricOperator(_lockingConnection);
				return _bioOperator.LoadFileFromDevice(index, uuid);
			}
		}
		#endregion
		#region Log Module
		/// <summary>
		/// The log calls use a transient LogOperator under prevLock.
		/// </summary>
		public Log GetLog(int logUID)
		{
			lock (prevLock)
			{
				LogOperator _logOperator = new LogOperator(_lockingConnection);
				return _logOperator.GetLog(logUID);
			}
		}

		public List<Log> GetAllLogs()
		{
			lock (prevLock)
			{
				LogOperator _logOperator = new LogOperator(_lockingConnection);
				return _logOperator.GetAllLogs();
			}
		}

		public List<Log> GetLogs(int page, int pageSize = 50, string order = "desc")
		{
			throw new DeviceNotSupportedException(IPAddress);
		}

		public Log GetLatestLog()
		{
			lock (prevLock)
			{
				LogOperator _logOperator = new LogOperator(_lockingConnection);
				return _logOperator.GetLatestLog();
			}
		}

		public List<Log> GetLatestLogs(int count)
		{
			lock (prevLock)
			{
				LogOperator _logOperator = new LogOperator(_lockingConnection);
				return _logOperator.GetLatestLogs(count);
			}
		}

		/// <summary>
		/// The single-bound and type-only overloads fill the missing bound with -1 and the missing
		/// type with LogEventType.All. They then call the three-argument GetLogs, which takes the
		/// lock; for example, GetLogs(100) becomes GetLogs(100, -1, All).
		/// </summary>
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
			lock (prevLock)
			{
				LogOperator _logOperator = new LogOperator(_lockingConnection);
				return _logOperator.GetLogs(fromID, toID, LogEventType.All);
			}
		}

		public List<Log> GetLogs(int fromID, int toID, LogEventType type)
		{
			lock (prevLock)
			{
				LogOperator _logOperator = new LogOperator(_lockingConnection);
				return _logOperator.GetLogs(fromID, toID, type);
			}
		}

		public List<Log> GetLogsFromIDToCount(int fromID, int count)
		{
			lock (prevLock)
			{
				LogOperator _logOperator = new LogOperator(_lockingConnection);
				return _logOperator.GetLogsFromIDToCount(fromID, count);
			}
		}

		public List<Log> GetLogs(string fromDate)
		{
			throw new DeviceNotSupportedException(IPAddress);
		}

		public List<Log> GetLogs(string fromDate, string toDate)
		{
			lock (prevLock)
			{
				LogOperator _logOperator = new LogOperator(_lockingConnection);
				return _logOperator.GetLogsFromToDate(fromDate, toDate);
			}
		}

		public List<Log> GetLogs(LogEventType type, string fromDate, string toDate)
		{
			lock (prevLock)
			{
				LogOperator _logOperator = new LogOperator(_lockingConnection);
				return _logOperator.GetLogsFromToDate(type, fromDate, toDate);
			}
		}

		/// <summary>
		/// Runs the same query as the overload above, with the arguments in a different order.
		/// </summary>
		public List<Log> GetLogs(string fromDate, string toDate, LogEventType type)
		{
			lock (prevLock)
			{
				LogOperator _logOperator = new LogOperator(_lockingConnection);
				return _logOperator.GetLogsFromToDate(type, fromDate, toDate);
			}
		}

		public int GetLogCount()
		{
			lock (prevLock)
			{
				LogOperator _logOperator = new LogOperator(_lockingConnection);
				return _logOperator.GetCount();
			}
		}

		public int GetLogCount(string fromDate, string toDate)
		{
			lock (prevLock)
			{
				LogOperator _logOperator = new LogOperator(_lockingConnection);
				return _logOperator.GetCount(fromDate, toDate);
			}
		}

		public int GetLogCount(LogEventType type, string fromDate, string toDate)
		{
			lock (prevLock)
			{
				LogOperator _logOperator = new LogOperator(_lockingConnection);
				return _logOperator.GetCount(type, fromDate, toDate);
			}
		}

		public void DeleteLog(int logUID)
		{
			lock (prevLock)
			{
				LogOperator _logOperator = new LogOperator(_lockingConnection);
				_logOperator.DeleteLog(logUID);
			}
		}

		public void DeleteLogs(int fromID, int toID)
		{
			lock (prevLock)
			{
				LogOperator _logOperator = new LogOperator(_lockingConnection);
				_logOperator.DeleteLog(fromID, toID);
			}
		}

		public void DeleteLogs(string fromDate, string toDate)
		{
			lock (prevLock)
			{
				LogOperator _logOperator = new LogOperator(_lockingConnection);
				_logOperator.DeleteLogFromToDate(fromDate, toDate);
			}
		}

		/// <summary>
		/// The event type reaches the operator as its enum name from ToString; for example,
		/// LogEventType.All becomes "All".
		/// </summary>
		public void DeleteLogs(string fromDate, string toDate, LogEventType type)
		{
			lock (prevLock)
			{
				LogOperator _logOperator = new LogOperator(_lockingConnection);
				_logOperator.DeleteLogFromToDateType(fromDate, toDate, type.ToString());
			}
		}

		public void DeleteLogs(LogEventType type)
		{
			lock (prevLock)
			{
				LogOperator _logOperator = new LogOperator(_lockingConnection);
				_logOperator.DeleteLogType(type.ToString());
			}
		}

		public void DeleteAllLogs()
		{
			lock (prevLock)
			{
				LogOperator _logOperator = new LogOperator(_lockingConnection);
				_logOperator.DeleteAllLogs();
			}
		}
		#endregion
		#region Card Module
		/// <summary>
		/// Uses the long-lived control operator, so it needs a prior connect.
		/// </summary>
		public bool IsCardReadStarted()
		{
			bool result;
			lock (prevLock)
			{
				result = _controlOperator.IsCardRunning();
			}
			return result;
		}

		/// <summary>
		/// Card reads are allowed only when the device camera mode is Slave. The mode is read from
		/// the device on every call, and any other mode throws InvalidCaptureModeException carrying
		/// that mode. The read runs on the long-lived control operator, so its completion and
		/// timeout events reach this class.
		/// </summary>
		public void StartReadCard(double timeout = -1)
		{
			lock (prevLock)
			{
				ConfigOperator _configOperator = new ConfigOperator(_lockingConnection);
				CameraConfiguration cameraConfig = _configOperator.GetCameraConfig();

				if (cameraConfig.Mode != Enums.CameraMode.Slave.ToString())
					throw new InvalidCaptureModeException(cameraConfig.Mode);

				_controlOperator.StartReadCard(timeout);
			}
		}

		/// <summary>
		/// Applies the same Slave-mode check before stopping the read.
		/// </summary>
		public void StopReadCard()
		{
			lock (prevLock)
			{
				ConfigOperator _configOperator = new ConfigOperator(_lockingConnection);
				CameraConfiguration cameraConfig = _configOperator.GetCameraConfig();

				if (cameraConfig.Mode != Enums.CameraMode.Slave.ToString())
					throw new InvalidCaptureModeException(cameraConfig.Mode);

				_controlOperator.StopReadCard();
			}
		}
		#endregion
		#region Access Control Module

		/// <summary>
		/// Returns -1 without contacting the device.
		/// </summary>
		public int GetAntiPassbackEnable()
		{
			return -1;
		}

		public void SetAntiPassbackEnable(int type)
		{
		}

		/// <summary>
		/// The APB clearing calls use a transient ControlOperator local that shadows the field.
		/// </summary>
		public void ClearAPBStatusAll()
		{
			lock (prevLock)
			{
				ControlOperator _controlOperator = new ControlOperator(_lockingConnection);
				_controlOperator.ClearAPBStatusAll();
			}
		}

		public void ClearAPBStatus(string uuid)
		{
			lock (prevLock)
			{
				ControlOperator _controlOperator = new ControlOperator(_lockingConnection);
				_controlOperator.ClearAPBStatus(uuid);
			}
		}
		#endregion
		#region Config Module
		/// <summary>
		/// Maps the device's mode string to the enum. A null config gives Unknown; exact matches of
		/// the Recog or Slave names give those values. Any other string, including an empty one,
		/// gives Menu.
		/// </summary>
		public Enums.CameraMode GetCameraMode()
		{
			Enums.CameraMode mode;

			lock (prevLock)
			{
				ConfigOperator _configOperator = new ConfigOperator(_lockingConnection);
				CameraConfiguration cameraConfig = _configOperator.GetCameraConfig();

				if (cameraConfig == null)
					mode = Enums.CameraMode.Unknown;
				else if (cameraConfig.Mode == Enums.CameraMode.Recog.ToString())
					mode = Enums.CameraMode.Recog;
				else if (cameraConfig.Mode == Enums.CameraMode.Slave.ToString())
					mode = Enums.CameraMode.Slave;
				else
					mode = Enums.CameraMode.Menu;
			}

			return mode;
		}

		/// <summary>
		/// Reads the full camera configuration and writes it back with only Mode changed, so the
		/// other settings are kept. The enum name is sent as the mode string.
		/// </summary>
		public void SetCameraMode(Enums.CameraMode mode)
		{
			lock (prevLock)
			{
				ConfigOperator _configOperator = new ConfigOperator(_lockingConnection);
				CameraConfiguration cameraConfig = _configOperator.GetCameraConfig();
				cameraConfig.Mode = mode.ToString();
				_configOperator.SetCameraConfig(cameraConfig);
			}
		}

		/// <summary>
		/// Each config getter and setter wraps one transient ConfigOperator call under prevLock,
		/// with overloads taking either a string key or a DeviceProperties key.
		/// </summary>
		public string GetConfigString(string title)
		{
			lock (prevLock)
			{
				ConfigOperator _configOperator = new ConfigOperator(_lockingConnection);
				return _configOperator.GetConfigString(title);
			}
		}

		public string GetConfigString(AlraTo.Client.Enums.DeviceProperties title)
		{
			lock (prevLock)
			{
				ConfigOperator _configOperator = new ConfigOperator(_lockingConnection);
				return _configOperator.GetConfigString(title);
			}
		}

		public int GetConfigInt(string title)
		{
			lock (prevLock)
			{
				ConfigOperator _configOperator = new ConfigOperator(_lockingConnection);
				return _configOperator.GetConfigInt(title);
			}
		}

		public int GetConfigInt(AlraTo.Client.Enums.DeviceProperties title)
		{
			lock (prevLock)
			{
				ConfigOperator _configOperator = new ConfigOperator(_lockingConnection);
				return _configOperator.GetConfigInt(title);
			}
		}

		public float GetConfigFloat(string title)
		{
			lock (prevLock)
			{
				ConfigOperator _configOperator = new ConfigOperator(_lockingConnection);
				return _configOperator.GetConfigFloat(title);
			}
		}

		public bool GetConfigBool(string title)
		{
			lock (prevLock)
			{
				ConfigOperator _configOperator = new ConfigOperator(_lockingConnection);
				return _configOperator.GetConfigBool(title);
			}
		}
		
		public void SetConfigString(string title, string value)
		{
			lock (prevLock)
			{
				ConfigOperator _configOperator = new ConfigOperator(_lockingConnection);
				_configOperator.SetConfigString(title, value);
			}
		}

		public void SetConfigString(AlraTo.Client.Enums.DeviceProperties title, string value)
		{
			lock (prevLock)
			{
				ConfigOperator _configOperator = new ConfigOperator(_lockingConnection);
				_configOperator.SetConfigString(title, value);
			}
		}

		public void SetConfigInt(string title, int value)
		{
			lock (prevLock)
			{
				ConfigOperator _configOperator = new ConfigOperator(_lockingConnection);
				_configOperator.SetConfigInt(title, value);
			}
		}

		public void SetConfigInt(AlraTo.Client.Enums.DeviceProperties title, int value)
		{
			lock (prevLock)
			{
				ConfigOperator _configOperator = new ConfigOperator(_lockingConnection);
				_configOperator.SetConfigInt(title, value);
			}
		}

		public void SetConfigFloat(string title, float value)
		{
			lock (prevLock)
			{
				ConfigOperator _configOperator = new ConfigOperator(_lockingConnection);
				_configOperator.SetConfigFloat(title, value);
			}
		}

		public void SetConfigBool(string title, bool value)
		{
			lock (prevLock)
			{
				ConfigOperator _configOperator = new ConfigOperator(_lockingConnection);
				_configOperator.SetConfigBool(title, value);
			}
		}

		/// <summary>
		/// 서버타입의 PushServer를 사용할 경우 PushMode를 on/off합니다.
		/// </summary>
		/// <param name="used">on/off</param>
		/// <param name="server_ip">Push서버 IP주소</param>
		/// <param name="port">Push서버 Port번호</param>
		public void SetServerPushMode(bool used, string server_ip, int port)
		{
			lock (prevLock)
			{
				ConfigOperator _configOperator = new ConfigOperator(_lockingConnection);
				_configOperator.SetServerPush(used, server_ip, port);
			}
		}
		#endregion
		#region Image Module
		/// <summary>
		/// Builds an 8-bit indexed bitmap from an array whose pixel rows start at offset 1078 and
		/// are packed at exactly Width bytes each. Source rows are read from last to first, so the
		/// last source row becomes the top of the bitmap. Any exception, such as an array too short
		/// for Width*Height bytes past the offset, makes the method return null.
		/// </summary>
		public Bitmap CreateBitmapFrom8bppBmpImage(int Width, int Height, byte[] baryArr8bppBmp)
		{
			lock (prevLock)
			{
				unsafe
				{
					try
					{
						Bitmap objBitmap = new Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
						System.Drawing.Imaging.BitmapData objBitmapData = objBitmap.LockBits(new Rectangle(0, 0, Width, Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
						byte* pnPixel = (byte*)objBitmapData.Scan0.ToPointer();

						int nOriginalImageWidth = 0;

						// Example with Width 4 and Height 2: the first destination row takes bytes
						// 1082 to 1085 (source row 1), and the second takes bytes 1078 to 1081
						// (source row 0).
						for (int nIndex6 = Height - 1; nIndex6 >= 0; nIndex6--)
						{
							nOriginalImageWidth = Width * nIndex6;

							for (int iIndex6 = 0; iIndex6 < Width; iIndex6++)
							{
								*pnPixel = baryArr8bppBmp[1078 + nOriginalImageWidth + iIndex6];
								pnPixel++;
							}
							// Skips the destination's stride padding. GDI+ rows can be wider than
							// Width bytes, and without this jump every later row would be shifted.
							pnPixel += objBitmapData.Stride - Width;
						}

						objBitmap.UnlockBits(objBitmapData);
						// Applied after unlocking; without it the 8-bit indexed bitmap would use
						// its default palette instead of gray levels.
						SetGrayscalePalette(objBitmap);

						return objBitmap;
					}
					catch
					{
						return null;
					}
				}
			}
		}

		/// <summary>
		/// 24-bit variant. Rows start at offset 54 and hold Width*3 bytes each; they are copied
		/// byte for byte in source channel order, again bottom row first. Example with Width 2 and
		/// Height 2: the first destination row takes bytes 60 to 65, the second bytes 54 to 59. Any
		/// failure returns null.
		/// </summary>
		public Bitmap CreateBitmapFrom24bppBmpImage(int Width, int Height, byte[] baryArr24bppBmp)
		{
			lock (prevLock)
			{
				unsafe
				{
					try
					{
						Bitmap objBitmap = new Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
						System.Drawing.Imaging.BitmapData objBitmapData = objBitmap.LockBits(new Rectangle(0, 0, Width, Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
						byte* pnPixel = (byte*)objBitmapData.Scan0.ToPointer();

						int nOriginalImageWidth = 0;

						for (int nIndex6 = Height - 1; nIndex6 >= 0; nIndex6--)
						{
							nOriginalImageWidth = Width * 3 * nIndex6;

							for (int iIndex6 = 0; iIndex6 < Width * 3; iIndex6++)
							{
								*pnPixel = baryArr24bppBmp[54 + nOriginalImageWidth + iIndex6];
								pnPixel++;
							}
							// Jumps over the destination padding. A 24-bit row is rounded up to
							// the stride; for example, Width 2 gives 6 bytes of data in an 8-byte
							// stride, so 2 bytes are skipped per row.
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
		}

		/// <summary>
		/// Image.Palette returns a copy, so the 256 gray entries (index n becomes RGB n, n, n) are
		/// written into that copy and then assigned back. Changing the returned palette alone would
		/// leave the bitmap unchanged.
		/// </summary>
		private void SetGrayscalePalette(Bitmap Image)
		{
			System.Drawing.Imaging.ColorPalette objPalette = Image.Palette;
			for (int nIndex = 0; nIndex < 256; nIndex++)
				objPalette.Entries[nIndex] = System.Drawing.Color.FromArgb(nIndex, nIndex, nIndex);

			Image.Palette = objPalette;
		}
		#endregion
		#region Other Module
		/// <summary>
		/// Template matching requires Recog mode, mirroring the Slave check on card reads, and runs
		/// on the long-lived camera operator.
		/// </summary>
		public void MatchTemplate(EnrolTemplate irisTemplate, string uuid, string name, string seqUid)
		{
			lock (prevLock)
			{
				ConfigOperator _configOperator = new ConfigOperator(_lockingConnection);
				CameraConfiguration cameraConfig = _configOperator.GetCameraConfig();

				if (cameraConfig.Mode != Enums.CameraMode.Recog.ToString())
					throw new InvalidCaptureModeException(cameraConfig.Mode);

				_cameraOperator.MatchTemplate(irisTemplate, uuid, name, seqUid);
			}
		}

		/// <summary>
		/// Maps the numeric door status: -1 to Exception, 0 to 3 to GPI1 low, GPI1 high, GPI2 low
		/// and GPI2 high in that order, and any other value to Unknown.
		/// </summary>
		public Enums.DoorSensor CurDoorStatus()
		{
			lock (prevLock)
			{
				ConfigOperator _configOperator = new ConfigOperator(_lockingConnection);
				int doorStatus = _configOperator.CurDoorStatus();
				switch (doorStatus)
				{
					case -1: return Enums.DoorSensor.Exception;
					case 0: return Enums.DoorSensor.GPI1_Low;
					case 1: return Enums.DoorSensor.GPI1_High;
					case 2: return Enums.DoorSensor.GPI2_Low;
					case 3: return Enums.DoorSensor.GPI2_High;
					default: return Enums.DoorSensor.Unknown;
				}
			}
		}

		public void Relay(bool forced = false, int duration = 0)
		{
			lock (prevLock)
			{
				ConfigOperator _configOperator = new ConfigOperator(_lockingConnection);
				_configOperator.Relay(forced, duration);
			}
		}

		public void VacuumSerivce()
		{
			lock (prevLock)
			{
				SubjectOperator _subjectOperator = new SubjectOperator(_lockingConnection);
				_subjectOperator.VacuumService();
			}
		}

		public void VacuumSerivceLog()
		{
			lock (prevLock)
			{
				LogOperator _logOperator = new LogOperator(_lockingConnection);
				_logOperator.VacuumServiceLog();
			}
		}

		/// <summary>
		/// The database calls use a transient DatabaseOperator and do not take prevLock.
		/// </summary>
		public int GetDBSize()
		{
			DatabaseOperator _dbOperator = new DatabaseOperator(_lockingConnection);
			return _dbOperator.GetSize();
		}

		public byte[] DownloadDB()
		{
			DatabaseOperator _dbOperator = new DatabaseOperator(_lockingConnection);
			return _dbOperator.GetDatabase();
		}

		public void UploadDB(string filename)
		{
			DatabaseOperator _dbOperator = new DatabaseOperator(_lockingConnection);
			_dbOperator.SetDatabase(filename);
		}

		/// <summary>
		/// The argument order differs between this method (path, force) and the operator call
		/// (force, path).
		/// </summary>
		public void UploadFW(string filePath, bool forceUpdate)
		{
			lock (prevLock)
			{
				ConfigOperator _configOperator = new ConfigOperator(_lockingConnection);
				_configOperator.UploadFW(forceUpdate, filePath);
			}
		}

		public void RequestManualRecStart(bool recStart)
		{
			lock (prevLock)
			{
				ControlOperator _controlOperator = new ControlOperator(_lockingConnection);
				_controlOperator.RequestManualRequest(recStart);
			}
		}

		public void SendAuthResult(string uuid, string name, bool result, string wavPath = "", string msg = "")
		{
			lock (prevLock)
			{
				ControlOperator _controlOperator = new ControlOperator(_lockingConnection);
				_controlOperator.SendAuthResult(uuid, name, result, wavPath, msg);
			}
		}

		public void RequestManualOperation(Enums.DeviceOperationStatus operation)
		{
			lock (prevLock)
			{
				ControlOperator _controlOperator = new ControlOperator(_lockingConnection);
				_controlOperator.SetManualOperation((int)operation);
			}
		}

		/// <summary>
		/// The device's integer is cast straight to the enum, so a value outside the defined
		/// members comes back as an unnamed enum value rather than an error.
		/// </summary>
		public Enums.DeviceOperationStatus GetManualOperationStatus()
		{
			Enums.DeviceOperationStatus result;
			lock (prevLock)
			{
				ControlOperator _controlOperator = new ControlOperator(_lockingConnection);
				int operationStatus = _controlOperator.GetManualOperationStatus();
				result = (Enums.DeviceOperationStatus)operationStatus;
			}

			return result;
		}

		public void PowerOff()
		{
			throw new DeviceNotSupportedException(IPAddress);
        }

        /// <summary>
        /// Reboot goes through a transient CameraOperator, not the long-lived one.
        /// </summary>
        public void Reboot()
        {
			lock (prevLock)
			{
				CameraOperator _cameraOperator = new CameraOperator(_lockingConnection);

                _cameraOperator.Reboot();
			}
		}

        /// <summary>
        /// Native return codes: 1 means success, -3 is reported as an invalid handle, and any other
        /// value as a generic selection error. The call works on the native handle directly and
        /// needs no locking connection.
        /// </summary>
        public void SetCommMode(UMX_COMM_MODE mode)
        {
			int retVal = UMXPrevLib.umxc_setMode(_prevHandle, mode);

			if (retVal == -3)
				throw new DeviceInvalidOperationException("Invalid handle value.");

			if (retVal != 1)
				throw new DeviceInvalidOperationException("Error occurred while selecting the connection method.");
		}

		/// <summary>
		/// Handles return codes the same way as SetCommMode; the mode integer is cast to
		/// UMX_COMM_MODE without a range check.
		/// </summary>
		public UMX_COMM_MODE GetCommMode()
		{
			int cur_mode;
			int retVal = UMXPrevLib.umxc_getMode(_prevHandle, out cur_mode);

			if (retVal == -3)
				throw new DeviceInvalidOperationException("Invalid handle value.");

			if (retVal != 1)
				throw new DeviceInvalidOperationException("Error occurred while selecting the connection method.");

			return (UMX_COMM_MODE)cur_mode;
		}

		public bool IsCaptureStarted()
		{
			return _cameraOperator.IsRunning();
		}
		#endregion
		#region Push Server Module
		// port : 1~65535
		public void StartPushServer(int port)
		{
			// The delegate is stored in a field before registration so it stays alive while the
			// native server may call it. Each call replaces the stored delegate.
			_umx_push_server_callback = new UMXPrevLib.UMXC_PushServer_Callback_Func(PushServerCallbackFunc);
			UMXPrevLib.umxc_startServerPush(_prevHandle, port, _umx_push_server_callback);
		}

		public void StopPushServer()
		{
		}
		#endregion
		#region Utility Module
		/// <summary>
		/// With checking on, a device serial that differs from the one given to Connect closes the
		/// client, destroying the native handle, and throws InvalidSerialNumberException. Otherwise
		/// the device's serial replaces SerialNumber, so later event arguments carry the value the
		/// device reports even when the caller passed an empty one.
		/// </summary>
		private void CheckSerialNumber()
		{
			ConfigOperator _configOperator = new ConfigOperator(_lockingConnection);
			CameraConfiguration cameraConfig = _configOperator.GetCameraConfig();

			if (_checkSNEnabled && cameraConfig.SerialNumber != SerialNumber)
			{
				Close();
				throw new InvalidSerialNumberException(SerialNumber);
			}

			SerialNumber = cameraConfig.SerialNumber;
		}
		#endregion
		#region Module
		#region Connection Module
		/// <summary>
		/// Creates the native handle, then registers the same callback once with USB selected and
		/// once with network selected. Network is the mode left active afterwards. The delegate is
		/// held in _umx_callback for the handle's lifetime.
		/// </summary>
		private void InitPreview()
		{
			UMXPrevLib.umxc_createUMXCPrev(ref _prevHandle);
			_umx_callback = new UMXPrevLib.UMXC_Callback_Func(CallbackFunc);

			UMXPrevLib.umxc_setMode(_prevHandle, UMX_COMM_MODE.UMXC_MODE_USB);
			UMXPrevLib.umxc_callbackRegistry(_prevHandle, _umx_callback, false, true, true);

			UMXPrevLib.umxc_setMode(_prevHandle, UMX_COMM_MODE.UMXC_MODE_NETWORK);
			UMXPrevLib.umxc_callbackRegistry(_prevHandle, _umx_callback, false, true, true);
		}

		public AlraTo.Client.Enums.ClientType ClientType
		{
			get
			{
				return Enums.ClientType.UMX_C_Wrapper;
			}
		}

		/// <summary>
		/// The native library fills a VERSION_CONVERTER passed by reference, and its version string
		/// is returned.
		/// </summary>
		public string GetPrevVersion()
		{
			VERSION_CONVERTER uVer = new VERSION_CONVERTER();
			UMXPrevLib.umxc_getUMXPrevVersion(ref uVer);
			return uVer.version;
		}

		public string GetVersion()
		{
			DeviceInfoOperator _deviceInfoOperator = new DeviceInfoOperator(_lockingConnection);
			return _deviceInfoOperator.GetVersion();
		}

		public int GetRecordVersion()
		{
			SubjectOperator _subjectOperator = new SubjectOperator(_lockingConnection);
			return _subjectOperator.GetRecordVersion();
		}

		/// <summary>
		/// The native call fills a USB_DEVICE_LIST by reference. Only the first count entries of
		/// usb_list are read, each as the address of one result, so a count of zero gives an empty
		/// list.
		/// </summary>
		public List<UsbDeviceProperties> GetUSBDeviceList()
		{
			List<UsbDeviceProperties> listUsbDeviceProperties = new List<UsbDeviceProperties>();

			USB_DEVICE_LIST uUsbDeviceList = new USB_DEVICE_LIST();
			UMXPrevLib.umxc_getUsbDeviceList(ref uUsbDeviceList);

			for (Int32 index = 0; index < uUsbDeviceList.count; index++)
			{
				UsbDeviceProperties objUsbDeviceProperties = new UsbDeviceProperties();
				objUsbDeviceProperties.Address = uUsbDeviceList.usb_list[index].usb;

				listUsbDeviceProperties.Add(objUsbDeviceProperties);
			}

			return listUsbDeviceProperties;
		}
		#region New USB Module
		/// <summary>
		/// The USB calls use a transient UsbOperator on the native handle, so they work without a
		/// locking connection.
		/// </summary>
		public bool IsUsbConnected()
		{
			UsbOperator _usbModule;
			lock (prevLock)
			{
				_usbModule = new UsbOperator(_prevHandle);
				return _usbModule.IsConnected();
			}
		}

		public bool ReconnectUsbDevice()
		{
			UsbOperator _usbModule;
			lock (prevLock)
			{
				_usbModule = new UsbOperator(_prevHandle);
				return _usbModule.Reconnect();
			}
		}

		public bool ConnectUSBDevice(string port)
		{
			UsbOperator _usbModule;
			lock (prevLock)
			{
				_usbModule = new UsbOperator(_prevHandle);
				return _usbModule.Connect(port);
			}
		}
		#endregion
		#region Old USB Module
		/// <summary>
		/// Both legacy USB overloads return false without trying to connect.
		/// </summary>
		public bool ConnectUSB(string address, bool force, int timeout = -1)
		{
			return false;
		}

		public bool ConnectUSB(string address, bool force, string id = "", string pwd = "", int timeout = -1)
		{
			return false;
		}
		#endregion
		#endregion
		#region Monitor Module
		/// <summary>
		/// Takes effect at the next Connect(ipAddress, force, ...) call, which reads these fields;
		/// an interval below 1 defers to the ini file.
		/// </summary>
		public void SetDoorStatusMonitor(bool enable, int interval)
		{
			_doorMonitor = enable;
			_doorMonitorInterval = interval;
		}

		/// <summary>
		/// Unlike the other monitor settings, device monitoring is read by every Connect and
		/// StealConnect overload.
		/// </summary>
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

		/// <summary>
		/// The slave mode timeout is read by StartHeartBeat on any connect path. enable and
		/// interval are used only by the Connect(ipAddress, force, ...) overload.
		/// </summary>
		public void SetHeartBeat(Boolean enable, int slaveModeTimeout, int interval)
		{
			_heartBeat = enable;
			_heartBeatSlaveModeTimeout = slaveModeTimeout;
			_heartBeatInterval = interval;
		}
		#endregion
		#region Implicit Connect Module
		/// <summary>
		/// Adopts an existing lock instead of acquiring one. The connection is marked Locked with
		/// the given lock UID without contacting the device, and only the operators are created. No
		/// serial check, monitor, heartbeat or firmware test runs, and prevLock is not taken.
		/// </summary>
		public void SetLockingConnection(string address, bool ssl, String lock_uid, bool isNetwork = true, Int32 timeout = 10000)
		{
			_lockingConnection = new UMXCLockingConnection(address, _prevHandle);
			if (ssl)
			{
			    _lockingConnection.SetSSL(ssl);
			}
			_lockingConnection.LockUID = lock_uid;
			_lockingConnection.LockState = Enums.LockState.Locked;
			InitOperator();
		}
		#endregion
		#region Discovery Module
		/// <summary>
		/// Creates the discovery session on first use and keeps its callback delegate in a field;
		/// later calls reuse the session and just issue another search.
		/// </summary>
		public void StartSearchDevice(string band = "")
		{
			if (_discoveryHandle == IntPtr.Zero)
			{
				_umx_discovery_callback = new UMXPrevLib.UMXC_Discovery_Callback_Func(DiscoveryCallbackFunc);
				UMXPrevLib.umxc_initializeDiscovery(ref _discoveryHandle, _umx_discovery_callback);
			}

			UMXPrevLib.umxc_searchDevice(_discoveryHandle, band);
		}

		/// <summary>
		/// Stops the session and forgets the handle, so the next StartSearchDevice creates a new
		/// one.
		/// </summary>
		public void StopSearchDevice()
		{
			UMXPrevLib.umxc_stopDiscoveryCmd(_discoveryHandle);
			_discoveryHandle = IntPtr.Zero;
		}
		#endregion
		#endregion
		#region EventHandler
		/// <summary>
		/// Entry point for native events. Messages without payload (retData zero) carry only a
		/// status code in ret; types 44, 38 and 65 are handled and the method returns without
		/// freeing anything. Messages with payload are copied into the struct matching their type
		/// and dispatched, and the native buffer is then released with umxc_free.
		/// </summary>
		private void CallbackFunc(EVENT_MSG event_msg)
		{
			lock (cbLockObject)
			{
				if (event_msg.retData == IntPtr.Zero)
				{
					// Type 44 with any ret other than 200 is reported as a disconnect with a fixed
					// timeout message; ret 200 raises nothing.
					if (event_msg.type == 44)
					{
						if (event_msg.ret != 200)
						{
							if (_onDisconnected != null)
							{
								DisconnectedEventArgs disconnectedEventArgs = new DisconnectedEventArgs();
								disconnectedEventArgs.IPAddress = IPAddress;
								disconnectedEventArgs.SerialNumber = SerialNumber;
								disconnectedEventArgs.Message = "Poco::Exception:Timeout";
								_onDisconnected(disconnectedEventArgs);
							}
						}
					}
					else if (event_msg.type == 38)
					{
						// Firmware upload result: 200 means success, ret 1 becomes
						// FileNotFoundException, and any other code, for example 500, becomes
						// Exception("Fail (500)"). The error is built only when onFwUploadError
						// has subscribers.
						FirmwareUploadEventArgs cbint = new FirmwareUploadEventArgs();
						cbint.IPAddress = IPAddress;
						cbint.SerialNumber = SerialNumber;

						if (event_msg.ret == 200)
						{
							if (_onFwUploadCompleted != null)
							{
								cbint.Status = "Success";
								_onFwUploadCompleted(cbint);
							}
						}
						else
						{
							if (_onFwUploadError != null)
							{
								if (event_msg.ret == 1)
								{
									cbint.Exception = new System.IO.FileNotFoundException();
									_onFwUploadError(cbint);
								}
								else {
									cbint.Exception = new Exception(string.Format("Fail ({0})", event_msg.ret));
									_onFwUploadError(cbint);
								}
							}
						}
					}
					else if (event_msg.type == 65)
					{
						// Database upload result, mapped exactly like the firmware result above
						// but raised on the database events.
						DatabaseUploadEventArgs cbint = new DatabaseUploadEventArgs();
						cbint.IPAddress = IPAddress;
						cbint.SerialNumber = SerialNumber;

						if (event_msg.ret == 200)
						{
							if (_onDbUploadCompleted != null)
							{
								cbint.Status = "Success";
								_onDbUploadCompleted(cbint);
							}
						}
						else
						{
							if (_onDbUploadError != null)
							{
								if (event_msg.ret == 1)
								{
									cbint.Exception = new System.IO.FileNotFoundException();
									_onDbUploadError(cbint);
								}
								else {
									cbint.Exception = new Exception(string.Format("Fail ({0})", event_msg.ret));
									_onDbUploadError(cbint);
								}
							}
						}
					}

					// Payload-less messages stop here; there is no native buffer to free.
					return;
				}

				// Each payload is copied into managed memory with Marshal.PtrToStructure before
				// retData is freed at the end. Handlers therefore work on the managed copy, not
				// the native buffer.
				if (event_msg.type == 17)
				{
					PREVIEW_DATA umxPrevData = new PREVIEW_DATA();
					umxPrevData = (PREVIEW_DATA)Marshal.PtrToStructure(event_msg.retData, typeof(PREVIEW_DATA));

					// Preview frames are dropped until a connect has created the camera operator.
					if (_cameraOperator != null)
						_cameraOperator.ReceivedPrevData(umxPrevData);
				}
				else if (event_msg.type == 18 || event_msg.type == 12)
				{
				}
				else if (event_msg.type == 43)
				{
					// The three biometric result layouts (types 43, 51 and 66) go to the matching
					// ReceivedBioData method. An empty collection is not forwarded, but the
					// capture flag is cleared in every case, so StopCapture will not send a stop
					// for a capture that has already finished.
					BIOMETRIC_DATA_VER1_COLLECTION umxBioDataSet = new BIOMETRIC_DATA_VER1_COLLECTION();
					umxBioDataSet = (BIOMETRIC_DATA_VER1_COLLECTION)Marshal.PtrToStructure(event_msg.retData, typeof(BIOMETRIC_DATA_VER1_COLLECTION));

					if (_cameraOperator != null && umxBioDataSet.Count > 0)
						_cameraOperator.ReceivedBioDataVer1(umxBioDataSet);

					_isCapturRunning = false;
				}
				else if (event_msg.type == 51)
				{
					BIOMETRIC_DATA_VER2_COLLECTION umxBioDataSet = new BIOMETRIC_DATA_VER2_COLLECTION();
					umxBioDataSet = (BIOMETRIC_DATA_VER2_COLLECTION)Marshal.PtrToStructure(event_msg.retData, typeof(BIOMETRIC_DATA_VER2_COLLECTION));

					if (_cameraOperator != null && umxBioDataSet.Count > 0)
						_cameraOperator.ReceivedBioDataVer2(umxBioDataSet);

					_isCapturRunning = false;
				}
				else if (event_msg.type == 66)
				{
					BIOMETRIC_DATA_VER3_COLLECTION umxBioDataSet = new BIOMETRIC_DATA_VER3_COLLECTION();
					umxBioDataSet = (BIOMETRIC_DATA_VER3_COLLECTION)Marshal.PtrToStructure(event_msg.retData, typeof(BIOMETRIC_DATA_VER3_COLLECTION));

					if (_cameraOperator != null && umxBioDataSet.Count > 0)
						_cameraOperator.ReceivedBioDataVer3(umxBioDataSet);

					_isCapturRunning = false;
				}
				else if (event_msg.type == 19)
				{
					MATCH_DATA_COLLECTION umxMatchDataSet = new MATCH_DATA_COLLECTION();
					umxMatchDataSet = (MATCH_DATA_COLLECTION)Marshal.PtrToStructure(event_msg.retData, typeof(MATCH_DATA_COLLECTION));

					// A new MatchOperator is built and subscribed for each match message and then
					// dropped; only its event links it to this class.
					MatchOperator _matchOperator = new MatchOperator(_lockingConnection);
					_matchOperator.onMatchData += _matchOperator_onAccessMatchData;
					_matchOperator.ReceivedMatchData(umxMatchDataSet);
					_matchOperator = null;
				}
				else if (event_msg.type == 47)
				{
					CARD_DATA umxCardData = new CARD_DATA();
					umxCardData = (CARD_DATA)Marshal.PtrToStructure(event_msg.retData, typeof(CARD_DATA));

					// Card data needs the long-lived control operator; without a connect it is
					// dropped.
					if (_controlOperator != null)
						_controlOperator.ReceivedCardData(umxCardData);
				}
				else if (event_msg.type == 32)
				{
					LOG_DATA umxLogData = new LOG_DATA();
					umxLogData = (LOG_DATA)Marshal.PtrToStructure(event_msg.retData, typeof(LOG_DATA));

					// Log payloads go through a throwaway LogOperator whose three log events map
					// to onMatchLog, onAccessEventLog and onDeviceEventLog.
					LogOperator _logOperator = new LogOperator(_lockingConnection);
					_logOperator.onMatchLog += _logOperator_onMatchLog;
					_logOperator.onAccessEventLog += logOperator_onAccessEventLog;
					_logOperator.onDeviceEventLog += _logOperator_onDeviceEventLog;
					_logOperator.ReceivedLogData(umxLogData);
					_logOperator = null;
				}
				else if (event_msg.type == 37)
				{
					// Progress payloads for firmware uploads (37) and database uploads (64) carry
					// one value each, forwarded with the client's IPAddress and SerialNumber.
					PROGRESS_DATA progressData = new PROGRESS_DATA();
					progressData = (PROGRESS_DATA)Marshal.PtrToStructure(event_msg.retData, typeof(PROGRESS_DATA));

					if (_onFwUploadStatus != null)
					{
						FirmwareUploadEventArgs cbint = new FirmwareUploadEventArgs();
						cbint.IPAddress = IPAddress;
						cbint.SerialNumber = SerialNumber;
						cbint.ProgressValue = progressData.value;
						_onFwUploadStatus(cbint);
					}
				}
				else if (event_msg.type == 64)
				{
					PROGRESS_DATA progressData = new PROGRESS_DATA();
					progressData = (PROGRESS_DATA)Marshal.PtrToStructure(event_msg.retData, typeof(PROGRESS_DATA));

					if (_onDbUploadStatus != null)
					{
						DatabaseUploadEventArgs cbint = new DatabaseUploadEventArgs();
						cbint.IPAddress = IPAddress;
						cbint.SerialNumber = SerialNumber;
						cbint.ProgressValue = progressData.value;
						_onDbUploadStatus(cbint);
					}
				}
				else if (event_msg.type == 5)
				{
					DOOR_STATUS_DATA doorStatus = new DOOR_STATUS_DATA();
					doorStatus = (DOOR_STATUS_DATA)Marshal.PtrToStructure(event_msg.retData, typeof(DOOR_STATUS_DATA));

					// Door status payloads use a throwaway ConfigOperator in the same way.
					ConfigOperator _configOperator = new ConfigOperator(_lockingConnection);
					_configOperator.onDoorStatus += _configOperator_onDoorStatus;
					_configOperator.ReceivedDoorData(doorStatus);
					_configOperator = null;
				}
				else
				{
					// Types with no branch are only written to the console; their buffer is still
					// freed below.
					Console.WriteLine("other callback type");
				}

				// Frees the payload after dispatch. Any exception from the free is swallowed, so
				// it does not propagate back into the native caller.
				try
				{
					UMXPrevLib.umxc_free(event_msg.retData);
				}
				catch (Exception)
				{
				}

				event_msg.data = IntPtr.Zero;
				event_msg.retData = IntPtr.Zero;
			}
		}

		/// <summary>
		/// Decodes a push message. The first 56 bytes (14 Int32 values) of tmplate form the common
		/// header with serial, MAC, operation mode and identify kind. The remaining bytes are read
		/// as SERVER_PUSH_IMG_TYPE for kind 1 or SERVER_PUSH_FET_TYPE for kind 2. Nothing is
		/// decoded when nothing subscribes, and unlike CallbackFunc this method takes no lock.
		/// </summary>
		private void PushServerCallbackFunc(UNION_MSG union_msg)
		{
			if (_onPushCaptureData == null)
				return;

			SERVER_PUSH_COMMON common_msg;
			byte[] tempBuffer;

			PushCaptureDataEventArgs args = new PushCaptureDataEventArgs();

			tempBuffer = new byte[sizeof(Int32) * 14];

			Buffer.BlockCopy(union_msg.tmplate, 0, tempBuffer, 0, tempBuffer.Length);

			common_msg = (SERVER_PUSH_COMMON)CALTANORConverter.ByteToStructure(tempBuffer, typeof(SERVER_PUSH_COMMON));

			args.SerialNo = CALTANORConverter.GetString(common_msg.serialNo);

			// Keeps the first 13 characters of the serial; for example, a 16-character serial
			// becomes Remove(13, 3). A decoded serial shorter than 13 characters makes Remove
			// throw ArgumentOutOfRangeException.
			args.SerialNo = args.SerialNo.Remove(13, (args.SerialNo.Length - 13));

			args.MacAddress = CALTANORConverter.GetString(common_msg.mac);
			args.OperationMode = common_msg.operationMode;
			args.IdentifyKind = common_msg.identifyKind;

			if (common_msg.identifyKind == 1)
			{
				// The body after the header is copied into its own buffer; for example, a
				// 1000-byte tmplate gives a 944-byte body.
				byte[] imgBuffer = new byte[union_msg.tmplate.Length - tempBuffer.Length];

				Buffer.BlockCopy(union_msg.tmplate, tempBuffer.Length, imgBuffer, 0, imgBuffer.Length);

				SERVER_PUSH_IMG_TYPE img_msg = (SERVER_PUSH_IMG_TYPE)CALTANORConverter.ByteToStructure(imgBuffer, typeof(SERVER_PUSH_IMG_TYPE));

				// A fixed 640*480 = 307200 bytes are copied from the native pointer leftImgData,
				// whatever the body size is.
				byte[] rawImgData = new byte[640 * 480];

				Marshal.Copy(img_msg.leftImgData, rawImgData, 0, rawImgData.Length);

				Image objImg = CALTANORConverter.GetImage(rawImgData);
			}
			else if (common_msg.identifyKind == 2)
			{
				byte[] imgBuffer = new byte[union_msg.tmplate.Length - tempBuffer.Length];

				Buffer.BlockCopy(union_msg.tmplate, tempBuffer.Length, imgBuffer, 0, imgBuffer.Length);

				SERVER_PUSH_FET_TYPE fet_msg = (SERVER_PUSH_FET_TYPE)CALTANORConverter.ByteToStructure(imgBuffer, typeof(SERVER_PUSH_FET_TYPE));

				// The face image length comes from irisCapturedFaceImgSize, and that many bytes
				// are copied from the capturedFaceImgData pointer. Both the raw bytes and the
				// converted Image are kept in the feature data.
				byte[] rawImgData = new byte[fet_msg.irisCapturedFaceImgSize];

				Marshal.Copy(fet_msg.capturedFaceImgData, rawImgData, 0, rawImgData.Length);

				Image objImg = CALTANORConverter.GetImage(rawImgData);

				PushCaptureFeatureData featureData = new PushCaptureFeatureData();
				featureData.LeftFeature = fet_msg.leftFeature;
				featureData.RightFeature = fet_msg.rightFeature;
				featureData.CapturedFaceImgData = rawImgData; 
				featureData.IrisCapturedFaceImgHeight = fet_msg.irisCapturedFaceImgHeight;
				featureData.IrisCapturedFaceImgSize = fet_msg.irisCapturedFaceImgSize;
				featureData.IrisCapturedFaceImgWidth = fet_msg.irisCapturedFaceImgWidth;
				featureData.Remark = fet_msg.remark;
				featureData.CapturedFaceImage = objImg;

				args.FeatureData = featureData;
			}

			// Only kind 2 sets FeatureData; for any other kind, subscribers get the header fields
			// alone.
			_onPushCaptureData(args);
		}

		/// <summary>
		/// Copies each field of the native discovery message into a DiscoveryMessage one to one,
		/// for example device_id to SerialNumber, ota_ver to FileName and if_name to Name. It then
		/// raises onDiscoveryResult keyed by the reported IP. With no subscriber the message is
		/// dropped.
		/// </summary>
		private void DiscoveryCallbackFunc(DISCOVERY_MSG union_msg)
		{
			if (_onDiscoveryResult != null)
			{
				AlraTo.Client.Entities.DiscoveryMessage args = new AlraTo.Client.Entities.DiscoveryMessage();
				args.AppVersion = union_msg.app_ver;
				args.BootVersion = union_msg.boot_ver;
				args.Command = union_msg.cmd;
				args.SerialNumber = union_msg.device_id;
				args.DHCP = union_msg.dhcp;
				args.FileName = union_msg.ota_ver;
				args.FirmwareVersion = union_msg.fw_ver;
				args.FPGA_fps = union_msg.fpga_fps;
				args.Gateway = union_msg.gw;
				args.HardwareVersion = union_msg.hw_ver;
				args.IP = union_msg.ip;
				args.KernelVersion = union_msg.kernel_ver;
				args.Mac = union_msg.mac;
				args.Model = union_msg.model;
				args.Name = union_msg.if_name;
				args.RecoveryVersion = union_msg.recovery_ver;
				args.RootVersion = union_msg.root_ver;
				args.Site = union_msg.site;
				args.Subnet = union_msg.subnet;
				args.Template = union_msg.tmplate;

				_onDiscoveryResult(args.IP, args);
			}
		}

		/// <summary>
		/// Adds the client's address and serial to each preview frame event before raising it.
		/// </summary>
		private void _cameraOperator_onPreviewImage(PreviewImageEventArgs previewImageEventArgs)
		{
			if (_onPreviewImage != null)
			{
				previewImageEventArgs.IPAddress = IPAddress;
				previewImageEventArgs.SerialNumber = SerialNumber;

				_onPreviewImage(previewImageEventArgs);
			}
		}

		private void _cameraOperator_onCaptureCompleted(CaptureCompletedEventArgs captureCompletedEventArgs)
		{
			if (_onCaptureCompleted != null)
				_onCaptureCompleted(captureCompletedEventArgs);
		}

		private void _cameraOperator_onCaptureTimedOut()
		{
			if (_onCaptureTimedOut != null)
			{
				CaptureCompletedEventArgs args = new CaptureCompletedEventArgs();
				args.IPAddress = IPAddress;
				args.SerialNumber = SerialNumber;
				_onCaptureTimedOut(args);
			}
		}

		private void _logOperator_onMatchLog(MatchLogEventArgs matchLogEventArgs)
		{
			if (_onMatchLog != null)
				_onMatchLog(matchLogEventArgs);
		}

		private void _logOperator_onFoundAccessEventLog(AccessEventLogEventArgs eventLogEventArgs)
		{
			if (_onAccessEventLog != null)
				_onAccessEventLog(eventLogEventArgs);
		}

		private void logOperator_onAccessEventLog(AccessEventLogEventArgs eventLogEventArgs)
		{
			if (_onAccessEventLog != null)
			{
				eventLogEventArgs.IPAddress = IPAddress;
				eventLogEventArgs.SerialNumber = SerialNumber;
				_onAccessEventLog(eventLogEventArgs);
			}
		}

		private void _logOperator_onDeviceEventLog(DeviceEventLogEventArgs eventLogEventArgs)
		{
			if (_onDeviceEventLog != null)
			{
				eventLogEventArgs.IPAddress = IPAddress;
				eventLogEventArgs.SerialNumber = SerialNumber;
				_onDeviceEventLog(eventLogEventArgs);
			}
		}

		/// <summary>
		/// The control operator hands over only the card number string; the event arguments are
		/// built here.
		/// </summary>
		private void _controlOperator_onCardReadCompleted(string cardReadCompletedEventArgs)
		{
			if (_onCardReadCompleted != null)
			{
				CardReadEventArgs cardArgs = new CardReadEventArgs();
				cardArgs.CardNumber = cardReadCompletedEventArgs;
				cardArgs.IPAddress = IPAddress;
				cardArgs.SerialNumber = SerialNumber;

				_onCardReadCompleted(cardArgs);
			}
		}

		private void _controlOperator_onCardReadTimedOut()
		{
			if (_onCardReadTimedOut != null)
			{
				CardReadEventArgs cardArgs = new CardReadEventArgs();
				cardArgs.IPAddress = IPAddress;
				cardArgs.SerialNumber = SerialNumber;
				_onCardReadTimedOut(cardArgs);
			}
		}

		private void _configOperator_onDoorStatus(DoorStatusEventArgs doorStatusEventArgs)
		{
			if (_onDoorStatus != null)
			{
				doorStatusEventArgs.IPAddress = IPAddress;

				_onDoorStatus(doorStatusEventArgs);
			}
		}

		private void _matchOperator_onMatchLog(MatchLogEventArgs matchLogEventArgs)
		{
			if (_onMatchLog != null)
				_onMatchLog(matchLogEventArgs);
		}

		private void _matchOperator_onAccessMatchData(AccessMatchDataEventArgs matchDataEventArgs)
		{
			if (_onAccessMatchData != null)
				_onAccessMatchData(matchDataEventArgs);
		}

		#endregion
		#region Device 태도 설정
		/// <summary>
		/// Schedule and special-day management is not available on this device; every member in
		/// this group throws DeviceNotSupportedException with IPAddress.
		/// </summary>
		public List<ScheduleTime> GetAccessScheduleTime(int id = -1, int idx = -1)
		{
			throw new DeviceNotSupportedException(IPAddress);
		}
		public void AddAccessScheduleTime(List<ScheduleTime> data)
		{
			throw new DeviceNotSupportedException(IPAddress);
		}
		public void UpdateAccessScheduleTime(ScheduleTime data)
		{
			throw new DeviceNotSupportedException(IPAddress);
		}
		public void DeleteAccessScheduleTime(int id = -1, int idx = -1)
		{
			throw new DeviceNotSupportedException(IPAddress);
		}
		public List<Schedule> GetAccessSchedule(int id = -1, int idx = -1)
		{
			throw new DeviceNotSupportedException(IPAddress);
		}

		public void AddAccessSchedule(List<Schedule> data)
		{
			throw new DeviceNotSupportedException(IPAddress);
		}
		public void UpdateAccessSchedule(Schedule data)
		{
			throw new DeviceNotSupportedException(IPAddress);
		}
		public void DeleteAccessSchedule(int id = -1, int idx = -1)
		{
			throw new DeviceNotSupportedException(IPAddress);
		}
		public List<SpecialDay> GetAccessSpecialdays()
		{
			throw new DeviceNotSupportedException(IPAddress);
		}
		public List<SpecialDay> GetAccessSpecialday(Entities.Schedule_Type type, string uuid, string date = "")
		{
			throw new DeviceNotSupportedException(IPAddress);
		}
		public void AddAccessSpecialday(List<SpecialDay> data)
		{
			throw new DeviceNotSupportedException(IPAddress);
		}
		public void UpdateAccessSpecialday(SpecialDay data)
		{
			throw new DeviceNotSupportedException(IPAddress);
		}
		public void DeleteAccessSpecialday(Entities.Schedule_Type type, string uuid, string date = "")
		{
			throw new DeviceNotSupportedException(IPAddress);
		}
		public void UpdateDeviceSchedule(int schedule)
		{
			throw new DeviceNotSupportedException(IPAddress);
		}
		public void ClearAccessSchedule()
		{
			throw new DeviceNotSupportedException(IPAddress);
		}
		#endregion
		#region DemoPJT
		/// <summary>
		/// The demo variants behave the same way and always throw.
		/// </summary>
		public List<ScheduleTime> GetAccessScheduleTime_Demo(int idx)
		{
			throw new DeviceNotSupportedException(IPAddress);
		}

		public void DeleteAccessScheduleTime_Demo(int idx)
		{
			throw new DeviceNotSupportedException(IPAddress);
		}

		public void DeleteAccessSchedule_Demo(int id, int idx)
		{
			throw new DeviceNotSupportedException(IPAddress);
		}
		#endregion
		#region UserSchedule
		public void UpdateUserSchedule(UserInfo userInfo)
		{
		}
		#endregion
		#region Legacy Module
		/// <summary>
		/// Legacy names kept as thin forwards to the current methods, so they share those methods'
		/// locking and behavior.
		/// </summary>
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
		#region UserModule
		public void DeleteUserInfoByUUID(string uuid)
		{
			DeleteUserInfo(uuid);
		}
		#endregion
		#region FaceModule
		public List<Face> GetFaces()
		{
			return GetAllFaces();
		}
		#endregion
		#region LogModule
		public List<Log> GetLogs()
		{
			return GetAllLogs();
		}
		#endregion
		#region SubjectModule
		public List<Subject> GetSubjects()
		{
			return GetAllSubjects();
		}
		#endregion
		#region Unused
		public List<UserSimple> GetUserList()
		{
			return GetAllUserList();
		}
		#endregion
		#endregion
		#endregion
	}
}
