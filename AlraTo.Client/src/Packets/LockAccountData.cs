using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    /// <summary>
    /// Login and new password sent to change the lock password.
    /// </summary>
    [DataContract]
    internal class LockAccountData
    {
        [DataMember(Name = "id")]
        public string ID { get; set; }

        [DataMember(Name = "password")]
        public string Password { get; set; }

        [DataMember(Name = "new_password")]
        public string NewPassword { get; set; }
    }
}
