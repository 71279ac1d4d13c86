/*
 * IsFree returns a constant false, whatever the caller or environment.
 */
using NCheck.Core.Util;

using System.Net.Http;

namespace NCheck.Core.Util
{
    public class ApplicationUtils
    {
        public static bool IsFree()
        {
            return false;
        }
    }
}
