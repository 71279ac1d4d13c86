using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AlraTo.Client.Packets
{
    /// <summary>
    /// Card number read by the terminal.
    /// </summary>
    [DataContract]
    internal class CardData
    {
        [DataMember(Name = "card")]
        public string card { get; set; }
    }
}
