/*
 * Names the two states a connection can be in.
 */
namespace Utility
{
    public enum ConnectionStatus
    {
        /// <summary>
        /// Value zero, so default(ConnectionStatus) is CONNECTED.
        /// </summary>
        CONNECTED,
        NOT_CONNECTED
    }
}
