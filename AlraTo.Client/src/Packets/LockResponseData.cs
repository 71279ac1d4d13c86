using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    /// <summary>
    /// Lock response data packet
    /// </summary>
    [DataContract]
    internal class LockResponseData
    {
        /// <summary>
        /// Get or set lock UID
        /// </summary>
        [DataMember(Name = "lock_uid")]
        internal string LockUID { get; set; }
    }
}
