/*
 * Carries an extracted face template as a single string read from the items key.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace AlraTo.Client.Packets
{
    [DataContract]
    internal class FaceExctractTemplateData
    {
        [DataMember(Name = "items")]
        public string FaceTemplate { get; set; }
    }
}
