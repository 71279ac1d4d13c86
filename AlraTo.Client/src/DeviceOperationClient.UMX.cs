/*
 * A sealed concrete server that takes all its behaviour from ServerBase.
 */
namespace AlraTo.Client
{
    public sealed class UMXServer : ServerBase, IUMXServer, IServer
    {
        public UMXServer() { }
        
    }

}
