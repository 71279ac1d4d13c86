/*
 * Drives a fingerprint scanner through native ftrScanAPI.dll calls and reports its status and
 * captured images to the capture-device framework. Connect starts a timer that calls WaitForDevice
 * after 1 s and then every 5 s until a scanner opens. Once it opens, WaitForDevice reads the
 * scanner's name and image size and starts a one-second poll in CheckNCaptureFingerprint. That
 * poll sends a PNG frame whenever a finger is present and capture is enabled, and it restarts
 * connection attempts if the scanner fails. Every public entry point and timer callback locks on
 * the instance, because the handle, both timers, the capture flag and the resolution are shared
 * with thread-pool timer threads.
 */
using System;
using System.Threading;
using System.Windows;
using Futronic;
using HF7000;
using Neurotec.NCheck.PeripheralSDK;
using System.Runtime.InteropServices;

namespace Neurotec.NCheck.SDK.Samples
{
    /// <summary>
    /// GuidAttribute fixes the identifier this class exposes to COM, so changing it changes that
    /// identity.
    /// </summary>
    [Guid("4038463B-17CD-423A-A672-98B61B074DB7")]
    public class FutronicScannerService : CaptureDeviceService
    {
        /// <summary>
        /// Stays non-null from Connect until Disconnect, even after WaitForDevice disposes it, so
        /// Connect, Capture and Disconnect read it as "a connection was requested".
        /// </summary>
        private Timer mConectionRetryTimer;
        /// <summary>
        /// Non-null only while a scanner handle is open, and Capture and CancelCapture report
        /// status only when it is set.
        /// </summary>
        private Timer mFingerRetryTimer;
        /// <summary>
        /// This is the only last-error value after a failed ftrScanIsFingerPresent that keeps the
        /// connection open.
        /// </summary>
        private const uint ERROR_EMPTY_FRAME = 4306;
        /// <summary>
        /// Reported by GetName and replaced by a fixed name once ftrScanGetDeviceInfo succeeds;
        /// nothing resets it afterwards.
        /// </summary>
        private string mDeviceName = "Unknown";
        /// <summary>
        /// Passed as both mask and flags to ftrScanSetOptions, so only this option bit is switched
        /// on.
        /// </summary>
        private const uint INVERT_IMAGE = 0x40;

        /// <summary>
        /// Stays (0, 0) until ftrScanGetImageSize succeeds, and frame buffers are sized from it.
        /// </summary>
        private Point mCurrentResolution = new Point(0, 0);


        /// <summary>
        /// Frames are read and sent only while this is true, but finger polling runs either way.
        /// </summary>
        private bool mCaptureEnabled;

        // device mDeviceHandle
        private IntPtr mDeviceHandle = IntPtr.Zero;

        /// <summary>
        /// SetLastError on these imports lets Marshal.GetLastWin32Error read the library's error
        /// code after a failed call, which CheckNCaptureFingerprint depends on.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ftrScanAPI.dll", SetLastError = true)]
        public static extern IntPtr ftrScanOpenDevice();

        [System.Runtime.InteropServices.DllImport("ftrScanAPI.dll", SetLastError = true)]
        public static extern bool ftrScanCloseDevice(IntPtr ftrHandle);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct SCAN_DEVICE_INFO
        {
            public uint dwStructSize;
            public byte byDeviceCompatibility;
            public ushort wPixelSizeX;
            public ushort wPixelSizeY;
        }
        [DllImport("ftrScanAPI.dll", SetLastError = true)]
        public static extern bool ftrScanGetDeviceInfo(IntPtr ftrHandle, out SCAN_DEVICE_INFO pDeviceInfo);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct SCAN_IMAGE_SIZE
        {
            public int nWidth;
            public int nHeight;
            public int nImageSize;
        }
        [DllImport("ftrScanAPI.dll", SetLastError = true)]
        public static extern bool ftrScanGetImageSize(IntPtr ftrHandle, out SCAN_IMAGE_SIZE pImageSize);

        /// <summary>
        /// Embedded twice in SCAN_FRAME_PARAMETERS, so its sequential layout sets that struct's
        /// size as well.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct SCAN_FAKE_REPLICA_PARAMETERS
        {
            bool bCalculated;
            int nCalculatedSum1;
            int nCalculatedSumFuzzy;
            int nCalculatedSumEmpty;
            int nCalculatedSum2;
            double dblCalculatedTremor;
            double dblCalculatedValue;
        }
        /// <summary>
        /// Serves as the out buffer that ftrScanIsFingerPresent and ftrScanGetFrame write into; its
        /// fields must keep their native order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct SCAN_FRAME_PARAMETERS
        {
            int nContrastOnDose2;
            int nContrastOnDose4;
            int nDose;
            int nBrightnessOnDose1;
            int nBrightnessOnDose2;
            int nBrightnessOnDose3;
            int nBrightnessOnDose4;
            SCAN_FAKE_REPLICA_PARAMETERS FakeReplicaParams;
            SCAN_FAKE_REPLICA_PARAMETERS reserved;
        }

