
/*
 * Error event reasons, numbered by position from OFFLINE at 0 to VerificationFailed at 24.
 */
namespace NCheck.Core.Model
{
    /// <summary>
    /// The converter is constructed with ERROR, which is 8, while the zero default is OFFLINE, so
    /// default(ErrorEventType) and the converter argument differ.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(NCheck.Core.Util.JsonEnumConverter<ErrorEventType>), ERROR, "ErrorEventType")]
    public enum ErrorEventType
    {
        OFFLINE,
        UNIDENTIFIED,
        LOCATION_RESTRICTED,
        BLACKLIST,
        NO_TEMPLATES_AVAILABLE, 
        TASK_NOT_AVAILABLE , 
        FAILED_TO_EXTRACT ,
        UNSUPPORTED_MODALITY ,
        ERROR,
        MULTIPLE_MATCHING,
        RESTRICTED_LEAVE ,
        SPOOF_DETECTED ,
        BAD_OBJECT ,
        BAD_DYNAMIC_RANGE ,
        BAD_EXPOSURE ,
        BAD_SHARPNESS ,
        TOO_NOISY,
        BAD_CONTRAST ,
        BAD_LIGHTING ,
        OCCLUSION ,
        BAD_POSE ,
        BIOMETRIC_MATCHER_ERROR,
        OBJECT_NOT_FOUND,
        CloseMatching,
        VerificationFailed
    }
}
