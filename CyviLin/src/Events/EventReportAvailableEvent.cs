using NCheck.Core.Model;
using Prism.Events;

namespace CyviLin.Events
{
    /// <summary>
    /// Published when the report of a recorded event has arrived; the results view shows it
    /// </summary>
    public class EventReportAvailableEvent : PubSubEvent<EventReport>
    {
    }
}
