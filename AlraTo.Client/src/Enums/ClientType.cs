/*
 * Kinds of client, numbered 0 to 2 in declared order.
 */
namespace AlraTo.Client.Enums
{
    public enum ClientType
    {
        UMX_Native = 0,
        UMX_C_Wrapper,
        FMX,
    }
}
