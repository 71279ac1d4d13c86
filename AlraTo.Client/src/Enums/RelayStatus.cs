namespace AlraTo.Client.Enums
{
    /// <summary>
    /// Relay state as the device reports it: 0 off, 1 on, -1 error.
    /// </summary>
    public enum RelayStatus
    {
        Error = -1,
        Off = 0,
        On = 1,
    }
}
