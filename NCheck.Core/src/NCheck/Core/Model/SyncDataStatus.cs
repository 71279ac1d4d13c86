/*
 * Sync progress markers: SYNC_STARTED is 0 and SYNC_FINISHED is 1.
 */
namespace NCheck.Core.Model
{
    public enum SyncDataStatus
    {
        SYNC_STARTED,
        SYNC_FINISHED
    }
}
