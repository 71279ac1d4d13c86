/*
 * Exposes a public server front end over SocketManager and forwards device connects and
 * disconnects to its own events. Start creates the manager and subscribes only once, so a second
 * Start reuses it without adding duplicate handlers. Stop does nothing before the first Start.
 * Subclasses inherit all of this behaviour.
 */
using AlraTo.Client.Entities;
using AlraTo.Client.Packets;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography.X509Certificates;

namespace AlraTo.Client
{
    using AlraTo.Client.Networks;

    public abstract class ServerBase
    {
        private SocketManager _server;

        public event DeviceConnectedEventHandler DeviceConnected;
        public event DeviceDisconnectedEventHandler DeviceDisconnected;

        public void Start(int port)
        {
            if (_server == null)
            {
                _server = new SocketManager();

                _server.DeviceConnected += new SocketManager.DeviceConnectedEventHandler(_server_DeviceConnectedEvent);
                _server.DeviceDisconnected += new SocketManager.DeviceConnectionEventHandler(_server_DeviceDisconnected);
                _server.ReceviceCompleted += new SocketManager.ReceviceCompletedEventHandler(_server_ReceviceCompleted);
            }

            _server.Start("127.0.0.1", port, 100);
        }

        public void Stop()
        {
            if (_server != null) 
            {
                _server.Stop();
            }
        }

        public void SendMessage(string msg)
        {
            // Throws NullReferenceException when called before Start, because _server is created
            // only there.
            _server.SendMessage(msg);
        }

        public void AddDevice(string ip, string id = "", string pwd = "")
        {
        }

        public void DeleteDevice(string ip)
        {
        }

        private void _server_DeviceConnectedEvent(DeviceInfo device_info, DeviceClient device)
        {
            // Only the DeviceInfo is passed on; the DeviceClient that SocketManager supplies is
            // dropped here.
            if (DeviceConnected != null) DeviceConnected( device_info );
        }

        private void _server_DeviceDisconnected(DeviceInfo device_info)
        {
            // Raised after SocketManager has already removed the device from its table.
            if (DeviceDisconnected != null) DeviceDisconnected( device_info );
        }

        private void _server_ReceviceCompleted(byte[] data)
        {
            
        }
    }
}
