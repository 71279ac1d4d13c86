namespace AlraTo.Client.Enums
{
    /// <summary>
    /// Door sensor state as the device reports it: 0 off, 1 on, -1 error.
    /// </summary>
    public enum DoorSensorStatus
    {
        Error = -1,
        Off = 0,
        On = 1,
    }
}
