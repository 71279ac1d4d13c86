using NCheck.Core.Model;
using NCheck.Core.Service;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace NCheck.Core.Util
{
    /// <summary>
    /// Reads and stores the device's service settings (sent by the server with the device) by <see cref="ServiceSettingKey"/>.
    /// </summary>
    public static class DeviceSettingsUtils
    {
        private static readonly Dictionary<ServiceSettingKey, string> DefaultValues = new Dictionary<ServiceSettingKey, string>
        {
            { ServiceSettingKey.ALLOW_WITHOUT_BIOMETRIC, "False" },
            { ServiceSettingKey.LICENSE_ENABLED, "True" },
            { ServiceSettingKey.RESULT_DIALOG_TIMEOUT, "5" },
            { ServiceSettingKey.FACE_LIVENESS_MODE, LivenessMode.None.ToString() },
            { ServiceSettingKey.FACE_LIVENESS_THRESHOLD, "50" },
            { ServiceSettingKey.ENABLE_MASK_DETECTION, "False" },
            { ServiceSettingKey.MASK_DETECTION_MODE, FacePropertyDetectionModes.DETECT.ToString() },
            { ServiceSettingKey.MASK_DETECTION_THRESHOLD, "50" },
            { ServiceSettingKey.ENABLE_HAT_DETECTION, "False" },
            { ServiceSettingKey.HAT_DETECTION_MODE, FacePropertyDetectionModes.DETECT.ToString() },
            { ServiceSettingKey.HAT_DETECTION_THRESHOLD, "50" },
            { ServiceSettingKey.MAX_FACE_YAW, "30" },
            { ServiceSettingKey.FACE_TEMPLATE_SIZE, FaceTemplateSize.MEDIUM.ToString() },
            { ServiceSettingKey.FACE_CONFIDENCE, "40" },
            { ServiceSettingKey.FACE_QUALITY, "40" },
            { ServiceSettingKey.FINGER_QUALITY, "40" },
            { ServiceSettingKey.IRIS_QUALITY, "40" },
            { ServiceSettingKey.MANUAL_CAPTURE_START, "False" },
            { ServiceSettingKey.EVENTLOG_IMAGE_SIZE, EventlogThumbnailSize.MEDIUM.ToString() },
            { ServiceSettingKey.HIGH_SPEED_FACE_DETECTION, "False" },
            { ServiceSettingKey.HIDE_USERLIST, "False" },
            { ServiceSettingKey.KIOSK_MODE_ENABLED, "False" },
            { ServiceSettingKey.DUPLICATE_EVENT_TIMEOUT, "3" }
        };

        private static List<ServiceSetting> ServiceSettings
        {
            get
            {
                var registrationInfo = ContainerLocator.Container?.Resolve<INCheckSettings>()?.Settings?.RegistrationInfo;
                if (registrationInfo == null)
                    return null;
                if (registrationInfo.ServiceSettings == null)
                    registrationInfo.ServiceSettings = new List<ServiceSetting>();
                return registrationInfo.ServiceSettings;
            }
        }

        /// <summary>
        /// The stored setting for the key, or null where the device has none.
        /// </summary>
        public static ServiceSetting GetValueFor(ServiceSettingKey key)
        {
            string name = key.ToString();
            return ServiceSettings?.LastOrDefault(x => x.Key == name);
        }

        /// <summary>
        /// The stored value converted to <typeparamref name="T"/>; the default where it is absent or does not convert.
        /// </summary>
        public static T GetValueAndCovertFor<T>(ServiceSettingKey key, T defaultValue = default)
        {
            string value = GetValueFor(key)?.Value;
            if (value == null)
                return defaultValue;
            try
            {
                Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                if (type == typeof(string))
                    return (T)(object)value;
                if (type.IsEnum)
                    return (T)Enum.Parse(type, value.Trim(), true);
                return (T)Convert.ChangeType(value.Trim(), type, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is InvalidCastException || ex is OverflowException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// The default text of a setting the device has not been sent, or null where it has none.
        /// </summary>
        public static string GetDefaultValueFor(ServiceSettingKey key)
        {
            return DefaultValues.TryGetValue(key, out string value) ? value : null;
        }

        /// <summary>
        /// Stores the setting, replacing the one with the same key.
        /// </summary>
        public static void SetServiceSetting(ServiceSetting setting)
        {
            var settings = ServiceSettings;
            if (settings == null)
                return;
            settings.RemoveAll(x => x.Key == setting.Key);
            settings.Add(setting);
        }

        /// <summary>
        /// The detection mode and threshold configured for a compliance check; <see cref="FacePropertyDetectionModes.NONE"/> where the check is off.
        /// </summary>
        public static (FacePropertyDetectionModes mode, byte threshold) GetComplianceThreshold(ComplianceValueType type, byte defaultThreshold)
        {
            switch (type)
            {
                case ComplianceValueType.MASK:
                    return GetComplianceThreshold(ServiceSettingKey.ENABLE_MASK_DETECTION, ServiceSettingKey.MASK_DETECTION_MODE, ServiceSettingKey.MASK_DETECTION_THRESHOLD, defaultThreshold);
                case ComplianceValueType.HAT:
                    return GetComplianceThreshold(ServiceSettingKey.ENABLE_HAT_DETECTION, ServiceSettingKey.HAT_DETECTION_MODE, ServiceSettingKey.HAT_DETECTION_THRESHOLD, defaultThreshold);
                case ComplianceValueType.LIVENESS:
                    return (GetValueAndCovertFor(ServiceSettingKey.CLIENT_FACE_LIVENESS_MODE, FacePropertyDetectionModes.NONE),
                        GetValueAndCovertFor(ServiceSettingKey.CLIENT_FACE_LIVENESS_CONFIDENCE_THRESHOLD, defaultThreshold));
                default:
                    return (FacePropertyDetectionModes.NONE, defaultThreshold);
            }
        }

        private static (FacePropertyDetectionModes mode, byte threshold) GetComplianceThreshold(ServiceSettingKey enabledKey, ServiceSettingKey modeKey, ServiceSettingKey thresholdKey, byte defaultThreshold)
        {
            if (!GetValueAndCovertFor(enabledKey, false))
                return (FacePropertyDetectionModes.NONE, defaultThreshold);
            var mode = GetValueAndCovertFor(modeKey, FacePropertyDetectionModes.DETECT);
            return (mode, GetValueAndCovertFor(thresholdKey, defaultThreshold));
        }
    }
}
