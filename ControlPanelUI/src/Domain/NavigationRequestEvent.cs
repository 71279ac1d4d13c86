/*
 * Defines a Prism pub-sub event whose payload carries a URL and an operation string from
 * publishers to subscribers.
 */
using Prism.Events;

namespace ControlPanelUI.Domain
{
    public class NavigationRequestEvent : PubSubEvent<RequestControlPanelNavigationParams>
    {
    }

    public class RequestControlPanelNavigationParams
    {
        public string Url { get; set; }
        public string RequestOperation { get; set; }
    }
}
