using System.Net;

namespace Connectivity
{
    static partial class InternetChecker
    {
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool HasInternetAccess()
        {
            try
            {
                using (var client = new WebClient())
                {
                    // Getting a response stream at all counts as access; the body is never read,
                    // and disposing the stream closes the connection.
                    using (var stream = client.OpenRead("http://clients3.google.com/generate_204"))
                    {
                        return true;
                    }
                }
            }
            catch
            {
                // Any exception, such as a DNS failure or an error status, is reported as no
                // access.
                return false;
            }
        }
    }
}
