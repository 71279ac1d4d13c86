/*
 * Carries a single user count read from the count key.
 */
using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    [DataContract]
    internal class UserCountData
    {
        [DataMember(Name = "count")]
        public int Count { get; set; }
    }
}
