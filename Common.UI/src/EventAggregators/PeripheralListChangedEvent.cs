/*
 * Prism pub/sub event whose payload is the changed list of peripherals.
 */
using NCheck.Core.Model;
using Prism.Events;
using System.Collections.Generic;

namespace Common.UI.EventAggregators
{
    public class PeripheralListChangedEvent : PubSubEvent<IList<Peripheral>>
    {
    }
}
