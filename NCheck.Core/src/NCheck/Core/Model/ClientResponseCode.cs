/*
 * SUCCESS is 0; the other codes count up implicitly to DATABASE_NOT_FOUND at 7.
 */
namespace NCheck.Core.Model
{
    public enum ClientResponseCode
    {
        SUCCESS=0,
        ERROR,
        DATABASE_LOCKED,
        DATABASE_IN_USED,
        DATABASE_ACCESS_DENIED,
        DATABASE_CORRUPTED,
        DATABASE_WRITE_ERROR,
        DATABASE_NOT_FOUND

    }
}
