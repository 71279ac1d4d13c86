/*
 * Writes and reads JSON dates as "yyyy-MM-dd HH:mm:ss" text using Newtonsoft's ISO date converter.
 */
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Converters;

namespace App.Serialization
{
    internal class PlainDateTimeConverter : IsoDateTimeConverter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PlainDateTimeConverter()
        {
            // This format has no fractional seconds or offset, so both are dropped when writing.
            base.DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
        }
    }
}
