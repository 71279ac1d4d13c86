// Stand-in for the network iris/face access terminal: starts TerminalServer on 127.0.0.1 at the
// port given (default 9980) and the UDP discovery responder, until Enter is pressed.
using System;

namespace TerminalStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 9980;
            int discoveryPort = args.Length > 1 ? int.Parse(args[1]) : TerminalServer.DiscoveryPort;
            using (TerminalServer server = new TerminalServer(port))
            {
                server.Start();
                server.StartDiscovery(discoveryPort);
                Console.WriteLine("Terminal stand-in listening on http://127.0.0.1:{0}/1.0/ and UDP {1}. Press Enter to stop.", port, discoveryPort);
                Console.ReadLine();
            }
        }
    }
}
