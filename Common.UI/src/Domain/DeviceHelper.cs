/*
 * Converts device identifiers to and from Base64 using their UTF-8 bytes.
 */
using System;
using System.Text;

namespace Common.UI.Domain
{
    public class DeviceHelper
    {
        public static string GetBase64EncodedDeviceId(string deviceId)
        {
            // A null deviceId makes GetBytes throw, and the exception reaches the caller.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(deviceId));
        }

        public static string GetBase64DecodedDeviceId(string base64String)
        {
            try
            {
                // Null or empty input returns an empty string without attempting to decode.
                if (string.IsNullOrEmpty(base64String))
                {
                    return string.Empty;
                }

                var base64Bytes = Convert.FromBase64String(base64String);
                return System.Text.Encoding.UTF8.GetString(base64Bytes);
            }
            catch (Exception)
            {
                // in case of deviceFetchResponse
                var base64Bytes = Convert.FromBase64String(base64String.Split('?')[0]);
                return System.Text.Encoding.UTF8.GetString(base64Bytes);
            }
        }
    }
}
