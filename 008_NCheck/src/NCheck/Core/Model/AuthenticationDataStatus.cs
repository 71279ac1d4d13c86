using Newtonsoft.Json;

namespace NCheck.Core.Model
{
    [JsonConverter(typeof(eZ9luw3vhRagJV3XYI.zqFyZZ8HEADxZebLoR<AuthenticationDataStatus>), AuthenticationDataStatus.PENDING_ENROLLMENT, "AuthenticationDataStatus") ]
    public enum AuthenticationDataStatus
    {
        PENDING_ENROLLMENT,
        PENDING_DELETION,
        FAILED_ENROLLMENT,
        SUCCESS_ENROLLMENT
    }
}
