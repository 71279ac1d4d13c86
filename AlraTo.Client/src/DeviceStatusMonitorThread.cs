/*
 * Polls a device on a BackgroundWorker thread for its manual operation status and raises
 * DeviceStatus with each reading. One of two constructors picks the source and sets the client
 * type: a ControlOperations object with a serial number gives UMX_Native, and a ControlOperator
 * gives UMX_C_Wrapper. Each pass of the loop branches on that type. The loop sleeps the given
 * interval (default 1000 ms) between polls. A LockStateException ends it, while any other
 * exception is reported through MonitorError and polling resumes after 5 seconds.
 */
using System;
using System.Threading;
using System.ComponentModel;
using AlraTo.Client.Events;
using AlraTo.Client.Enums;
using AlraTo.Client.Operators;
using AlraTo.Client.CLib_Operators;

namespace AlraTo.Client
{
    class DeviceStatusMonitorThread : BackgroundWorker
    {
        internal delegate void DeviceStatusEventHandler(DeviceStatusEventArgs deviceStatusEventArgs);
        internal event DeviceStatusEventHandler DeviceStatus;

        internal delegate void MonitorExceptionEventHandler(string message);
        internal event MonitorExceptionEventHandler MonitorError;

        private ControlOperations _controlOperations;
        private ControlOperator _controlOperator;
        private string _serialNumber;
        private int _timeInterval;
        /// <summary>
        /// Set only by the constructors. It decides whether _controlOperations or _controlOperator
        /// is read; the one that constructor didn't assign stays null.
        /// </summary>
        private ClientType _clientType;

        internal DeviceStatusMonitorThread(ControlOperations configOperations, string serialNumber, int timeInterval = 1000)
        {
            _clientType = ClientType.UMX_Native;

            _controlOperations = configOperations;
            _serialNumber = serialNumber;
            _timeInterval = timeInterval;
            // The polling loop runs only once the worker is started, and it stops when
            // CancellationPending becomes true.
            DoWork += _backgroundWorker_DoWork;
        }

        internal DeviceStatusMonitorThread(ControlOperator configOperator, int timeInterval = 1000)
        {
            _clientType = ClientType.UMX_C_Wrapper;

            _controlOperator = configOperator;

            _timeInterval = timeInterval;
            DoWork += _backgroundWorker_DoWork;
        }

        private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            while (!worker.CancellationPending)
            {
                try
                {
                    // Idle is only a starting value, since both branches overwrite it; the int is
                    // then cast to DeviceOperationStatus without a range check.
                    int status = (int)DeviceOperationStatus.Idle;
                    if (_clientType == ClientType.UMX_Native)
                    {
                        status = _controlOperations.GetManualOperationStatus();
                    }
                    else
                    {
                        status = _controlOperator.GetManualOperationStatus();
                    }

                    // Only Status is filled in; the inherited IPAddress and SerialNumber are left
                    // null.
                    DeviceStatusEventArgs args = new DeviceStatusEventArgs 
                    { 
                        Status = (DeviceOperationStatus)status,
                    };

                    if (DeviceStatus != null)
                        DeviceStatus(args);

                    Thread.Sleep(_timeInterval);
                }
                catch (LockStateException)
                {
                    //monitor will shutdown if the device lock fails
                    e.Cancel = true;
                    return;
                }
                catch (Exception ex2)
                {
                    if (MonitorError != null)
                        MonitorError(ex2.Message);
                    // After an error the loop waits 5000 ms instead of the normal interval before
                    // it polls again.
                    Thread.Sleep(5000);
                }
            }
            // Reached only after cancellation was requested; Result false and Cancel true mark the
            // run as cancelled.
            e.Result = false;
            e.Cancel = true;
        }
    }
}
