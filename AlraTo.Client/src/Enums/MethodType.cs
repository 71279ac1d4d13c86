/*
 * Empty class: it declares no members and holds no data.
 */
namespace AlraTo.Client.Enums
{
    class MethodType
    {
    }
}
