/*
 * Compares endpoints by ordinal address text, then by port descending, and exposes one shared
 * instance built in the static constructor.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.CompilerServices;

namespace App.Net.Comparison
{
    internal class EndPointComparer : IComparer<IPEndPoint>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(IPEndPoint a, IPEndPoint b)
        {
            var num = string.Compare(a.Address.ToString(), b.Address.ToString(), StringComparison.Ordinal);
            bool flag = num != 0;
            int result;
            if (flag)
            {
                result = num;
            }
            else
            {
                // Ports lie in 0–65535, so this subtraction cannot overflow; a=80 and b=443 give
                // 363, so 443 sorts first.
                result = b.Port - a.Port;
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static EndPointComparer()
        {
            Instance = new EndPointComparer();
        }

        public static readonly EndPointComparer Instance;
    }
}
