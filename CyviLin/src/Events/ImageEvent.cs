using Common.UI.ViewModels;
using NCheck.Core.Model;
using Prism.Events;

namespace CyviLin.Events
{
    /// <summary>
    /// Published when a peripheral has captured the data of an event; its peripheral group registers it
    /// </summary>
    public class ImageEvent : PubSubEvent<(PeripheralBase, RegisterEventData)>
    {
    }
}
