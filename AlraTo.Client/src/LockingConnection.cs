/*
 * Abstract base for a locked connection to one device. It keeps the address, port, credentials,
 * lock state and network state, and turns failures into events and exceptions. Subclasses supply
 * ChangePassword and Close; the base TryLock and StealLock only set LockState to Locking, and the
 * base Unlock does nothing. CheckLockState guards work that needs the lock. Failures go through
 * HandleException, which takes either a thrown service-model exception or an integer return code.
 */
using System;
using System.Linq;

using AlraTo.Client.Enums;
using AlraTo.Client.Events;
using System.ServiceModel;
using System.Net;

namespace AlraTo.Client
{
    abstract class LockingConnection
    {
        public delegate void DisconnectedEventHandler(DisconnectedEventArgs disconnected);
        public event DisconnectedEventHandler Disconnected;

        public delegate void ExceptionEventHandler(CALTANORExceptionEventArgs exception);
        /// <summary>
        /// Raised for return codes 400 and 409 before the matching LockStateException is thrown, so
        /// subscribers get the message even if the exception is caught.
        /// </summary>
        public event ExceptionEventHandler CALTANORException;
            
        /// <summary>
        /// Cleared on timeouts, missing endpoints, communication errors and return code 0; set true
        /// only by a success code.
        /// </summary>
        public bool NetState { get; set; }
        
        private string _lock_uid;
        public string LockUID
        {
            get { return _lock_uid; }
            set { _lock_uid = value; }
        }
        
        public string IPAddress { get; set; }

        private string _serialNumber;
        public string SerialNumber
        {
            get { return _serialNumber; }
            set
            {
                _serialNumber = value;

                // The model is derived from the serial's first letter only while it is still
                // Unknown. A model set earlier is kept, and a later serial change does not
                // reassign it. Example: "J…" gives EF45NX; a letter other than H, J, O or K falls
                // back to NovaFace, the same as K.
                if (DeviceModel == DeviceModel.Unknown && !string.IsNullOrEmpty(_serialNumber))
                {
                    if (_serialNumber.Substring(0,1) == "H")
                        DeviceModel = DeviceModel.EF45N;
                    else if (_serialNumber.Substring(0, 1) == "J")
                        DeviceModel = DeviceModel.EF45NX;
                    else if (_serialNumber.Substring(0, 1) == "O")
                        DeviceModel = DeviceModel.EF45NC;
                    else if (_serialNumber.Substring(0, 1) == "K")
                        DeviceModel = DeviceModel.NovaFace;
                    else
                        DeviceModel = DeviceModel.NovaFace;
                }
            }
        }
        /// <summary>
        /// HandleException combines IPAddress and Port as "address:port" in every event and
        /// exception it builds.
        /// </summary>
        public int Port { get; set; }

        public LockState LockState { get; set; }
        public string LoginID { get; set; }
        public string LoginPwd { get; set; }
        public string DeviceVersion { get; set; }
        public DeviceModel DeviceModel { get; set; }
        public abstract void ChangePassword(string id, string pwd, string new_pwd);
        public abstract void Close();

        /// <summary>
        /// In this class LockState reaches Locked only through HandleException(int) seeing 200, 201
        /// or 204, or by direct assignment.
        /// </summary>
        public virtual void TryLock(string id = "", string pwd = "")
        {
            this.LockState = LockState.Locking;
        }

        /// <summary>
        /// The base behaves the same as TryLock.
        /// </summary>
        public virtual void StealLock(string id = "", string pwd = "")
        {
            this.LockState = LockState.Locking;
        }

        public virtual void Unlock()
        {

        }

        public void CheckLockState()
        {
            if (LockState != LockState.Locked)
                throw new LockStateException("http://" + IPAddress, "The client does not have a lock");
        }

