/*
 * Holds one setting as a key and a string value. Three possible JSON spellings of each, device,
 * group and custom, all feed the same two public properties, so one type can read any of the three
 * payload shapes.
 */
using Newtonsoft.Json;

namespace NCheck.Core.Model
{
    public class DeviceSettings
    {
        private DeviceSettingKey deviceSettingKey;

        [JsonProperty("deviceSettingKey")]
        public DeviceSettingKey DeviceSettingKey
        {
            get => deviceSettingKey;
            set
            {
                deviceSettingKey = value;
            }
        }

        /// <summary>
        /// These private, setter-only properties are read by Newtonsoft only because of
        /// JsonProperty, and they are never written. For example, reading {"groupSettingValue":"5"}
        /// and writing it back yields {"deviceSettingValue":"5"}. If several spellings arrive
        /// together, the one applied last wins.
        /// </summary>
        [JsonProperty("groupSettingKey")]
        private DeviceSettingKey SettingKey { set => this.DeviceSettingKey = value; }

        [JsonProperty("customSettingKey")]
        private DeviceSettingKey CustomSettingKey { set => this.DeviceSettingKey = value; }

        private string deviceSettingValue;

        [JsonProperty("deviceSettingValue")]
        public string DeviceSettingValue
        {
            get => deviceSettingValue;
            set
            {
                deviceSettingValue = value;
            }
        }

        [JsonProperty("groupSettingValue")]
        private string GroupSettingValue { set => DeviceSettingValue = value; }

        [JsonProperty("customSettingValue")]
        private string CustomSettingValue { set => DeviceSettingValue = value; }
    }
}
