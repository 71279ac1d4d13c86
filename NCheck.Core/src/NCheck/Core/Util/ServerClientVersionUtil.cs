/*
 * Holds minimum and compatible server version strings as assignable static fields.
 */
using CsvHelper;
using System.Collections.Concurrent;

namespace NCheck.Core.Util
{
    public static class ServerClientVersionUtil
    {
        public static string MinimumServerVersion = "5.2.0.0";
        public static string CompatibleServerVersion = "5.2.0.0";
    }
}
