/*
 * Disconnection notice with a message; LockingConnection fills IPAddress as address:port.
 */
namespace AlraTo.Client.Events
{
    public class DisconnectedEventArgs : Entities.ClientInfo
    {
        public string Message { get; set; }
    }
}
