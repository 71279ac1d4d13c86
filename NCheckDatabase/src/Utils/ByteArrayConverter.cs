using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace NCheckDatabase.Utils
{
    /// <summary>
    /// Writes a byte array as a Base64 string and reads it back from a Base64 string or from an array of numbers.
    /// </summary>
    public class ByteArrayConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(byte[]);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            writer.WriteValue(Convert.ToBase64String((byte[])value));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            if (reader.TokenType == JsonToken.String)
            {
                return Convert.FromBase64String((string)reader.Value);
            }
            var bytes = new List<byte>();
            while (reader.Read() && reader.TokenType != JsonToken.EndArray)
            {
                bytes.Add(Convert.ToByte(reader.Value));
            }
            return bytes.ToArray();
        }
    }
}
