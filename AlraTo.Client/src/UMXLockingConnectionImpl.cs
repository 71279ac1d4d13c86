/*
 * Provides two LockingConnection implementations that take, steal, release and re-password a
 * device lock. Each records the resulting LockUID, LockState, NetState and login credentials.
 * UMXCLockingConnection calls a native library through a handle given at construction and passes
 * each integer result to HandleException(int). DeviceLockingConnection works through an
 * IRestClient drawn from either a channel factory or a UsbClient, and that choice is fixed by its
 * constructor. The operation classes reach the device through its Client property. Both classes
 * fall back to the "root" ID and a default password when neither the supplied nor the remembered
 * value is present.
 */
using System;
using AlraTo.Client.Packets;
using AlraTo.Client.Enums;
using AlraTo.Client.Exceptions;
namespace AlraTo.Client
{

    class UMXCLockingConnection : LockingConnection
    {

        #region Private variables

        /// <summary>
        /// Native handle passed to every umxc_ call and destroyed by Close.
        /// </summary>
        private IntPtr _prevHandle;
        
        /// <summary>
        /// Holds a reference to the PrevHandle that will be used in operations
        /// </summary>
        public IntPtr PrevHandle
        {
            get { return _prevHandle; }
        }        

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a connection for the given address, optionally followed by ":port".
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="prevHandle"></param>
        public UMXCLockingConnection(String ipAddress, IntPtr prevHandle)
        {

            // A colon splits the address into host and port; for example, "host:8080" gives
            // IPAddress "host" and Port 8080. Without a colon the port defaults to 9980. A
            // non-numeric port makes Convert.ToInt32 throw.
            if (ipAddress.IndexOf(":") >= 0)
            {
                String[] args = ipAddress.Split(':');
                IPAddress = args[0];
                Port = Convert.ToInt32(args[1]);
            }
            else
            {
                IPAddress = ipAddress;
                Port = 9980;
            }
            _prevHandle = prevHandle;
        }
        #endregion
        #region public methods

        /// <summary>
        /// Returns true only when the native call reports 1. Any other code gives false without
        /// raising an error.
        /// </summary>
        public bool SetSSL(bool on)
        {
            int result = UMXPrevLib.umxc_setSSL(PrevHandle, on);

            if(result == 1)
            {
                return true;
            }
            return false;
        }

        public override void TryLock(string id, string pwd)
        {
            base.TryLock("", "");

            // A default is used only when both the remembered value and the argument are empty.
            // With a remembered LoginID and an empty id argument, the empty id is what gets sent.
            if(String.IsNullOrEmpty(LoginID) && String.IsNullOrEmpty(id))
            {
                id = "root";
            }

            if(String.IsNullOrEmpty(LoginPwd) && String.IsNullOrEmpty(pwd))
            {
                pwd = "<DEFAULT_PASSWORD>";
            }
            var data = new LOCK_DATA();

            // The address is rebuilt as "host:port". HandleException runs before any state
            // changes, so if it throws, the earlier LockUID and LockState stay as they were.
            int result = UMXPrevLib.umxc_lock(PrevHandle, string.Format("{0}:{1}", IPAddress, Port), id, pwd, ref data);
            HandleException(result);
            // The lock id returned in the native struct is converted to a string by
            // CALTANORConverter.
            LockUID = CALTANORConverter.GetString(data.lockUid);
            LockState = LockState.Locked;
            NetState = true;
            LoginID = id;
            LoginPwd = pwd;
        }

        /// <summary>
        /// Follows the same steps as TryLock, but calls umxc_forceLock instead of umxc_lock.
        /// </summary>
        public override void StealLock(string id, string pwd)
        {

            base.StealLock("", "");

            if (String.IsNullOrEmpty(LoginID) && String.IsNullOrEmpty(id))
            {
                id = "root";
            }

            if (String.IsNullOrEmpty(LoginPwd) && String.IsNullOrEmpty(pwd))
            {
                pwd = "<DEFAULT_PASSWORD>";
            }

            var data = new LOCK_DATA();

            int result = UMXPrevLib.umxc_forceLock(PrevHandle, string.Format("{0}:{1}", IPAddress, Port), id, pwd, ref data);
            HandleException(result);
            LockUID = CALTANORConverter.GetString(data.lockUid);
            LockState = LockState.Locked;
            NetState = true;
            LoginID = id;
            LoginPwd = pwd;
        }

