/*
 * Names three kinds of executable data: constant, parameter and path.
 */
namespace Common.UI.Domain
{
    public enum ExecutableDataType
    {
        CONSTANT,
        PARAMETER,
        PATH
    }
}
