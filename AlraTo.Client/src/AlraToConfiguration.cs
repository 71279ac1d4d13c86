/*
 * Enumerations for client type, iris algorithm, iris image format and eye side. The format and eye
 * values start at 1, not 0.
 */
namespace AlraTo.Client
{
    public enum ClientType
    {
        UMX_Native,
        UMX_C_Wrapper,
        FMX
    }


    // to support Match2.
    public enum IrisAlgoType
    {
        CMID_IRIS_DT,   // current version
        CMID_IRIS_NT    // new version
    }

    public enum IrisImageFormat
    {
        CMID_IRIS_BMP_FORMAT = 1,
        CMID_IRIS_RAW_FORMAT = 2,
    };
    public enum IrisWhichType
    {
        CMID_IRIS_LEFT = 1,
        CMID_IRIS_RIGHT = 2
    };
}