        public override void Unlock()
        {

             base.Unlock();
             
             // Local state is cleared only after the native result has been handled, so a thrown
             // error leaves the lock still recorded.
             int result = UMXPrevLib.umxc_unLock(PrevHandle, string.Format("{0}:{1}", IPAddress, Port), LockUID);
             HandleException(result);
             LockUID = null;
             LockState = LockState.Unlocked;
             LoginID = "";
             LoginPwd = "";
        }

        /// <summary>
        /// Requires LockState Locked. The current and new passwords travel together in LOCK_DATA.
        /// The remembered LoginPwd is not updated afterwards.
        /// </summary>
        public override void ChangePassword(string id, string pwd, string new_pwd)
        {

            if (LockState != LockState.Locked)
                throw new LockStateException(IPAddress);


            if (String.IsNullOrEmpty(LoginID) && String.IsNullOrEmpty(id))
            {
                id = "root";
            }

            if (String.IsNullOrEmpty(LoginPwd) && String.IsNullOrEmpty(pwd))
            {
                pwd = "<DEFAULT_PASSWORD>";
            }

            var data = new LOCK_DATA();
            data.loginID = id;
            data.loginPwd = pwd;
            data.loginNewPwd = new_pwd;


            int result = UMXPrevLib.umxc_changeLockPwd(PrevHandle, string.Format("{0}:{1}", IPAddress, Port), LockUID, data);
            HandleException(result);

        }

        /// <summary>
        /// The finally block sets LockState to Broken even if destroying the native handle throws.
        /// </summary>
        public override void Close()
        {

            try
            {
                UMXPrevLib.umxc_destroyUMXCPrev(_prevHandle);
            }
            finally
            {
                LockState = LockState.Broken;
            } 

        }
        #endregion
    }


    class DeviceLockingConnection : LockingConnection
    {
        #region Private variables
        /// <summary>
        /// Network transport; it stays null when the object is constructed for USB.
        /// </summary>
        private CALTANORChannelFactory _emaChannelFactory;
        /// <summary>
        /// USB transport; it stays null when the object is constructed for network.
        /// </summary>
        private UsbClient _usbManager;
        /// <summary>
        /// Holds the result of the last open attempt; Close resets it to false.
        /// </summary>
        private bool _opened = false;
        /// <summary>
        /// Fixed at construction; it decides which transport every method below uses.
        /// </summary>
        private bool _isNetwork = true;
        #endregion
        #region constructor
        /// <summary>
        /// For network, the address is split on ':' and the port defaults to 9980 when absent. For
        /// USB, the whole address goes to UsbClient. credentialType is used only for network.
        /// </summary>
        public DeviceLockingConnection(bool isNetwork, string address, System.ServiceModel.HttpClientCredentialType credentialType = System.ServiceModel.HttpClientCredentialType.None)
        {
            _isNetwork = isNetwork;
            if (_isNetwork)
            {
                string[] args = address.Split(':');
                IPAddress = args[0];
                if (args.Length > 1)
                    Port = Convert.ToInt32(args[1]);
                else
                    Port = 9980;

                _emaChannelFactory = new CALTANORChannelFactory(IPAddress, Port, credentialType);
            }
            else
            {
                _usbManager = new UsbClient(address);
            }
        }
        #endregion

        /// <summary>
        /// A negative timeout becomes 10000. The network factory is created only while not yet
        /// opened, whereas USB Open runs on every call.
        /// </summary>
        public void Open(int timeout)
        {
            if (timeout < 0)
                timeout = 10000;
            if (_isNetwork)
            {
                if (!_opened)
                {
                    _opened = _emaChannelFactory.Create(timeout);
                }
            }
            else
            {
                _opened = _usbManager.Open(timeout);
            }
        }

