/*
 * Two callback signatures, each receiving one event-argument object and returning nothing.
 */
using AlraTo.Client.Events;

namespace AlraTo.Client
{
    public delegate void AccessEventLogEventHandler(AccessEventLogEventArgs eventLogEventArgs);

    public delegate void AccessMatchDataEventHandler(AccessMatchDataEventArgs matchDataEventArgs);
}
