/*
 * A background worker that uploads a file in chunks through ConfigOperations and reports integer
 * percent progress. The caller sets FilePath and Forceupgrade, subscribes to ProgressStatusEvent
 * and then starts the worker, because DoWork reads those fields on the worker thread. For USB
 * links it first announces an expected length. It sends every full chunk through one call and the
 * last chunk through another call, whose returned text decides between Success and Fail in
 * UploadCompletedEventArgs. Each send is retried after 500 ms pauses and rethrown after the fourth
 * failure.
 */
using AlraTo.Client.Enums;
using AlraTo.Client.Operators;
using AlraTo.Client.Packets;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;

namespace AlraTo.Client
{
    /// <summary>
    /// It derives from BackgroundWorker, so exceptions thrown in DoWork surface as
    /// RunWorkerCompletedEventArgs.Error instead of reaching the caller directly.
    /// </summary>
    internal class FirmwareUploadThread : BackgroundWorker
    {
        internal delegate void ProgressStatusEventHandler(int progressStatusEventArgs);

        #region declaration

        const int REST_BUF_SIZE = 2097152; //2M
        const int REST_BUF_HALF_SIZE = 1048576;
        /// <summary>
        /// Both upload sizes are 786432 bytes, so the chunk size is the same whichever link is in
        /// use.
        /// </summary>
        const int REST_UPLOAD_BUFFER_SIZE = 786432; //768k
        const int USB_BUFF_SIZE = 2097152; //2M
        const int USB_BUFF_HALF_SIZE = 1048576;
        const int USB_UPLOAD_BUFFER_SIZE = 786432; //768k

        /// <summary>
        /// DoWork invokes this directly rather than through ReportProgress, so handlers run on the
        /// worker thread and at least one must be attached before the worker starts.
        /// </summary>
        private ProgressStatusEventHandler _progressBarEventHandler;
        /// <summary>
        /// Stays empty unless an upload reaches its final send; it then holds Success or Fail.
        /// </summary>
        private string _uploadCompletedEventArgs = "";
        private string _filePath = "";
        private ConfigOperations _configOperations;
        private bool _forceupgrade;
        #endregion

        #region Events handler

