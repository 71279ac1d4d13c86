/*
 * Parameter kinds EVENT 0 to PERIPHERAL_CODE 9; inserting a member shifts later values.
 */
namespace NCheck.Core.Model
{
    public enum ExternalExecutableParameter
    {
        EVENT,
        SEQUENCE_ID,
        TIMESTAMP,
        USER_REF,
        USER_NAME,
        SHIFT_CODE,
        LOCATION,
        USER_STATUS,
        ADDRESS,
        PERIPHERAL_CODE
    }
}
