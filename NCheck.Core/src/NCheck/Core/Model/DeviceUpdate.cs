/*
 * Holds one device update record for JSON: a key object, the time of the last update and an id for
 * that update. Each is a plain field behind a property with no other logic.
 */
namespace NCheck.Core.Model
{
    using Newtonsoft.Json;
    using System;

    public class DeviceUpdate
    {
        private DeviceUpdateKey _deviceUpdateKey;

        /// <summary>
        /// Palausttaa <see cref="DeviceUpdateKey"/>-objektin. 
        /// </summary>
        [JsonProperty("deviceUpdateKey")]
        public DeviceUpdateKey deviceUpdateKey
        {
            get => _deviceUpdateKey;
            set => _deviceUpdateKey = value;
        }

        private DateTime _lastUpdate;

        /// <summary>
        /// DateTime is a value type, so a payload without lastUpdate leaves DateTime.MinValue here.
        /// </summary>
        [JsonProperty("lastUpdate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime lastUpdate {
            get => _lastUpdate;
            set => _lastUpdate = value;
        }

        private long _lastUpdateId;

        [JsonProperty("lastUpdateId")]
        public long LastUpdateId { 
            get => _lastUpdateId;
            set => _lastUpdateId = value;
        }
    }
}
