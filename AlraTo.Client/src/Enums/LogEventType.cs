namespace AlraTo.Client.Enums
{
    /// <summary>
    /// Event Log에 기록되는 이벤트 타입 구성
    /// </summary>
    public enum LogEventType
    {
        AccessControl,
        CardsData,
        CardsDataByPC,
        General,
        InitInfo,
        Network,
        Recognition,
        PCEnrollTimeOut,
        UserData,
        UserDataByPC,
        Unknown,
        All,
    }
}
