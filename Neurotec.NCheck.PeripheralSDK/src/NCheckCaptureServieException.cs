/*
 * Message-less exception that ExternalCaptureDevice.Connect throws when a module yields no service
 * instance.
 */
using System;

namespace Neurotec.NCheck.PeripheralSDK
{
    public class NCheckCaptureServieException : Exception
    {
        public NCheckCaptureServieException()
        {

        }
    }
}
