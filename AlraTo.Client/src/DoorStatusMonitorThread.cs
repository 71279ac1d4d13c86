/*
 * Polls the device's door status on a background worker and raises CurDoorStatus with each
 * non-null reading, pausing _timeInterval milliseconds between polls. The loop runs until
 * cancellation is requested. A LockStateException ends it at once. Any other exception is reported
 * through MonitorError and retried after a fixed five seconds. Both events fire on the worker's
 * thread, not on the thread that started the worker.
 */
using System;
using System.ComponentModel;
using System.Threading;
using AlraTo.Client.Entities;
using AlraTo.Client.Events;
using AlraTo.Client.Operators;

namespace AlraTo.Client
{
    class DoorStatusMonitorThread : BackgroundWorker
    {
        #region EventDelegate

        internal delegate void CurDoorStatusEventHandler(DoorStatusEventArgs curDoorStatusEventArgs);
        internal delegate void MonitorExceptionEventHandler(string message);
        internal event CurDoorStatusEventHandler CurDoorStatus;
        internal event MonitorExceptionEventHandler MonitorError;

        #endregion

        private ConfigOperations _configOperations;
        private string _serialNumber;
        /// <summary>
        /// Poll interval in milliseconds, passed straight to Thread.Sleep after each successful
        /// read.
        /// </summary>
        private int _timeInterval;

        internal DoorStatusMonitorThread(ConfigOperations configOperations, string serialNumber, int timeInterval)
        {
            _configOperations = configOperations;
            _serialNumber = serialNumber;
            _timeInterval = timeInterval;
            // The handler is wired here, so RunWorkerAsync can be called on the instance with no
            // further setup.
            DoWork += _backgroundWorker_DoWork;
        }

        private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            while (!worker.CancellationPending)
            {
                try
                {
                    DoorStatus curDoorStatus = _configOperations.GetDoorStatus();

                    // A null reading raises no event, but the loop still sleeps the normal
                    // interval before polling again.
                    if (curDoorStatus != null)
                    {
                        DoorStatusEventArgs curDoorStatusEventArgs = new DoorStatusEventArgs();
                        curDoorStatusEventArgs.DoorStatus = curDoorStatus;
                        if (CurDoorStatus != null)
                        {
                            CurDoorStatus(curDoorStatusEventArgs);
                        }
                    }
                    Thread.Sleep(_timeInterval);
                }
                catch (LockStateException)
                {
                    // A lock-state failure stops polling for good and leaves Result unset, without
                    // raising MonitorError.
                    e.Cancel = true;
                    return;
                }
                catch (Exception exception)
                {
                    if (MonitorError != null)
                    {
                        MonitorError(exception.Message);
                    }
                    // This back-off is fixed and does not use _timeInterval, so a failing device
                    // is retried every 5 s whatever the poll interval is.
                    Thread.Sleep(5000);
                }
            }

            e.Result = false;
            // The loop only gets here once cancellation was requested, so the run is reported as
            // cancelled.
            e.Cancel = true;
        }
    }
}
