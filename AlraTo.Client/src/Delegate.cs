/*
 * Declares two callback signatures, one taking MatchDataEventArgs and one taking MatchResult.
 */
using AlraTo.Client;
using AlraTo.Client.Entities;
using AlraTo.Client.Events;

namespace AlraTo.Client
{
    public delegate void MatchDataEventHandler(MatchDataEventArgs matchDataEventArgs);
    public delegate void MatchResultEventHandler(MatchResult matchData);

}
