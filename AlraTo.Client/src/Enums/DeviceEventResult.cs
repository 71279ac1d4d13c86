/*
 * Device event outcomes, numbered in order: Success 0, Fail 1, Unknown 2.
 */
namespace AlraTo.Client.Enums
{
    public enum DeviceEventResult
    {
        Success = 0,
        Fail,
        Unknown
    }
}
