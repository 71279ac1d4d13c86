using Newtonsoft.Json;

namespace NCheck.Core.Model
{
    [JsonConverter(typeof(eZ9luw3vhRagJV3XYI.zqFyZZ8HEADxZebLoR<ApprovalStatus>), ApprovalStatus.NONE, "ApprovalStatus")]
    public enum ApprovalStatus
    {
        APPROVED = 0,
        NONE = 1,
        REJECTED = 2
    }
}
