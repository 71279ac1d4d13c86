using System.Windows;

namespace Neurotec.NCheck.PeripheralSDK
{
    /// <summary>
    /// Interface defines the expected methods to be implemented by a
    /// Capture Device third party SDK.
    /// 
    /// Status: Implemented but maybe extended in the future.
    /// </summary>
    public interface IExternalCaptureDevice
    {
        /// <summary>
        /// Connect to the NCheck MI service. Mainly start processing threads.
        /// </summary>
        void Connect();

        /// <summary>
        /// Disconnect from the NCheck MI service. Mainly end processing threads.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Initiate the device capture of data type with resolution.
        ///
        /// Implemented but with limited capability.
        /// </summary>
        /// <param name="dataType">
        /// The capture content type, e.g., image, finger, face, iris, etc.
        /// </param>
        /// <param name="resolution">
        /// The capture data dimension: width and height. If the device does
        /// not support resolution or have set resolution, use 0.
        /// </param>
        void Capture(CaptureDataType? dataType, Point resolution);

        /// <summary>
        /// Cancel the current device capture.
        ///
        /// Implemented but with limited capability.
        /// </summary>
        /// <param name="dataType">
        /// The capture content type. The current capturing data is canceled.
        /// </param>
        void CancelCapture(CaptureDataType? dataType);

        /// <summary>
        /// Get device information.
        ///
        /// Implemented but with limited capability.
        /// </summary>
        void GetInfo();

        /// <summary>
        /// Get device status.
        ///
        /// Implemented but with limited capability.
        /// </summary>
        void GetStatus();

        /// <summary>
        /// Show non verifying message on the status device.
        ///
        /// Implemented but with limited capability.
        /// </summary>
        /// <param name="type">
        /// Message Type: INFO, WARRNING or ERROR
        /// </param>
        /// <param name="msg">
        /// The message that should be displayed.
        /// </param>
        void ShowMessage(DisplayMessageType type, string msg);

        /// <summary>
        /// Show the attendance fingerprint verification results on the device.
        ///
        /// Implemented but with limited capability.
        /// </summary>
        /// <param name="name">
        /// The user name that have been verified. Invalid name will be 
        /// reported as an error that should be shown.
        /// </param>
        /// <param name="inOrOut">
        /// Has the user just clocked in (1) or out (2)?
        /// </param>
        /// <param name="strTimeIn">
        /// A string that represent the clock in time. Will be ignored if
        /// inOrOut is equal to 2 (clocked out).
        /// </param>
        /// <param name="strTimeOut">
        /// A string that represent the clock out time. Will be ignored if
        /// inOrOut is equal to 1 (clocked in).
        /// </param>
        void ShowResults(string name, int inOrOut, string strTimeIn, string strTimeOut);

        /// <summary>
        /// The NCheck MI service will set its listener here into the device module.
        /// Should be called before connect is called.
        /// 
        /// Implemented but with limited capability.
        /// </summary>
        /// <param name="captureDeviceListener">
        /// The listener set by the NCheck MI service.
        /// </param>
        void SetCaptureDeviceListener(ICaptureDeviceListener captureDeviceListener);
    }
}
