/*
 * Converts between DateTime values and JSON numbers of milliseconds since midnight 1970-01-01 UTC.
 * Reading adds the number to that epoch, and writing subtracts the epoch and emits the difference
 * as a raw number.
 */
using CsvHelper;
using System;
using System.Collections.Concurrent;

namespace NCheck.Core.Util
{
    using System;
    using System.Globalization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    public class JsnSecondsToDateTimeConverter : DateTimeConverterBase
    {
        private static readonly DateTime UNIX_EPOCH;
        static JsnSecondsToDateTimeConverter() {
            UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // For example, a token of 1500 yields 00:00:01.5 UTC on the epoch day. The token must
            // hold a long, because the unboxing cast fails on any other type.
            return JsnSecondsToDateTimeConverter.UNIX_EPOCH.AddMilliseconds((long)reader.Value);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The invariant culture keeps a dot as the decimal separator for fractional
            // milliseconds.
            try { writer.WriteRawValue(((DateTime)value - JsnSecondsToDateTimeConverter.UNIX_EPOCH).TotalMilliseconds.ToString(CultureInfo.InvariantCulture)); } catch { }
        }
    }
}
