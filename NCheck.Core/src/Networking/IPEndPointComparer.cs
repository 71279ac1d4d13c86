/*
 * Supplies a single shared comparer whose Compare orders endpoints by their address text and, when
 * that text ties, by port.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace Networking
{
    internal class IPEndPointComparer : IComparer<IPEndPoint>
    {
        public static readonly IPEndPointComparer Instance = new IPEndPointComparer();

        public int Compare(IPEndPoint a, IPEndPoint b)
        {
            int num = string.Compare(a.Address.ToString(), b.Address.ToString(), StringComparison.Ordinal);
            if (num != 0)
            {
                return num;
            }
            // Subtracting in reverse gives descending ports; ports 80 and 443 yield 363, placing a
            // after b.
            return b.Port - a.Port;
        }
    }
}
