/*
 * Shared static connection status; until assigned, it reads CONNECTED, the enum's zero value.
 */
namespace NCheck.Core.Util
{
    public enum ConnectionStatus { CONNECTED, NOT_CONNECTED }
    public static class ConnectionUtils
    {
        public static ConnectionStatus ConnectionStatus ;
    }
}
