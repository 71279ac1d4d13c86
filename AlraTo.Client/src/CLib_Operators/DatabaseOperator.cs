/*
 * Wraps native calls that read the device database size, download the whole database, and upload
 * one from a path, all using the handle, address and lock identifier that Init copied from the
 * connection. Each method checks the lock state first and passes every native return code to the
 * connection's HandleException. A download is fetched page by page, with each page Base64-decoded
 * and appended to one growing byte array.
 */
using AlraTo.Client.Entities;
using System;
using System.Runtime.InteropServices;

namespace AlraTo.Client.CLib_Operators
{
    internal class DatabaseOperator : OperatorBase
    {
        public DatabaseOperator(UMXCLockingConnection lockingConnection)
        {
            Init(lockingConnection);
        }

        public int GetSize()
        {
            CheckLockState();
            DATABASE_DATA db = new DATABASE_DATA();
            var ret = UMXPrevLib.umxc_getDBSize(PrevHandle, IPAddress, LockUID, ref db);
            _lockingConnection.HandleException(ret);

            return db.Size;
        }

        public byte[] GetDatabase()
        {
            CheckLockState();

            var page = 0;
            var offSet = 0;
            var Array = new byte[0];

            while (true)
            {
                DATABASE_DATA db = new DATABASE_DATA();
                // Each page gets a fresh 10,240,000-byte unmanaged buffer for the native call to
                // write into; the finally block frees it even when HandleException throws.
                var dbFile = Marshal.AllocHGlobal(10240000);
                string str;
                try
                {
                    db.File = dbFile;

                    var ret = UMXPrevLib.umxc_downloadDB(PrevHandle, IPAddress, LockUID, page, ref db);
                    _lockingConnection.HandleException(ret);

                    // The text must be copied out here, before the finally block frees the buffer
                    // it lives in.
                    str = Marshal.PtrToStringAnsi(db.File);
                }
                finally
                {
                    Marshal.FreeHGlobal(dbFile);
                }
          
                var unSerialData = Convert.FromBase64String(str);
                // Example: pages decoding to 3 and then 2 bytes grow the array to 3 (offSet 3),
                // then to 5 with the second page copied from index 3.
                System.Array.Resize(ref Array, offSet + unSerialData.Length);
                Buffer.BlockCopy(unSerialData, 0, Array, offSet, unSerialData.Length);
                offSet += unSerialData.Length;
                // Only the exact status "done" ends the loop; any other status asks for the next
                // page.
                if (db.Status == "done")
                    break;

                page++;
            }
            return Array;
        }

        public void SetDatabase(string path)
        {
            CheckLockState();
            var db = new DATABASE_DATA();
            // The native upload receives the path as an unmanaged ANSI string, which is freed once
            // the call returns or throws.
            var filePath = Marshal.StringToHGlobalAnsi(path);
            try
            {
                db.File = filePath;
                var ret = UMXPrevLib.umxc_uploadDB(PrevHandle, IPAddress, LockUID, db);
                _lockingConnection.HandleException(ret);
            }
            finally
            {
                Marshal.FreeHGlobal(filePath);
            }
        }

        /// <summary>
        /// File is read as an ANSI string from the pointer, so data.File must still point to valid
        /// memory.
        /// </summary>
        public Database ConvertToDatabase(DATABASE_DATA data)
        {
            return new Database
            {
                Size = data.Size,
                File = Marshal.PtrToStringAnsi(data.File),
                Status = data.Status
            };
        }
    }
}
