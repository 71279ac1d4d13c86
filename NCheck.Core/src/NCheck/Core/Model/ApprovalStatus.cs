/*
 * Approval state serialised through JsonEnumConverter, which is given NONE and the name
 * "ApprovalStatus".
 */
using Newtonsoft.Json;

namespace NCheck.Core.Model
{
    [JsonConverter(typeof(NCheck.Core.Util.JsonEnumConverter<ApprovalStatus>), ApprovalStatus.NONE, "ApprovalStatus")]
    public enum ApprovalStatus
    {
        APPROVED = 0,
        NONE = 1,
        REJECTED = 2
    }
}
