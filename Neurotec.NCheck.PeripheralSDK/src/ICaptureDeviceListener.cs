using System.Collections.Generic;
using System.Windows;

namespace Neurotec.NCheck.PeripheralSDK
{
    /// <summary>
    /// This listener interface should be implemented by all services that want to receive asynchronous 
    /// information from the capture device. It usually means devices connection status. 
    /// </summary>
    public interface ICaptureDeviceListener
    {
        /// <summary>
        /// Inform of the latest device status.
        /// </summary>
        /// <param name="status">
        /// Device status.
        /// </param>
        void onDeviceStatusReceived(CaptureDeviceStatus status);

        /// <summary>
        /// Inform of the latests capture data with related json extradata.
        /// </summary>
        /// <param name="dataType">
        /// Capture data type.
        /// </param>
        /// <param name="imageData">
        /// Return the captured image data.
        /// </param>
        /// <param name="strData">
        /// Return the string data (e.g. username, password, pin, etc...).
        /// </param>
        /// <param name="templateData">
        /// Return the captured template data (e.g. finger template, face template, iris, template, etc...).
        /// </param>
        void onCaptureDataReceived(CaptureDataType dataType, byte[] imageData, string strData, byte[] templateData);

        /// <summary>
        /// Inform of the latests device information.
        /// </summary>
        /// <param name="name">
        /// Return the device name.
        /// </param>
        /// <param name="dataTypes">
        /// Return the supported device data types.
        /// </param>
        /// <param name="resolutions">
        /// Return the supported device resolution for each types.
        /// </param>
        void onDeviceInfoReceived(string name, List<CaptureDataType> dataTypes, List<Point> resolutions);
    }
}
