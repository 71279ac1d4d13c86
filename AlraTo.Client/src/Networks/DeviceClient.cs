/*
 * Handles one connected device: it attaches itself to a UserToken as that token's peer and reacts
 * to packets passed to its IPeer on_message callback. A CONNECT_REQ packet's JSON body fills the
 * device properties, then Connected is raised and a CONNECT_ACK carrying "Ok" is sent back. A
 * MSG_REQ packet is handed to ReceviceCompleted subscribers and answered with MSG_ACK. When
 * on_removed is called, Disconnected is raised with whatever device details were stored. The three
 * events keep their handlers in private delegate fields that are updated without locks.
 */
namespace AlraTo.Client.Networks
{
    using Client.Entities;
    using global::AlraTo.Client.Entities;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;

    internal class DeviceClient : IPeer
    {
        #region - External Event -
        /// <summary>
        /// These backing fields are null while no handler is attached, so every raise site checks
        /// for null first.
        /// </summary>
        private DeviceConnectedEventHandler _connected;
        private DeviceDisconnectedEventHandler _disconnected;
        private DeviceReceivedEventHandler _receivedcompleted;

        internal event DeviceConnectedEventHandler Connected
        {
            add
            {
                DeviceConnectedEventHandler original;
                DeviceConnectedEventHandler werewords;
                // Takes a snapshot, builds the combined delegate, and stores it only if the field
                // still holds the snapshot. If another thread changed the field in between, the
                // loop retries, so concurrent subscriptions are never lost.
                do
                {
                    original = _connected;
                    werewords = (DeviceConnectedEventHandler)Delegate.Combine(original, value);
                } while (Interlocked.CompareExchange(ref _connected, werewords, original) != original);
            }
            remove
            {
                DeviceConnectedEventHandler original;
                DeviceConnectedEventHandler werewords;
                do
                {
                    original = _connected;
                    // Delegate.Remove returns null once the last handler is gone, which skips the
                    // raise. Removing a handler that was never added leaves the field as it was.
                    werewords = (DeviceConnectedEventHandler)Delegate.Remove(original, value);
                } while (Interlocked.CompareExchange(ref _connected, werewords, original) != original);
            }
        }
        /// <summary>
        /// Uses the same compare-exchange retry pattern as Connected.
        /// </summary>
        internal event DeviceDisconnectedEventHandler Disconnected
        {
            add
            {
                DeviceDisconnectedEventHandler original;
                DeviceDisconnectedEventHandler werewords;
                do
                {
                    original = _disconnected;
                    werewords = (DeviceDisconnectedEventHandler)Delegate.Combine(original, value);
                } while (Interlocked.CompareExchange(ref _disconnected, werewords, original) != original);
            }
            remove
            {
                DeviceDisconnectedEventHandler original;
                DeviceDisconnectedEventHandler werewords;
                do
                {
                    original = _disconnected;
                    werewords = (DeviceDisconnectedEventHandler)Delegate.Remove(original, value);
                } while (Interlocked.CompareExchange(ref _disconnected, werewords, original) != original);
            }
        }
        /// <summary>
        /// Uses the same compare-exchange retry pattern as Connected.
        /// </summary>
        internal event DeviceReceivedEventHandler ReceviceCompleted
        {
            add
            {
                DeviceReceivedEventHandler original;
                DeviceReceivedEventHandler werewords;
                do
                {
                    original = _receivedcompleted;
                    werewords = (DeviceReceivedEventHandler)Delegate.Combine(original, value);
                } while (Interlocked.CompareExchange(ref _receivedcompleted, werewords, original) != original);
            }
            remove
            {
                DeviceReceivedEventHandler original;
                DeviceReceivedEventHandler werewords;
                do
                {
                    original = _receivedcompleted;
                    werewords = (DeviceReceivedEventHandler)Delegate.Remove(original, value);
                } while (Interlocked.CompareExchange(ref _receivedcompleted, werewords, original) != original);
            }
        }

