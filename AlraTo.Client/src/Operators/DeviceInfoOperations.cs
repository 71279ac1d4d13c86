/*
 * Reads the device version through the shared connection and stores it in the connection's
 * DeviceVersion. DeviceLockingConnection.GetVersion can then answer later requests from that value
 * without asking the device again. After a handled failure the result stays null.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Security;
using System.ServiceModel.Channels;
using AlraTo.Client.Entities;
using AlraTo.Client.Exceptions;
using AlraTo.Client.Packets;

namespace AlraTo.Client.Operators
{
    class DeviceInfoOperations: OperationsBase
    {

        public DeviceInfoOperations(DeviceLockingConnection emaLockingConnection)
        {
            _umxLockingConnection = emaLockingConnection;
        }

        public string GetVersion()
        {
            string result = null;
            try
            {
                CheckConnection();
                result = _umxLockingConnection.Client.GetVersion().Version;
                _umxLockingConnection.DeviceVersion = result;
            }
            catch (Exception e)
            {
                _umxLockingConnection.HandleException(e);
            }
            return result;
        }

    }
}
