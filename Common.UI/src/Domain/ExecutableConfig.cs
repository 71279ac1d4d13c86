/*
 * Settings for one external action: target URL, seconds to wait first, data entries.
 */
using System.Collections.Generic;

namespace Common.UI.Domain
{
    public class ExecutableConfig
    {
        public string url { get; set; }
        public int delay { get; set; }
        public List<ExecutableData> data { get; set; }
    }
}
