
/*
 * Authentication outcome codes, serialised by Newtonsoft.Json through JsonEnumConverter, which is
 * constructed with UNKNOWN and the type name. Members after UNKNOWN = 0 count up implicitly, so
 * USER_NOT_FOUND is 12.
 */
namespace NCheck.Core.Model
{
    [Newtonsoft.Json.JsonConverter(typeof(NCheck.Core.Util.JsonEnumConverter<AuthenticationError>), AuthenticationError.UNKNOWN, "AuthenticationError")]
    public enum AuthenticationError
    {
        UNKNOWN = 0,
        OK  ,
        NO_MATCHING,
        DUPLICATE_FOUND,
        ACTIVATION_ERROR,
        INITIALIZING_ERROR,
        EXTRACTION_ERROR,
        VERIFICATION_ERROR,
        IDENTIFICATION_ERROR,
        ENROLLMENT_ERROR,
        DELETE_ERROR,  
        NOT_ALLOWED,
        USER_NOT_FOUND, 

    }
}
