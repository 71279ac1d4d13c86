/*
 * Reads enum values from JSON by name. Names the enum defines go to the string enum converter,
 * while null tokens and unknown names return a fallback value. Writing is left to the base
 * converter.
 */
using CsvHelper;
using System;
using System.Collections.Concurrent;

namespace NCheck.Core.Util
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    using System;

    internal class JsonEnumConverter<TEnum> : StringEnumConverter
    {
        private readonly TEnum defaultValue;
        private string name;
        /// <summary>
        /// With this constructor the fallback is default(TEnum).
        /// </summary>
        public JsonEnumConverter()
        {
        }

        public JsonEnumConverter(TEnum defaultValue, string name)
        {
            this.defaultValue = defaultValue;
            this.name = name;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // The check is case-sensitive and matches names only, so a numeric token such as 1
            // also yields the fallback.
            if (reader.Value != null && Enum.IsDefined(typeof(TEnum), reader.Value.ToString()))
            {
                return base.ReadJson(reader, objectType, existingValue, serializer);
            }
            return defaultValue;
        }
    }
}