        /// <summary>
        /// Closes whichever transport was chosen and then marks the connection as not opened.
        /// </summary>
        public override void Close()
        {
            if (_isNetwork && _emaChannelFactory != null)
            {
                _emaChannelFactory.Close();
            }
            else
            {
                _usbManager.Close();
            }
            _opened = false;
        }

        public bool Opened
        {
            get { return _opened; }
        }

        public CommType GetCommType()
        {
            if (_isNetwork)
            {
                return CommType.Network;
            } else
            {
                return CommType.USB;
            }
        }

        /// <summary>
        /// Gets the transport's client outside the try, so a failure to obtain it is not converted
        /// into DeviceNotFoundException.
        /// </summary>
        public override void TryLock(string id, string pwd)
        {
            base.TryLock("", "");

            IRestClient client;

            if (_isNetwork)
            {
                client = _emaChannelFactory.GetClient();
            }
            else
            {
                client = _usbManager;
            }
                
            try
            {
                if (String.IsNullOrEmpty(LoginID) && String.IsNullOrEmpty(id))
                {
                    id = "root";
                }

                if (String.IsNullOrEmpty(LoginPwd) && String.IsNullOrEmpty(pwd))
                {
                    pwd = "<DEFAULT_PASSWORD>";
                }

                // LockData is sent as null when id and pwd are both still empty after the
                // defaults. For example, after an earlier login, calling TryLock("", "") leaves
                // both empty because the remembered values block the defaults.
                LockData data;
                if (String.IsNullOrEmpty(id) && String.IsNullOrEmpty(pwd))
                {
                    data = null;
                }
                else
                {
                    data = new LockData() { ID = id, Password = pwd };
                }

                LockResponseData resp = client.TryLock(data);
                LockUID = resp.LockUID;
                LockState = LockState.Locked;
                NetState = true;
                LoginID = id;
                LoginPwd = pwd;
                
            }
            catch (System.ServiceModel.ProtocolException e)
            {
                
                // "400" means wrong credentials. "409" records LockHeldByAnother and returns
                // without throwing, and it leaves LockUID unchanged. Any other message is rethrown
                // as is.
                if (e.Message.Contains("400"))
                    throw new LockStateException(IPAddress, "The login ID password is incorrect.");
                else if (e.Message.Contains("409"))
                {
                    LockState = LockState.LockHeldByAnother;
                }
                else
                    throw;
            }
            catch (UsbConditionException e)
            {

                if (e.Message.Contains("400"))
                    throw new LockStateException(IPAddress, "The login ID password is incorrect.");
                else if (e.Message.Contains("409"))
                {
                    LockState = LockState.LockHeldByAnother;
                }
                else
                    throw;
            }
            catch (Exception e)
            {
                // Any other exception is reported as DeviceNotFoundException carrying only the
                // original message. Exceptions thrown by the catch blocks above are not caught
                // here.
                throw new DeviceNotFoundException(e.Message);
            }
        }

        /// <summary>
        /// Follows the same steps as TryLock, including the null-data case and error mapping, but
        /// sends client.StealLock.
        /// </summary>
        public override void StealLock(string id, string pwd)
        {
            base.StealLock("", "");


            IRestClient client;

            if (_isNetwork)
            {
                client = _emaChannelFactory.GetClient();
            }
            else
            {
                client = _usbManager;
            }
            try
            {
                if (String.IsNullOrEmpty(LoginID) && String.IsNullOrEmpty(id))
                {
                    id = "root";
                }

                if (String.IsNullOrEmpty(LoginPwd) && String.IsNullOrEmpty(pwd))
                {
                    pwd = "<DEFAULT_PASSWORD>";
                }

                LockData data;
                if(String.IsNullOrEmpty(id) && String.IsNullOrEmpty(pwd))
                {
                    data = null;
                }
                else
                {
                    data = new LockData() { ID = id, Password = pwd };
                }

                LockResponseData resp = client.StealLock(data);
                LockUID = resp.LockUID;
                LockState = LockState.Locked;
                NetState = true;
                LoginID = id;
                LoginPwd = pwd;
                
            }
            catch (System.ServiceModel.ProtocolException e)
            {
                if (e.Message.Contains("400"))
                    throw new LockStateException(IPAddress, "The login ID password is incorrect.");
                else if (e.Message.Contains("409"))
                {
                    LockState = LockState.LockHeldByAnother;
                }
                else
                    throw;
            }
            catch (UsbConditionException e)
            {
                if (e.Message.Contains("400"))
                    throw new LockStateException(IPAddress, "The login ID password is incorrect.");
                else if (e.Message.Contains("409"))
                {
                    LockState = LockState.LockHeldByAnother;
                }
                else
                    throw;
            }
            catch (Exception e)
            {
                throw new DeviceNotFoundException(e.Message);
            }
        }

