using System;
using System.Linq;

namespace JsonConverters
{
    // Summary:
    //     Converts a DateTime to and from the "yyyy-MM-dd HH:mm:ss" format for json only
    class DateTimeFormatConverter : Newtonsoft.Json.Converters.IsoDateTimeConverter
    {
        public DateTimeFormatConverter()
        {
            base.DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
        }
    }
}
