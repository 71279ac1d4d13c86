/*
 * Peripheral update targets, CAMERA 0 through ALL 6 by position.
 */
namespace NCheck.Core.Model
{
    public enum UpdatePeripgeralType
    {
        CAMERA,
        FP,
        IRIS,
        USERID,
        RFID,
        BARCODE,
        ALL

    }
}