        /// <summary>
        /// Types are matched exactly with GetType, so a subclass such as FaultException falls
        /// through to the rethrow. Network errors clear NetState, raise Disconnected and throw
        /// DeviceNotFoundException. ProtocolException marks the lock Broken and throws
        /// LockStateException. Any other type is rethrown with no state change.
        /// </summary>
        public void HandleException(Exception exception)
        {
            if (exception.GetType() == typeof(TimeoutException) ||
                exception.GetType() == typeof(EndpointNotFoundException) ||
                exception.GetType() == typeof(CommunicationException))
            {
                NetState = false;
                if (Disconnected != null)
                {
                    DisconnectedEventArgs args = new DisconnectedEventArgs
                    {
                        IPAddress = string.Format("{0}:{1}",IPAddress,Port),
                        Message = exception.Message,
                    };
                    Disconnected(args);
                }

                throw new DeviceNotFoundException(string.Format("{0}:{1}", IPAddress, Port), exception.Message);
            }
            else if (exception.GetType() == typeof(ProtocolException))
            {
                this.LockState = LockState.Broken;
                if (Disconnected != null)
                {
                    DisconnectedEventArgs args = new DisconnectedEventArgs
                    {
                        IPAddress = string.Format("{0}:{1}", IPAddress, Port),
                        Message = exception.Message,
                    };
                    Disconnected(args);
                }
                throw new LockStateException(string.Format("{0}:{1}", IPAddress, Port),
                    string.Format("The device lock connection is broken. \r\n{0}", exception.Message));
            }

            throw exception;
        }
        /// <summary>
        /// 200, 201 and 204 set Locked and NetState true, so any successful call restores the lock
        /// state. 0, 400, 409 and 501 each change state, raise an event and throw. Codes above 1000
        /// return with no effect. Every other code, negative ones included, throws a plain
        /// Exception; for example, 404 gives "Error code (404)".
        /// </summary>
        public void HandleException(int retCode)
        {
            if (retCode == 200 ||
                retCode == (int)HttpStatusCode.Created ||
                retCode == (int)HttpStatusCode.NoContent)
            {
                this.LockState = LockState.Locked;
                NetState = true;
            }
            else
            {
                switch (retCode)
                {
                    #region HttpStatusCode

                    // No response from the device.
                    case 0:
                        // No reply from the device: only NetState changes, and LockState is left
                        // as it was.
                        NetState = false;
                        if (Disconnected != null)
                        {
                            DisconnectedEventArgs args = new DisconnectedEventArgs
                            {
                                IPAddress = string.Format("{0}:{1}", IPAddress, Port),
                                Message = "Could not connect to the device"
                            };
                            Disconnected(args);
                        }

                        throw new DeviceNotFoundException(string.Format("{0}:{1}", IPAddress, Port), 
                            "Could not connect to the device");
                    // The login was rejected.
                    case (int)HttpStatusCode.BadRequest:
                        // A rejected login drops the state to Unlocked, so CheckLockState fails
                        // until a later success code.
                        this.LockState = LockState.Unlocked;
                        if (CALTANORException != null)
                        {
                            CALTANORExceptionEventArgs args = new CALTANORExceptionEventArgs
                            {
                                IPAddress = string.Format("{0}:{1}", IPAddress, Port),
                                Message = "The login ID password is incorrect.",
                            };
                            CALTANORException(args);
                        }
                        throw new LockStateException(string.Format("{0}:{1}", IPAddress, Port),
                            "The login ID password is incorrect.");
                    // The request could not be carried out because of a conflict on the server.
                    case (int)HttpStatusCode.Conflict:
                        // The event text asks the user to force connect, while the thrown message
                        // is only "HTTP 409 Conflict".
                        this.LockState = LockState.LockHeldByAnother;
                        if (CALTANORException != null)
                        {
                            CALTANORExceptionEventArgs args = new CALTANORExceptionEventArgs
                            {
                                IPAddress = string.Format("{0}:{1}", IPAddress, Port),
                                Message = "Device is already connected to another client. Press Force Connect to steal the connection.",
                            };
                            CALTANORException(args);
                        }

                        throw new LockStateException(string.Format("{0}:{1}", IPAddress, Port), "HTTP 409 Conflict");
                    // The server does not support the functionality required to fulfill the request.
                    case (int)HttpStatusCode.NotImplemented:
                        // 501 is handled like a broken lock: LockState becomes Broken and
                        // Disconnected is raised, but NetState is not cleared.
                        this.LockState = LockState.Broken;
                        if (Disconnected != null)
                        {
                            DisconnectedEventArgs args = new DisconnectedEventArgs
                            {
                                IPAddress = string.Format("{0}:{1}", IPAddress, Port),
                                Message = "Device is connected to another client.  Press Force Connect to steal the connection",
                            };
                            Disconnected(args);
                        }
                        throw new LockStateException(string.Format("{0}:{1}", IPAddress, Port),
                            string.Format("The UMX lock connection is broken. \r\n{0}", "501 Not implemented"));

                    default:
                        if (retCode > 1000)
                            break;
                        throw new Exception(string.Format("Error code ({0})", retCode));
                    #endregion
                }
            }
        }
    }
}
