namespace ControPanelLiteUI.Domain
{
    public static class ControlPanelLiteUtils
    {
        public static string SETTINGSSTR = "";

    }
}
