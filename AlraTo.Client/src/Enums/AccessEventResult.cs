/*
 * Outcomes of an access event, numbered upward from Allowed at 0.
 */
namespace AlraTo.Client.Enums
{
    public enum AccessEventResult
    {
        Allowed = 0,
        Denied,
        Timeout,
        Unknown
    }
}