        /// <summary>
        /// Sends the current LockUID before clearing it. There is no catch, so an error from the
        /// client propagates and leaves the local lock state unchanged.
        /// </summary>
        public override void Unlock()
        {

            base.Unlock();

            IRestClient client;

            if (_isNetwork)
            {
                client = _emaChannelFactory.GetClient();
            }
            else
            {
                client = _usbManager;
            }

            client.Unlock(LockUID);
            LockUID = null;
            LockState = LockState.Unlocked;
            LoginID = "";
            LoginPwd = "";
        }


        /// <summary>
        /// Requires Locked. It returns the DeviceVersion already stored, which
        /// DeviceInfoOperations.GetVersion also fills. Otherwise it asks the device and stores the
        /// answer.
        /// </summary>
        public String GetVersion()
        {
            if (LockState != LockState.Locked)
                throw new LockStateException(IPAddress);

            String result = null;
            try
            {
                if (!string.IsNullOrEmpty(DeviceVersion))
                    return DeviceVersion;

                IRestClient client;

                if (_isNetwork)
                {
                    client = _emaChannelFactory.GetClient();
                }
                else
                {
                    client = _usbManager;
                }
                result = client.GetVersion().Version;
                DeviceVersion = result;
            }
            catch (Exception e)
            {
                HandleException(e);
            }
            return result;
        }

        public override void ChangePassword(string id, string pwd, string new_pwd)
        {

            if (LockState != LockState.Locked)
                throw new LockStateException(IPAddress);


            // Unlike the lock methods, the defaults here depend only on the arguments, not on the
            // remembered login.
            if (String.IsNullOrEmpty(id))
            {
                id = "root";
            }

            if (String.IsNullOrEmpty(pwd))
            {
                pwd = "<DEFAULT_PASSWORD>";
            }

            try
            {
                IRestClient client;

                if (_isNetwork)
                {
                    client = _emaChannelFactory.GetClient();
                }
                else
                {
                    client = _usbManager;
                }

                client.ChangeLockPassword(new LockAccountData
                {
                    ID = id,
                    Password = pwd,
                    NewPassword = new_pwd
                });
            }
            catch (System.ServiceModel.ProtocolException e)
            {
                // Only "400" is translated. Other protocol or USB errors propagate unchanged, and
                // other exception types are not caught.
                if (e.Message.Contains("400"))
                    throw new LockStateException(IPAddress, "The current login ID password is incorrect.");
                else
                    throw;
            }
            catch (UsbConditionException e)
            {
                if (e.Message.Contains("400"))
                    throw new LockStateException(IPAddress, "The current login ID password is incorrect.");
                else
                    throw;
            }
        }

        /// <summary>
        /// Picks the transport on every read. For network it asks the factory each time and yields
        /// null when no factory exists.
        /// </summary>
        public IRestClient Client 
        { 
            get {
                if (_isNetwork)
                { 
                    if (_emaChannelFactory != null)
                    {
                        return _emaChannelFactory.GetClient();
                    }
                    return null;
                }
                else
                {
                    return _usbManager;
                }
            }
        }
    }
}
