/*
 * Lets Json.NET read and write TimeSpan values as a plain number of seconds, using the invariant
 * culture.
 */
using CsvHelper;
using System;
using System.Collections.Concurrent;

namespace NCheck.Core.Util
{
    using System;
    using System.Globalization;

    using Newtonsoft.Json;

    public class JsonSecondsToTimeSpanConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(TimeSpan) == objectType;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                // Reads the token as a count of seconds, so a value of 1.5 becomes 00:00:01.500.
                return TimeSpan.FromSeconds(Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture));
            }
            catch (Exception)
            {
                // Any value that fails to convert, such as a non-numeric string, gives a zero
                // TimeSpan.
                return TimeSpan.FromSeconds(0);
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Written raw, so the number has no quotes; two minutes is written as 120.
            writer.WriteRawValue(((TimeSpan)value).TotalSeconds.ToString(CultureInfo.InvariantCulture));
        }
    }
}
