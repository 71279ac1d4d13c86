namespace AlraTo.Client.Events
{
    /// <summary>
    /// 출입 제어 로그에서 Match 타입에 대한 구간 
    /// </summary>
    public enum MatchType
    {
        Allowed, 
        Denied, 
        Timeout, 
        Unknown
    }
}
