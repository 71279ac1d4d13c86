/*
 * License file kinds; OTHER is -1, so the default is SERIAL_FILE.
 */
namespace NCheck.Core.Model
{
    public enum LicenseFileType 
    {
        SERIAL_FILE,
        INTERNET_LICENSE,
        SERIAL_NUMBER,
        OTHER =-1,
    }
}
