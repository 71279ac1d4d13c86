/*
 * Uploads a database file through DatabaseOperations as base64 chunks on a BackgroundWorker
 * thread. The constructor hooks the work handler and stores the upload kind and the operations
 * object. Callers set Filename, and optionally DbType, before starting the worker. The handler
 * reads fixed-size chunks and sends each full chunk through a non-final call. The remaining tail
 * goes through a final call that also carries the total size, and the reply to that call decides
 * whether UploadCompletedEventArgs becomes "Success" or "Fail".
 */
using AlraTo.Client.Operators;
using AlraTo.Client.Packets;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace AlraTo.Client
{
    /// <summary>
    /// Defines the <see cref="EyeLockDbUploadThread" />
    /// </summary>
    internal class EyeLockDbUploadThread : BackgroundWorker
    {
        /// <summary>
        /// Defines the REST_BUF_SIZE
        /// </summary>
        private const int REST_BUF_SIZE = 2097152;

        /// <summary>
        /// Defines the REST_BUF_HALF_SIZE
        /// </summary>
        private const int REST_BUF_HALF_SIZE = 1048576;

        /// <summary>
        /// Defines the REST_UPLOAD_BUFFER_SIZE
        /// </summary>
        private const int REST_UPLOAD_BUFFER_SIZE = 786432;

        /// <summary>
        /// Defines the <see cref="DoneStatusEventHandler" />
        /// </summary>
        /// <param name="doneStatusEventArgs">.</param>
        internal delegate void DoneStatusEventHandler(string doneStatusEventArgs);

        /// <summary>
        /// Defines the <see cref="ProgressStatusEventHandler" />
        /// </summary>
        /// <param name="progressStatusEventArgs">.</param>
        internal delegate void ProgressStatusEventHandler(int progressStatusEventArgs);

        /// <summary>
        /// Defines the <see cref="TimeOutEventHandler" />
        /// </summary>
        internal delegate void TimeOutEventHandler();

        /// <summary>
        /// Defines the ProgressStatusEvent
        /// </summary>
        internal event ProgressStatusEventHandler ProgressStatusEvent;

        /// <summary>
        /// Defines the TimeOutEvent
        /// </summary>
        internal event TimeOutEventHandler TimeOutEvent;

        /// <summary>
        /// Defines the _dbOperations
        /// </summary>
        private DatabaseOperations _dbOperations;

        /// <summary>
        /// Defines the _type
        /// </summary>
        private int _type;

        #region public properties
        /// <summary>
        /// Sets type of upload (0 for full db/1 for part db)
        /// </summary>
        public int DbType
        {
            set
            {
                // The work handler reads _type on every chunk. A value of 0 selects the
                // full-database calls, and any other value selects the part-database calls.
                _type = value;
            }
        }

        /// <summary>
        /// Defines the _uploadCompletedEventArgs
        /// </summary>
        private string _uploadCompletedEventArgs = "";

        /// <summary>
        /// Defines the _filename
        /// </summary>
        private string _filename = "";

        /// <summary>
        /// Gets the result of the upload ("Success" or "Fail")
        /// </summary>
        internal string UploadCompletedEventArgs { get { return _uploadCompletedEventArgs; } }

        /// <summary>
        /// Gets or sets the name of the database file to upload
        /// </summary>
        public string Filename { get { return _filename; } set { _filename = value; } }
        #endregion public properties

        /// <summary>
        /// Initializes a new instance of the <see cref="EyeLockDbUploadThread"/> class.
        /// </summary>
        /// <param name="type">The type<see cref="int"/></param>
        /// <param name="dbOperations">The dbOperations<see cref="DatabaseOperations"/></param>
        internal EyeLockDbUploadThread(int type, DatabaseOperations dbOperations)
        {
            _type = type;
            _dbOperations = dbOperations;
            // Registering the handler here means RunWorkerAsync runs the upload. Progress handlers
            // are invoked directly on the worker thread rather than through ReportProgress.
            DoWork += new System.ComponentModel.DoWorkEventHandler(_backgroundWorker_DoWork);
        }

        /// <summary>
        /// The _backgroundWorker_DoWork
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="DoWorkEventArgs"/></param>
        private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            var timeout = TimeSpan.FromSeconds(180);
            var watch = Stopwatch.StartNew();
            FileInfo dbFile = new FileInfo(_filename);
            // The size is taken as an int, and it is 0 when the file is missing. It drives both
            // the chunk split and the progress divisor.
            int dbFileSize = dbFile.Exists ? (int)dbFile.Length : 0;
            string total_donwload_size = dbFileSize.ToString();

            if (File.Exists(_filename))
            {
                using (FileStream reader = File.OpenRead(_filename))
                {
                    UTF8Encoding uTF8Encoding = new UTF8Encoding(true);

                    int byte_read = 0;
                    bool first = true;
                    int buf_size = REST_UPLOAD_BUFFER_SIZE;
                    string eor = "";
                    // Each pass sends one chunk. The method returns once the final chunk is
                    // answered, and the loop exits when cancellation is requested, which falls
                    // through to the cancelled result.
                    while (!worker.CancellationPending)
                    {
                        byte[] buf;
                        // A full chunk is sent while at least 786432 bytes remain. Otherwise the
                        // remainder is the last chunk, and first turns false for good. For a
                        // 2,000,000-byte file, two full chunks go out and the third holds 427,136
                        // bytes.
                        if (dbFileSize - byte_read >= REST_UPLOAD_BUFFER_SIZE)
                        {
                            buf_size = REST_UPLOAD_BUFFER_SIZE;
                            buf = new byte[REST_UPLOAD_BUFFER_SIZE];

                        }
                        else
                        {
                            first = false;
                            buf_size = dbFileSize - byte_read;
                            buf = new byte[buf_size];
                        }

                        int bytesRead = reader.Read(buf, 0, buf_size);
                        // The first == false test lets an empty final chunk through even though
                        // Read returns 0. A file of exactly 786432 bytes sends one full chunk and
                        // then a zero-length last chunk with size "0". An empty file sends only
                        // that last chunk.
                        if (bytesRead > 0 || first == false)
                        {
                            if (first == true)
                            {
                                if (_type == 0)
                                {
                                    _dbOperations.SendDataForUpdateEyeLockFullDB(Convert.ToBase64String(buf), buf_size.ToString());
                                }
                                else
                                {
                                    _dbOperations.SendDataForUpdateEyeLockPartDB(Convert.ToBase64String(buf), buf_size.ToString());
                                }
                            }
                            else
                            {
                                FileData ret = null;

                                if (_type == 0)
                                {
                                    // Only the final calls return a reply, and its file text is
                                    // the verdict checked below.
                                    ret = _dbOperations.SendLastDataForUpdateEyeLockFullDB(Convert.ToBase64String(buf), buf_size.ToString(), total_donwload_size);
                                }
                                else
                                {
                                    ret = _dbOperations.SendLastDataForUpdateEyeLockPartDB(Convert.ToBase64String(buf), buf_size.ToString(), total_donwload_size);
                                }

                                eor = ret.file;
                            }

                            // byte_read advances by the full chunk size even for the short last
                            // chunk, so it can pass the file size. The progress value is clamped
                            // to 100 on the next lines.
                            byte_read = byte_read + REST_UPLOAD_BUFFER_SIZE;
                            // Progress is bytes sent divided by one percent of the file size.
                            // Math.Max keeps the divisor at 1 for files under 100 bytes. For
                            // 2,000,000 bytes the divisor is 20,000, giving 39, then 78, then 117,
                            // which is clamped to 100.
                            int next = byte_read / Math.Max(1, dbFileSize / 100);
                            ProgressStatusEvent.Invoke(next > 100 ? 100 : next);

                            if (first == false)
                            {
                                // Only the exact text "Upload success" counts as success. Any
                                // other reply sets "Fail".
                                if (eor == "Upload success")
                                {
                                    ProgressStatusEvent.Invoke(100);
                                    _uploadCompletedEventArgs = "Success";
                                    e.Result = true;
                                    return;
                                }
                                else
                                {
                                    _uploadCompletedEventArgs = "Fail";
                                    // Result is true for both outcomes, so callers must read
                                    // UploadCompletedEventArgs to tell success from failure.
                                    e.Result = true;
                                    return;
                                }
                            }

                            Thread.Sleep(10);
                        }
                    }
                }
            }
            // This is reached when the file does not exist or cancellation was requested before
            // the last chunk. Cancel is set so that the completed event reports a cancelled run.
            e.Result = false;
            e.Cancel = true;
            return;
        }
    }
}
