/*
 * Enrollment state of authentication data, numbered implicitly from 0. It is handed to
 * JsonEnumConverter along with PENDING_ENROLLMENT and the type name.
 */
using Newtonsoft.Json;

namespace NCheck.Core.Model
{
    [JsonConverter(typeof(NCheck.Core.Util.JsonEnumConverter<AuthenticationDataStatus>), AuthenticationDataStatus.PENDING_ENROLLMENT, "AuthenticationDataStatus") ]
    public enum AuthenticationDataStatus
    {
        PENDING_ENROLLMENT,
        PENDING_DELETION,
        FAILED_ENROLLMENT,
        SUCCESS_ENROLLMENT
    }
}
