/*
 * Defines two response shapes. The first is a generic paged result with an error number and
 * message, a status code and reason phrase, an items array of any element type, and paging fields.
 * The second is a plain list of user ID strings under the list key.
 */
using System.Collections.Generic;

using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace AlraTo.Client.Packets
{
    [DataContract]
    internal class PhotoEnrollResponseData<TItem>
    {
        [DataMember(Name = "error_no")]
        public int ErrorNo { get; set; }

        [DataMember(Name = "error_message")]
        public string ErrorMessage { get; set; }

        [DataMember(Name = "status_code")]
        public int StatusCode { get; set; }

        [DataMember(Name = "reason_phrase")]
        public string ReasonPhrase { get; set; }

        [DataMember(Name = "items")]
        public TItem[] Items { get; set; }

        [DataMember(Name = "page")]
        public int Page { get; set; }

        [DataMember(Name = "page_size")]
        public int PageSize { get; set; }

        [DataMember(Name = "total")]
        public int Total { get; set; }

        [DataMember(Name = "has_more")]
        public bool HasMore { get; set; }
    }

    [DataContract]
    public class UserIDsData
    {
        [DataMember(Name = "list")]
        public List<string> UUIDs { get; set; }

        /// <summary>
        /// Starts the list empty so callers can add IDs at once; DataContractJsonSerializer does
        /// not run constructors, so a deserialized object with no list key has null UUIDs.
        /// </summary>
        public UserIDsData() 
        {
            UUIDs = new List<string>();
        }
    }
}
