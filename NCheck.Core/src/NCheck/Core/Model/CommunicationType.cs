/*
 * Channel kinds; Usb is 0 and the default, and NotDefined is 2.
 */
namespace NCheck.Core.Model
{
    public enum CommunicationType
    {
        Usb = 0,
        Serial,
        NotDefined,
        Networked,
        COMDLL,
    }
}
