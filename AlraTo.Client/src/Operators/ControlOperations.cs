/*
 * Wraps single device control requests: card reading start/stop, APB status clearing, card fetch,
 * manual control and operation mode setup. Each method runs CheckConnection and then one call
 * through the locking connection's Client, passing its LockUID. Any exception goes to
 * HandleException. When HandleException returns instead of throwing, methods that return values
 * give a fallback: "" for GetCard, null for RequestManualRequest and -1 for
 * GetManualOperationStatus.
 */
using System;

using AlraTo.Client.Packets;

namespace AlraTo.Client.Operators
{
    class ControlOperations : OperationsBase
    {
        public ControlOperations(DeviceLockingConnection emaLockingConnection)
        {
            // Every request below uses this connection's Client together with its LockUID.
            this._umxLockingConnection = emaLockingConnection;
        }

        public void StartReadCard()
        {
            try
            {
                // The connection is checked before each request. A failed check lands in the same
                // catch as a failed call.
                CheckConnection();
                this._umxLockingConnection.Client.StartReadCard(this._umxLockingConnection.LockUID);
            }
            catch (Exception e)
            {
                // If HandleException returns without throwing, the caller sees a normal return and
                // cannot tell the request failed.
                this._umxLockingConnection.HandleException(e);
            }
        }

        public void StopReadCard()
        {
            try
            {
                CheckConnection();
                this._umxLockingConnection.Client.StopReadCard(this._umxLockingConnection.LockUID);
            }
            catch (Exception e)
            {
                this._umxLockingConnection.HandleException(e);
            }
        }

        public void ClearAPBStatusAll()
        {
            try
            {
                CheckConnection();
                this._umxLockingConnection.Client.ClearAPBStatusAll(this._umxLockingConnection.LockUID);
            }
            catch (Exception e)
            {
                this._umxLockingConnection.HandleException(e);
            }
        }

        public void ClearAPBStatus(string uuid)
        {
            try
            {
                CheckConnection();
                this._umxLockingConnection.Client.ClearAPBStatus(this._umxLockingConnection.LockUID, uuid);
            }
            catch (Exception e)
            {
                this._umxLockingConnection.HandleException(e);
            }
        }

        public string GetCard()
        {
            try
            {
                CheckConnection();
                // Only the card field of the response is returned. The "" below is what callers
                // get when a failure is handled without rethrowing.
                return this._umxLockingConnection.Client.GetCardData(this._umxLockingConnection.LockUID).card;
            }
            catch (Exception e)
            {
                this._umxLockingConnection.HandleException(e);
            }
            return "";
        }

        public CameraControlResponseData RequestManualRequest(ControlData data)
        {
            try
            {
                CheckConnection();
                // Returns the device's control response as is. It is null only when a failure is
                // handled without rethrowing.
                return this._umxLockingConnection.Client.RequestSetControl(this._umxLockingConnection.LockUID, data);
            }
            catch (Exception e)
            {
                this._umxLockingConnection.HandleException(e);
            }
            return null;
        }

        public void RequestManualOperation(int operation)
        {
            try
            {
                CheckConnection();
                this._umxLockingConnection.Client.SetManualOperation(this._umxLockingConnection.LockUID, operation);
            }
            catch (Exception e)
            {
                this._umxLockingConnection.HandleException(e);
            }
        }

        public int GetManualOperationStatus()
        {
            try
            {
                CheckConnection();
                ManualOperationData data = this._umxLockingConnection.Client.GetManualOperationStatus(this._umxLockingConnection.LockUID);
                // Only the Operation value is passed on. The -1 below marks a handled failure.
                return data.Operation;

            }
            catch (Exception e)
            {
                this._umxLockingConnection.HandleException(e);
            }
            return -1;
        }

        public void SetOperationMode(int mode, string host, int port, string url, int netErrorMode, int netTimeout)
        {
            try
            {
                CheckConnection();
                // Copies the six arguments into one DeviceOperationMode packet, which is sent in a
                // single request.
                DeviceOperationMode deviceOperationMode = new DeviceOperationMode();
                deviceOperationMode.Mode = mode;
                deviceOperationMode.Host = host;
                deviceOperationMode.Port = port;
                deviceOperationMode.RequestUri = url;
                deviceOperationMode.NetErrorMode = netErrorMode;
                deviceOperationMode.NetTimeout = netTimeout;
                // The door sensor flag is always "N", whatever arguments are given.
                deviceOperationMode.UseDoorSensor = "N";
                this._umxLockingConnection.Client.SetDeviceOperationMode(this._umxLockingConnection.LockUID, deviceOperationMode);

            }
            catch (Exception e)
            {
                this._umxLockingConnection.HandleException(e);
            }
        }
    }
}
