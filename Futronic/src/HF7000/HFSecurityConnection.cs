/*
 * Declares an internal class whose only member is an empty constructor.
 */
using System.Windows;
using System.Runtime.CompilerServices;
using Neurotec.NCheck.PeripheralSDK;

namespace HF7000
{
    class HFSecurityConnection
    {
        public HFSecurityConnection()
        {
        }
    }
}
