/*
 * Holds a check-in limit and the current check-in count, read from and written to JSON.
 */
namespace NCheck.Core.Model
{
    using Newtonsoft.Json;

    public class CheckInLimitView
    {
        [JsonProperty("checkinLimit")]
        public long CheckinLimit { get; set; }

        [JsonProperty("checkinCount")]
        public long CheckinCount { get; set; }
    }
}
