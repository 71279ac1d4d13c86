/*
 * Shares one view model instance process-wide through a settable static property.
 */
using ControlPanelUI.ViewModels;

namespace ControlPanelUI.Domain
{
    public static class NavigationHelper
    {
        public static ControlPanelUserControlViewModel ControlPanelUserControlViewModel{ get; set; }
    }
}
