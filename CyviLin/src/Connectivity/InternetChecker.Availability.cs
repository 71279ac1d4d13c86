/*
 * Reports whether the network can be reached by opening a read stream to a fixed HTTP endpoint
 * with WebClient. Any exception, such as a DNS, connection, timeout or HTTP error status failure,
 * yields false. The stream is disposed without being read.
 */
using NCheck.Core.Util.URLUtils;
using Prism.Events;
using System.Net.Http;
using System.Runtime.CompilerServices;
using ILogger = NCheck.Core.LoggerUtil.ILogger;
using LoggerManager = NCheck.Core.LoggerUtil.LoggerManager;

namespace Connectivity
{
    internal static partial class InternetChecker
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsInternetAvailable()
        {
            try
            {
                using (var client = new System.Net.WebClient())
                {
                    using (client.OpenRead("http://clients3.google.com/generate_204"))
                    {
                        return true;
                    }
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
