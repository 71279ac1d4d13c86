// Stand-in for the biometric SDK's core (namespace Neurotec), which cannot be had here:
// the error interface the callers test for, and the exception this stand-in throws.
using System;

namespace Neurotec
{
    public interface INeurotecException
    {
        int Code { get; }
    }

    public class NeurotecException : Exception, INeurotecException
    {
        public NeurotecException(int code, string message) : base(message)
        {
            Code = code;
        }

        public int Code { get; }
    }
}
