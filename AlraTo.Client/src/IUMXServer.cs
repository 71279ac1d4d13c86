namespace AlraTo.Client
{
    /// <summary>
    /// Server side of the terminal connection, as UMXServer offers it.
    /// </summary>
    public interface IUMXServer : IServer
    {
    }
}
