/*
 * Sends periodic heartbeats to the device on a background worker until cancelled. The constructor
 * chosen fixes the client type. The loop then calls HeartBeat on the matching object: the native
 * operations or the C wrapper operator. Only one of the two fields is set per instance. A
 * LockStateException ends the loop, and any other failure is swallowed and retried after five
 * seconds.
 */
using AlraTo.Client.CLib_Operators;
using AlraTo.Client.Enums;
using AlraTo.Client.Operators;
using System.ComponentModel;
using System.Threading;

namespace AlraTo.Client
{
    class HeartBeatThread : BackgroundWorker
    {
        private HeartBeatOperations _heartBeatOperations;
        private HeartBeatOperator _connectOperator;
        private int _timeInterval;
        /// <summary>
        /// The initializer value is overwritten by whichever constructor runs.
        /// </summary>
        private ClientType _clientType = ClientType.UMX_Native;

        internal HeartBeatThread(HeartBeatOperations heartBeatOperations, int timeInterval = 5000)
        {
            _clientType = ClientType.UMX_Native;
            _heartBeatOperations = heartBeatOperations;
            _timeInterval = timeInterval;
            DoWork += _backgroundWorker_DoWork;
        }

        internal HeartBeatThread(HeartBeatOperator heartBeatOperator, int timeInterval = 5000)
        {
            _clientType = ClientType.UMX_C_Wrapper;
            _connectOperator = heartBeatOperator;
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
                    // The branch relies on the matching field having been set by the constructor
                    // that chose _clientType.
                    if (_clientType == ClientType.UMX_Native)
                    {
                        _heartBeatOperations.HeartBeat();
                    }
                    else
                    {
                        _connectOperator.HeartBeat();
                    }
                    
                    Thread.Sleep(_timeInterval);
                }
                catch (LockStateException)
                {
                    // Stops heartbeats for good and leaves Result unset.
                    e.Cancel = true;
                    return;
                }
                catch
                {
                    // Errors are dropped without being reported, and the next attempt comes after
                    // a fixed 5 s rather than _timeInterval.
                    Thread.Sleep(5000);
                }
            }

            e.Result = false;
            e.Cancel = true;
        }
    }
}
