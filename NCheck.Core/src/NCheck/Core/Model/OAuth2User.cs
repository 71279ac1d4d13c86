/*
 * Holds a user name, password and linked people, mapped to the oauth2user table and written to
 * JSON under the keys id, username, password and users.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Configuration;

namespace NCheck.Core.Model
{
    [Serializable, SettingsSerializeAs(SettingsSerializeAs.Xml)]
    [Table("oauth2user")]
    public class OAuth2User
    {
        [JsonProperty("id")]
        public long OAuth2UserID { get; set; }

        [JsonProperty("username")]
        public string UserName { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        /// <summary>
        /// The JSON key is users even though the property is named People.
        /// </summary>
        [JsonProperty("users")]
        public virtual List<Person> People { get; set; }
    }
}