        [DllImport("ftrScanAPI.dll", SetLastError = true)]
        public static extern bool ftrScanIsFingerPresent(IntPtr ftrHandle, out SCAN_FRAME_PARAMETERS pFrameParameters);

        /// <summary>
        /// The caller allocates pBuffer at one byte per pixel, width × height bytes.
        /// </summary>
        [DllImport("ftrScanAPI.dll", SetLastError = true)]
        public static extern bool ftrScanGetFrame(IntPtr ftrHandle, [MarshalAs(UnmanagedType.LPArray)] byte[] pBuffer, out SCAN_FRAME_PARAMETERS pFrameParameters);

        [DllImport("ftrScanAPI.dll", SetLastError = true)]
        public static extern bool ftrScanSetOptions(IntPtr ftrHandle, uint dwMask, uint dwFlags);

        public override CaptureDataType[] GetCaptureTypes()
        {
            return new CaptureDataType[] { CaptureDataType.FINGERPRINT };
        }

        /// <summary>
        /// Read under the lock because WaitForDevice writes the resolution on a timer thread.
        /// </summary>
        public override Point[] GetImageSizes()
        {
            lock (this)
            {
                return new Point[] { mCurrentResolution };
            }
        }

        public override string GetName()
        {
            lock (this)
            {
                return mDeviceName;
            }
        }

        public override void ShowMessage(DisplayMessageType type, string msg)
        {
            lock (this)
            {
            }
        }

        public override void ShowResults(string name, int inout, string time1, string time2)
        {
        }

        /// <summary>
        /// A zero handle leaves all state unchanged, and the timer tries again 5 s later.
        /// </summary>
        private void WaitForDevice(object sender)
        {
            lock (this)
            {
                // Exceptions are swallowed so that a failed attempt just waits for the next tick.
                try
                {

                    mDeviceHandle = ftrScanOpenDevice();
                    if (mDeviceHandle != IntPtr.Zero)
                    {
                        SCAN_DEVICE_INFO DeviceInfo = new SCAN_DEVICE_INFO();
                        DeviceInfo.dwStructSize = (uint)(Marshal.SizeOf(typeof(SCAN_DEVICE_INFO)));

                        if (ftrScanGetDeviceInfo(mDeviceHandle, out DeviceInfo))
                        {
                            mDeviceName = "FutronicScannerService Scanner";
                        }

                        SCAN_IMAGE_SIZE szImage = new SCAN_IMAGE_SIZE();
                        if (ftrScanGetImageSize(mDeviceHandle, out szImage))
                        {
                            // sendInfo runs only after the resolution is known.
                            mCurrentResolution = new Point(szImage.nWidth, szImage.nHeight);
                            sendInfo();
                        }
                        
                        ftrScanSetOptions(mDeviceHandle, INVERT_IMAGE, INVERT_IMAGE);
                        // Stops further open attempts; the field still holds the disposed timer,
                        // so Connect will not start another one.
                        mConectionRetryTimer.Dispose();
                        // Capture may have set the flag while no scanner was open, so the pending
                        // CAPTURING state is reported here.
                        if (mCaptureEnabled)
                        {
                            statusChanged(CaptureDeviceStatus.CAPTURING);
                        }
                        else
                        {
                            statusChanged(CaptureDeviceStatus.READY);
                        }
                        // Polls for a finger every second, starting after 1 s.
                        mFingerRetryTimer = new Timer(this.CheckNCaptureFingerprint, null, 1000, 1000);


                    }
                }
                catch (Exception)
                {
                    // catch exception if the device is not ready
                }
            }
        }

        private void TryConnect()
        {
             // Replaces the field with a new timer each time; this is called from Connect and
             // after a scanner failure.
             mConectionRetryTimer = new Timer(this.WaitForDevice, null, 1000, 5000);
        }

        public override void Connect()
        {
            lock (this)
            {
                // Repeated Connect calls before Disconnect start no second timer.
                if (mConectionRetryTimer == null)
                {
                    statusChanged(CaptureDeviceStatus.NOT_READY);
                    TryConnect();
                }
            }
        }

