/*
 * Carries a message and its description, with a flag marking it as a warning.
 */
using CsvHelper;
using System.Collections.Concurrent;

namespace NCheck.Core.Util
{
    public class WarningMessageInfo
    {
        public string Message { get; set; }
        public string Description { get; set; }
        public bool IsWarning { get; set; }
    }
}
