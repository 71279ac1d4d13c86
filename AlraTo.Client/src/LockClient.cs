/*
 * Wraps a device lock held over a channel factory built from an address string. Callers first call
 * Open to create the channel, then use TryLock or StealLock to take the lock, which stores a lock
 * UID and the credentials used. Unlock sends that UID back and clears the stored state.
 * ChangePassword is allowed only while the lock is held. HTTP failures arrive as ProtocolException
 * and are classed by searching the message for status codes.
 */
using AlraTo.Client.Entities;
using AlraTo.Client.Enums;
using AlraTo.Client.Packets;
using System;
using System.ServiceModel;

namespace AlraTo.Client
{
    // to support lock library.
    class UMXLockingConnection : LockingConnection
    {
        //  UMX
        private CALTANORChannelFactory _emaChannelFactory = null;
        /// <summary>
        /// Records whether the factory's Create succeeded, so Open creates at most once until Close
        /// resets it.
        /// </summary>
        private Boolean _opened = false;

        public UMXLockingConnection(string ipAddress, HttpClientCredentialType credentialType = HttpClientCredentialType.None)
        {

            // Without a colon the port defaults to 9980. With one, "host:8080" gives IPAddress
            // "host" and Port 8080. A non-numeric port makes Convert.ToInt32 throw a
            // FormatException, and the factory is then never built.
            if (ipAddress.IndexOf(':') < 0)
            {
                this.IPAddress = ipAddress;
                this.Port = 9980;
            }
            else
            {
                string[] split = ipAddress.Split(':');

                this.IPAddress = split[0];
                this.Port = Convert.ToInt32(split[1]);
            }

            _emaChannelFactory = new CALTANORChannelFactory(IPAddress, Port, credentialType);
            
        }

        public void Open(int timeout)
        {
            // Any negative timeout becomes 10000.
            if (timeout < 0) timeout = 10000;
            if (!_opened)
            {
                // A failed Create leaves _opened false, so a later Open tries again.
                _opened = _emaChannelFactory.Create(timeout);
            }
        }

        public override void Close()
        {
            if (_emaChannelFactory != null)
            {
                // The factory object is kept, so Open can create the channel again after Close.
                _emaChannelFactory.Close();

                _opened = false;
            }
        }

        public bool Opened
        {
            get { return _opened; }
        }


        public override void TryLock(String id, String pwd)
        {
            // The base call always receives empty strings; the real credentials are used only in
            // the request below.
            base.TryLock("", "");
            AlraTo.Client.IRestClient _lockClient = _emaChannelFactory.GetClient() as AlraTo.Client.IRestClient;

            try
            {
                // The defaults apply only when both the stored credential and the argument are
                // empty. A remembered LoginID with an empty id leaves id empty.
                if (string.IsNullOrEmpty(this.LoginID) && string.IsNullOrEmpty(id)) id = "root";
                if (string.IsNullOrEmpty(this.LoginPwd) && string.IsNullOrEmpty(pwd)) pwd = "<default-password>";

                LockData key = null;
                
                // A null key is sent only when both values are still empty after the defaults
                // above.
                if (string.IsNullOrEmpty(id) && string.IsNullOrEmpty(pwd))
                {
                    key = null;
                }
                else
                {
                    key = new LockData { ID = id, Password = pwd };
                }
                
                LockResponseData response = _lockClient.TryLock(key);

                // State is updated only after the request returns, so a thrown call leaves the
                // previous UID and credentials in place.
                this.LockUID = response.LockUID;
                this.LockState = LockState.Locked;

                base.NetState = true;

                this.LoginID = id;
                this.LoginPwd = pwd;
            }
            catch (System.ServiceModel.ProtocolException ex)
            {
                // A message containing "400" is treated as a credential failure and becomes a
                // LockStateException.
                if (ex.Message.Contains("400"))
                {
                    throw new LockStateException(IPAddress, "The login ID password is incorrect.");
                }
                
                // A 409 does not throw. The caller must check LockState, which is now
                // LockHeldByAnother. Any other protocol error is rethrown unchanged.
                if (ex.Message.Contains("409")) // conflict lock
                {
                    this.LockState = LockState.LockHeldByAnother;
                }
                else
                {
                    throw;
                }
            }
        }


