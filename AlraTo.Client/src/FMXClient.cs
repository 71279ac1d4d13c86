/*
 * Provides the FMX device client on top of ClientBase, with fixed capture defaults and
 * FMX-specific connect, capture, firmware and card-reading entry points. Connect and StealConnect
 * forward to wider base overloads. StartReadCard checks that the camera is in Slave mode and tells
 * the device to start reading. It then runs a reusable background CardThread whose card, timeout
 * and error notifications are relayed through the base On… callbacks.
 */
using System.Net.Sockets;

using AlraTo.Client.Operators;
using AlraTo.Client.Packets;
using AlraTo.Client.Entities;
using AlraTo.Client.Enums;

namespace AlraTo.Client
{
    public sealed class FMXClient : ClientBase, IFMXClient, IClient
    {
        /// <summary>
        /// Sets the defaults every FMX client starts with: raw and image data on, vertical flip
        /// off, both YUVSub2 modes on, and the FMX client type that the base class uses.
        /// </summary>
        public FMXClient() 
        {
            this.RawData = true;
            this.ImageData = true;
            this.VerticalFlip = false;
            this.YUVSub2Mode = true;
            this.FaceYUVSub2Mode = true;

            _clientType = ClientType.FMX;
        }

        public bool Connect(string ipAddress, string serialNumber, bool checkSNEnabled, bool matchMonitor = true, bool doorMonitor = true, bool heartBeat = false, int timeout = -1, string id = "", string pwd = "")
        {
            // Forwards to the base overload and inserts two extra false arguments between timeout
            // and the credentials.
            return Connect(ipAddress, serialNumber, checkSNEnabled, matchMonitor, doorMonitor, heartBeat, timeout, false, false, id, pwd);
        }

        public bool StealConnect(string ipAddress, string serialNumber, bool checkSNEnabled, bool matchMonitor = true, bool doorMonitor = true, bool heartBeat = false, int timeout = -1, string id = "", string pwd = "")
        {
            return StealConnect(ipAddress, serialNumber, checkSNEnabled, matchMonitor, doorMonitor, heartBeat, timeout, false, false, id, pwd);
        }

        public override void StartReadCard(double timeout)
        {
            // The config check, the start command and the worker launch all run under thisLock, so
            // other locked calls cannot interleave between them.
            lock (thisLock)
            {
                var camOp = new CameraConfigurationOperations(_lockingConnection);
                CameraConfigurationData configData = camOp.GetCameraConfig();
                // The mode is compared with the enum's name as a string. Any other mode throws
                // before any read command is sent, and the exception carries the current mode.
                if (configData.CameraMode != CameraMode.Slave.ToString())
                    throw new InvalidCaptureModeException(configData.CameraMode);

                ControlOperations InterOperator = new ControlOperations(_lockingConnection);
                // The device is told to start reading before the worker starts, so the worker
                // begins after the read has been requested.
                InterOperator.StartReadCard();

                // The worker is created once and then reused. Handlers are attached only at
                // creation, so repeated calls do not subscribe them twice.
                if (_cardThread == null)
                {
                    // The worker gets its own ControlOperations over the same locking connection.
                    _cardThread = new CardThread(new ControlOperations(_lockingConnection), ClientType.FMX);
                    _cardThread.WorkerSupportsCancellation = true;
                    _cardThread.CardReadingEvent += _cardThread_CardReadingEvent;
                    _cardThread.TimeOutEvent += _cardThread_TimeOutEvent;
                    _cardThread.RunWorkerCompleted += _cardThread_RunWorkerCompleted;
                }
                // The timeout is passed to the worker as its argument.
                _cardThread.RunWorkerAsync(timeout);
            }
        }

        void _cardThread_CardReadingEvent(string card)
        {
            OnCardReadCompleted(card);
        }

        void _cardThread_TimeOutEvent()
        {
            OnCardReadTimeout();
        }

        void _cardThread_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Only failures are reported here. Card results and timeouts arrive through
            // CardReadingEvent and TimeOutEvent instead.
            if (e.Error != null)
                OnCardReadError(e.Error);
        }

        public void StartCapture(int timeout = -1)
        {
            // Calls the base capture with all six flags set to false and only the timeout passed
            // through.
            base.StartCapture(false, false, false, false, false, false, timeout);
        }

        public void UploadFW(string filePath, bool forceUpdate, long fileSize)
        {
            // Exposes the base upload with an explicit file size. The UMX client passes -1 here
            // instead.
            base.UploadFW(filePath, forceUpdate, fileSize);
        }

    }
}
