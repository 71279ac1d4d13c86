namespace AlraTo.Client.Entities
{
    /// <summary>
    /// Whether a schedule applies to the device or to a user.
    /// </summary>
    public enum Schedule_Type          //적용 대상
    {
        Device = 0x00,                      //장치(디바이스)
        User = 0x01,                        //사용자
    }
}
