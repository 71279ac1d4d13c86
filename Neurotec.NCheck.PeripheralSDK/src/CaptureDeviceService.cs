/*
 * Abstract base for a device module. Subclasses implement the device operations, while the base
 * keeps the current status, the listener and a device reference, and forwards reports to that
 * listener. A subclass reports a new status through statusChanged and captured data through
 * sendCapturedData. GetInfo and GetStatus re-send the device info and the last stored status when
 * asked. Every report is dropped silently while no listener is set, so SetCaptureDeviceListener
 * must come before any call whose result is wanted.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Neurotec.NCheck.PeripheralSDK
{
    public abstract class CaptureDeviceService : IExternalCaptureDevice
    {
        /// <summary>
        /// Holds DISCONECTED, the enum's zero value, until statusChanged stores another status.
        /// </summary>
        private CaptureDeviceStatus Status;

        private ICaptureDeviceListener mCaptureDeviceListener;

        private string mDeviceRef;

        public abstract string GetName();

        public abstract CaptureDataType[] GetCaptureTypes();

        public abstract Point[] GetImageSizes();

        public abstract void Connect();

        public abstract void Disconnect();

        public abstract void Capture(CaptureDataType? dataType, Point resolution);

        public abstract void CancelCapture(CaptureDataType? dataType);

        public abstract void ShowMessage(DisplayMessageType type, string msg);

        public abstract void ShowResults(string name, int inout, string time1, string time2);

        /// <summary>
        /// The Synchronized attribute takes a lock on this instance for each call, so concurrent
        /// status writes are serialized.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void setStatus(CaptureDeviceStatus status)
        {
            this.Status = status;
        }

        public void sendInfo()
        {
            if (this.mCaptureDeviceListener != null)
            {
                // Calls the three abstract getters on every request, so the reported name, types
                // and sizes are read fresh each time, and the arrays are turned into lists for the
                // listener.
                this.mCaptureDeviceListener.onDeviceInfoReceived(GetName(), GetCaptureTypes().ToList(), GetImageSizes().ToList());
            }
        }

        private void sendStatus()
        {
            if (this.mCaptureDeviceListener != null)
            {
                this.mCaptureDeviceListener.onDeviceStatusReceived(this.Status);
            }
        }

        public void SetCaptureDeviceListener(ICaptureDeviceListener captureDeviceListener)
        {
            this.mCaptureDeviceListener = captureDeviceListener;
        }

        public void statusChanged(CaptureDeviceStatus status)
        {
            this.setStatus(status);
            this.sendStatus();
        }

        public void sendCapturedData(CaptureDataType dataType, byte[] imageData, string strData, byte[] binaryData)
        {
            if (this.mCaptureDeviceListener != null)
            {
                this.mCaptureDeviceListener.onCaptureDataReceived(dataType, imageData, strData, binaryData);
            }
        }

        /// <summary>
        /// The base version always throws NotSupportedException, so only subclasses that override
        /// it can be configured.
        /// </summary>
        public virtual void Configure(string devRef = null)
        {
            throw new System.NotSupportedException();
        }

        public void GetInfo()
        {
            this.sendInfo();
        }

        public void GetStatus()
        {
            this.sendStatus();
        }

        public void SetDeviceRef(string devRef)
        {
            this.mDeviceRef = devRef;
        }

        /// <summary>
        /// Returns the value SetDeviceRef stored, which ExternalCaptureDevice passes in during
        /// Connect and which may be null.
        /// </summary>
        protected string GetDeviceRef()
        {
            return this.mDeviceRef;
        }
    }
}
