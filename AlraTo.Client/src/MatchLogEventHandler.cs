/*
 * Callback signature for handlers that receive match log event arguments.
 */
using AlraTo.Client.Events;

namespace AlraTo.Client
{
    public delegate void MatchLogEventHandler(MatchLogEventArgs matchLogEventArgs);
}