        internal delegate void DeviceConnectedEventHandler(DeviceInfo info);
        internal delegate void DeviceDisconnectedEventHandler(DeviceInfo info);
        /// <summary>
        /// Receives the packet's whole buffer, so the 12-byte header comes before the body.
        /// </summary>
        internal delegate void DeviceReceivedEventHandler(byte[] data);
        #endregion

        public string DeviceModel { get; set; }
        public string DeviceName { get; set; }
        public string SerialNumber { get; set; }
        /// <summary>
        /// It is set from the connection request but is not copied into the DeviceInfo passed to
        /// the events.
        /// </summary>
        public string LockUID { get; set; }

        private UserToken token;

        // initializes the instance of the DeviceClient class.
        public DeviceClient(UserToken token)
        {
            this.token = token;
            // The token field is assigned before set_peer runs, because Send, Disconnect and the
            // IPeer callbacks all go through it.
            this.token.set_peer(this);
        }

        void IPeer.on_removed()
        {
            Console.WriteLine("The client disconnected.");

            // If no CONNECT_REQ with a body ever arrived, Model, Name and SerialNumber are still
            // null here.
            if (_disconnected != null)
                _disconnected(new DeviceInfo
                {
                    Model = this.DeviceModel,
                    Name = this.DeviceName,
                    IPAddress = token.RemoteAddress,
                    SerialNumber = this.SerialNumber
                });
        }

        public void Send(DataPacket msg)
        {
            // GetLength is the full array length. A packet from Create(id) plus SetData("Ok")
            // sends 12 + 2 = 14 bytes, while one from Create(id, 1024) sends all 1036 bytes.
            this.token.Send(new ArraySegment<byte>(msg.GetBuffer(), 0, msg.GetLength()));
        }

        public void Send(ArraySegment<byte> data)
        {
            this.token.Send(data);
        }

        public void Disconnect()
        {
            token.ban();
        }

        void IPeer.on_message(DataPacket msg)
        {
            // The first header byte picks the case. Any other protocol value falls through the
            // switch with no event and no reply.
            ProtocolID id = (ProtocolID)msg.GetProtocol();
            switch (id)
            {
                case ProtocolID.CONNECT_REQ:
                    {
                        // A zero or negative length skips parsing and keeps earlier values, but
                        // Connected is still raised and acknowledged. A length beyond the buffer
                        // makes GetData throw, and malformed JSON makes Newtonsoft throw, before
                        // any reply is sent.
                        if (msg.GetDataLen() > 0)
                        {
                            ConnectionData data = JsonConvert.DeserializeObject<ConnectionData>(Encoding.UTF8.GetString(msg.GetData()));
                            this.DeviceModel = data.model;
                            this.DeviceName = data.name;
                            this.LockUID = data.lock_uid;
                            this.SerialNumber = data.serial_number;
                        }

                        if (_connected != null)
                            _connected(new DeviceInfo
                            {
                                Model = this.DeviceModel,
                                Name = this.DeviceName,
                                IPAddress = token.RemoteAddress,
                                SerialNumber = this.SerialNumber
                            });

                        // Create(byte) wins overload resolution over the optional-parameter
                        // overload, giving a 12-byte header-only packet. SetData("Ok") then grows
                        // it to 14 bytes.
                        DataPacket reply = DataPacket.Create((byte)ProtocolID.CONNECT_ACK);
                        reply.SetData("Ok");
                        Send(reply);
                    }
                    break;
                case ProtocolID.MSG_REQ:
                    {
                        if (_receivedcompleted != null)
                            _receivedcompleted(msg.GetBuffer());

                        DataPacket reply = DataPacket.Create((byte)ProtocolID.MSG_ACK);
                        reply.SetData("Ok");
                        Send(reply);
                    }
                    break;
            }
        }
    }
}
