/*
 * Defines license states and a Prism pub/sub event that carries a state payload.
 */
using Prism.Events;

namespace Licensing.Service
{
    public enum LicenseState
    {
        OBTAIN,
        OBTAINED,
        OBTAIN_FAILED
    }
    public class LicenseStateChangedEvent : PubSubEvent<LicenseState>
    {
    }
}
