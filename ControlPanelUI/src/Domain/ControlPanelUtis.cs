/*
 * Keeps a single static string that starts empty and that any code may overwrite.
 */
namespace ControlPanelUI.Domain
{
    public static class ControlPanelUtis
    {
        public static string SETTINGSSTR = "";
    }
}
