/*
 * Declares two Prism pub-sub events that both carry a LicensingState, and the three states it can
 * take.
 */
using Prism.Events;

namespace Licensing.Events
{
    public class LicenseStateEvent : PubSubEvent<LicensingState> { }

    public class CheckLicenseStatusEvent : PubSubEvent<LicensingState> { }

    public enum LicensingState
    {
        UNKNOWN,
        OBTAIN_FAILED,
        OBTAINED,
        Active,
        Trial,
    }
}
