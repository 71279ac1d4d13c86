using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using NCheck.Core.Service;
using Prism.Ioc;

namespace NCheck.Core.Networking
{
    /// <summary>
    /// Finds the servers of one type on the local network: broadcasts the type's name over UDP
    /// and collects the answers ("name:port", sent back from the server's address).
    /// The sorted list of servers that answered lately is reported through <see cref="BeaconsUpdated"/>.
    /// </summary>
    public class Probe : IDisposable
    {
        /// <summary>The UDP port the servers listen on for probes.</summary>
        public const int DiscoveryPort = 35891;

        private static readonly TimeSpan ProbeInterval = TimeSpan.FromSeconds(2);
        private static readonly TimeSpan BeaconTimeout = TimeSpan.FromSeconds(10);

        private readonly string _beaconType;
        private readonly Dictionary<IPEndPoint, BeaconLocation> _beacons = new Dictionary<IPEndPoint, BeaconLocation>();
        private UdpClient _udpClient;
        private Thread _thread;
        private volatile bool _running;

        public event Action<IEnumerable<BeaconLocation>> BeaconsUpdated;

        public event Action OnStopped;

        public Probe(string beaconType)
        {
            _beaconType = beaconType;
            DiscoveryEndPoint = SettingsEndPoint() ?? new IPEndPoint(IPAddress.Broadcast, DiscoveryPort);
        }

        /// <summary>Where the probe is sent: the program's DiscoveryAddress setting, else the broadcast address and <see cref="DiscoveryPort"/>.</summary>
        public IPEndPoint DiscoveryEndPoint { get; set; }

        private static IPEndPoint SettingsEndPoint()
        {
            var container = ContainerLocator.Current;
            if (container == null || !container.IsRegistered(typeof(INCheckSettings)))
                return null;
            string address = container.Resolve<INCheckSettings>().Settings?.DiscoveryAddress;
            int separator = address?.LastIndexOf(':') ?? -1;
            if (separator < 0)
                return null;
            return new IPEndPoint(IPAddress.Parse(address.Substring(0, separator)), int.Parse(address.Substring(separator + 1), CultureInfo.InvariantCulture));
        }

        public void Start()
        {
            _udpClient = new UdpClient(new IPEndPoint(IPAddress.Any, 0)) { EnableBroadcast = true };
            _udpClient.Client.ReceiveTimeout = (int)ProbeInterval.TotalMilliseconds;
            _running = true;
            _thread = new Thread(Run) { IsBackground = true, Name = "Probe " + _beaconType };
            _thread.Start();
        }

        public void Stop()
        {
            if (!_running)
                return;
            _running = false;
            _udpClient?.Close();
            if (_thread != null && _thread != Thread.CurrentThread)
                _thread.Join();
        }

        public void Dispose()
        {
            Stop();
        }

        private void Run()
        {
            byte[] request = Encoding.UTF8.GetBytes(_beaconType);
            try
            {
                while (_running)
                {
                    _udpClient.Send(request, request.Length, DiscoveryEndPoint);
                    DateTime roundEnd = DateTime.UtcNow + ProbeInterval;
                    bool changed = false;
                    while (_running && DateTime.UtcNow < roundEnd)
                    {
                        try
                        {
                            IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                            byte[] answer = _udpClient.Receive(ref remote);
                            changed |= AddBeacon(Encoding.UTF8.GetString(answer), remote.Address);
                        }
                        catch (SocketException ex) when (ex.SocketErrorCode == SocketError.TimedOut || ex.SocketErrorCode == SocketError.ConnectionReset)
                        {
                        }
                    }
                    changed |= RemoveExpiredBeacons();
                    if (changed && _running)
                        BeaconsUpdated?.Invoke(_beacons.Values.OrderBy(x => x.Address, global::Networking.IPEndPointComparer.Instance).ToList());
                }
            }
            catch (ObjectDisposedException)
            {
            }
            catch (SocketException) when (!_running)
            {
            }
            finally
            {
                _running = false;
                _udpClient?.Close();
                OnStopped?.Invoke();
            }
        }

        private bool AddBeacon(string answer, IPAddress address)
        {
            int separator = answer.LastIndexOf(':');
            if (separator < 0 || answer.Substring(0, separator) != _beaconType)
                return false;
            if (!int.TryParse(answer.Substring(separator + 1), NumberStyles.None, CultureInfo.InvariantCulture, out int port) || port < IPEndPoint.MinPort || port > IPEndPoint.MaxPort)
                return false;

            var endPoint = new IPEndPoint(address, port);
            if (_beacons.TryGetValue(endPoint, out BeaconLocation beacon))
            {
                beacon.LastAdvertised = DateTime.UtcNow;
                return false;
            }
            _beacons.Add(endPoint, new BeaconLocation(endPoint, DateTime.UtcNow));
            return true;
        }

        private bool RemoveExpiredBeacons()
        {
            var expired = _beacons.Where(x => DateTime.UtcNow - x.Value.LastAdvertised > BeaconTimeout).Select(x => x.Key).ToList();
            expired.ForEach(x => _beacons.Remove(x));
            return expired.Count > 0;
        }
    }
}
