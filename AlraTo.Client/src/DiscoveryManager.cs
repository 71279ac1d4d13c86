using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;

using AlraTo.Client.Entities;

namespace AlraTo.Client
{
    /// <summary>
    /// Provides the method to send and receive the discovery message.
    /// </summary>
    internal class DiscoveryManager
    {
        /// <summary>
        /// Handle the received discovery message.
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="msg"></param>
        public delegate void ReceiveMessageHandler(string ip, DiscoveryMessage msg);

        /// <summary>
        /// Ocurs when it receives the message.
        /// </summary>
        public event ReceiveMessageHandler OnReceiveMessage;
        
        /// <summary>
        /// Creates a new discovery manager.
        /// </summary>
        public DiscoveryManager()
        {
            // Make a binded socket to receive the response.
            if (udp != null)
            {
                throw new Exception("Alread started, stop first");
            }

            udp = new UdpClient();
            IPEndPoint ep = new IPEndPoint(IPAddress.Any, CALTANOR_RECV_PORT);
            udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            udp.ExclusiveAddressUse = false;
            udp.Client.Bind(ep);

            // Start listening.
            StartListening();

            _searchDevice = new List<string>();
        }

        /// <summary>
        /// Stops.
        /// </summary>
        public void Stop()
        {
            try
            {
                if (udp != null)
                {
                    udp.Close();
                    udp = null;
                }
            }
            catch { }
        }

        /// <summary>
        /// Sends the discovery message.
        /// </summary>
        /// <param name="band"></param>
        public void Send(string band = "")
        {
            _searchDevice.Clear();


            IPEndPoint ep = new IPEndPoint(
                    string.IsNullOrEmpty(band) ? IPAddress.Broadcast : IPAddress.Parse(band), 
                    CALTANOR_SEND_PORT);
            var buff = new byte[1024];
            buff[0] = 0x0A;

            udp.Send(buff, buff.Length, ep);
        }

        private UdpClient udp;
        IAsyncResult ar_;
        private List<string> _searchDevice;


        // UDP ports to send and receive the discovery message.
        private const int CALTANOR_RECV_PORT = 9901;
        private const int CALTANOR_SEND_PORT = 9900;

        /// <summary>
        /// Starts listening.
        /// </summary>
        void StartListening()
        {
            ar_ = udp.BeginReceive(Receive, new object());
        }

        /// <summary>
        /// Receives the message.
        /// </summary>
        /// <param name="ar"></param>
        private void Receive(IAsyncResult ar)
        {
            try
            {
                if (udp != null)
                {
                    IPEndPoint ip = new IPEndPoint(IPAddress.Any, CALTANOR_RECV_PORT);
                    byte[] bytes = udp.EndReceive(ar, ref ip);

                    DISCOVERY_MSG rmsg = new DISCOVERY_MSG();
                    rmsg = (DISCOVERY_MSG)CALTANORConverter.ByteToStructure(bytes, typeof(DISCOVERY_MSG));

                    if (OnReceiveMessage != null)
                    {
                        string strIP = ip.Address.ToString().Split(new char[] { ' ' })[0];
                        if (rmsg.cmd == 11)
                        {
                            if (!_searchDevice.Contains(rmsg.device_id))
                            {
                                _searchDevice.Add(rmsg.device_id);
                                OnReceiveMessage(strIP, ConvertToDiscoveryMessage(rmsg));
                            }
                        }
                        else
                        {
                            OnReceiveMessage(strIP, ConvertToDiscoveryMessage(rmsg));
                        }
                    }

                }
            }
            catch (SocketException se)
            {
                Trace.WriteLine(string.Format("SocketException : {0}", se.Message));
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("Exception : {0}", e.Message));
            }

            //Start listening again, after a bad message as after a good one.
            try
            {
                if (udp != null)
                    StartListening();
            }
            catch (ObjectDisposedException)
            {
                // Stop closed the socket meanwhile.
            }
        }

        /// <summary>
        /// When the message is received, handles it.
        /// </summary>
        /// <param name="msg">Message.</param>
        /// <returns>Converted discovery message</returns>
        private DiscoveryMessage ConvertToDiscoveryMessage(DISCOVERY_MSG msg)
        {
            return new DiscoveryMessage
            {
                AppVersion = msg.app_ver,
                BootVersion = msg.boot_ver,
                Command = msg.cmd,
                SerialNumber = msg.device_id,
                DHCP = msg.dhcp,
                FileName = msg.ota_ver,
                FirmwareVersion = msg.fw_ver,
                FPGA_fps = msg.fpga_fps,
                Gateway = msg.gw,
                HardwareVersion = msg.hw_ver,
                IP = msg.ip,
                KernelVersion = msg.kernel_ver,
                Mac = msg.mac,
                Model = msg.model,
                Name = msg.if_name,
                RecoveryVersion = msg.recovery_ver,
                RootVersion = msg.root_ver,
                Site = msg.site,
                Subnet = msg.subnet,
                Verify = msg.verify,
                FaceDetectAlgo = msg.facedetectalgo,
                IrisMatchAlgo = msg.irismatchalgo,
                Template = msg.tmplate,
            };
        }        
    }
}
