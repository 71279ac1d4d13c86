/*
 * Host-side wrapper that loads a device module assembly by file path, creates an instance of its
 * first concrete CaptureDeviceService subclass and forwards calls to it. Two flags gate the
 * forwarding. mReady is set by Connect and cleared by Disconnect, and mCapturing is set by Capture
 * and cleared by CancelCapture, so calls made in the wrong state are ignored without error. The
 * listener and device reference are stored here and handed to the service only during Connect, so
 * SetCaptureDeviceListener must be called before Connect to take effect.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Neurotec.NCheck.PeripheralSDK
{
    public class ExternalCaptureDevice : IExternalCaptureDevice
    {
        private string mModuleFileName;

        private bool mReady;

        private bool mCapturing;

        private ICaptureDeviceListener mCaptureDeviceListener;

        private string mDeviceRef;

        private CaptureDeviceService mService;

        public ExternalCaptureDevice(string moduleFileName, string deviceRef = null)
        {
            this.mDeviceRef = deviceRef;
            this.mModuleFileName = moduleFileName;
        }

        /// <summary>
        /// Assigning a service before Connect makes Connect use it instead of loading the module
        /// file.
        /// </summary>
        public CaptureDeviceService Service
        {
            get { return mService; }
            set { mService = value; }
        }

        public static CaptureDeviceService GetDeviceInstance(String fileName)
        {
            Assembly assembly = Assembly.LoadFrom(fileName);
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // When some types fail to load, the exception still carries the array of types,
                // with null entries for the failures; the null check below filters those out.
                types = e.Types;
            }
            // Returns an instance of the first matching type in the order GetTypes lists them. A
            // module with several subclasses yields only the first, and one with none yields null.
            // Activator needs a public parameterless constructor.
            foreach (Type myType in types.Where(myType =>
                            myType != null && myType.IsClass && !myType.IsAbstract &&
                            myType.IsSubclassOf(typeof(CaptureDeviceService))))
            {
                return (CaptureDeviceService)Activator.CreateInstance(myType);
            }
            return null;
        }

        public void Connect()
        {
            if (!mReady)
            {
                if (mService == null)
                {
                    mService = GetDeviceInstance(mModuleFileName);
                    if (mService == null)
                    {
                        throw new NCheckCaptureServieException();
                    }
                }
                mService.SetDeviceRef(mDeviceRef);
                mService.SetCaptureDeviceListener(mCaptureDeviceListener);
                mService.Connect();
                // The flag is set only after the service's Connect returns, so an exception leaves
                // the wrapper not ready and lets a later Connect retry.
                mReady = true;
            }
        }

        public void Disconnect()
        {
            if (mReady)
            {
                // Ends any capture in progress before disconnecting, passing a null data type to
                // the service.
                this.CancelCapture(null);
                mService.Disconnect();
                mReady = false;
            }
        }

        public void Capture(CaptureDataType? dataType, Point resolution)
        {
            if (mReady && !mCapturing)
            {
                mService.Capture(dataType, resolution);
                // The flag is set only after the service call returns, so an exception from
                // Capture leaves the wrapper not capturing.
                mCapturing = true;
            }
        }

        public void CancelCapture(CaptureDataType? dataType)
        {
            if (mCapturing)
            {
                mService.CancelCapture(dataType);
                mCapturing = false;
            }
        }

        public void GetInfo()
        {
            if (mReady)
            {
                mService.GetInfo();
            }
        }

        public void GetStatus()
        {
            if (mReady)
            {
                mService.GetStatus();
            }
        }

        public void ShowMessage(DisplayMessageType type, string strMsg)
        {
            if (mReady)
            {
                mService.ShowMessage(type, strMsg);
            }
        }

        public void ShowResults(string name, int inOrOut, string strTimeIn, string strTimeOut)
        {
            if (mReady)
            {
                mService.ShowResults(name, inOrOut, strTimeIn, strTimeOut);
            }
        }

        public void SetCaptureDeviceListener(ICaptureDeviceListener captureDeviceListener)
        {
            this.mCaptureDeviceListener = captureDeviceListener;
        }
    }
}
