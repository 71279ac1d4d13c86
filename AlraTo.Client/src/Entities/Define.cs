/*
 * Negative integer error code constants. -101 to -113 cover image adding, duplicate ID checks,
 * feature queries and enrollment failures. -4003 marks a failed face template, and -4017 and -4018
 * mark images that are too dark or too bright.
 */
namespace AlraTo.Client.Entities
{
    public class Define
    {
        public const int ERROR_ADD_IMAGE_BY_CAMERA = -101;
        public const int ERROR_ADD_IMAGE_BY_PC = -102;
        public const int ERROR_CHECK_DUPLICATION_ID = -103;
        public const int ERROR_QUERY_FEATURE = -104;
        public const int ERROR_ENROLL_ALREADY_EXIST = -105;
        public const int ERROR_ENROLL_FAKE_FACE = -106;
        public const int ERROR_ENROLL_MULTI_FACE = -107;
        public const int ERROR_ENROLL_NOT_NORMAL_FACE = -108;
        public const int ERROR_ENROLL_UNKOWN = -109;
        public const int ERROR_ENROLL_TIMEOUT = -110;
        public const int ERROR_ERNOLL_POTHO_DATA_NULL = -111;
        public const int ERROR_ENROLL_INVALID_PHOTOSIZE = -112;
        public const int ERROR_ENROLL_PARSER_DATA = -113;
        public const int ERROR_FAIL_TO_GET_FACE_TEMPLATE = -4003;
        //Bright Status
        public const int ERROR_TOO_DARK = -4017;
        public const int ERROR_TOO_BRIGHT = -4018;
    }
}
