/*
 * Holds one shared connection status in a static field.
 */
namespace Utility
{
    public static class ConnectionUtils
    {
        /// <summary>
        /// Writable and never initialized here, so it starts as CONNECTED, the enum's zero value.
        /// </summary>
        public static ConnectionStatus ConnectionStatus;
    }
}
