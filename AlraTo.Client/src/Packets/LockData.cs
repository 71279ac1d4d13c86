using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    /// <summary>
    /// Login sent with a lock request.
    /// </summary>
    [DataContract]
    internal class LockData
    {
        [DataMember(Name = "id")]
        public string ID { get; set; }

        [DataMember(Name = "password")]
        public string Password { get; set; }
    }
}
