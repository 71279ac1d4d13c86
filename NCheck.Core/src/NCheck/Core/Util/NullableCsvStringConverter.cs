/*
 * CSV string conversion that reads an empty field as null and returns any other text unchanged,
 * including whitespace-only text.
 */
using CsvHelper;
using System.Collections.Concurrent;

namespace NCheck.Core.Util
{
    using CsvHelper.Configuration;
    using CsvHelper.TypeConversion;

    public class NullableCsvStringConverter : StringConverter
    {
        public override object ConvertFromString(string text, IReaderRow row, MemberMapData memberMapData)
        {
            if (text == string.Empty)
            {
                return null;
            }
            return text;
        }
    }
}