        internal event ProgressStatusEventHandler ProgressStatusEvent
        {
            // Lock-free add: it combines the new handler with a snapshot and swaps the result in
            // only if the field still holds that snapshot, retrying when another thread changed it
            // meanwhile, so concurrent subscriptions are not lost.
            add
            {
                ProgressStatusEventHandler handler = _progressBarEventHandler;
                ProgressStatusEventHandler comparand;
                do
                {
                    comparand = handler;
                    ProgressStatusEventHandler newHandler = (ProgressStatusEventHandler)Delegate.Combine(comparand, value);
                    handler = Interlocked.CompareExchange<ProgressStatusEventHandler>(
                        ref _progressBarEventHandler, newHandler, comparand);
                }
                while (handler != comparand);
            }
            // Same compare-and-swap retry as add, but with Delegate.Remove; removing a handler
            // that was never added leaves the list unchanged.
            remove
            {
                ProgressStatusEventHandler handler = _progressBarEventHandler;
                ProgressStatusEventHandler comparand;
                do
                {
                    comparand = handler;
                    ProgressStatusEventHandler newHandler = (ProgressStatusEventHandler)Delegate.Remove(comparand, value);
                    handler = Interlocked.CompareExchange<ProgressStatusEventHandler>(
                        ref _progressBarEventHandler, newHandler, comparand);
                }
                while (handler != comparand);
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Only DoWork is wired here; WorkerSupportsCancellation keeps its default of false, so
        /// CancelAsync throws unless the caller enables it first.
        /// </summary>
        internal FirmwareUploadThread(ConfigOperations configOperations)
        {
            this._configOperations = configOperations;
            DoWork += new DoWorkEventHandler(_backgroundWorker_DoWork);
        }
        #endregion

        #region DoWork

        /// <summary>
        /// Returns its outcome through e. When the final send completes, Result is true and
        /// UploadCompletedEventArgs is set. When the file is missing or cancellation is requested,
        /// Cancel is true and Result false. Reading Result on a cancelled completion throws, so
        /// check Cancelled first.
        /// </summary>
        private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker backgroundWorker = sender as BackgroundWorker;

            // A missing file gives length 0, so the later File.Exists check ends with Cancel.
            FileInfo fi = new FileInfo(_filePath);
            long fl = fi.Exists ? fi.Length : 0;
            string FileName = fi.Name;

            if (File.Exists(_filePath))
            {
                using (
                FileStream _fileStream =
                    File.OpenRead(_filePath))
                {
                    long length;
                    // Only USB announces a total length up front. The formula equals 4 × ceil(fl /
                    // 3): for fl = 9 it gives 9 + 3 = 12; for fl = 10 it gives 10 + 3 + (4 − 1) =
                    // 16.
                    if (_configOperations.GetLockManager().GetCommType() == CommType.USB)
                    {
                        if (fl % 3 == 0)
                        {
                            length = fl + (fl) / 3;
                        }
                        else
                        {
                            length = fl + (fl) / 3 + (4 - fl % 3);
                        }
                        // Called before any chunk is read, with the same force flag that the chunk
                        // sends use.
                        _configOperations.StartUSBUpdateFW(_forceupgrade, length);
                    }
                    // Running count of bytes sent, advanced after each send; both the
                    // remaining-size test and the progress figure use it.
                    int post_value = 0;
                    // Stays true for full chunks; set false once the remaining bytes are no more
                    // than a chunk, which marks the final send.
                    bool FirstSend = true;
                    int ReadSize = (_configOperations.GetLockManager().GetCommType() == CommType.USB) ? USB_UPLOAD_BUFFER_SIZE : REST_UPLOAD_BUFFER_SIZE;
                    int realReadSize = REST_UPLOAD_BUFFER_SIZE;
                    string ReStr = "";
                    // Cancellation is tested only between chunks, so a send or its retries finish
                    // first; leaving through this condition reaches the Cancel assignment at the
                    // end.
                    while (!backgroundWorker.CancellationPending)
                    {
                        // The last chunk, whether full or partial, takes the final-send branch,
                        // so a file whose size is an exact multiple of the chunk size also ends
                        // with a final send.
                        if (fl - post_value > ReadSize)
                            realReadSize = ReadSize;
                        else
                        {
                            FirstSend = false;
                            realReadSize = (int)(fl - post_value);
                        }
                        // A fresh buffer for each chunk; its length equals realReadSize, which is
                        // also the length passed to the send calls.
                        byte[] FileDataBuffer = new byte[realReadSize];
                        int data_length = _fileStream.Read(FileDataBuffer, 0, realReadSize);
                        if (data_length > 0)
                        {
                            if (FirstSend)
                            {
                                // Retry loop: after each failure it sleeps 500 ms and counts. The
                                // fourth failure rethrows, so a chunk gets at most four attempts
                                // and about 2 s of waiting before DoWork fails.
                                int Socket_Read_Error_Count = 0;
                                while (true)
                                {
                                    try
                                    {
                                        if (!_forceupgrade)
                                        {
                                            _configOperations.SendDataForUpdateFW(FileDataBuffer, realReadSize, FileName);
                                        }
                                        else
                                        {
                                            _configOperations.SendDataForForceUpdateFW(FileDataBuffer, realReadSize, FileName);
                                        }
                                        Socket_Read_Error_Count = 0;
                                        break;
                                    }
                                    catch (Exception socket_data_read_error)
                                    {
                                        System.Threading.Thread.Sleep(500);
                                        Socket_Read_Error_Count++;
                                        if (Socket_Read_Error_Count > 3)
                                        {
                                            throw socket_data_read_error;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Same four-attempt retry for the last chunk; each retry resends
                                // the same final buffer, and the returned file text is kept in
                                // ReStr for the outcome check.
                                int Error_Count = 0;
                                while (true)
                                {
                                    try
                                    {
                                        if (!_forceupgrade)
                                        {
                                            // Unlike the chunk calls, the final call also receives
                                            // fl, the whole file length.
                                            FileData fd = _configOperations.SendLastDataForUpdateFW(FileDataBuffer, realReadSize, fl, FileName);
                                            ReStr = fd.@file;
                                        }
                                        else
                                        {
                                            FileData fd = _configOperations.SendLastDataForForceUpdateFW(FileDataBuffer, realReadSize, fl, FileName);
                                            ReStr = fd.@file;
                                        }
                                        Error_Count = 0;
                                        break;
                                    }
                                    catch (Exception NotLogin)
                                    {
                                        System.Threading.Thread.Sleep(500);
                                        Error_Count++;
                                        if (Error_Count > 3)
                                        {
                                            throw NotLogin;
                                        }
                                    }
                                }
                            }

                            post_value += realReadSize;
                            // Integer percentage of bytes sent. Example: 786432 of 2,000,000 bytes
                            // gives 786432 / 20000 = 39. Files under 100 bytes count as 100 at once.
                            int curr_Progress = fl < 100 ? 100 : (int)(post_value / (fl / 100));
                            // The clamp is needed because fl / 100 truncates: for fl = 150 the
                            // divisor is 1, so after the single 150-byte chunk the raw value is
                            // 150, cut here to 100.
                            if(curr_Progress > 100)
                            {
                                curr_Progress = 100;
                            }
                            // Reported after every chunk, the final one included, before the
                            // outcome is known.
                            _progressBarEventHandler(curr_Progress);

                            if (FirstSend == false)
                            {
                                // Exact, case-sensitive comparison; any other reply, including
                                // null or empty, counts as Fail.
                                if (ReStr == "Upload success")
                                {
                                    // 100 is sent again even if the report above already reached
                                    // 100.
                                    _progressBarEventHandler(100);
                                    _uploadCompletedEventArgs = "Success";
                                    e.Result = true;
                                    return;
                                }
                                else
                                {
                                    _uploadCompletedEventArgs = "Fail";
                                    // Result is true on Fail as well, so only
                                    // UploadCompletedEventArgs tells the two outcomes apart.
                                    e.Result = true;
                                    return;
                                }
                            }
                            // A 10 ms pause between chunks; the final chunk returns above and
                            // never gets here.
                            System.Threading.Thread.Sleep(10);
                            continue;
                        }
                    }
                }
            }
            // Reached only when the file is missing or cancellation ends the loop; exceptions from
            // the sends leave DoWork before this point.
            e.Result = false;
            e.Cancel = true;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Read after completion: empty, Success or Fail.
        /// </summary>
        internal string UploadCompletedEventArgs
        {
            get
            {
                return _uploadCompletedEventArgs;
            }
        }

        /// <summary>
        /// Read at every send and at the USB start, not only once, so changing it while the worker
        /// runs switches between the normal and forced calls partway through.
        /// </summary>
        public bool Forceupgrade
        {
            get { return _forceupgrade; }
            set { _forceupgrade = value; }
        }

        /// <summary>
        /// Read once when DoWork starts, so it must be set before the worker is started.
        /// </summary>
        public string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; }
        }

        #endregion
    }
}
