/*
 * Device operating modes: USER is 0 and GROUP is 1, by position.
 */
namespace NCheck.Core.Model
{
    public enum DeviceMode
    {
        USER,
        GROUP 
    }
}
