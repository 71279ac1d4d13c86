/*
 * Transport choice for a client: Network is 0, USB is 1.
 */
namespace AlraTo.Client.Enums
{
    public enum CommType
    {
        Network = 0,
        USB,
    }
}
