/*
 * Maps a ClientType to a new client: UMX_Native gives a UMXClient, UMX_C_Wrapper gives a
 * UMXClient_C, and any other value returns null.
 */
using AlraTo.Client.Enums;

namespace AlraTo.Client
{
    public class ClientFactory
    {
        public IClient Client(ClientType type)
        {
            switch (type)
            {
                case ClientType.UMX_Native:
                    return new UMXClient();
                case ClientType.UMX_C_Wrapper:
                    return new UMXClient_C();
                default:
                    return null;
            }
            
        }
    }
}
