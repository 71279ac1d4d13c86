using System;
using System.Net;

namespace NCheck.Core.Networking
{
    /// <summary>
    /// A server that answered the probe: its address and the port it serves on.
    /// </summary>
    public class BeaconLocation
    {
        public BeaconLocation(IPEndPoint address, DateTime lastAdvertised)
        {
            Address = address;
            LastAdvertised = lastAdvertised;
        }

        public IPEndPoint Address { get; private set; }

        public DateTime LastAdvertised { get; internal set; }

        public override string ToString()
        {
            return Address.ToString();
        }
    }
}