        private void CheckNCaptureFingerprint(object sender)
        {
            // The lock keeps a poll from overlapping Capture, CancelCapture or Disconnect.
            lock (this)
            {
                // A tick queued before the scanner was closed finds no scanner to poll.
                if (mDeviceHandle == IntPtr.Zero)
                    return;
                SCAN_FRAME_PARAMETERS fpar;
                if (ftrScanIsFingerPresent(mDeviceHandle, out fpar))
                {
                    // A finger seen while capture is off is ignored.
                    if (mCaptureEnabled)
                    {

                        int w = (int)mCurrentResolution.X;
                        int h = (int)mCurrentResolution.Y;
                        // For example, a 320×480 resolution gives a 153,600-byte buffer.
                        byte[] buffer = new byte[w * h];
                        if (ftrScanGetFrame(mDeviceHandle, buffer, out fpar))
                        {
                            sendCapturedData(CaptureDataType.FINGERPRINT, EncodeImage(buffer, w, h), null, null);
                        }
                    }
                }
                else
                {
                    // Any other error closes the scanner, reports NOT_READY and restarts
                    // connection attempts; mCaptureEnabled is kept, so WaitForDevice reports
                    // CAPTURING again on reconnect.
                    if (Marshal.GetLastWin32Error() != ERROR_EMPTY_FRAME)
                    {
                        //The device is unplugged
                        CloseConnection();
                        statusChanged(CaptureDeviceStatus.NOT_READY);
                        TryConnect();
                    }

                }
            }
        }

        /// <summary>
        /// Wraps raw 8-bit pixels in an indexed bitmap and returns the bytes of its PNG encoding.
        /// </summary>
        private static byte[] EncodeImage(byte[] pixels, int width, int height)
        {
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format8bppIndexed))
            {
                System.Drawing.Imaging.ColorPalette palette = bitmap.Palette;
                for (int i = 0; i < 256; i++)
                {
                    // Entry i is grey level i, so each pixel byte keeps its brightness.
                    palette.Entries[i] = System.Drawing.Color.FromArgb(i, i, i);
                }
                bitmap.Palette = palette;
                System.Drawing.Imaging.BitmapData data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height),
                    System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
                // Rows are copied one at a time because GDI+ pads each row's Stride to a multiple
                // of 4 bytes; with width 258 the Stride is 260, so row y starts at y*260 in the
                // bitmap but at y*258 in pixels.
                for (int y = 0; y < height; y++)
                {
                    Marshal.Copy(pixels, y * width, data.Scan0 + y * data.Stride, width);
                }
                bitmap.UnlockBits(data);
                using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
                {
                    bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                    return stream.ToArray();
                }
            }
        }

        public override void Capture(CaptureDataType? dataType, Point resolution)
        {
            lock (this)
            {

                // Capture is ignored before Connect; it reports CAPTURING at once only if a
                // scanner is open.
                if (mConectionRetryTimer != null && !mCaptureEnabled)
                {
                    mCaptureEnabled = true;
                    if (mFingerRetryTimer != null)
                    {
                        statusChanged(CaptureDeviceStatus.CAPTURING);
                    }

                }
            }
        }

        public override void CancelCapture(CaptureDataType? dataType)
        {
            lock (this)
            {
                // READY is reported only when a scanner is open.
                if (mCaptureEnabled)
                {
                    mCaptureEnabled = false;
                    if (mFingerRetryTimer != null)
                    {
                        statusChanged(CaptureDeviceStatus.READY);
                    }
                }
            }
        }

        /// <summary>
        /// Takes no lock because its callers already hold one; it stops polling before closing the
        /// handle, and zeroing the handle makes any queued poll return early.
        /// </summary>
        private void CloseConnection()
        {
            if (mFingerRetryTimer != null)
            {
                mFingerRetryTimer.Dispose();
                mFingerRetryTimer = null;
            }
            if (mDeviceHandle != IntPtr.Zero)
            {
                ftrScanCloseDevice(mDeviceHandle);
                mDeviceHandle = IntPtr.Zero;
            }
        }

        public override void Disconnect()
        {
            lock (this)
            {
                // Acts only after Connect, and it clears every piece of connection state so that a
                // later Connect starts fresh.
                if (mConectionRetryTimer != null)
                {
                    CloseConnection();
                    mConectionRetryTimer.Dispose();
                    mConectionRetryTimer = null;
                    mCaptureEnabled = false;
                    statusChanged(CaptureDeviceStatus.DISCONECTED);
                }

            }
        }

        public override void Configure(string devRef)
        {
            // Blocks the calling thread until the settings window closes.
            new ConfigWindow().ShowDialog();
        }
    }
}
