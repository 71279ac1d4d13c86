/*
 * Reads and writes JSON dates as year-month-day text with a 24-hour time, and no zone or fraction.
 */
namespace NCheck.Core.Util
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    internal class JsonDateTimeConverter : IsoDateTimeConverter
    {
        public JsonDateTimeConverter()
        {
            this.DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
        }
    }
}
