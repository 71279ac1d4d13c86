/*
 * Uploads a file to a database service in fixed-size Base64 chunks on a BackgroundWorker thread.
 * After construction a caller sets Filename and starts the worker. The DoWork handler reads the
 * file in order and sends each full chunk through DatabaseOperations. It then sends the remainder,
 * which may be empty, as a final call that also carries the total size, and raises
 * ProgressStatusEvent after each send. The reply to that final call decides whether
 * UploadCompletedEventArgs becomes "Success" or "Fail".
 */
using System;
using System.IO;
using System.Text;
using AlraTo.Client.Operators;
using System.ComponentModel;
using AlraTo.Client.Packets;
using System.Threading;

namespace AlraTo.Client
{
    /// <summary>
    /// Upload thread for UPK database
    /// </summary>
    internal class DatabaseUploadThread : BackgroundWorker
    {
        /// <summary>
        /// Handler for progress status event
        /// </summary>
        internal delegate void ProgressStatusEventHandler(int progressStatusEventArgs);

        /// <summary>
        /// Handler for donestatus event
        /// </summary>
        internal delegate void DoneStatusEventHandler(string doneStatusEventArgs);

        /// <summary>
        /// Handler for time out event
        /// </summary>
        internal delegate void TimeOutEventHandler();

        /// <summary>
        /// Progress status event
        /// </summary>
        internal event ProgressStatusEventHandler ProgressStatusEvent;

        /// <summary>
        /// Time out event
        /// </summary>
        internal event TimeOutEventHandler TimeOutEvent;
        /// <summary>
        /// Receives every chunk; supplied once by the constructor and then used from the worker
        /// thread.
        /// </summary>
        private DatabaseOperations _dbOperations;

        // REST Receive Buffer size.
        private const int REST_BUF_SIZE = 2097152;
        private const int REST_BUF_HALF_SIZE = 1048576;

        // REST Upload Buffer size.
        private const int REST_UPLOAD_BUFFER_SIZE = 786432;


        /// <summary>
        /// Set to "Success" or "Fail" only when the final chunk is answered; stays empty if the
        /// file is missing or the upload is cancelled.
        /// </summary>
        private string _uploadCompletedEventArgs = "";
        private string _filename = "";

        public string Filename 
        {
            get { return _filename; }
            set { _filename = value; }
        }

        /// <summary>
        /// Upload completed args
        /// </summary>
        internal string UploadCompletedEventArgs
        {
            get { return _uploadCompletedEventArgs; }
        }

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="dbOperations">Database operations</param>
        internal DatabaseUploadThread(DatabaseOperations dbOperations)
        {
            _dbOperations = dbOperations;
            // DoWork reads _filename when it starts, so Filename must be set before the worker is
            // run.
            DoWork += new DoWorkEventHandler(_backgroundWorker_DoWork);
        }

        private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            TimeSpan timeout = TimeSpan.FromSeconds(180.0);

            FileInfo _fileInfo = new FileInfo(_filename);
            Int32 length = _fileInfo.Exists ? (int)_fileInfo.Length : 0;
            string fileLength = _fileInfo.Exists ? _fileInfo.Length.ToString() : "0";

            if (File.Exists(_filename))
            {
                using (FileStream fileStream = File.OpenRead(_filename))
                {
                    UTF8Encoding temp = new UTF8Encoding(true);
                    int progressCount = 0;
                    bool isContinue = true;
                    int byteSerialize = REST_UPLOAD_BUFFER_SIZE;
                    string message = "";


                    while (!worker.CancellationPending)
                    {
                        byte[] serializeBuffer;
                        // Full chunks are sent while at least 786,432 bytes remain; otherwise the
                        // remainder becomes the final chunk. For example, 3,000,000 bytes gives
                        // three full chunks (2,359,296 bytes) and a final chunk of 640,704 bytes.
                        // A file whose size is an exact multiple of the chunk size ends with an
                        // empty final chunk.
                        if ((length - progressCount) >= REST_UPLOAD_BUFFER_SIZE)
                        {
                            byteSerialize = REST_UPLOAD_BUFFER_SIZE;
                            serializeBuffer = new byte[REST_UPLOAD_BUFFER_SIZE];
                        }
                        else
                        {
                            //Stopping condition for last part data
                            isContinue = false;
                            byteSerialize = length - progressCount;
                            serializeBuffer = new byte[byteSerialize];
                        }

                        int readBytes = fileStream.Read(serializeBuffer, 0, byteSerialize);
                        // The final chunk is sent even when the read returns nothing, so an empty
                        // remainder still triggers the closing call.
                        if (readBytes > 0 || !isContinue)
                        {
                            if (isContinue)
                            {
                                _dbOperations.SendDataForUpdateDB(Convert.ToBase64String(serializeBuffer), byteSerialize.ToString());
                            }
                            else
                            {
                                FileData resultedStatus = _dbOperations.SendLastDataForUpdateDB(Convert.ToBase64String(serializeBuffer), byteSerialize.ToString(), fileLength);
                                message = resultedStatus.file;
                            }
                            progressCount += REST_UPLOAD_BUFFER_SIZE;

                            // Integer division. For a 3,000,000-byte file, length / 100 is 30,000,
                            // so after one chunk of 786,432 bytes progress is 786,432 / 30,000 =
                            // 26 percent. A file under 100 bytes counts as 100 percent at once.
                            int progressPercen = length < 100 ? 100 : progressCount / (length / 100);
                            // progressCount grows by a full chunk even for the last one, so it can
                            // pass the file length. In the 3,000,000-byte example it reaches
                            // 3,145,728, which gives 104 percent, clamped to 100.
                            ProgressStatusEvent(progressPercen > 100 ? 100 : progressPercen);

                            if (isContinue == false)
                            {
                                if (message == "Upload success")
                                {
                                    ProgressStatusEvent(100);
                                    _uploadCompletedEventArgs = "Success";
                                    e.Result = true;
                                    return;
                                }
                                else
                                {
                                    _uploadCompletedEventArgs = "Fail";
                                    // e.Result is true whenever the final reply arrived, whatever
                                    // its content; the outcome itself is carried by
                                    // UploadCompletedEventArgs.
                                    e.Result = true;
                                    return;
                                }
                            }

                            Thread.Sleep(10);
                        }
                    }
                }
            }
            // Reached only when the file does not exist or cancellation was requested before the
            // final chunk; both cases report a false result and a cancelled state.
            e.Result = false;
            e.Cancel = true;
        }
    }
}
