/*
 * Moves files and bitmap images between the caller and a device through native UMXPrevLib calls.
 * Each public method first calls CheckLockState. It then converts the byte data to or from Base64
 * text for the native call and passes the integer return code to the locking connection's
 * HandleException.
 */
using System;

using AlraTo.Client.Enums;
using System.Drawing.Imaging;

namespace AlraTo.Client.CLib_Operators
{
    class BiometricOperator : OperatorBase
    {
        public BiometricOperator(UMXCLockingConnection lockingConnection)
        {
            Init(lockingConnection);
        }


        /// <summary>
        /// The enum index is passed as its int value, and uuid defaults to an empty string. The
        /// whole file is Base64-encoded in memory before the call.
        /// </summary>
        public void SaveFileToDevice(UploadFile index, byte[] file, string uuid = "")
        {
            CheckLockState();

            string fileData = Convert.ToBase64String(file);

            int ret = UMXPrevLib.umxc_uploadFile(this.PrevHandle, IPAddress, LockUID, (int)index, fileData, uuid);
            _lockingConnection.HandleException(ret);
        }

        public byte[] LoadFileFromDevice(UploadFile index, string uuid = "")
        {
            CheckLockState();
            string outFileData = "";

            int ret = UMXPrevLib.umxc_downloadFile(this.PrevHandle, IPAddress, LockUID, (int)index, uuid, ref outFileData);
            _lockingConnection.HandleException(ret);

            // A null or empty reply gives an empty array instead of being decoded;
            // Convert.FromBase64String throws on null.
            if (!string.IsNullOrEmpty(outFileData))
                return Convert.FromBase64String(outFileData);
            else
                return new byte[] { };
        }

        /// <summary>
        /// The 8-bit and 24-bit variants differ only in the native function they call; width and
        /// height are passed with the Base64 pixel data as given.
        /// </summary>
        public void SaveBMP8ImageToDevice(UMXImage index, byte[] image, int width, int height)
        {
            CheckLockState();

            string base64Image = Convert.ToBase64String(image);

            int ret = UMXPrevLib.umxc_saveBMP8ImageToDevice(PrevHandle, IPAddress, LockUID, (int)index, base64Image, width, height);
            _lockingConnection.HandleException(ret);
        }

        public void SaveBMP24ImageToDevice(UMXImage index, byte[] image, int width, int height)
        {
            CheckLockState();
 
            string base64Image = Convert.ToBase64String(image);

            int ret = UMXPrevLib.umxc_saveBMP24ImageToDevice(PrevHandle, IPAddress, LockUID, (int)index, base64Image, width, height);
            _lockingConnection.HandleException(ret);
        }

    }
}
