namespace AlraTo.Client.Entities
{
    /// <summary>
    /// Repeat unit of a schedule.
    /// </summary>
    public enum Schedule_Repeat_Type             //반복 단위
    {
        Weekly = 0x00,                                  //주간 반복
        Daily = 0x01,                                   //일간 반복
    }
}
