/*
 * Wraps a NetworkService listener and keeps a table of connected devices keyed by remote address.
 * Start builds the table and the service. Each new session becomes a DeviceClient whose connect,
 * disconnect and receive events are routed back through this class. Connects raise DeviceConnected
 * with the matching client, disconnects remove the entry before raising DeviceDisconnected, and
 * received bytes are passed on raw and then printed without their header. SendMessage walks the
 * same table, so Start must run before any other call.
 */
using AlraTo.Client.Entities;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Net;

namespace AlraTo.Client.Networks
{
    internal class SocketManager
    {
        private const int _defaultMax = 10000;
        private const int _defaultBuff = 1024;

        /// <summary>
        /// Stored by the constructor and passed to NetworkService.Initialize when Start runs.
        /// </summary>
        private int _maxClient = 0;
        private int _buffSize = 0;
        internal delegate void DeviceConnectedEventHandler(DeviceInfo device_info, DeviceClient device);
        internal event DeviceConnectedEventHandler DeviceConnected;

        internal delegate void DeviceConnectionEventHandler(DeviceInfo client_info);
        internal event DeviceConnectionEventHandler DeviceDisconnected;

        internal delegate void ReceviceCompletedEventHandler(byte[] data);
        internal event ReceviceCompletedEventHandler ReceviceCompleted;

        /// <summary>
        /// Shared by the session callback, the disconnect handler and SendMessage; writes and the
        /// broadcast loop lock on this instance.
        /// </summary>
        private Dictionary<string, DeviceClient> userlist = null;

        private NetworkService _service;

        public SocketManager( int max_client = _defaultMax, int buff_size = _defaultBuff )
        {
            _maxClient = max_client;
            _buffSize = buff_size;
        }

        public void Start( string ip, int port, int backlog )
        {
            userlist = new Dictionary<string, DeviceClient>( );

            _service = new NetworkService( false );
            _service.session_created_callback += new NetworkService.SessionHandler( on_session_created );
            _service.Initialize( _maxClient, _buffSize );

            _service.Listen( "0.0.0.0", port, 100 );
        }

        public void Stop( )
        {
            _service.Stop( );
        }

        public void SendMessage( string msg )
        {
            DataPacket packet = null;

            lock( userlist )
            {
                foreach( var user in userlist )
                {
                    // A new packet is built for each device, with 2 as the first argument and the
                    // UTF-8 byte count of msg, not its character count, as the length.
                    packet = DataPacket.Create( 2, Encoding.UTF8.GetBytes( msg ).Length );
                    packet.SetData( msg );

                    user.Value.Send( packet );
                }
            }
        }

        private void on_session_created( UserToken token )
        {
            DeviceClient user = new DeviceClient( token );
            user.Connected += new DeviceClient.DeviceConnectedEventHandler( user_Connected );
            user.Disconnected += new DeviceClient.DeviceDisconnectedEventHandler( user_Disconnected );
            user.ReceviceCompleted += new DeviceClient.DeviceReceivedEventHandler( user_ReceviceCompleted );
            
            // Add throws if an entry with the same remote address is still present.
            lock( userlist ) userlist.Add( token.RemoteAddress, user );
        }

        private void user_Connected( DeviceInfo info )
        {
            // The indexer throws KeyNotFoundException unless info.IPAddress equals the
            // RemoteAddress key added when the session was created.
            if( DeviceConnected != null ) DeviceConnected( info, userlist[info.IPAddress] );
        }

        private void user_Disconnected( DeviceInfo info )
        {
            lock( userlist ) userlist.Remove( info.IPAddress );
            if( DeviceDisconnected != null ) DeviceDisconnected( info );
        }

        private void user_ReceviceCompleted( byte[] data )
        {
            if( ReceviceCompleted != null ) ReceviceCompleted( data );

            if( data == null || data.Length < SocketDefines.HEADER_SIZE ) return;

            var request_data = new byte[ data.Length ];
            Array.Copy( data, SocketDefines.HEADER_SIZE, request_data, 0, ( data.Length - SocketDefines.HEADER_SIZE ) );
            string dataString = Encoding.UTF8.GetString( request_data );
            Console.WriteLine( dataString );
        }
        
    }
}
