/*
 * Sorts endpoints by address text, then by descending port.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace App.Networking
{
    internal class EndPointComparer : IComparer<System.Net.IPEndPoint>
    {
        public static readonly EndPointComparer Instance = new EndPointComparer();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(System.Net.IPEndPoint a, System.Net.IPEndPoint b)
        {
            int comparison = String.Compare(a.Address.ToString(), b.Address.ToString(), StringComparison.Ordinal);
            if (comparison != 0)
            {
                return comparison;
            }
            // Subtracting a from b puts higher ports first, so 443 sorts before 80; port ranges
            // cannot overflow.
            return b.Port - a.Port;
        }
    }
}
