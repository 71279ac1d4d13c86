/*
 * Reads and writes camera configuration through the client of a device locking connection, tagging
 * each call with that connection's lock id. Both methods call CheckConnection first and pass any
 * exception to the connection's HandleException rather than rethrowing it here.
 */
using AlraTo.Client.Packets;
using System;

namespace AlraTo.Client.Operators
{
    internal class CameraConfigurationOperations : OperationsBase
    {

        public CameraConfigurationOperations(DeviceLockingConnection emaLockingConnection){
            _umxLockingConnection = emaLockingConnection;
        }

        /// <summary>
        /// Get Camera Setting.
        /// </summary>
        /// <returns>Camera Setting.</returns>
        public CameraConfigurationData GetCameraConfig()
        {
            // Stays null and is returned as null if the call throws and HandleException returns
            // normally.
            CameraConfigurationData cameraConfigurationData = null;

            try
            {
                CheckConnection();
                cameraConfigurationData = _umxLockingConnection.Client.GetCameraConfig(_umxLockingConnection.LockUID);
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }

            return cameraConfigurationData;
        }

        public void SetCameraConfig(CameraConfigurationData cameraConfiguration)
        {
            try
            {
                CheckConnection();
                CameraControlResponseData result = _umxLockingConnection.Client.SetCameraConfig(_umxLockingConnection.LockUID, cameraConfiguration);

                // A write fails unless the response is marked Success and its status equals the
                // exact text "Success set mode". The exception thrown here is caught below and
                // goes to HandleException.
                if (!result.Success || result.Status != "Success set mode")
                {
                    throw new DeviceInvalidOperationException("Can not set mode.");
                }
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }
        }
    }
}
