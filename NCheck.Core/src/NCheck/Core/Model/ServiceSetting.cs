/*
 * Key/value setting row that serves both as a database entity, with a store-generated identity
 * key, and as JSON using the keys settingKey and settingValue.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace NCheck.Core.Model
{
    [Serializable]
    public class ServiceSetting
    {
        private long serviceSettingID;
        private string key;
        private string value;

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ServiceSettingID { get => serviceSettingID; set => serviceSettingID = value; }
        [JsonProperty("settingKey")]
        public string Key { get => key; set => key = value; }
        /// <summary>
        /// The this qualifier is needed because the field has the same name as the setter's
        /// implicit value parameter.
        /// </summary>
        [JsonProperty("settingValue")]
        public string Value { get => value; set => this.value = value; }
    }
}
