/*
 * Data contract for a user's card list: user id under "user_uuid", and "cards" may be absent.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    [DataContract]
    class UserCardDatas
    {
        [DataMember(Name = "user_uuid")]
        public string UserID;
        [DataMember(Name = "cards", IsRequired = false)]
        public List<UserCardData> cards {get;set;}
    }
}
