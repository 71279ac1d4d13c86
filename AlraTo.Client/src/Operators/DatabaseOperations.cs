/*
 * Wraps the device client's database calls. Each call runs through the shared locking connection
 * with its LockUID, after a lock-state check. Downloading pulls base64 chunks by increasing index
 * and joins them until the device reports done. Uploading comes in three parallel sets, for the
 * main, EyeLock part and EyeLock full databases. Each set has a method to send a chunk, one to
 * send the last chunk with the total size and return the reply, and one to start the update.
 * Errors go to the connection's HandleException, except 404 responses on upload calls, which are
 * rethrown as DeviceInvalidOperationException.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace AlraTo.Client.Operators
{
    /// <summary>
    /// Database related operations.
    /// </summary>
    internal class DatabaseOperations : OperationsBase
    {
        /// <summary>
        /// Constructor of <see cref="DatabaseOperations"/>.
        /// </summary>
        /// <param name="emaLockingConnection">The connection of <see cref="DeviceLockingConnection"/> type.</param>
        public DatabaseOperations(DeviceLockingConnection emaLockingConnection)
        {
            // Stored in the base field that CheckConnection and every client call below rely on.
            _umxLockingConnection = emaLockingConnection;
        }

        /// <summary>
        /// Gets the size of database.
        /// </summary>
        /// <returns> 
        /// The size of database, if failed. return -1.
        /// </returns>
        public int GetSize()
        {
            try
            {
                // Runs the lock-state check first, so a failed check lands in the catch before any
                // request is sent.
                this.CheckConnection();
                var DatabaseResponseData = this._umxLockingConnection.Client.GetDataBaseSize(this._umxLockingConnection.LockUID);
                return DatabaseResponseData.Size;
            }
            catch (Exception err)
            {
                _umxLockingConnection.HandleException(err);
            }
            // Reached only if HandleException returns without throwing; -1 is the failure marker.
            return -1;
        }

        /// <summary>
        /// Downloads the unpreprocessd database.
        /// </summary>
        /// <returns>
        /// The unpreprocessd database.
        /// </returns>
        public byte[] DownloadDB()
        {
            try
            {
                CheckConnection();
                // Chunks are requested by a zero-based index sent as a string, increasing by one
                // per round trip.
                int index = 0;
                int dbLength = 0;
                // Starts empty and grows with each decoded chunk; dbLength counts the bytes filled
                // so far.
                byte[] dbFirmwareArray = new byte[0];
                while (true)
                {
                    var data = _umxLockingConnection.Client.GetDataBaseByIndex(index.ToString(), _umxLockingConnection.LockUID);
                    byte[] dataArray = Convert.FromBase64String(data.File);
                    // Grows the array and copies the chunk at the old end. For example, chunks of
                    // 3 and then 2 bytes give dbLength 3 after the first pass, then a resize to 5
                    // with the second chunk written at offset 3.
                    Array.Resize(ref dbFirmwareArray, dbLength + dataArray.Length);
                    Buffer.BlockCopy(dataArray, 0, dbFirmwareArray, dbLength, dataArray.Length);
                    dbLength += dataArray.Length;
                    // The chunk marked done is appended before stopping, so it is part of the
                    // result. The comparison is exact and case-sensitive, and the loop ends only
                    // on this status or an exception.
                    if (data.Status == "done")
                    {
                        break;
                    }
                    index++;
                }
                return dbFirmwareArray;
            }
            catch (Exception err)
            {
                _umxLockingConnection.HandleException(err);
            }
            // Null is returned when HandleException returns instead of throwing, which differs
            // from a zero-length download.
            return null;
        }

        /// <summary>
        /// Send the database data for update database.
        /// </summary>
        /// <param name="data">trans shares binary data base64 model</param>
        /// <param name="size">the size of binary data</param>
        public void SendDataForUpdateDB(string data, string size)
        {
            try
            {
                CheckConnection();
                // The string's UTF-8 bytes are streamed as they are; nothing is base64-decoded
                // here, so the device receives the text form.
                byte[] buffer = Encoding.UTF8.GetBytes(data);
                MemoryStream stream = new MemoryStream(buffer);
                // size is passed through as text and is not checked against the buffer length.
                _umxLockingConnection.Client.SendDataForUpdateDB(_umxLockingConnection.LockUID, size, stream);
            }
            catch (System.ServiceModel.EndpointNotFoundException err)
            {
                // A 404 in the inner exception's message becomes a DeviceInvalidOperationException
                // that leaves this method instead of going to HandleException; any other endpoint
                // failure is handled like the rest.
                if (err.InnerException.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Fail to send data for update fw.");
                }
                _umxLockingConnection.HandleException(err);
            }

            catch (AlraTo.Client.Exceptions.UsbConditionException err)
            {
                // The USB transport reports the same 404 case in its own message, so it gets the
                // same mapping.
                if (err.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Fail to send data for update fw.");
                }
                _umxLockingConnection.HandleException(err);
            }
            catch (Exception err)
            {
                // This general catch must stay last, because C# rejects a catch for a derived
                // exception type placed after one for its base type.
                _umxLockingConnection.HandleException(err);
            }
        }

        /// <summary>
        /// Start Upload Database
        /// </summary>
        public void UploadDB()
        {
            try
            {
                CheckConnection();
                // Only tells the device to start the update; no data is sent by this call.
                _umxLockingConnection.Client.StartUpdateDB(_umxLockingConnection.LockUID);
            }
            catch (System.ServiceModel.EndpointNotFoundException err)
            {
                if (err.InnerException.Message.Contains("404"))
                {
                    // The 404 mapping here is the same as in the send methods, but with a
                    // different message.
                    throw new DeviceInvalidOperationException("Fail to upload firmware.");
                }
                _umxLockingConnection.HandleException(err);
            }
            catch (AlraTo.Client.Exceptions.UsbConditionException err)
            {
                if (err.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Fail to upload firmware.");
                }
                _umxLockingConnection.HandleException(err);
            }
            catch (Exception err)
            {
                _umxLockingConnection.HandleException(err);
            }
        }

        /// <summary>
        /// Send the last database data for update database.
        /// </summary>
        /// <param name="data">trans shares binary data base64 model</param>
        /// <param name="size">the size of binary data</param>
        /// <returns>
        /// The update process data.
        /// </returns>
        public AlraTo.Client.Packets.FileData SendLastDataForUpdateDB(string data, string size, string totalSize)
        {
            try
            {
                CheckConnection();
                byte[] buffer = Encoding.UTF8.GetBytes(data);
                MemoryStream stream = new MemoryStream(buffer);
                // Unlike the plain send, the last chunk also carries totalSize, and the device's
                // FileData reply is handed back to the caller.
                return _umxLockingConnection.Client.SendLastDataForUpdateDB(_umxLockingConnection.LockUID, size, totalSize, stream);
            }
            catch (System.ServiceModel.EndpointNotFoundException err)
            {
                if (err.InnerException.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Fail to send last data for update fw.");
                }
                _umxLockingConnection.HandleException(err);
            }
            catch (AlraTo.Client.Exceptions.UsbConditionException err)
            {
                if (err.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Fail to send last data for update fw.");
                }
                _umxLockingConnection.HandleException(err);
            }
            catch (Exception err)
            {
                _umxLockingConnection.HandleException(err);
            }
            // Null when a non-404 error went to HandleException and it returned.
            return null;
        }

        /// <summary>
        /// Same flow and error mapping as SendDataForUpdateDB, sent to the EyeLock part database
        /// endpoint.
        /// </summary>
        public void SendDataForUpdateEyeLockPartDB(string data, string size)
        {
            try
            {
                CheckConnection();
                byte[] buffer = Encoding.UTF8.GetBytes(data);
                MemoryStream stream = new MemoryStream(buffer);
                _umxLockingConnection.Client.SendDataForUpdateEyeLockPartDB(_umxLockingConnection.LockUID, size, stream);
            }
            catch (System.ServiceModel.EndpointNotFoundException err)
            {
                if (err.InnerException.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Fail to send data for update fw.");
                }
                _umxLockingConnection.HandleException(err);
            }

            catch (AlraTo.Client.Exceptions.UsbConditionException err)
            {
                if (err.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Fail to send data for update fw.");
                }
                _umxLockingConnection.HandleException(err);
            }
            catch (Exception err)
            {
                _umxLockingConnection.HandleException(err);
            }
        }

        /// <summary>
        /// Start Upload Database
        /// </summary>
        public void UploadEyeLockPartDB()
        {
            try
            {
                this.CheckConnection();
                // Starts the EyeLock part database update, with the same 404 mapping as UploadDB.
                this._umxLockingConnection.Client.StartUpdateEyeLockPartDB(_umxLockingConnection.LockUID);
            }
            catch (System.ServiceModel.EndpointNotFoundException err)
            {
                if (err.InnerException.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Fail to upload firmware.");
                }
                _umxLockingConnection.HandleException(err);
            }
            catch (AlraTo.Client.Exceptions.UsbConditionException err)
            {
                if (err.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Fail to upload firmware.");
                }
                _umxLockingConnection.HandleException(err);
            }
            catch (Exception err)
            {
                _umxLockingConnection.HandleException(err);
            }
        }

        /// <summary>
        /// Send the last database data for update database.
        /// </summary>
        /// <param name="data">trans shares binary data base64 model</param>
        /// <param name="size">the size of binary data</param>
        /// <returns>
        /// The update process data.
        /// </returns>
        public AlraTo.Client.Packets.FileData SendLastDataForUpdateEyeLockPartDB(string data, string size, string totalSize)
        {
            try
            {
                CheckConnection();
                byte[] buffer = Encoding.UTF8.GetBytes(data);
                MemoryStream stream = new MemoryStream(buffer);
                // Returns the device's FileData for the final EyeLock part chunk; null comes back
                // only through the catch path below.
                return _umxLockingConnection.Client.SendLastDataForUpdateEyeLockPartDB(_umxLockingConnection.LockUID, size, totalSize, stream);
            }
            catch (System.ServiceModel.EndpointNotFoundException err)
            {
                if (err.InnerException.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Fail to send last data for update fw.");
                }
                _umxLockingConnection.HandleException(err);
            }
            catch (AlraTo.Client.Exceptions.UsbConditionException err)
            {
                if (err.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Fail to send last data for update fw.");
                }
                _umxLockingConnection.HandleException(err);
            }
            catch (Exception err)
            {
                _umxLockingConnection.HandleException(err);
            }
            return null;
        }
 
        /// <summary>
        /// Same flow and error mapping as SendDataForUpdateDB, sent to the EyeLock full database
        /// endpoint.
        /// </summary>
        public void SendDataForUpdateEyeLockFullDB(string data, string size)
        {
            try
            {
                CheckConnection();
                byte[] buffer = Encoding.UTF8.GetBytes(data);
                MemoryStream stream = new MemoryStream(buffer);
                _umxLockingConnection.Client.SendDataForUpdateEyeLockFullDB(_umxLockingConnection.LockUID, size, stream);
            }
            catch (System.ServiceModel.EndpointNotFoundException err)
            {
                if (err.InnerException.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Fail to send data for update fw.");
                }
                _umxLockingConnection.HandleException(err);
            }

            catch (AlraTo.Client.Exceptions.UsbConditionException err)
            {
                if (err.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Fail to send data for update fw.");
                }
                _umxLockingConnection.HandleException(err);
            }
            catch (Exception err)
            {
                _umxLockingConnection.HandleException(err);
            }
        }

        /// <summary>
        /// Start Upload Database
        /// </summary>
        public void UploadEyeLockFullDB()
        {
            try
            {
                CheckConnection();
                // Starts the EyeLock full database update; no data travels with this call.
                _umxLockingConnection.Client.StartUpdateEyeLockFullDB(_umxLockingConnection.LockUID);
            }
            catch (System.ServiceModel.EndpointNotFoundException err)
            {
                if (err.InnerException.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Fail to upload firmware.");
                }
                _umxLockingConnection.HandleException(err);
            }
            catch (AlraTo.Client.Exceptions.UsbConditionException err)
            {
                if (err.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Fail to upload firmware.");
                }
                _umxLockingConnection.HandleException(err);
            }
            catch (Exception err)
            {
                _umxLockingConnection.HandleException(err);
            }
        }

        /// <summary>
        /// Send the last database data for update database.
        /// </summary>
        /// <param name="data">trans shares binary data base64 model</param>
        /// <param name="size">the size of binary data</param>
        /// <returns>
        /// The update process data.
        /// </returns>
        public AlraTo.Client.Packets.FileData SendLastDataForUpdateEyeLockFullDB(string data, string size, string totalSize)
        {
            try
            {
                CheckConnection();
                byte[] buffer = Encoding.UTF8.GetBytes(data);
                MemoryStream stream = new MemoryStream(buffer);
                // Final EyeLock full chunk, carrying totalSize; the reply is returned unchanged.
                return _umxLockingConnection.Client.SendLastDataForUpdateEyeLockFullDB(_umxLockingConnection.LockUID, size, totalSize, stream);
            }
            catch (System.ServiceModel.EndpointNotFoundException err)
            {
                if (err.InnerException.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Fail to send last data for update fw.");
                }
                _umxLockingConnection.HandleException(err);
            }
            catch (AlraTo.Client.Exceptions.UsbConditionException err)
            {
                if (err.Message.Contains("404"))
                {
                    throw new DeviceInvalidOperationException("Fail to send last data for update fw.");
                }
                _umxLockingConnection.HandleException(err);
            }
            catch (Exception err)
            {
                _umxLockingConnection.HandleException(err);
            }
            return null;
        }

        /// <summary>
        /// Copies Size, File and Status from the packet into a new entity; File is copied as text,
        /// not decoded.
        /// </summary>
        public AlraTo.Client.Entities.Database ConvertToDatabase(AlraTo.Client.Packets.DatabaseResponseData data)
        {
            return new AlraTo.Client.Entities.Database()
            {
                Size = data.Size,
                File = data.File,
                Status = data.Status
            };
        }
    }
}
