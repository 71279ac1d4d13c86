using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    /// <summary>
    /// List of whole user records.
    /// </summary>
    [DataContract]
    internal class UsersData
    {
        [DataMember(Name = "users")]
        public List<UserData> Users { get; set; }

        /// <summary>
        /// Starts the list empty so callers can add users at once.
        /// </summary>
        public UsersData()
        {
            Users = new List<UserData>();
        }
    }
}
