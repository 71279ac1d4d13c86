/*
 * Models a print request in JSON as a path, a PDF flag and a list of key/value parameters.
 * CustomArrayConverter is read-only and lets a List<T> field accept either a JSON array or one
 * lone object.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ControlPanelUI.ViewModels
{
    class PrintTicketParams
    {
        [JsonProperty("key")]
        public string Key { get; set; }
        [JsonProperty("value")]
        public string Value { get; set; }
    }
    class PrintTicketData
    {
        [JsonProperty("path")]
        public string Path { get; set; }

        [JsonProperty("usePDF")]
        public bool UsePdf { get; set; }

        [JsonProperty("params")]
        public List<PrintTicketParams> Params { get; set; }
    }

    class CustomArrayConverter<T> : JsonConverter
    {
        public override bool CanConvert(System.Type objectType)
        {
            // Matches only the exact List<T> type, not other collection types.
            return objectType == typeof(List<T>);
        }

        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            var token = Newtonsoft.Json.Linq.JToken.Load(reader);

            if (token.Type == Newtonsoft.Json.Linq.JTokenType.Array)
                return token.ToObject<List<T>>();

            // Example: a lone {"key":"a","value":"b"} with T as PrintTicketParams becomes a list
            // holding one item.
            return new List<T> { token.ToObject<T>() };
        }

        /// <summary>
        /// With CanWrite false, Newtonsoft.Json writes with its default logic, so WriteJson is not
        /// called.
        /// </summary>
        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new System.NotSupportedException();
        }
    }
}
