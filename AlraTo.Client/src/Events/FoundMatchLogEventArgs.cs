namespace AlraTo.Client.Events
{
    /// <summary>
    /// Match log found by the monitor; ResultInfo keeps the log's additional data as it came.
    /// </summary>
    public class FoundMatchLogEventArgs : MatchLogEventArgs
    {
        public string ResultInfo { get; set; }
    }
}
