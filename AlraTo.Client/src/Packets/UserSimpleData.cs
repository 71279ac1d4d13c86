using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    /// <summary>
    /// User UUID and name as listed.
    /// </summary>
    [DataContract]
    internal class UserSimpleData
    {
        [DataMember(Name = "user_uuid")]
        public string UserUUID { get; set; }

        [DataMember(Name = "user_name")]
        public string UserName { get; set; }
    }
}
