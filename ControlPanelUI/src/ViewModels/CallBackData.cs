/*
 * JSON payload carrying device info, its service settings and a device token, mapped from
 * camelCase names by Newtonsoft.Json attributes.
 */
using NCheck.Core.Model;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ControlPanelUI.ViewModels
{
    public class CallBackData
    {
        [JsonProperty("deviceInfo")]
        public Device DeviceInfo { get; set; }
        [JsonProperty("serviceSettings")]
        public List<ServiceSetting> ServiceSettings { get; set; }
        [JsonProperty("deviceToken")]
        public string DeviceToken { get; set; }
    }
}