        public override void StealLock(String id, String pwd)
        {
            // Same flow as TryLock, but it sends StealLock to the server. The default and error
            // rules are identical.
            base.StealLock("", "");

            AlraTo.Client.IRestClient _lockClient = _emaChannelFactory.GetClient() as AlraTo.Client.IRestClient;

            try
            {
                if (string.IsNullOrEmpty(this.LoginID) && string.IsNullOrEmpty(id)) id = "root";
                if (string.IsNullOrEmpty(this.LoginPwd) && string.IsNullOrEmpty(pwd)) pwd = "<default-password>";

                LockData key = null;
                
                if (string.IsNullOrEmpty(id) && string.IsNullOrEmpty(pwd))
                {
                    key = null;
                }
                else
                {
                    key = new LockData { ID = id, Password = pwd };
                }

                LockResponseData response = _lockClient.StealLock(key);

                this.LockUID = response.LockUID;
                this.LockState = LockState.Locked;

                base.NetState = true;

                this.LoginID = id;
                this.LoginPwd = pwd;
            }
            catch (System.ServiceModel.ProtocolException ex)
            {
                if (ex.Message.Contains("400"))
                {
                    throw new LockStateException(IPAddress, "The login ID password is incorrect.");
                }

                if (ex.Message.Contains("409")) // conflict lock
                {
                    this.LockState = LockState.LockHeldByAnother;
                }
                else
                {
                    throw;
                }
            }
        }

        public override void Unlock()
        {
            base.Unlock();

            AlraTo.Client.IRestClient _lockClient = _emaChannelFactory.GetClient() as AlraTo.Client.IRestClient;

            // If the server call throws, LockUID, LockState and the stored credentials stay as
            // they were.
            _lockClient.Unlock(this.LockUID);

            this.LockUID = null;
            this.LockState = LockState.Unlocked;

            // Clearing the credentials lets the next TryLock or StealLock fall back to the
            // defaults when called with empty values.
            this.LoginID = "";
            this.LoginPwd = "";
        }
        public override void ChangePassword(string id, string pwd, string new_pwd)
        {
            // Fails before any network call unless the lock is held.
            if (this.LockState != LockState.Locked) throw new LockStateException(IPAddress);
            if (string.IsNullOrEmpty(this.LoginID) && string.IsNullOrEmpty(id)) id = "root";
            if (string.IsNullOrEmpty(this.LoginPwd) && string.IsNullOrEmpty(pwd)) pwd = "<default-password>";

            try
            {
                AlraTo.Client.IRestClient _lockClient = _emaChannelFactory.GetClient() as AlraTo.Client.IRestClient;
                // LoginPwd is not updated here, so later calls still use the stored value.
                _lockClient.ChangeLockPassword(new LockAccountData()
                {
                    ID = id,
                    Password = pwd,
                    NewPassword = new_pwd
                });
            }
            catch (System.ServiceModel.ProtocolException ex)
            {
                // As with locking, a "400" becomes a LockStateException and every other protocol
                // error is rethrown.
                if (ex.Message.Contains("400"))
                {
                    throw new LockStateException(IPAddress, "The current login ID password is incorrect.");
                }
                else
                {
                    throw;
                }
            }
        }

        public IRestClient Client
        {
            get
            {
                // The factory is set in the constructor, so null here comes only from the "as"
                // cast when the client is not an IRestClient.
                if (_emaChannelFactory != null)
                {
                    return _emaChannelFactory.GetClient() as AlraTo.Client.IRestClient;
                }
                else
                {
                    return null;
                }
            }
        }
    }

    // internal exception
    public class InvalidOperationException : Exception
    {
        /// <summary>
        /// Adds a fixed prefix before the description.
        /// </summary>
        public InvalidOperationException(string description) : base("Invalid operation request: " + description) { }
    }

}
