/*
 * Defines the internal lock states, including a lock held by another owner.
 */
namespace AlraTo.Client.Enums
{
    internal enum LockState
    {
        Broken = 0,
        Unlocked = 1,
        Locking = 2,
        Locked = 3,
        LockHeldByAnother = 4,
    }
}
